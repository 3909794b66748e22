/*
 * Loads the CH_TEH_HOULSBY table from the database once, when constructed, and answers T1 lookups
 * by passing the stored (T, T1) pairs to GeoUtils.GetLinear. App.db must be usable before
 * construction.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using DBUtil;
using dorvatra.common;

namespace dorvatra.models
{
    public class TableChTehHoulsby
    {
        /// <summary>
        /// Rows in the order returned by the query.
        /// </summary>
        List<RecCh> items { get; set; }

        public TableChTehHoulsby()
        {
            items = new List<RecCh>();
            items.Clear();

            //получение массива с данными
            ResultData rd = App.db.OpenSQLP("select TPERC,T0,T1,T5,T10 from CH_TEH_HOULSBY");
            foreach (DataRow r in rd.Data.Rows)
            {
                items.Add(new RecCh(Helper.getDbl(r["TPERC"].ToString()), Helper.getDbl(r["T0"].ToString()), Helper.getDbl(r["T1"].ToString()), Helper.getDbl(r["T5"].ToString()), Helper.getDbl(r["T10"].ToString())));
            }


        }

        public double GetT1(double pT)
        {
            var list = new List<TableXY>();
            foreach (RecCh r in this.items)
            {
                // The lookup table is rebuilt from items on every call. The other columns are
                // loaded but unused by this method.
                list.Add(new TableXY(r.T, r.T1));
            }
            return GeoUtils.GetLinear(list, pT);

        }

    }
}
