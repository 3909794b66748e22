using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace dorvatra.common
{
    /// <summary>
    /// A plane polygon given by its vertices in order (the ring is closed implicitly: the last
    /// vertex joins the first). Used for building outlines, model bounds and section contours.
    /// </summary>
    public class GeoPolygon
    {
        /// <summary>
        /// Vertices in ring order
        /// </summary>
        public Point[] Points { get; set; }

        /// <summary>
        /// Empty polygon; derived shapes (Triangle) fill Points themselves.
        /// </summary>
        public GeoPolygon()
        {
            Points = new Point[0];
        }

        public GeoPolygon(Point[] pPoints)
        {
            Points = pPoints ?? new Point[0];
        }

        /// <summary>
        /// Twice the signed area (shoelace formula): positive for a counter-clockwise ring in a
        /// y-up frame, negative for a clockwise one.
        /// </summary>
        private static double DoubleSignedArea(IList<Point> pts)
        {
            double s = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                Point a = pts[i];
                Point b = pts[(i + 1) % pts.Count];
                s += a.X * b.Y - b.X * a.Y;
            }
            return s;
        }

        /// <summary>
        /// Reverses the vertex order if the ring runs clockwise, so it runs counter-clockwise
        /// (positive area) afterwards.
        /// </summary>
        public void OrientPolygonCounterClockwise()
        {
            if (Points != null && Points.Length > 2 && DoubleSignedArea(Points) < 0)
            {
                Array.Reverse(Points);
            }
        }

        /// <summary>
        /// Even-odd (ray casting) test whether the point lies inside the polygon. A polygon with
        /// fewer than three vertices contains nothing.
        /// </summary>
        public bool PointInPolygon(double pX, double pY)
        {
            if (Points == null || Points.Length < 3)
                return false;

            bool inside = false;
            int j = Points.Length - 1;
            for (int i = 0; i < Points.Length; i++)
            {
                Point pi = Points[i];
                Point pj = Points[j];
                // The edge counts when it straddles the horizontal line through the point and
                // crosses it to the right of the point.
                if ((pi.Y > pY) != (pj.Y > pY))
                {
                    double xCross = pi.X + (pY - pi.Y) * (pj.X - pi.X) / (pj.Y - pi.Y);
                    if (pX < xCross)
                        inside = !inside;
                }
                j = i;
            }
            return inside;
        }

        public bool PointInPolygon(Point p)
        {
            return PointInPolygon(p.X, p.Y);
        }

        /// <summary>
        /// Splits the polygon into triangles by ear clipping (works for concave simple
        /// polygons). A closing vertex equal to the first and repeated vertices are ignored;
        /// every triangle is returned counter-clockwise.
        /// </summary>
        public List<Triangle> Triangulate()
        {
            List<Triangle> res = new List<Triangle>();
            if (Points == null)
                return res;

            // Working copy without repeated neighbours (the ring may be stored closed).
            List<Point> pts = new List<Point>();
            foreach (Point p in Points)
            {
                if (pts.Count == 0 || !Same(pts[pts.Count - 1], p))
                    pts.Add(p);
            }
            while (pts.Count > 1 && Same(pts[0], pts[pts.Count - 1]))
                pts.RemoveAt(pts.Count - 1);
            if (pts.Count < 3)
                return res;

            if (DoubleSignedArea(pts) < 0)
                pts.Reverse();

            List<int> idx = Enumerable.Range(0, pts.Count).ToList();
            // Each pass removes one vertex; the guard stops a pass that finds no ear (self
            // intersecting or degenerate input).
            int guard = 2 * idx.Count;
            int i = 0;
            while (idx.Count > 3 && guard > 0)
            {
                int n = idx.Count;
                Point a = pts[idx[(i + n - 1) % n]];
                Point b = pts[idx[i % n]];
                Point c = pts[idx[(i + 1) % n]];
                double cross = Cross(a, b, c);

                if (Math.Abs(cross) < 1e-12)
                {
                    // Collinear vertex: drop it without a triangle.
                    idx.RemoveAt(i % n);
                    guard = 2 * idx.Count;
                    continue;
                }

                if (cross > 0 && IsEar(pts, idx, i % n, a, b, c))
                {
                    res.Add(new Triangle(a, b, c));
                    idx.RemoveAt(i % n);
                    guard = 2 * idx.Count;
                    continue;
                }

                i = (i + 1) % n;
                guard--;
            }

            if (idx.Count > 3)
            {
                // No ear left (the outline crosses itself): the rest is closed by a fan.
                for (int k = 1; k < idx.Count - 1; k++)
                {
                    Point a = pts[idx[0]], b = pts[idx[k]], c = pts[idx[k + 1]];
                    if (Math.Abs(Cross(a, b, c)) >= 1e-12)
                        res.Add(Cross(a, b, c) > 0 ? new Triangle(a, b, c) : new Triangle(a, c, b));
                }
            }
            else if (idx.Count == 3)
            {
                Point a = pts[idx[0]], b = pts[idx[1]], c = pts[idx[2]];
                if (Math.Abs(Cross(a, b, c)) >= 1e-12)
                    res.Add(Cross(a, b, c) > 0 ? new Triangle(a, b, c) : new Triangle(a, c, b));
            }

            return res;
        }

        /// <summary>
        /// The triangle a-b-c (b at position pos of idx) is an ear when no other remaining vertex
        /// lies inside it or on its border.
        /// </summary>
        private static bool IsEar(List<Point> pts, List<int> idx, int pos, Point a, Point b, Point c)
        {
            int n = idx.Count;
            for (int k = 0; k < n; k++)
            {
                if (k == pos || k == (pos + n - 1) % n || k == (pos + 1) % n)
                    continue;
                Point p = pts[idx[k]];
                if (Same(p, a) || Same(p, b) || Same(p, c))
                    continue;
                if (Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// z-component of (b - a) x (c - b): positive for a left turn at b.
        /// </summary>
        private static double Cross(Point a, Point b, Point c)
        {
            return (b.X - a.X) * (c.Y - b.Y) - (b.Y - a.Y) * (c.X - b.X);
        }

        private static bool Same(Point p1, Point p2)
        {
            return Math.Abs(p1.X - p2.X) < 1e-9 && Math.Abs(p1.Y - p2.Y) < 1e-9;
        }
    }
}
