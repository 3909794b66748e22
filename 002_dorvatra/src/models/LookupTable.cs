using System;
using System.Collections.Generic;
using System.Linq;
using dorvatra.common;

namespace dorvatra.models
{
    /// <summary>
    /// Base of the normative tables read from the database: linear interpolation in one
    /// argument, and in two arguments (first along the first argument within each value of the
    /// second, then along the second).
    /// </summary>
    public abstract class LookupTable
    {
        protected static double Linear(IEnumerable<KeyValuePair<double, double>> points, double x)
        {
            List<TableXY> tbl = points.OrderBy(p => p.Key).Select(p => new TableXY(p.Key, p.Value)).ToList();
            return tbl.Count == 0 ? 0 : GeoUtils.GetLinear(tbl, x);
        }

        protected static double Bilinear<T>(IEnumerable<T> rows, Func<T, double> arg1, Func<T, double> arg2, Func<T, double> val, double x1, double x2)
        {
            List<KeyValuePair<double, double>> byArg2 = new List<KeyValuePair<double, double>>();
            foreach (IGrouping<double, T> g in rows.GroupBy(arg2))
            {
                byArg2.Add(new KeyValuePair<double, double>(g.Key, Linear(g.Select(r => new KeyValuePair<double, double>(arg1(r), val(r))), x1)));
            }
            return Linear(byArg2, x2);
        }
    }
}
