/*
 * Loads CSR, N60 and EV rows from tabletokimatsu once, when constructed. It answers Ev for a (CSR,
 * N60) pair by finding, for each of nine fixed Ev levels, the row of that level nearest the query,
 * then combining the two nearest of those nine candidates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using DBUtil;
using dorvatra.common;

namespace dorvatra.models
{
    public class TableTokimatsu
    {
        List<RecTokimatsu> items { get; set; }

        public TableTokimatsu()
        {
            items = new List<RecTokimatsu>();
            items.Clear();

            //получение массива с данными
            ResultData rd = App.db.OpenSQLP("select * from tabletokimatsu");
            foreach (DataRow r in rd.Data.Rows)
            {
                items.Add(new RecTokimatsu(Helper.getDbl(r["CSR"].ToString()), Helper.getDbl(r["N60"].ToString()),
                    Helper.getDbl(r["EV"].ToString())));
            }

        }

        /// <summary>
        /// Distance is Manhattan: the absolute CSR difference plus the absolute N60 difference. A
        /// level's candidate is replaced only when a row is strictly closer than its current abs,
        /// so on ties the earlier row is kept.
        /// </summary>
        public double GetEv(double pCSR, double pN60)
        {
            double zag;
            var r0_5 = new RecTokimatsu();
            var r1 = new RecTokimatsu();
            var r2 = new RecTokimatsu();
            var r3 = new RecTokimatsu();
            var r4 = new RecTokimatsu();
            var r5 = new RecTokimatsu();
            var r10 = new RecTokimatsu();
            var r0_2 = new RecTokimatsu();
            var r0_1 = new RecTokimatsu();

            for (int i = 0; i < this.items.Count; i++)
            {
                // Rows are grouped by exact equality of Ev with 10, 5, 4, 3, 2, 1, 0.5, 0.2 and
                // 0.1. A row with any other Ev is never considered.
                if (this.items[i].Ev == 10)
                {
                    zag = Math.Abs(this.items[i].CSR - pCSR) + Math.Abs(this.items[i].N60 - pN60);
                    if (zag < r10.abs)
                    {
                        r10.abs = zag;
                        r10.CSR = this.items[i].CSR;
                        r10.N60 = this.items[i].N60;
                        r10.Ev = this.items[i].Ev;
                    }
                }
                if (this.items[i].Ev == 5)
                {
                    zag = Math.Abs(this.items[i].CSR - pCSR) + Math.Abs(this.items[i].N60 - pN60);
                    if (zag < r5.abs)
                    {
                        r5.abs = zag;
                        r5.CSR = this.items[i].CSR;
                        r5.N60 = this.items[i].N60;
                        r5.Ev = this.items[i].Ev;
                    }
                }
                if (this.items[i].Ev == 4)
                {
                    zag = Math.Abs(this.items[i].CSR - pCSR) + Math.Abs(this.items[i].N60 - pN60);
                    if (zag < r4.abs)
                    {
                        r4.abs = zag;
                        r4.CSR = this.items[i].CSR;
                        r4.N60 = this.items[i].N60;
                        r4.Ev = this.items[i].Ev;
                    }
                }
                if (this.items[i].Ev == 3)
                {
                    zag = Math.Abs(this.items[i].CSR - pCSR) + Math.Abs(this.items[i].N60 - pN60);
                    if (zag < r3.abs)
                    {
                        r3.abs = zag;
                        r3.CSR = this.items[i].CSR;
                        r3.N60 = this.items[i].N60;
                        r3.Ev = this.items[i].Ev;
                    }
                }
                if (this.items[i].Ev == 2)
                {
                    zag = Math.Abs(this.items[i].CSR - pCSR) + Math.Abs(this.items[i].N60 - pN60);
                    if (zag < r2.abs)
                    {
                        r2.abs = zag;
                        r2.CSR = this.items[i].CSR;
                        r2.N60 = this.items[i].N60;
                        r2.Ev = this.items[i].Ev;
                    }
                }
                if (this.items[i].Ev == 1)
                {
                    zag = Math.Abs(this.items[i].CSR - pCSR) + Math.Abs(this.items[i].N60 - pN60);
                    if (zag < r1.abs)
                    {
                        r1.abs = zag;
                        r1.CSR = this.items[i].CSR;
                        r1.N60 = this.items[i].N60;
                        r1.Ev = this.items[i].Ev;
                    }
                }
                if (this.items[i].Ev == 0.5)
                {
                    zag = Math.Abs(this.items[i].CSR - pCSR) + Math.Abs(this.items[i].N60 - pN60);
                    if (zag < r0_5.abs)
                    {
                        r0_5.abs = zag;
                        r0_5.CSR = this.items[i].CSR;
                        r0_5.N60 = this.items[i].N60;
                        r0_5.Ev = this.items[i].Ev;
                    }
                }
                if (this.items[i].Ev == 0.2)
                {
                    zag = Math.Abs(this.items[i].CSR - pCSR) + Math.Abs(this.items[i].N60 - pN60);
                    if (zag < r0_2.abs)
                    {
                        r0_2.abs = zag;
                        r0_2.CSR = this.items[i].CSR;
                        r0_2.N60 = this.items[i].N60;
                        r0_2.Ev = this.items[i].Ev;
                    }
                }
                if (this.items[i].Ev == 0.1)
                {
                    zag = Math.Abs(this.items[i].CSR - pCSR) + Math.Abs(this.items[i].N60 - pN60);
                    if (zag < r0_1.abs)
                    {
                        r0_1.abs = zag;
                        r0_1.CSR = this.items[i].CSR;
                        r0_1.N60 = this.items[i].N60;
                        r0_1.Ev = this.items[i].Ev;
                    }
                }

            }
            // Collects the nine candidates, one per level, whether or not that level had a
            // matching row; a level with no rows keeps the values its default constructor gave it.
            var ll = new List<RecTokimatsu>();
            ll.Add(r10);
            ll.Add(r5);
            ll.Add(r4);
            ll.Add(r3);
            ll.Add(r2);
            ll.Add(r1);
            ll.Add(r0_5);
            ll.Add(r0_2);
            ll.Add(r0_1);
            // Sorts by distance, nearest first. List.Sort is not stable, so candidates with equal
            // abs may come out in either order.
            ll.Sort(CompareRecByAbs);
            // For example, a level-5 row at (0.3, 10) and a level-3 row at (0.3, 20), queried at
            // (0.3, 15), are both at distance 5. Their points (10, 5) and (20, 3) then go to
            // GetLinear at N60 15.
            return GetEv(ll[0], ll[1], pN60);

        }

        /// <summary>
        /// Orders records by ascending abs; equal distances compare as 0.
        /// </summary>
        private static int CompareRecByAbs(RecTokimatsu x, RecTokimatsu y)
        {
            if (x.abs == y.abs)
                return 0;
            else if (x.abs > y.abs)
                return 1;
            else
                return -1;
        }

        public double GetEv(RecTokimatsu r1, RecTokimatsu r2, double N60)
        {
            // Two points with the same N60 cannot be placed on an N60 axis, so the larger Ev of
            // the two is returned instead.
            if (r1.N60 == r2.N60)
            {
                if (r1.Ev > r2.Ev)
                {
                    return r1.Ev;
                }
                else return r2.Ev;
            }
            // Otherwise the two (N60, Ev) points and the query N60 are passed to
            // GeoUtils.GetLinear.
            return GeoUtils.GetLinear(new List<TableXY>() { new TableXY(r1.N60, r1.Ev), new TableXY(r2.N60, r2.Ev) }, N60);
        }


    }
}
