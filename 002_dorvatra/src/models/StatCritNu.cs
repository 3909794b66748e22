/*
 * Answers GetNu by passing a fixed table of 48 (x, y) points and the requested x to
 * GeoUtils.GetLinear, the same call DWTable makes on its loaded tables. Each constructor call
 * rebuilds the table and keeps it private, so callers cannot change it.
 */
using System.Collections.Generic;
using System.Windows;
using dorvatra.common;

namespace dorvatra.models
{
    public class StatCritNu
    {
        private List<TableXY> tbl { get; set; }

        public StatCritNu()
        {
            // Points run in ascending x from 3 to 50 in steps of 1. The y values never decrease,
            // and x 47 and x 48 both hold 3.14. GeoUtils.GetLinear decides what an x between two
            // points, below 3 or above 50 maps to.
            tbl = new List<TableXY>();
            tbl.Add(new TableXY(3, 1.41));
            tbl.Add(new TableXY(4, 1.71));
            tbl.Add(new TableXY(5, 1.92));
            tbl.Add(new TableXY(6, 2.07));
            tbl.Add(new TableXY(7, 2.18));
            tbl.Add(new TableXY(8, 2.27));
            tbl.Add(new TableXY(9, 2.35));
            tbl.Add(new TableXY(10, 2.41));
            tbl.Add(new TableXY(11, 2.47));
            tbl.Add(new TableXY(12, 2.52));
            tbl.Add(new TableXY(13, 2.56));
            tbl.Add(new TableXY(14, 2.60));
            tbl.Add(new TableXY(15, 2.64));
            tbl.Add(new TableXY(16, 2.67));
            tbl.Add(new TableXY(17, 2.70));
            tbl.Add(new TableXY(18, 2.73));
            tbl.Add(new TableXY(19, 2.75));
            tbl.Add(new TableXY(20, 2.78));
            tbl.Add(new TableXY(21, 2.80));
            tbl.Add(new TableXY(22, 2.82));
            tbl.Add(new TableXY(23, 2.84));
            tbl.Add(new TableXY(24, 2.86));
            tbl.Add(new TableXY(25, 2.88));
            tbl.Add(new TableXY(26, 2.90));
            tbl.Add(new TableXY(27, 2.91));
            tbl.Add(new TableXY(28, 2.93));
            tbl.Add(new TableXY(29, 2.94));
            tbl.Add(new TableXY(30, 2.96));
            tbl.Add(new TableXY(31, 2.97));
            tbl.Add(new TableXY(32, 2.98));
            tbl.Add(new TableXY(33, 3.00));
            tbl.Add(new TableXY(34, 3.01));
            tbl.Add(new TableXY(35, 3.02));
            tbl.Add(new TableXY(36, 3.03));
            tbl.Add(new TableXY(37, 3.04));
            tbl.Add(new TableXY(38, 3.05));
            tbl.Add(new TableXY(39, 3.06));
            tbl.Add(new TableXY(40, 3.07));
            tbl.Add(new TableXY(41, 3.08));
            tbl.Add(new TableXY(42, 3.09));
            tbl.Add(new TableXY(43, 3.10));
            tbl.Add(new TableXY(44, 3.11));
            tbl.Add(new TableXY(45, 3.12));
            tbl.Add(new TableXY(46, 3.13));
            tbl.Add(new TableXY(47, 3.14));
            tbl.Add(new TableXY(48, 3.14));
            tbl.Add(new TableXY(49, 3.15));
            tbl.Add(new TableXY(50, 3.16));
        }

        /// <summary>
        /// px is a double, so a fractional x such as 3.5 reaches GetLinear unchanged; any rounding
        /// is left to that call.
        /// </summary>
        public double GetNu(double px)
        {
            return GeoUtils.GetLinear(tbl, px);
        }

    }

}
