/*
 * Pairs a graph point with its matching section point and a selection flag; the default
 * constructor puts both at (0,0), and no constructor sets Id.
 */
using System.Windows;

namespace dorvatra.models
{
    public class GridPoint
    {
        public int Id { get; set; }
        public Point GraphPoint { get; set; }
        public Point SectionPoint { get; set; }
        public bool IsSelect { get; set; }

        public GridPoint()
        {
            GraphPoint = new Point();
            SectionPoint = new Point();
            IsSelect = false;
        }

        public GridPoint(Point p1, Point p2, bool _select = false)
        {
            GraphPoint = p1;
            SectionPoint = p2;
            IsSelect = _select;
        }
    }
}
