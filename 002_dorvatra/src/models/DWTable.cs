/*
 * Loads every stat_dwtable record once and answers GetDl and GetDu by a two-step lookup through
 * GeoUtils.GetLinear. For the given alpha it first resolves a value at pn from the (n, value)
 * points of each k from 1 to 5. It then resolves those five results, keyed by k, at pk.
 */
using DBUtil;
using dorvatra.common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace dorvatra.models
{
    public class DWTable
    {
        private List<RecDWTable> items { get; set; }

        public DWTable()
        {
            items = new List<RecDWTable>();
            items.Clear();
            // The query has no ORDER BY, so points enter the lookup lists in whatever order the
            // database returns the rows.
            ResultData rd = App.db.OpenSQLP("select alpha, n, k, dl, du from stat_dwtable", null, false, true);
            foreach(System.Data.DataRow dr in rd.Data.Rows)
            {
                items.Add(new RecDWTable(Helper.getDbl(dr["alpha"].ToString()), Helper.getInt(dr["n"].ToString()), Helper.getInt(dr["k"].ToString()), Helper.getDbl(dr["dl"].ToString()), Helper.getDbl(dr["du"].ToString())));
            }
        }

        public double GetDl(double palpha, int pn, int pk)
        {
            List<TableXY> tblk = new List<TableXY>();
            List<TableXY> tbln = new List<TableXY>();

            foreach (int k in new int[5] {1,2,3,4,5 })
            {
                double dk = k;
                // tblk is reused for each k, and its result is copied into tbln before the list is
                // cleared.
                tblk.Clear();
                foreach(RecDWTable dt in items)
                {
                    // Alpha matches after both sides are rounded to two decimals, so 0.05 and
                    // 0.0501 match, and records with k outside 1 to 5 are never used.
                    if (dt.k == dk && Math.Round(dt.alpha,2) == Math.Round(palpha,2))
                    {
                        tblk.Add(new TableXY(dt.n, dt.dl));
                    }
                }
                tbln.Add(new TableXY(dk, GeoUtils.GetLinear(tblk, pn)));
            }

            return GeoUtils.GetLinear(tbln, pk);
        }

        /// <summary>
        /// Follows the same steps as GetDl but reads the du column instead of dl.
        /// </summary>
        public double GetDu(double palpha, int pn, int pk)
        {
            List<TableXY> tblk = new List<TableXY>();
            List<TableXY> tbln = new List<TableXY>();

            foreach (int k in new int[5] { 1, 2, 3, 4, 5 })
            {
                double dk = k;
                tblk.Clear();
                foreach (RecDWTable dt in items)
                {
                    if (dt.k == dk && Math.Round(dt.alpha, 2) == Math.Round(palpha, 2))
                    {
                        tblk.Add(new TableXY(dt.n, dt.du));
                    }
                }
                tbln.Add(new TableXY(dk, GeoUtils.GetLinear(tblk, pn)));
            }

            return GeoUtils.GetLinear(tbln, pk);
        }

    }
}
