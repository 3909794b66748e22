/*
 * Plain data record pairing an integer GenSoilType code with two doubles, qc and E, copied
 * unchanged from the constructor's arguments.
 */
using System;

namespace dorvatra.models
{
    public class RecI2
    {
        public Int32 GenSoilType { get; set; }
        public Double qc { get; set; }
        public Double E { get; set; }
        public RecI2(Int32 pGenSoilType, Double pqc, Double pE)
        {
            GenSoilType = pGenSoilType;
            qc = pqc;
            E = pE;
        }
    }
}
