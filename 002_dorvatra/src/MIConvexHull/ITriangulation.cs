// Stand-in for part of the MIConvexHull library (convex hulls and Delaunay triangulations), which
// is not served here; see IVertex.cs.
using System.Collections.Generic;

namespace MIConvexHull
{
    /// <summary>
    /// The result of a triangulation.
    /// </summary>
    public interface ITriangulation<TVertex, TCell>
        where TVertex : IVertex
        where TCell : ConvexFace<TVertex, TCell>, new()
    {
        /// <summary>
        /// The cells of the triangulation.
        /// </summary>
        IEnumerable<TCell> Cells { get; }
    }
}
