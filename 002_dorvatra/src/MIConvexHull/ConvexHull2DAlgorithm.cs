// Stand-in for part of the MIConvexHull library (convex hulls and Delaunay triangulations), which
// is not served here; see IVertex.cs.
using System.Collections.Generic;
using System.Linq;

namespace MIConvexHull
{
    /// <summary>
    /// Convex hull of points in the plane (Andrew's monotone chain).
    /// </summary>
    public static class ConvexHull2DAlgorithm
    {
        /// <summary>
        /// The hull vertices counter-clockwise, starting at the point with the smallest X (then
        /// smallest Y). A point closer than tolerance to the line through its two hull neighbours
        /// is not a vertex. Throws ConvexHullGenerationException with NotEnoughVerticesForDimension
        /// for fewer than three points and with DegenerateData when all points lie on one line.
        /// </summary>
        public static List<TVertex> Create<TVertex>(IList<TVertex> points, double tolerance)
            where TVertex : IVertex2D
        {
            if (points.Count < 3)
            {
                throw new ConvexHullGenerationException(ConvexHullCreationResultOutcome.NotEnoughVerticesForDimension,
                    "A 2D hull needs at least three points.");
            }

            var sorted = points.OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
            var lower = BuildChain(sorted, tolerance);
            sorted.Reverse();
            var upper = BuildChain(sorted, tolerance);

            // Each chain ends with the first point of the other one.
            var hull = new List<TVertex>(lower.Count + upper.Count);
            hull.AddRange(lower.Take(lower.Count - 1));
            hull.AddRange(upper.Take(upper.Count - 1));
            if (hull.Count < 3)
            {
                throw new ConvexHullGenerationException(ConvexHullCreationResultOutcome.DegenerateData,
                    "All points lie on one line, so they have no 2D hull.");
            }
            return hull;
        }

        /// <summary>
        /// One half of the hull: walking the points in the given order, keeps only left turns.
        /// </summary>
        private static List<TVertex> BuildChain<TVertex>(List<TVertex> sorted, double tolerance)
            where TVertex : IVertex2D
        {
            var chain = new List<TVertex>();
            foreach (var p in sorted)
            {
                while (chain.Count >= 2 && !IsLeftOf(chain[chain.Count - 2], chain[chain.Count - 1], p, tolerance))
                {
                    chain.RemoveAt(chain.Count - 1);
                }
                // A repeat of the last point adds nothing.
                if (chain.Count > 0 && chain[chain.Count - 1].X == p.X && chain[chain.Count - 1].Y == p.Y)
                {
                    continue;
                }
                chain.Add(p);
            }
            return chain;
        }

        /// <summary>
        /// True when middle lies more than tolerance to the right of the line from first to last,
        /// i.e. first, middle, last turn left around the outside of the chain.
        /// </summary>
        private static bool IsLeftOf<TVertex>(TVertex first, TVertex middle, TVertex last, double tolerance)
            where TVertex : IVertex2D
        {
            double bx = last.X - first.X;
            double by = last.Y - first.Y;
            double len = System.Math.Sqrt(bx * bx + by * by);
            if (len == 0)
            {
                return false;
            }
            // Cross product (middle - first) x (last - first): positive when middle is right of the
            // directed line first -> last.
            double cross = (middle.X - first.X) * by - (middle.Y - first.Y) * bx;
            return cross / len > tolerance;
        }
    }
}
