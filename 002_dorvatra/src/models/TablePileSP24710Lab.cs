/*
 * Loads a1, a2 and phi from tablepile710lab once, when constructed. The getters pass phi and one
 * column to GeoUtils.GetLinear, and each replaces a negative result with a fixed fallback.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using DBUtil;
using dorvatra.common;

namespace dorvatra.models
{
    public class TablePileSP24710Lab
    {
        List<RecPileSP24710Lab> items { get; set; }

        public TablePileSP24710Lab()
        {
            items = new List<RecPileSP24710Lab>();
            items.Clear();

            //получение массива с данными
            ResultData rd = App.db.OpenSQLP("select a1, a2, phi from tablepile710lab");
            foreach (DataRow r in rd.Data.Rows)
            {
                items.Add(new RecPileSP24710Lab(Helper.getDbl(r["a1"].ToString()), Helper.getDbl(r["a2"].ToString()), Helper.getDbl(r["phi"].ToString())));
            }


        }

        public double GetA1(double phi)
        {
            var list = new List<TableXY>();
            foreach (RecPileSP24710Lab r in items)
            {
                list.Add(new TableXY(r.phi, r.a1));
            }
            // A negative result from GetLinear is replaced by 7.8; any result of zero or more is
            // returned as is.
            var res = GeoUtils.GetLinear(list, phi);
            if (res <0) return 7.8;
            return res;

        }
        public double GetA2(double phi)
        {
            var list = new List<TableXY>();
            foreach (RecPileSP24710Lab r in items)
            {
                list.Add(new TableXY(r.phi, r.a2));
            }
            // As in GetA1, but the fallback for a negative result is 2.8.
            var res = GeoUtils.GetLinear(list, phi);
            if (res<0) return 2.8;
            return res;

        }


    }
}
