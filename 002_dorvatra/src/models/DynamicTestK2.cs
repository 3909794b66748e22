/*
 * Holds a depth band and soil type class with its K2 coefficient, so the matching entry can be
 * picked by depth and class.
 */
using System;

namespace dorvatra.models
{
    public class DynamicTestK2
    {
        public double mindepth { get; set; }
        public double maxdepth { get; set; }
        public int soiltypeclass { get; set; }
        public double k2 { get; set; }

        public DynamicTestK2(double pmindepth, double pmaxdepth, int psoiltypeclass, double pk2)
        {
            mindepth = pmindepth;
            maxdepth = pmaxdepth;
            soiltypeclass = psoiltypeclass;
            k2 = pk2;
        }

        public Boolean is_match(double pdepth, int psoiltypeclass)
        {
            // The interval is half-open, (mindepth, maxdepth], so adjacent bands never both match
            // one depth.
            return pdepth > mindepth && pdepth <= maxdepth && psoiltypeclass == soiltypeclass ? true : false;
        }
    }
}
