using dorvatra.models;
using System.Windows;

namespace dorvatra.common
{
    public class Triangle : GeoPolygon
    {
        public Triangle(Point p0, Point p1, Point p2)
        {
            // Vertices are stored in the given order as the polygon's Points.
            Points = new Point[] { p0, p1, p2 };
        }
    }
}
