namespace dorvatra.models
{
    /// <summary>
    /// Result of one load (or displacement) step of a footing analysis.
    /// </summary>
    public class ResultInfo
    {
        /// <summary>
        /// Step number, from 1
        /// </summary>
        public int step { get; set; }

        /// <summary>
        /// Footing settlement reached at the step, m
        /// </summary>
        public double Dis { get; set; }

        /// <summary>
        /// Force on the footing per metre run, kN/m
        /// </summary>
        public double Load1 { get; set; }

        /// <summary>
        /// Average pressure under the footing base, kPa
        /// </summary>
        public double Load2 { get; set; }

        /// <summary>
        /// Iterations the step took to converge
        /// </summary>
        public int iter { get; set; }

        public ResultInfo(int pStep, double pDis, double pLoad1, double pLoad2, int pIter)
        {
            step = pStep;
            Dis = pDis;
            Load1 = pLoad1;
            Load2 = pLoad2;
            iter = pIter;
        }
    }
}
