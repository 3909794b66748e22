/*
 * Holds one record of alpha, nu, mu and f0; the constructor takes nu before mu.
 */
namespace dorvatra.models
{
    public class RecFTable
    {
        public int mu { get; set; }
        public int nu { get; set; }
        public double alpha { get; set; }
        public double f0 { get; set; }

        public RecFTable(double palpha, int pnu, int pmu, double pf0)
        {
            mu = pmu;
            nu = pnu;
            alpha = palpha;
            f0 = pf0;
        }
    }
}
