namespace dorvatra.models
{
    /// <summary>
    /// A surface load of a 2D finite-element model: intensity Q acting on the section between X1
    /// and X2 (a point load when both are equal).
    /// </summary>
    public class LoadInfo
    {
        /// <summary>
        /// Start of the loaded stretch along the section, m
        /// </summary>
        public double X1 { get; set; }

        /// <summary>
        /// End of the loaded stretch along the section, m
        /// </summary>
        public double X2 { get; set; }

        /// <summary>
        /// Load intensity, MPa (building average load plus the current extra load)
        /// </summary>
        public double Q { get; set; }

        public LoadInfo(double pX1, double pX2, double pQ)
        {
            X1 = pX1;
            X2 = pX2;
            Q = pQ;
        }
    }
}
