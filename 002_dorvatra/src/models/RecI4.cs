/*
 * Plain record of three doubles, qc, fs and il, copied unchanged from the constructor's arguments
 * without validation.
 */
using System;

namespace dorvatra.models
{
    public class RecI4
    {
        public Double qc { get; set; }
        public Double fs { get; set; }
        public Double il { get; set; }
        public RecI4(Double pqc, Double pfs, Double pil)
        {
            qc = pqc;
            fs = pfs;
            il = pil;
        }
    }
}
