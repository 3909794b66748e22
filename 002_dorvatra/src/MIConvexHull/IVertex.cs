// Stand-in for part of the MIConvexHull library (convex hulls and Delaunay triangulations), which
// is not served here. It sits beside the vendored part of that library because it builds on the
// vendored types (ConvexHull<,>, IVertex2D, ConvexHullCreationResultOutcome,
// ConvexHullGenerationException), which live in this assembly.
namespace MIConvexHull
{
    /// <summary>
    /// A point of any dimension handed to the hull and triangulation code; all points of one call
    /// must have the same number of coordinates.
    /// </summary>
    public interface IVertex
    {
        /// <summary>
        /// The coordinates of the point.
        /// </summary>
        double[] Position { get; }
    }
}
