/*
 * Returns GetTcrit values from a fixed private table of 34 (x, y) points through
 * GeoUtils.GetLinear, in the same way as StatCritNu.
 */
using System.Collections.Generic;
using System.Windows;
using dorvatra.common;

namespace dorvatra.models
{
    public class StatTcrit95
    {
        private List<TableXY> tbl { get; set; }
        public StatTcrit95()
        {
            // x covers every integer from 2 to 31, then only 41, 61, 121 and 1000000, so an x
            // above 31 falls into one of the wide gaps and its result depends on how
            // GeoUtils.GetLinear treats values between points. y falls strictly as x grows, from
            // about 12.71 at x 2 to about 1.96 at the last point.
            tbl = new List<TableXY>();
            tbl.Add(new TableXY(2, 12.7062047364));
            tbl.Add(new TableXY(3, 4.30265272991));
            tbl.Add(new TableXY(4, 3.18244630528));
            tbl.Add(new TableXY(5, 2.7764451052));
            tbl.Add(new TableXY(6, 2.57058183661));
            tbl.Add(new TableXY(7, 2.44691184879));
            tbl.Add(new TableXY(8, 2.36462425101));
            tbl.Add(new TableXY(9, 2.30600413503));
            tbl.Add(new TableXY(10, 2.26215716274));
            tbl.Add(new TableXY(11, 2.22813885196));
            tbl.Add(new TableXY(12, 2.20098516008));
            tbl.Add(new TableXY(13, 2.17881282966));
            tbl.Add(new TableXY(14, 2.16036865646));
            tbl.Add(new TableXY(15, 2.14478668792));
            tbl.Add(new TableXY(16, 2.13144954556));
            tbl.Add(new TableXY(17, 2.11990529922));
            tbl.Add(new TableXY(18, 2.10981557783));
            tbl.Add(new TableXY(19, 2.10092204024));
            tbl.Add(new TableXY(20, 2.09302405441));
            tbl.Add(new TableXY(21, 2.08596344727));
            tbl.Add(new TableXY(22, 2.07961384473));
            tbl.Add(new TableXY(23, 2.0738730679));
            tbl.Add(new TableXY(24, 2.06865761042));
            tbl.Add(new TableXY(25, 2.06389856163));
            tbl.Add(new TableXY(26, 2.05953855275));
            tbl.Add(new TableXY(27, 2.05552943864));
            tbl.Add(new TableXY(28, 2.05183051648));
            tbl.Add(new TableXY(29, 2.0484071418));
            tbl.Add(new TableXY(30, 2.04522964213));
            tbl.Add(new TableXY(31, 2.0422724563));
            tbl.Add(new TableXY(41, 2.021075383));
            tbl.Add(new TableXY(61, 2.00029782106));
            tbl.Add(new TableXY(121, 1.97993040505));
            tbl.Add(new TableXY(1000000, 1.95996635682));
        }

        /// <summary>
        /// An x below 2 lies outside the table, and GeoUtils.GetLinear decides what comes back for
        /// it.
        /// </summary>
        public double GetTcrit(double px)
        {
            return GeoUtils.GetLinear(tbl, px);
        }
    }
}
