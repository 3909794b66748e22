namespace dorvatra.models
{
    /// <summary>
    /// One row of a lookup table: an argument x and its value y. A list of rows ordered by x is
    /// read with linear interpolation by GeoUtils.GetLinear.
    /// </summary>
    public class TableXY
    {
        /// <summary>
        /// Argument (the key column of the table)
        /// </summary>
        public double x { get; set; }
        /// <summary>
        /// Value at x
        /// </summary>
        public double y { get; set; }

        public TableXY(double px, double py)
        {
            x = px;
            y = py;
        }
    }
}
