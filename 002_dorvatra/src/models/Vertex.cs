/*
 * A plan point that is both a WPF shape and an MIConvexHull vertex. It draws as a small circle at
 * Position, and the same Position array feeds the hull library. Extra fields carry an earlier
 * position, a value and a number for callers.
 */
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Ink;
using MIConvexHull;


namespace dorvatra.models
{
    public class Vertex : Shape, MIConvexHull.IVertex
    {
        /// <summary>
        /// A circle of radius 1.5 centred on Position. Position must be set before the shape is
        /// measured or drawn.
        /// </summary>
        protected override Geometry DefiningGeometry => new EllipseGeometry()
        {
            Center = new Point(this.Position[0], this.Position[1]),
            RadiusX = 1.5,
            RadiusY = 1.5
        };

        public Vertex(Brush fill = null)
        {

            // Fill defaults to red when no brush is given.
            this.Fill = fill ?? Brushes.Red;
        }

        public Vertex(double x, double y, Point pOldPosition, double pvalue, Brush fill = null, int pnum = 0) : this(fill)
        {
            this.Position = new double[] { x, y };
            this.OldPosition = pOldPosition;
            this.Value = pvalue;
            this.Num = pnum;
        }

        /// <summary>
        /// This constructor does not chain to the brush constructor, so Fill is left unset. It is
        /// the one PlanSurface uses, with the elevation stored in Value.
        /// </summary>
        public Vertex(double x, double y, double pvalue)
        {
            this.Position = new double[] { x, y };
            this.Value = pvalue;

        }

        public Point ToPoint()
        {
            return new Point(this.Position[0], this.Position[1]);
        }
        #region Implementation of IVertex

        /// <summary>
        /// Plan coordinates as [x, y], read by both the drawing geometry and MIConvexHull.
        /// </summary>
        public double[] Position { get; set; }

        public Point OldPosition { get; private set; } = new Point();

        public double Value { get; private set; } = 0.0;

        public int Num { get; private set; } = 0;
        #endregion
    }
}
