// Stand-in for part of the MIConvexHull library (convex hulls and Delaunay triangulations), which
// is not served here; see IVertex.cs.
namespace MIConvexHull
{
    /// <summary>
    /// A cell of a triangulation (a triangle in 2-D, a tetrahedron in 3-D).
    /// </summary>
    public class DefaultTriangulationCell<TVertex> : ConvexFace<TVertex, DefaultTriangulationCell<TVertex>>
        where TVertex : IVertex
    {
    }
}
