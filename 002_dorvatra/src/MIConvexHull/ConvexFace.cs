// Stand-in for part of the MIConvexHull library (convex hulls and Delaunay triangulations), which
// is not served here; see IVertex.cs.
namespace MIConvexHull
{
    /// <summary>
    /// A face of a convex hull (or a cell of a triangulation): a simplex given by its vertices.
    /// </summary>
    /// <typeparam name="TVertex">The vertex type.</typeparam>
    /// <typeparam name="TFace">The face type itself.</typeparam>
    public abstract class ConvexFace<TVertex, TFace>
        where TVertex : IVertex
        where TFace : ConvexFace<TVertex, TFace>
    {
        /// <summary>
        /// The vertices of the face: as many as the dimension of the hull (three for a triangle of a
        /// 2-D triangulation or of a 3-D hull). Hull faces are ordered so that they turn
        /// counter-clockwise seen from outside, triangulation cells so that they turn
        /// counter-clockwise (positive orientation).
        /// </summary>
        public TVertex[] Vertices { get; set; }
    }
}
