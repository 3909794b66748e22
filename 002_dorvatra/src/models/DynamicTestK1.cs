/*
 * Holds a depth band and equipment type with its K1 coefficient, letting callers pick the entry
 * matching a depth and type.
 */
using System;

namespace dorvatra.models
{
    public class DynamicTestK1
    {
        public double mindepth { get; set; }
        public double maxdepth { get; set; }
        public int eqtype { get; set; }
        public double k1 { get; set; }

        public DynamicTestK1(double pmindepth, double pmaxdepth, int peqtype, double pk1)
        {
            mindepth = pmindepth;
            maxdepth = pmaxdepth;
            eqtype = peqtype;
            k1 = pk1;
        }

        public Boolean is_match(double pdepth, int peqtype)
        {
            // The band excludes mindepth and includes maxdepth: with 2..4, depth 2 fails and 4
            // matches.
            return pdepth > mindepth && pdepth <= maxdepth && peqtype == eqtype ? true : false;
        }
    }
}
