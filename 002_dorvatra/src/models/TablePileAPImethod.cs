/*
 * Loads the phi, nq and pc columns once, when constructed. The two getters share the phi axis, and
 * each passes its own column with phi to GeoUtils.GetLinear.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using DBUtil;
using dorvatra.common;

namespace dorvatra.models
{
    public class TablePileAPImethod
    {
        List<RecTableAPImethod> items { get; set; }

        public TablePileAPImethod()
        {
            items = new List<RecTableAPImethod>();
            items.Clear();

            //получение массива с данными
            var rd = App.db.OpenSQLP("select phi, nq, pc from TABLEPILEAPIMETHODNQ");
            foreach (DataRow r in rd.Data.Rows)
            {
                items.Add(new RecTableAPImethod(Helper.getDbl(r["phi"].ToString()), Helper.getDbl(r["nq"].ToString()), Helper.getDbl(r["pc"].ToString())));
            }


        }

        /// <summary>
        /// Builds the (phi, nq) table from all rows on every call.
        /// </summary>
        public double GetNq(double phi)
        {
            var list = new List<TableXY>();
            foreach (RecTableAPImethod r in items)
            {
                list.Add(new TableXY(r.phi, r.nq));
            }
            return GeoUtils.GetLinear(list, phi);

        }
        /// <summary>
        /// Same as GetNq but with pc as the second column.
        /// </summary>
        public double GetPc(double phi)
        {
            var list = new List<TableXY>();
            foreach (RecTableAPImethod r in items)
            {
                list.Add(new TableXY(r.phi, r.pc));
            }
            return GeoUtils.GetLinear(list, phi);

        }


    }
}
