/*
 * Holds one sample as three double coordinates x, y, z plus the value val at that point, all
 * settable after construction.
 */
namespace dorvatra.common
{
    public class ApproxyEntry
        {
            public double x { get; set; }
            public double y { get; set; }
            public double z { get; set; }
            public double val { get; set; }

            public ApproxyEntry(double px, double py, double pz, double pval)
            {
                x = px;
                y = py;
                z = pz;
                val = pval;
            }

        }
}
