// Stand-in for part of the MIConvexHull library (convex hulls and Delaunay triangulations), which
// is not served here; see IVertex.cs.
using System;

namespace MIConvexHull
{
    /// <summary>
    /// A plain two-dimensional vertex, usable by both the 2-D hull and the N-D code.
    /// </summary>
    public class DefaultVertex2D : IVertex2D, IVertex
    {
        /// <summary>
        /// A vertex at the origin.
        /// </summary>
        public DefaultVertex2D()
        {
        }

        /// <summary>
        /// A vertex from an array of exactly two coordinates (x, y).
        /// </summary>
        public DefaultVertex2D(double[] p)
        {
            if (p == null)
            {
                throw new ArgumentNullException(nameof(p));
            }
            if (p.Length != 2)
            {
                throw new ArgumentException("A 2D vertex needs exactly two coordinates.", nameof(p));
            }
            X = p[0];
            Y = p[1];
        }

        public double X { get; set; }

        public double Y { get; set; }

        /// <summary>
        /// A new array { X, Y } on every call.
        /// </summary>
        public double[] Position
        {
            get { return new[] { X, Y }; }
        }
    }
}
