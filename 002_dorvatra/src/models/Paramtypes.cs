/*
 * Loads parameter types for App.idLng and joins v_paramtypeslist with paramtypes to get mnemo. It
 * keeps them in items, with a geomItems subset that shares the same objects for geom_use "1".
 * Lookups by id or nm scan items and return the first match or null.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace dorvatra.models
{
    public class Paramtypes
    {
        public ObservableCollection<Paramtype> items { get; set; }
        public ObservableCollection<Paramtype> geomItems { get; set; }

        public Paramtypes()
        {
            items = new ObservableCollection<Paramtype>();
            items.Clear();
            geomItems = new ObservableCollection<Paramtype>();
            geomItems.Clear();
            DBUtil.ResultData rd = App.db.OpenSQLP("select vp.id, vp.charnm, vp.charunt, vp.utfnm, vp.nm, vp.unitsmnemo, vp.geom_use, tp.mnemo from v_paramtypeslist vp join paramtypes tp on vp.id = tp.id where lng = @p1",new object[] { App.idLng, }, false, true);
            Paramtype pt;
            foreach(System.Data.DataRow dr in rd.Data.Rows)
            {
                // A row whose charnm is empty or DBNull is skipped entirely, so it appears in
                // neither list and no lookup can find it.
                if (dr["charnm"].ToString() != "")
                {
                    // geom_use counts as set only for the exact text "1".
                    pt = new Paramtype(Convert.ToInt32(dr["id"]), dr["charnm"].ToString(), dr["charunt"].ToString(), dr["utfnm"].ToString(), dr["nm"].ToString(), dr["unitsmnemo"].ToString(), dr["geom_use"].ToString() == "1", dr["mnemo"].ToString());
                    items.Add(pt);
                    if (dr["geom_use"].ToString() == "1")
                    {
                        geomItems.Add(pt);
                    }
                }
            }
        }

        public Paramtype GetParamtype(int pid)
        {
            foreach(Paramtype pt in items)
            {
                if (pt.id == pid)
                {
                    return pt;
                }
            }
            return null;
        }

        public Paramtype GetParamtype(string pnm)
        {
            return items.FirstOrDefault(x=> x.nm == pnm);
        }

    }
}
