namespace dorvatra.FEA
{
    /// <summary>
    /// Element size of the visualization last prepared for the IFC export
    /// (GeoVisualization.PrepareModelForExpIFC), read by the export of the borehole columns.
    /// </summary>
    public static class Visualization
    {
        /// <summary> Element size along x </summary>
        public static double StepX { get; set; } = 1;

        /// <summary> Element size along y </summary>
        public static double StepY { get; set; } = 1;
    }
}
