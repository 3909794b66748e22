/*
 * Loads equipment types from the equiptypes table, keeping rows with a non-empty mnemo and sorting
 * by ord. Each type carries a checked flag, and its display name is looked up in App.Dict by
 * mnemo. The copy constructor builds a separate set, so flags set by Check there do not touch the
 * source list.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace dorvatra.models
{
    public class EquipType
    {
        public int id { get; set; }
        public string code { get; set; }
        public string mnemo { get; set; }        
        public String nm
        {
            // The getter runs on every read, so the name comes from App.Dict at the time it is
            // accessed.
            get { return ((object)App.Dict.GetValue(this.mnemo, "", false)).ToString(); }
        }
        public bool chckd{get; set;}
        public EquipType(int pid,string pmnemo,string pcode)
        {
            id = pid; code = pcode; mnemo = pmnemo;chckd = false;
        }
    }

    public class EquipTypes
    {
        public ObservableCollection<EquipType> items { get; set; }
        public EquipTypes()
        {
            this.items = new ObservableCollection<EquipType>();
            this.items.Clear();
            DBUtil.ResultData rd = App.db.OpenSQLP("select * from equiptypes where mnemo <> '' order by ord", null, false, true);
            foreach (DataRow dr in rd.Data.Rows)
            {
                // The constructor takes mnemo before code, so the row's nm column becomes code.
                this.items.Add(new EquipType(Convert.ToInt32(dr["id"]), dr["mnemo"].ToString(),dr["nm"].ToString()));
            }
        }
        public EquipTypes(ObservableCollection<EquipType> pequipTypes)
        {
            this.items = new ObservableCollection<EquipType>();
            this.items.Clear();
            foreach (EquipType item in pequipTypes)
            {
                // The copies start with chckd false, so checks made here never reach the source
                // items.
                this.items.Add(new EquipType(item.id,item.mnemo,item.code));
            }
        }

        public void Check(int pid)
        {
            foreach (EquipType item in this.items)
            {
                // Every item with a matching id is marked, not just the first. Nothing here clears
                // a flag, so earlier checks stay set.
                if (item.id == pid) item.chckd = true;
            }
        }
    }
}
