// Stand-in for part of the MIConvexHull library (convex hulls and Delaunay triangulations), which
// is not served here; see IVertex.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MIConvexHull
{
    /// <summary>
    /// Convex hull of points in any dimension of at least two (Quickhull: start from a simplex, then
    /// repeatedly add the point farthest above a face and replace the faces it sees by a cone to
    /// it). With lift set, every point gets one more coordinate, the sum of the squares of its
    /// coordinates, so that the lower faces of the hull are the cells of the Delaunay triangulation.
    /// Coordinates are centred and scaled to about [-1, 1] first; the tolerance is a distance in the
    /// caller's units.
    /// </summary>
    internal class ConvexHullAlgorithm
    {
        /// <summary>
        /// Smallest plane tolerance used on the scaled coordinates, above double rounding noise.
        /// </summary>
        private const double MinScaledTolerance = 1e-12;

        private readonly IVertex[] vertices;
        private readonly bool lift;
        private readonly double tolerance;

        /// <summary>
        /// Dimension of the hull: the points' dimension, plus one when lifting.
        /// </summary>
        private int dim;

        /// <summary>
        /// The scaled (and lifted) coordinates, one array per vertex.
        /// </summary>
        private double[][] points;

        /// <summary>
        /// Plane tolerance on the scaled coordinates.
        /// </summary>
        private double eps;

        /// <summary>
        /// A point strictly inside the hull (the centre of the first simplex); faces point away
        /// from it.
        /// </summary>
        private double[] interior;

        /// <summary>
        /// Every face made so far, replaced ones included.
        /// </summary>
        private readonly List<Face> allFaces = new List<Face>();

        /// <summary>
        /// The faces of the finished hull.
        /// </summary>
        private List<Face> hullFaces;

        private int visitTag;

        public ConvexHullAlgorithm(IVertex[] vertices, bool lift, double PlaneDistanceTolerance)
        {
            this.vertices = vertices;
            this.lift = lift;
            this.tolerance = PlaneDistanceTolerance;
        }

        /// <summary>
        /// Computes the hull. Throws ConvexHullGenerationException when the points have unequal
        /// dimensions, a dimension below two, too few points for their dimension, or do not span
        /// the space (all on one line in 2-D, one plane in 3-D ...).
        /// </summary>
        public void GetConvexHull()
        {
            allFaces.Clear();
            PreparePoints();
            var simplex = FindInitialSimplex();
            interior = new double[dim];
            foreach (var i in simplex)
            {
                for (int k = 0; k < dim; k++)
                {
                    interior[k] += points[i][k] / simplex.Length;
                }
            }

            // The first faces: each leaves out one vertex of the simplex.
            var faces = new List<Face>();
            for (int i = 0; i < simplex.Length; i++)
            {
                faces.Add(MakeFace(simplex.Where((v, j) => j != i).ToArray()));
            }
            LinkFaces(faces);

            var inSimplex = new HashSet<int>(simplex);
            var rest = Enumerable.Range(0, points.Length).Where(i => !inSimplex.Contains(i));
            AssignOutside(rest, faces);

            var pending = new Stack<Face>(faces.Where(f => f.Outside.Count > 0));
            while (pending.Count > 0)
            {
                var face = pending.Pop();
                if (face.Removed || face.Outside.Count == 0)
                {
                    continue;
                }
                foreach (var created in AddPoint(face))
                {
                    if (created.Outside.Count > 0)
                    {
                        pending.Push(created);
                    }
                }
            }

            hullFaces = allFaces.Where(f => !f.Removed).ToList();
        }

        /// <summary>
        /// The vertices of data (in the order of data) that are corners of the hull.
        /// </summary>
        public TVertex[] GetHullVertices<TVertex>(IList<TVertex> data)
        {
            var used = new SortedSet<int>();
            foreach (var f in hullFaces)
            {
                foreach (var v in f.Vertices)
                {
                    used.Add(v);
                }
            }
            return used.Select(i => data[i]).ToArray();
        }

        /// <summary>
        /// The faces of the hull, each turning counter-clockwise seen from outside (for 3-D; in
        /// general, its vertices followed by the outward normal have positive orientation).
        /// </summary>
        public TFace[] GetConvexFaces<TVertex, TFace>()
            where TVertex : IVertex
            where TFace : ConvexFace<TVertex, TFace>, new()
        {
            var result = new TFace[hullFaces.Count];
            for (int i = 0; i < hullFaces.Count; i++)
            {
                var f = hullFaces[i];
                var order = (int[])f.Vertices.Clone();
                var rows = order.Skip(1).Select(v => Subtract(points[v], points[order[0]])).ToList();
                rows.Add(f.Normal);
                if (Determinant(rows.ToArray()) < 0)
                {
                    Swap(order, 0, 1);
                }
                result[i] = new TFace { Vertices = order.Select(v => (TVertex)vertices[v]).ToArray() };
            }
            return result;
        }

        /// <summary>
        /// The Delaunay cells: the lower faces of the lifted hull (their outward normal points down
        /// in the lifted coordinate). Faces standing upright, which come from points on a common
        /// line (or plane) of the hull's boundary, have no area and are left out. Each cell is
        /// ordered to have positive orientation (counter-clockwise in 2-D).
        /// </summary>
        public TCell[] GetDelaunayCells<TVertex, TCell>()
            where TVertex : IVertex
            where TCell : ConvexFace<TVertex, TCell>, new()
        {
            var cells = new List<TCell>();
            int d = dim - 1;
            foreach (var f in hullFaces)
            {
                if (f.Normal[d] >= -eps)
                {
                    continue;
                }
                var order = (int[])f.Vertices.Clone();
                var rows = order.Skip(1).Select(v => Subtract(points[v], points[order[0]]).Take(d).ToArray()).ToArray();
                if (Determinant(rows) < 0)
                {
                    Swap(order, 0, 1);
                }
                cells.Add(new TCell { Vertices = order.Select(v => (TVertex)vertices[v]).ToArray() });
            }
            return cells.ToArray();
        }

        /// <summary>
        /// Checks the input and fills points with centred, scaled (and lifted) coordinates.
        /// </summary>
        private void PreparePoints()
        {
            int n = vertices.Length;
            if (n == 0)
            {
                throw new ConvexHullGenerationException(ConvexHullCreationResultOutcome.NotEnoughVerticesForDimension,
                    "No points were given.");
            }
            int inDim = vertices[0].Position.Length;
            if (vertices.Any(v => v.Position.Length != inDim))
            {
                throw new ConvexHullGenerationException(ConvexHullCreationResultOutcome.NonUniformDimension,
                    "The points do not all have the same number of coordinates.");
            }
            dim = lift ? inDim + 1 : inDim;
            if (dim < 2)
            {
                throw new ConvexHullGenerationException(ConvexHullCreationResultOutcome.DimensionSmallerTwo,
                    "The hull needs points of at least two dimensions.");
            }
            if (n < dim + 1)
            {
                throw new ConvexHullGenerationException(ConvexHullCreationResultOutcome.NotEnoughVerticesForDimension,
                    "At least " + (dim + 1) + " points are needed in " + dim + " dimensions.");
            }

            var centre = new double[inDim];
            foreach (var v in vertices)
            {
                var p = v.Position;
                for (int k = 0; k < inDim; k++)
                {
                    centre[k] += p[k] / n;
                }
            }
            double scale = 0;
            foreach (var v in vertices)
            {
                var p = v.Position;
                for (int k = 0; k < inDim; k++)
                {
                    scale = Math.Max(scale, Math.Abs(p[k] - centre[k]));
                }
            }
            if (scale == 0 || double.IsNaN(scale) || double.IsInfinity(scale))
            {
                throw new ConvexHullGenerationException(ConvexHullCreationResultOutcome.DegenerateData,
                    "The points are all the same or not finite.");
            }

            points = new double[n][];
            for (int i = 0; i < n; i++)
            {
                var p = vertices[i].Position;
                var q = new double[dim];
                double squares = 0;
                for (int k = 0; k < inDim; k++)
                {
                    q[k] = (p[k] - centre[k]) / scale;
                    squares += q[k] * q[k];
                }
                if (lift)
                {
                    q[inDim] = squares;
                }
                points[i] = q;
            }
            eps = Math.Max(tolerance / scale, MinScaledTolerance);
        }

        /// <summary>
        /// dim + 1 points spanning the space: the point with the smallest first coordinate, the
        /// point farthest from it, then each time the point farthest from the span of those chosen.
        /// </summary>
        private int[] FindInitialSimplex()
        {
            var chosen = new List<int>();
            int first = 0;
            for (int i = 1; i < points.Length; i++)
            {
                if (points[i][0] < points[first][0])
                {
                    first = i;
                }
            }
            chosen.Add(first);
            var basis = new List<double[]>();
            while (chosen.Count < dim + 1)
            {
                int best = -1;
                double bestDist = eps;
                double[] bestResidual = null;
                for (int i = 0; i < points.Length; i++)
                {
                    var r = Residual(Subtract(points[i], points[first]), basis);
                    double len = Norm(r);
                    if (len > bestDist)
                    {
                        best = i;
                        bestDist = len;
                        bestResidual = r;
                    }
                }
                if (best < 0)
                {
                    throw new ConvexHullGenerationException(ConvexHullCreationResultOutcome.DegenerateData,
                        "The points do not span " + dim + " dimensions (they lie in a lower-dimensional plane).");
                }
                chosen.Add(best);
                basis.Add(Scale(bestResidual, 1 / bestDist));
            }
            return chosen.ToArray();
        }

        /// <summary>
        /// A face through the given points, its normal pointing away from the interior point.
        /// </summary>
        private Face MakeFace(int[] faceVertices)
        {
            var origin = points[faceVertices[0]];
            var basis = new List<double[]>();
            for (int i = 1; i < faceVertices.Length; i++)
            {
                var r = Residual(Subtract(points[faceVertices[i]], origin), basis);
                double len = Norm(r);
                if (len > 0)
                {
                    basis.Add(Scale(r, 1 / len));
                }
            }
            // The normal is the coordinate axis least inside the face's span, with that span
            // projected out.
            double[] normal = null;
            double bestLen = -1;
            for (int k = 0; k < dim; k++)
            {
                var axis = new double[dim];
                axis[k] = 1;
                var r = Residual(axis, basis);
                double len = Norm(r);
                if (len > bestLen)
                {
                    bestLen = len;
                    normal = r;
                }
            }
            normal = Scale(normal, 1 / bestLen);
            if (Dot(normal, Subtract(interior, origin)) > 0)
            {
                normal = Scale(normal, -1);
            }
            var face = new Face
            {
                Vertices = faceVertices,
                Neighbours = new Face[dim],
                Normal = normal,
                Offset = Dot(normal, origin)
            };
            allFaces.Add(face);
            return face;
        }

        /// <summary>
        /// Signed distance of point i above the plane of the face.
        /// </summary>
        private double Distance(Face face, int i)
        {
            return Dot(face.Normal, points[i]) - face.Offset;
        }

        /// <summary>
        /// Gives each point to the face it lies farthest above; points above no face (by more than
        /// the tolerance) are inside the hull and dropped.
        /// </summary>
        private void AssignOutside(IEnumerable<int> candidates, List<Face> faces)
        {
            foreach (var i in candidates)
            {
                Face best = null;
                double bestDist = eps;
                foreach (var f in faces)
                {
                    double d = Distance(f, i);
                    if (d > bestDist)
                    {
                        best = f;
                        bestDist = d;
                    }
                }
                if (best != null)
                {
                    best.Outside.Add(i);
                    if (bestDist > best.FurthestDistance)
                    {
                        best.FurthestDistance = bestDist;
                        best.Furthest = i;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the farthest outside point of the face to the hull and returns the new faces.
        /// </summary>
        private List<Face> AddPoint(Face start)
        {
            int apex = start.Furthest;

            // The faces the point sees form a connected patch around the start face.
            visitTag++;
            var visible = new List<Face>();
            var queue = new Queue<Face>();
            start.VisitTag = visitTag;
            start.Visible = true;
            queue.Enqueue(start);
            while (queue.Count > 0)
            {
                var f = queue.Dequeue();
                visible.Add(f);
                foreach (var n in f.Neighbours)
                {
                    if (n.VisitTag == visitTag)
                    {
                        continue;
                    }
                    n.VisitTag = visitTag;
                    n.Visible = Distance(n, apex) > eps;
                    if (n.Visible)
                    {
                        queue.Enqueue(n);
                    }
                }
            }

            // Each ridge between a seen and an unseen face gets a new face through the point.
            var created = new List<Face>();
            foreach (var f in visible)
            {
                for (int k = 0; k < dim; k++)
                {
                    var n = f.Neighbours[k];
                    if (n.VisitTag == visitTag && n.Visible)
                    {
                        continue;
                    }
                    var faceVertices = (int[])f.Vertices.Clone();
                    faceVertices[k] = apex;
                    var nf = MakeFace(faceVertices);
                    nf.Neighbours[k] = n;
                    n.Neighbours[Array.IndexOf(n.Neighbours, f)] = nf;
                    created.Add(nf);
                }
            }
            LinkFaces(created);

            var orphans = new List<int>();
            foreach (var f in visible)
            {
                f.Removed = true;
                orphans.AddRange(f.Outside.Where(i => i != apex));
                f.Outside.Clear();
            }
            AssignOutside(orphans, created);
            return created;
        }

        /// <summary>
        /// Connects faces of the list that share a ridge (all vertices but one); ridges already
        /// connected are left alone.
        /// </summary>
        private void LinkFaces(List<Face> faces)
        {
            var open = new Dictionary<RidgeKey, KeyValuePair<Face, int>>();
            foreach (var f in faces)
            {
                for (int k = 0; k < dim; k++)
                {
                    if (f.Neighbours[k] != null)
                    {
                        continue;
                    }
                    var key = new RidgeKey(f.Vertices, k);
                    KeyValuePair<Face, int> other;
                    if (open.TryGetValue(key, out other))
                    {
                        f.Neighbours[k] = other.Key;
                        other.Key.Neighbours[other.Value] = f;
                        open.Remove(key);
                    }
                    else
                    {
                        open.Add(key, new KeyValuePair<Face, int>(f, k));
                    }
                }
            }
        }

        private static double[] Subtract(double[] a, double[] b)
        {
            var r = new double[a.Length];
            for (int k = 0; k < a.Length; k++)
            {
                r[k] = a[k] - b[k];
            }
            return r;
        }

        private static double[] Scale(double[] a, double s)
        {
            var r = new double[a.Length];
            for (int k = 0; k < a.Length; k++)
            {
                r[k] = a[k] * s;
            }
            return r;
        }

        private static double Dot(double[] a, double[] b)
        {
            double s = 0;
            for (int k = 0; k < a.Length; k++)
            {
                s += a[k] * b[k];
            }
            return s;
        }

        private static double Norm(double[] a)
        {
            return Math.Sqrt(Dot(a, a));
        }

        /// <summary>
        /// v with its parts along the orthonormal basis removed (twice, for accuracy).
        /// </summary>
        private static double[] Residual(double[] v, List<double[]> basis)
        {
            var r = (double[])v.Clone();
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (var b in basis)
                {
                    double c = Dot(r, b);
                    for (int k = 0; k < r.Length; k++)
                    {
                        r[k] -= c * b[k];
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// Determinant of a square matrix given by rows (Gaussian elimination with partial
        /// pivoting).
        /// </summary>
        private static double Determinant(double[][] rows)
        {
            int n = rows.Length;
            var m = rows.Select(r => (double[])r.Clone()).ToArray();
            double det = 1;
            for (int c = 0; c < n; c++)
            {
                int pivot = c;
                for (int r = c + 1; r < n; r++)
                {
                    if (Math.Abs(m[r][c]) > Math.Abs(m[pivot][c]))
                    {
                        pivot = r;
                    }
                }
                if (m[pivot][c] == 0)
                {
                    return 0;
                }
                if (pivot != c)
                {
                    var t = m[pivot];
                    m[pivot] = m[c];
                    m[c] = t;
                    det = -det;
                }
                det *= m[c][c];
                for (int r = c + 1; r < n; r++)
                {
                    double f = m[r][c] / m[c][c];
                    for (int k = c; k < n; k++)
                    {
                        m[r][k] -= f * m[c][k];
                    }
                }
            }
            return det;
        }

        private static void Swap(int[] a, int i, int j)
        {
            int t = a[i];
            a[i] = a[j];
            a[j] = t;
        }

        /// <summary>
        /// A face of the hull under construction.
        /// </summary>
        private sealed class Face
        {
            /// <summary>
            /// Indices of the dim points of the face.
            /// </summary>
            public int[] Vertices;

            /// <summary>
            /// Neighbours[k] shares all vertices except Vertices[k].
            /// </summary>
            public Face[] Neighbours;

            /// <summary>
            /// Unit normal pointing out of the hull.
            /// </summary>
            public double[] Normal;

            /// <summary>
            /// Normal · x = Offset on the face's plane.
            /// </summary>
            public double Offset;

            /// <summary>
            /// Points not yet on the hull that lie above this face.
            /// </summary>
            public List<int> Outside = new List<int>();

            public int Furthest = -1;

            public double FurthestDistance;

            public bool Removed;

            public int VisitTag;

            public bool Visible;
        }

        /// <summary>
        /// The vertices of a face except one, sorted: identifies a ridge shared by two faces.
        /// </summary>
        private struct RidgeKey : IEquatable<RidgeKey>
        {
            private readonly int[] ids;
            private readonly int hash;

            public RidgeKey(int[] faceVertices, int skip)
            {
                ids = faceVertices.Where((v, j) => j != skip).OrderBy(v => v).ToArray();
                int h = 17;
                foreach (var v in ids)
                {
                    h = unchecked(h * 31 + v);
                }
                hash = h;
            }

            public bool Equals(RidgeKey other)
            {
                if (hash != other.hash || ids.Length != other.ids.Length)
                {
                    return false;
                }
                for (int i = 0; i < ids.Length; i++)
                {
                    if (ids[i] != other.ids[i])
                    {
                        return false;
                    }
                }
                return true;
            }

            public override bool Equals(object obj)
            {
                return obj is RidgeKey && Equals((RidgeKey)obj);
            }

            public override int GetHashCode()
            {
                return hash;
            }
        }
    }
}
