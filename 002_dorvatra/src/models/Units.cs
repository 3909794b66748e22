using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using DBUtil;

namespace dorvatra.models
{
    /// <summary>
    /// The units of measurement of table UNITS (App.units); a unit with a parent converts to it
    /// by ratio_parent.
    /// </summary>
    public class Units
    {
        public List<Unit> items { get; set; }

        public Units()
        {
            items = new List<Unit>();
            ResultData rd = App.db.OpenSQLP("select id, mnemo, parent, ratio_parent from units order by id", null, false, true);
            foreach (DataRow dr in rd.Data.Rows)
            {
                items.Add(new Unit(Helper.getInt(dr["id"]), dr["mnemo"].ToString(), Helper.getInt(dr["parent"]), Helper.getDbl(dr["ratio_parent"])));
            }
        }

        /// <summary>
        /// The units a value in unit pMnemo can be shown in: its base unit and every unit derived
        /// from that base.
        /// </summary>
        public ObservableCollection<Unit> GetUnitsList(string pMnemo)
        {
            ObservableCollection<Unit> res = new ObservableCollection<Unit>();
            Unit u = items.FirstOrDefault(x => x.mnemo == pMnemo);
            if (u == null)
            {
                return res;
            }
            int root = u.parent == 0 ? u.id : u.parent;
            foreach (Unit x in items.Where(x => x.id == root || x.parent == root))
            {
                res.Add(x);
            }
            return res;
        }
    }
}
