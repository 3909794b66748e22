/*
 * Plain record with two integer codes, soiltype and gensoiltype, and three doubles; the
 * constructor copies each argument unchanged and every property stays publicly settable, so no
 * value is validated.
 */
using System;


namespace dorvatra.models
{
    public class RecI7
    {
        public Double pd { get; set; }
        public Int32 soiltype { get; set; }
        public Int32 gensoiltype { get; set; }
        public Double E { get; set; }
        public Double phi { get; set; }
        public RecI7(Double ppd, Int32 psoiltype, Int32 pgensoiltype, Double pE, Double pphi)
        {
            pd = ppd;
            soiltype = psoiltype;
            gensoiltype = pgensoiltype;
            E = pE;
            phi = pphi;
        }
    }
}
