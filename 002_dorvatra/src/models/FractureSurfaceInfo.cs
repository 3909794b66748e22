using System.Collections.Generic;
using System.Windows;

namespace dorvatra.models
{
    /// <summary>
    /// The critical slip surface of a slope analysis: its trace on the section (distance along
    /// the section, height) and its stability factor.
    /// </summary>
    public class FractureSurfaceInfo
    {
        /// <summary>
        /// Points of the surface, from its entry to its exit point
        /// </summary>
        public List<Point> Line { get; set; }

        /// <summary>
        /// Stability factor of the surface
        /// </summary>
        public double Ku { get; set; }

        public FractureSurfaceInfo(List<Point> pLine, double pKu)
        {
            Line = pLine ?? new List<Point>();
            Ku = pKu;
        }
    }
}
