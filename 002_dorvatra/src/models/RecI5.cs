/*
 * Plain record of four doubles and one integer soiltype code; the constructor copies each argument
 * to the same-named property without range checks, and all properties stay settable.
 */
using System;

namespace dorvatra.models
{
    public class RecI5
    {
        public Double qc { get; set; }
        public Int32 soiltype { get; set; }
        public Double E { get; set; }
        public Double phi { get; set; }
        public Double c { get; set; }
        public RecI5(Double pqc, Int32 psoiltype, Double pE, Double pphi, Double pc)
        {
            qc = pqc;
            soiltype = psoiltype;
            E = pE;
            phi = pphi;
            c = pc;
        }
    }
}
