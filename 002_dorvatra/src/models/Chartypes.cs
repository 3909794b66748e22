/*
 * Loads the character types for the current language App.idLng from v_chartypeslist once, in the
 * constructor, and answers lookups by id or nm from that list held in memory. A row with geom_use
 * "1" goes into both items and geomItems as the same object, so a change made through one list
 * shows in the other.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace dorvatra.models
{
    public class Chartypes
    {
        public ObservableCollection<Chartype> items { get; set; }
        public ObservableCollection<Chartype> geomItems { get; set; }

        /// <summary>
        /// Built fresh from items on each read and keeps only types with userChar set, so adding to
        /// or removing from the returned collection leaves items unchanged.
        /// </summary>
        public ObservableCollection<Chartype> userChars
        {
            get
            {
                ObservableCollection<Chartype> res = new ObservableCollection<Chartype>();
                foreach(Chartype ct in items)
                {
                    if (ct.userChar)
                    {
                        res.Add(ct);
                    }
                }
                return res;
            }
        }

        public Chartypes()
        {
            items = new ObservableCollection<Chartype>();
            items.Clear();
            geomItems = new ObservableCollection<Chartype>();
            geomItems.Clear();
            DBUtil.ResultData rd = App.db.OpenSQLP("select * from v_chartypeslist where lng = @p1", new object[] { App.idLng, }, false, true);
            Chartype ct;
            foreach (System.Data.DataRow dr in rd.Data.Rows)
            {
                
                // Both flags are true only for the exact text "1"; a DBNull field turns into ""
                // and so gives false.
                ct = new Chartype(Convert.ToInt32(dr["id"]), dr["charnm"].ToString(), dr["utfnm"].ToString(), dr["nm"].ToString(), dr["mnemo"].ToString(), dr["unitsmnemo"].ToString(), dr["user_char"].ToString() == "1", dr["geom_use"].ToString() == "1", dr["param_nm"].ToString());
                items.Add(ct);
                if (dr["geom_use"].ToString() == "1")
                {
                    geomItems.Add(ct);
                }
            }
        }

        /// <summary>
        /// Scans items in load order and returns the first id match, or null when nothing matches;
        /// the string overload below does the same for nm.
        /// </summary>
        public Chartype GetChartype(int pid)
        {
            foreach (Chartype ct in items)
            {
                if (ct.id == pid)
                {
                    return ct;
                }
            }
            return null;
        }

        public Chartype GetChartype(string pnm)
        {
            return items.FirstOrDefault(x => x.nm == pnm);
        }
    }
}
