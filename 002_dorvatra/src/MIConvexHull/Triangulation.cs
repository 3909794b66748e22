// Stand-in for part of the MIConvexHull library (convex hulls and Delaunay triangulations), which
// is not served here; see IVertex.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MIConvexHull
{
    /// <summary>
    /// Delaunay triangulation of points in any dimension, via the convex hull of the points lifted
    /// onto a paraboloid.
    /// </summary>
    public static class Triangulation
    {
        /// <summary>
        /// The Delaunay triangulation of the points: cells of dimension + 1 vertices (triangles for
        /// 2-D points) covering their convex hull, no point inside any cell's circumcircle. Repeated
        /// points appear once. Too few points, or points that do not span their space (all on one
        /// line in 2-D), give no cells.
        /// </summary>
        /// <param name="data">The points.</param>
        /// <param name="PlaneDistanceTolerance">Distance below which a point counts as lying on a
        /// plane of the lifted hull.</param>
        public static ITriangulation<TVertex, DefaultTriangulationCell<TVertex>> CreateDelaunay<TVertex>(IList<TVertex> data, double PlaneDistanceTolerance = 1.0E-10)
            where TVertex : IVertex
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            var cells = new DefaultTriangulationCell<TVertex>[0];
            if (data.Count > 0)
            {
                try
                {
                    var algo = new ConvexHullAlgorithm(data.Cast<IVertex>().ToArray(), true, PlaneDistanceTolerance);
                    algo.GetConvexHull();
                    cells = algo.GetDelaunayCells<TVertex, DefaultTriangulationCell<TVertex>>();
                }
                catch (ConvexHullGenerationException e) when (e.Error == ConvexHullCreationResultOutcome.NotEnoughVerticesForDimension
                                                              || e.Error == ConvexHullCreationResultOutcome.DegenerateData)
                {
                    // Nothing to triangulate: the cell list stays empty.
                }
            }
            return new DelaunayTriangulation<TVertex, DefaultTriangulationCell<TVertex>>(cells);
        }
    }
}
