/*
 * Plain record of three doubles, ksi, nu and alpha, plus an integer foundationtype code; the
 * constructor copies each argument unchanged and performs no validation.
 */
using System;

namespace dorvatra.models
{
    public class RecT58
    {
        public Double ksi { get; set; }
        public Double nu { get; set; }
        public Double alpha { get; set; }
        public Int32 foundationtype { get; set; }

        public RecT58(Double pksi, Double pnu, Double palpha, Int32 pfoundationtype)
        {
            ksi = pksi;
            nu = pnu;
            alpha = palpha;
            foundationtype = pfoundationtype;
        }
    }
}
