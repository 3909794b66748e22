/*
 * Holds one stat_dwtable record for DWTable; the constructor takes alpha first, then n, k, dl and
 * du.
 */
namespace dorvatra.models
{
    public class RecDWTable
    {
        public int n { get; set; }
        public int k { get; set; }
        public double alpha { get; set; }
        public double dl { get; set; }
        public double du { get; set; }

        public RecDWTable(double palpha, int pn, int pk, double pdl, double pdu)
        {
            n = pn;
            k = pk;
            alpha = palpha;
            dl = pdl;
            du = pdu;
        }

    }

}
