/*
 * Builds a triangulated surface from height-carrying vertices and answers height queries at plan
 * points. Vertices are collected with AddVertex and turned into faces by Triangulate through
 * MIConvexHull's Delaunay triangulation, while AddTINFace appends ready-made faces to the same
 * list. GetHeight scans that face list in order and interpolates inside the first face or along
 * the first edge that holds the point. It falls back to an average height when no face matches.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using dorvatra.common;
using System.Windows.Media.Media3D;
using dorvatra.models;

namespace dorvatra.models
{
    public class Surface
    {

        /// <summary>
        /// True as soon as any face in the list reports FromDB; an empty surface gives false.
        /// </summary>
        public bool FromDB
        {
            get
            {
                return (TINFaces.FirstOrDefault(x => x.FromDB) == null ? false : true);
            }
        }
        public IReadOnlyCollection<TINFace> TINFaceList { get { return TINFaces.AsReadOnly(); } }
        /// <summary>
        /// Faces from Triangulate and from AddTINFace share this list, and every query reads it.
        /// </summary>
        private List<TINFace> TINFaces = new List<TINFace>();
        private List<Vertex> VertexList = new List<Vertex>();
        /// <summary>
        /// Keeps the cells of the latest triangulation; only Triangulate assigns it.
        /// </summary>
        private IEnumerable<MIConvexHull.DefaultTriangulationCell<Vertex>> Cells;

        //empty surface
        public Surface()
        {
        }

        /// <summary>
        /// Empties the faces and replaces the vertex list, so a later Triangulate starts from new
        /// vertices only.
        /// </summary>
        public void Init()
        {
            TINFaces.Clear();
            VertexList = new List<Vertex>();
        }

        public void AddVertex(Vertex pVertex)
        {
            VertexList.Add(pVertex);
        }

        public void AddTINFace(TINFace pTINFace)
        {
            TINFaces.Add(pTINFace);
        }

        /// <summary>
        /// Appends one face per Delaunay cell without clearing TINFaces, so calling it again adds a
        /// second copy of every face.
        /// </summary>
        public void Triangulate()
        {
            // With four or fewer vertices nothing is triangulated and the face list stays as it
            // was.
            if (VertexList.Count > 4)
            {
                Cells = MIConvexHull.Triangulation.CreateDelaunay<Vertex>(VertexList, 1.0e-10).Cells;

                foreach (var Cell in Cells)
                {
                    Point pnt0, pnt1, pnt2;
                    // Only the first two position coordinates become the plan point; the vertex
                    // Value supplies the height.
                    pnt0 = new Point(Cell.Vertices[0].Position[0], Cell.Vertices[0].Position[1]);
                    pnt1 = new Point(Cell.Vertices[1].Position[0], Cell.Vertices[1].Position[1]);
                    pnt2 = new Point(Cell.Vertices[2].Position[0], Cell.Vertices[2].Position[1]);
                    double z0, z1, z2;
                    z0 = Cell.Vertices[0].Value;
                    z1 = Cell.Vertices[1].Value;
                    z2 = Cell.Vertices[2].Value;

                    TINFaces.Add(new TINFace(pnt0.X, pnt0.Y, z0, pnt1.X, pnt1.Y, z1, pnt2.X, pnt2.Y, z2, false));
                }
            }
        }

        public double GetHeight(Point p)
        {
            return GetHeight(p.X, p.Y);
        }

        /// <summary>
        /// Returns at the first face in list order that contains the point or has it on an edge, so
        /// overlapping faces resolve to the earliest one.
        /// </summary>
        public double GetHeight(double x, double y)
        {
            double z = 0;

            Point pnt = new Point(x, y);
            double z2 = 0;

            foreach (var item in TINFaces)
            {
                Point pnt0 = new Point(item.X1, item.Y1);
                Point pnt1 = new Point(item.X2, item.Y2);
                Point pnt2 = new Point(item.X3, item.Y3);
                double z_0 = item.Z1;
                double z_1 = item.Z2;
                double z_2 = item.Z3;

                // Sums only the first-vertex height of each face visited; with no match every face
                // is visited.
                z2 += z_0;

                if (GeoUtils.PointInTriangle(pnt, pnt0, pnt1, pnt2))
                {
                    return GeoUtils.GetPointProjectionOnPlaneBy3Pnts(pnt.X, pnt.Y, pnt0.X, pnt0.Y, z_0, pnt1.X, pnt1.Y, z_1, pnt2.X, pnt2.Y, z_2);
                }

                Point3D[][] lines = new Point3D[][]{
                    new Point3D[] { new Point3D(item.X1, item.Y1, item.Z1), new Point3D(item.X2, item.Y2, item.Z2) },
                    new Point3D[] { new Point3D(item.X2, item.Y2, item.Z2), new Point3D(item.X3, item.Y3, item.Z3) },
                    new Point3D[] { new Point3D(item.X3, item.Y3, item.Z3), new Point3D(item.X1, item.Y1, item.Z1) }
                };

                foreach (Point3D[] line in lines)
                {
                    // An edge counts as hit within a tolerance of 1e-07.
                    if (GeoUtils.IsPointOnLine(pnt, new Point(line[0].X, line[0].Y), new Point(line[1].X, line[1].Y), 1e-07))
                    {
                        // Interpolates linearly by distance from the edge start. For example, with
                        // an edge start at z 10, an end at z 20 and the point a quarter of the way
                        // along, z = 10 + 10 × 0.25 = 12.5.
                        z = line[0].Z + ((line[1].Z - line[0].Z) * (GeoUtils.PointToPointDist(pnt, new Point(line[0].X, line[0].Y)) / GeoUtils.PointToPointDist(new Point(line[0].X, line[0].Y), new Point(line[1].X, line[1].Y))));
                        return z;
                    }
                }

            }
            // With no match the result is the mean first-vertex height over all faces, and on an
            // empty surface it is 0.
            if (TINFaces.Count > 0)
                z = z2 / TINFaces.Count;
            return z;
        }

        /// <summary>
        /// Scans all three corners of every face for the smallest X and Y, which may come from
        /// different corners. With no faces both outputs stay 999999999.
        /// </summary>
        public void GetMinSurfPoint(out double minX, out double minY)
        {
            minX = 999999999;
            minY = 999999999;
            foreach (var item in TINFaces)
            {
                if (item.X1 < minX)
                    minX = item.X1;
                if (item.X2 < minX)
                    minX = item.X2;
                if (item.X3 < minX)
                    minX = item.X3;
                if (item.Y1 < minY)
                    minY = item.Y1;
                if (item.Y2 < minY)
                    minY = item.Y2;
                if (item.Y3 < minY)
                    minY = item.Y3;
            }
        }

    }

}
