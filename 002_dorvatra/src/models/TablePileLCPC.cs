/*
 * Loads tablepilelcpc once, when constructed. Both getters answer by a linear scan that returns
 * the first matching row. The record constructor takes k before category and group_a, which is not
 * the order of the select list.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using DBUtil;
using dorvatra.common;

namespace dorvatra.models
{
    public class TablePileLCPC
    {
        List<RecPileLCPC> items { get; set; }

        public TablePileLCPC()
        {
            items = new List<RecPileLCPC>();
            items.Clear();

            //получение массива с данными
            ResultData rd = App.db.OpenSQLP("select link_soiltype, a, fsmin, fsmax, qcmin, qcmax, category, group_a, k from tablepilelcpc");
            foreach (DataRow r in rd.Data.Rows)
            {
                items.Add(new RecPileLCPC(Helper.getInt(r["link_soiltype"].ToString()), Helper.getInt(r["a"].ToString()), Helper.getDbl(r["fsmin"].ToString()), Helper.getDbl(r["fsmax"].ToString()), Helper.getInt(r["qcmin"].ToString()), Helper.getInt(r["qcmax"].ToString()), Helper.getDbl(r["k"].ToString()), Helper.getInt(r["category"].ToString()), Helper.getInt(r["group_a"].ToString())));
            }


        }

        /// <summary>
        /// Returns a of the first row matching category, group and soil type; 0 when no row
        /// matches.
        /// </summary>
        public int GetA(int category, int group, int soiltype)
        {
            foreach (RecPileLCPC r in this.items)
            {
                if(r.category==category && r.groupA==group && r.soiltype==soiltype)
                {
                    return r.a;
                }
            }
            return 0;
        }

        /// <summary>
        /// Matches only group and soil type, so when several categories share them, the first row's
        /// kc is returned. Returns 0.0 when no row matches.
        /// </summary>
        public double GetK(int group, int soiltype)
        {
            foreach (RecPileLCPC r in this.items)
            {
                if (r.groupA == group && r.soiltype == soiltype)
                {
                    return r.kc;
                }
            }
            return 0.0;

        }

    }
}
