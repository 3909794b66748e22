// Stand-in for part of the MIConvexHull library (convex hulls and Delaunay triangulations), which
// is not served here; see IVertex.cs.
using System.Collections.Generic;

namespace MIConvexHull
{
    /// <summary>
    /// The cells found by Triangulation.CreateDelaunay.
    /// </summary>
    internal class DelaunayTriangulation<TVertex, TCell> : ITriangulation<TVertex, TCell>
        where TVertex : IVertex
        where TCell : ConvexFace<TVertex, TCell>, new()
    {
        public DelaunayTriangulation(IList<TCell> cells)
        {
            Cells = cells;
        }

        public IEnumerable<TCell> Cells { get; }
    }
}
