/*
 * Holds data for 3D scene content: cylinders given by an axis vector, end point and colour; boxes
 * given by a centre and three sizes; and meshes built from triangles with optional 2D points.
 * TPCylinderSet, TestMesh and CubePack each own one ObservableCollection. Each exposes it through
 * a getter-only property that returns the same instance and fills it through an Add method, so
 * each addition raises the collection's change notification. All other properties here have
 * private setters and are fixed once a constructor has run.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace dorvatra.models
{
    public class TPCylinderSet
    {
        /// <summary>
        /// Created with the object and never replaced, so anything bound to CylinderSet keeps
        /// seeing the same collection.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<dorvatra.models.TPCylinder> _CylinderSet = new System.Collections.ObjectModel.ObservableCollection<dorvatra.models.TPCylinder>();

        public System.Collections.ObjectModel.ObservableCollection<dorvatra.models.TPCylinder> CylinderSet
        {
            get
            {
                return (this._CylinderSet);
            }
        }
        public void AddCylinder(
            dorvatra.models.TPCylinder pCylinder
            )
        {
            this._CylinderSet.Add(pCylinder);
        }
    }

    public class TPCylinder
    {
        public Vector3D Axis { get; private set; }
        public Point3D EndPoint { get; private set; }
        public Color CylColor { get; private set; }

        public TPCylinder(
            Vector3D pAxis,
            Point3D pEndPoint,
            Color pColor
            )
        {
            this.Axis = pAxis;
            this.EndPoint = pEndPoint;
            this.CylColor = pColor;
        }
    }

    public class TestCube
    {
        /// <summary>
        /// CubeColor is not assigned by the constructor, so it keeps the default Color value.
        /// </summary>
        public Point3D CentralPoint { get; private set; }
        public Color CubeColor { get; private set; }
        public double Width { get; private set; }
        public double Length { get; private set; }
        public double Height { get; private set; }

        public TestCube(
            Point3D pCentralPoint,
            double pWidth,
            double pLength,
            double pHeight
            )
        {
            this.CentralPoint = pCentralPoint;
            this.Width = pWidth;
            this.Length = pLength;
            this.Height = pHeight;
        }
    }

    public class TestMesh
    {
        public Color MeshColor { get; private set; }
        public ModelSection Section { get; private set; }
        public double Width { get; private set; }
        public double Height { get; private set; }

        private System.Collections.ObjectModel.ObservableCollection<TriangleInfo> _Triangles = new System.Collections.ObjectModel.ObservableCollection<TriangleInfo>();
        public System.Collections.ObjectModel.ObservableCollection<dorvatra.models.TriangleInfo> Triangles
        {
            get
            {
                return (this._Triangles);
            }
        }

        /// <summary>
        /// This constructor leaves Section null and Width and Height at 0.
        /// </summary>
        public TestMesh(
            Color pMeshColor
            )
        {
            this.MeshColor = pMeshColor;
        }

        /// <summary>
        /// This constructor leaves MeshColor at its default Color value.
        /// </summary>
        public TestMesh(
            ModelSection pSection,
            double pWidth,
            double pHeight
            )
        {
            Section = pSection;
            Width = pWidth;
            Height = pHeight;
        }

        public void AddTriangleInfo(
            TriangleInfo pTriangle
            )
        {
            this._Triangles.Add(pTriangle);
        }
    }

    public class TriangleInfo
    {
        public Point3D P1 { get; private set; }
        public Point3D P2 { get; private set; }
        public Point3D P3 { get; private set; }
        /// <summary>
        /// The 2D points are set only by the six-argument constructor; the three-argument one
        /// leaves them at (0,0).
        /// </summary>
        public System.Windows.Point TP1 { get; private set; }
        public System.Windows.Point TP2 { get; private set; }
        public System.Windows.Point TP3 { get; private set; }

        public TriangleInfo(
            Point3D pP1,
            Point3D pP2,
            Point3D pP3,
            System.Windows.Point pTP1,
            System.Windows.Point pTP2,
            System.Windows.Point pTP3
            )
        {
            this.P1 = pP1;
            this.P2 = pP2;
            this.P3 = pP3;
            this.TP1 = pTP1;
            this.TP2 = pTP2;
            this.TP3 = pTP3;
        }

        public TriangleInfo(
            Point3D pP1,
            Point3D pP2,
            Point3D pP3
            )
        {
            this.P1 = pP1;
            this.P2 = pP2;
            this.P3 = pP3;
        }
    }

    public class CubePack
    {
        /// <summary>
        /// One colour for the whole pack; the pack does not set the CubeColor of the cubes it
        /// holds.
        /// </summary>
        public Color color { get; private set; }

        public CubePack(Color pColor)
        {
            this.color = pColor;
        }

        private System.Collections.ObjectModel.ObservableCollection<TestCube> _Cubes = new System.Collections.ObjectModel.ObservableCollection<TestCube>();
        public System.Collections.ObjectModel.ObservableCollection<dorvatra.models.TestCube> Cubes
        {
            get
            {
                return (this._Cubes);
            }
        }
        public void AddCube(
            TestCube pcube)
        {
            this._Cubes.Add(pcube);
        }
    }
}
