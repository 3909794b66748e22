// Stand-in for part of the MIConvexHull library (convex hulls and Delaunay triangulations), which
// is not served here; see IVertex.cs.
namespace MIConvexHull
{
    /// <summary>
    /// A plain vertex that only carries its coordinates.
    /// </summary>
    public class DefaultVertex : IVertex
    {
        /// <summary>
        /// The coordinates of the point; the array is kept as given, not copied.
        /// </summary>
        public double[] Position { get; set; }
    }
}
