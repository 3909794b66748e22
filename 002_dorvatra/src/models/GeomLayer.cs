/*
 * Holds one soil polygon for the stability calculation: strength values, unit weight, area,
 * weight, outline points and centre.
 */
using System.Collections.Generic;
using System.Windows;

namespace dorvatra.models
{
    public class GeomLayer //классы слоев для рассчета устойчивогости
    {
        public int id { get; set; }
        public double phi { get; set; }
        public double ci { get; set; }
        public double yi { get; set; }
        public double area { get; set; }
        public double wi { get; set; }
        public Point center { get; set; }
        public List<Point> points { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public string soil { get; set; }

        /// <summary>
        /// Every property gets a zero, empty or new value, so none starts as null.
        /// </summary>
        public GeomLayer() { id = 0; phi = 0.0; ci = 0.0; yi = 0.0; area = 0.0; wi = 0.0; center = new Point(); points = new List<Point>(); X = 0.0; Y = 0.0; soil = ""; }
    }
}
