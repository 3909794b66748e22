namespace dorvatra.common
{
    /// <summary>
    /// Interpolation method of a geometrization and its parameters. Codes: 0 Shepard 3D,
    /// 1 Shepard 2D (by depth bands), 2 triangles, 3 Kriging 3D, 4 nearest point (none),
    /// 5 Kriging 2D (by depth bands), -1 precomputed random field.
    /// </summary>
    public class GeomApproxyType
    {
        /// <summary>
        /// Method code (see the class summary)
        /// </summary>
        public int code { get; set; }
        /// <summary>
        /// Method name
        /// </summary>
        public string nm { get; set; }
        /// <summary>
        /// Number of nearest points used by the Shepard methods
        /// </summary>
        public int ShepardNum { get; set; }
        /// <summary>
        /// Height of a depth band for the 2D methods (codes 1 and 5); 0 means not set
        /// </summary>
        public double DataStepZ { get; set; }
        /// <summary>
        /// Variogram of the Kriging methods
        /// </summary>
        public ApproxyVariogramType variogramType { get; set; }

        public GeomApproxyType(int pcode, string pnm)
        {
            code = pcode;
            nm = pnm;
        }
    }
}
