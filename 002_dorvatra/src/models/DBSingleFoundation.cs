/*
 * Loads two soil-resistance tables for a single foundation. One is keyed by friction angle and
 * gives My, Mq and Mc; the other gives the condition factors yc1 and yc2 by soil class. The first
 * answers by building a phi curve over all rows for GeoUtils.GetLinear. The second picks a fixed
 * row by soil code and liquidity index; for yc2 it also picks a column or a constant from del.
 */
using System.Collections.Generic;
using System.Linq;
using DBUtil;
using System.Data;
using dorvatra.common;

namespace dorvatra.models
{
    #region SP22
    /// <summary>
    /// Holds TABLESOILRESISTSP22T55 rows as (fi, my, mq, mc) values.
    /// </summary>
    public class TableSoilResistanceSP22T55
    {
        private List<RecTableSoilResistSP22T55> items { get; set; }
        public TableSoilResistanceSP22T55()
        {
            items = new List<RecTableSoilResistSP22T55>();
            items.Clear();
            ResultData rd = App.db.OpenSQLP("select fi, my, mq, mc from TABLESOILRESISTSP22T55", null, false, true);
            foreach (DataRow R in rd.Data.Rows)
            {
                double lfi = DBUtil.Helper.getDbl(R["fi"].ToString());
                double lmy = DBUtil.Helper.getDbl(R["my"].ToString());
                double lmq = DBUtil.Helper.getDbl(R["mq"].ToString());
                double lmc = DBUtil.Helper.getDbl(R["mc"].ToString());
                items.Add(new RecTableSoilResistSP22T55(lfi, lmy, lmq, lmc));
            }
        }

        /// <summary>
        /// Pairs every row's fi with my and evaluates the curve at phi; GetMq and GetMc repeat this
        /// for mq and mc.
        /// </summary>
        public double GetMy(double phi)
        {
            List<TableXY> technicalList = new List<TableXY>();
            foreach (var I in items)
            {
                technicalList.Add(new TableXY(I.fi, I.my));
            }
            return GeoUtils.GetLinear(technicalList, phi);
        }

        public double GetMq(double phi)
        {
            List<TableXY> technicalList = new List<TableXY>();
            foreach (var I in items)
            {
                technicalList.Add(new TableXY(I.fi, I.mq));
            }
            return GeoUtils.GetLinear(technicalList, phi);
        }

        public double GetMc(double phi)
        {
            List<TableXY> technicalList = new List<TableXY>();
            foreach (var I in items)
            {
                technicalList.Add(new TableXY(I.fi, I.mc));
            }
            return GeoUtils.GetLinear(technicalList, phi);
        }
    }

    /// <summary>
    /// Holds TABLESOILRESISTSP22T54 rows. The getters address them by index 0 to 3, so at least
    /// four rows are expected, in the order the query returns them.
    /// </summary>
    public class TableSoilResistSP22T54
    {
        private List<RecTableSoilResistSp22T54> items { get; set; }
        public TableSoilResistSP22T54()
        {
            items = new List<RecTableSoilResistSp22T54>();
            items.Clear();
            ResultData rd = App.db.OpenSQLP("select soil, yc1, yc2lh4, yc2lh1_5 from TABLESOILRESISTSP22T54", null, false, true);
            foreach (DataRow R in rd.Data.Rows)
            {
                int lsoil = DBUtil.Helper.getInt(R["soil"].ToString());
                double lyc1 = DBUtil.Helper.getDbl(R["yc1"].ToString());
                double lyc2lh4 = DBUtil.Helper.getDbl(R["yc2lh4"].ToString());
                double lyc2lh1_5 = DBUtil.Helper.getDbl(R["yc2lh1_5"].ToString());
                items.Add(new RecTableSoilResistSp22T54(lsoil, lyc1, lyc2lh4, lyc2lh1_5));
            }
        }

        /// <summary>
        /// Soil codes 1 to 4 use row 0. Other codes use row 1 for il up to 0.25, row 2 for il above
        /// 0.25 up to 0.5, and row 3 above 0.5. Within the row, del below 1.5 reads yc2lh1_5, del
        /// above 4.0 reads yc2lh4, and 1.5 to 4.0 inclusive returns a fixed constant. Example: soil
        /// 6, il 0.3 and del 2 give 1.05.
        /// </summary>
        public double GetYc2(double del, double il, double soil)
        {
            List<TableXY> technicalList = new List<TableXY>();
            // This default is returned only when no branch matches, which happens only for a soil
            // code outside 1 to 4 with a NaN il.
            double yc2 = 1.0;
            if (soil == 1.0 || soil == 2.0 || soil == 3.0 || soil == 4.0)
            {
                if (del < 1.5)
                    yc2 = items[0].yc2lh1_5;
                else if (del > 4.0)
                    yc2 = items[0].yc2lh4;
                else
                    yc2 = 1.1;
            }
            else if (il <= 0.25)
            {
                if (del < 1.5)
                    yc2 = items[1].yc2lh1_5;
                else if (del > 4.0)
                    yc2 = items[1].yc2lh4;
                else
                    yc2 = 1.05;
            }
            else if (il > 0.25 && il <= 0.5)
            {
                if (del < 1.5)
                    yc2 = items[2].yc2lh1_5;
                else if (del > 4.0)
                    yc2 = items[2].yc2lh4;
                else
                    yc2 = 1.05;
            }
            else if (il > 0.5)
            {
                if (del < 1.5)
                    yc2 = items[3].yc2lh1_5;
                else if (del > 4.0)
                    yc2 = items[3].yc2lh4;
                else
                    yc2 = 1.0;
            }
            return yc2;
        }

        /// <summary>
        /// Chooses the row by the same soil-code and il rules as GetYc2 and returns its yc1; a NaN
        /// il with a soil code outside 1 to 4 leaves the default of 1.0.
        /// </summary>
        public double GetYc1(double il, int soil)
        {
            List<TableXY> technicalList = new List<TableXY>();
            double yc1 = 1.0;
            if ((soil == 1) || (soil == 2) || (soil == 3) || (soil == 4))
            {
                yc1 = items[0].yc1;
            }
            else if (il <= 0.25)
            {
                yc1 = items[1].yc1;
            }
            else if (il > 0.25 && il <= 0.5)
            {
                yc1 = items[2].yc1;
            }
            else if (il > 0.5)
            {
                yc1 = items[3].yc1;
            }
            return yc1;
        }
    }
    #endregion
}
