/*
 * Loads the N60 and CU columns of tablepeck58 once, when constructed, and answers Cu lookups by
 * passing the (N60, CU) pairs to GeoUtils.GetLinear. Both columns are read as integers.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using DBUtil;
using dorvatra.common;

namespace dorvatra.models
{
    public class TablePeck58
    {
        List<RecTablePeck58> items { get; set; }

        public TablePeck58()
        {
            items = new List<RecTablePeck58>();
            items.Clear();

            //получение массива с данными
            ResultData rd = App.db.OpenSQLP("select N60, CU from tablepeck58");
            foreach (DataRow r in rd.Data.Rows)
            {
                items.Add(new RecTablePeck58(Helper.getInt(r["N60"].ToString()), Helper.getInt(r["CU"].ToString())));
            }


        }

        /// <summary>
        /// Rebuilds the (N60, CU) table on every call before the lookup.
        /// </summary>
        public double GetCu(int N60)
        {
            var list = new List<TableXY>();
            foreach (RecTablePeck58 r in this.items)
            {
                list.Add(new TableXY(r.N60, r.CU));
            }
            return GeoUtils.GetLinear(list, N60);

        }

    }
}
