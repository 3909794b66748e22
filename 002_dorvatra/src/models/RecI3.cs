/*
 * Plain record of three doubles, qc, depth and phi, each taken unchanged from the matching
 * constructor argument, with no checks.
 */
using System;

namespace dorvatra.models
{
    public class RecI3
    {
        public Double qc { get; set; }
        public Double depth { get; set; }
        public Double phi { get; set; }
        public RecI3(Double pqc, Double pdepth, Double pphi)
        {
            qc = pqc;
            depth = pdepth;
            phi = pphi;
        }
    }
}
