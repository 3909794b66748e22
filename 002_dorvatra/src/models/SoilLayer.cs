/*
 * Describes one soil layer of a slope drawing: outline, centre, colour, water and calculation
 * flags, and a list of named soil values. SlopeValueType holds one such value with its mnemo. Both
 * classes have Clone methods; the value list is copied entry by entry.
 */
using System.Collections.Generic;
using System.Windows;
using Color = System.Drawing.Color;

namespace dorvatra.models
{
    public class SoilLayer //для слоев грунта
    {
        public int id { get; set; }
        public Point center { get; set; }
        public List<Point> points { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public bool water { get; set; }
        public bool iscalc { get; set; }
        public Color color { get; set; }
        public List<SlopeValueType> values { get; set; }
        public double value { get; set; }
        public string soil { get; set; }

        public SoilLayer() { id = 0; center = new Point(); points = new List<Point>(); water = false; iscalc = true; values = new List<SlopeValueType>(); color = new Color(); value = 0.0; X = 0.0; Y = 0.0; soil = ""; }

        /// <summary>
        /// X and Y are not copied, so they stay 0 in the copy.
        /// </summary>
        public SoilLayer Clone()
        {
            SoilLayer Res = new SoilLayer();
            Res.id = this.id;
            Res.center = this.center;
            // The points list is shared, so editing the outline of one layer changes both.
            Res.points = this.points;
            Res.water = this.water;
            Res.iscalc = this.iscalc;
            Res.color = this.color;
            if (this.values.Count > 0)
            {
                foreach (SlopeValueType SVT in this.values)
                {
                    Res.values.Add(SVT.Clone());
                }
            }
            Res.value = this.value;
            Res.soil = this.soil;
            return Res;
        }
    }

    /// <summary>
    /// One named soil value with its mnemo; Clone copies all four fields into a new object.
    /// </summary>
    public class SlopeValueType
    {//for fieldname
        public int id { get; set; }
        public string name { get; set; }
        public string mnemo { get; set; }
        public double value { get; set; }
        public SlopeValueType() { id = 0; name = ""; mnemo = ""; value = 0.0; }

        public SlopeValueType Clone()
        {
            SlopeValueType SVT = new SlopeValueType();
            SVT.id = this.id;
            SVT.name = this.name;
            SVT.mnemo = this.mnemo;
            SVT.value = this.value;
            return SVT;
        }
    }
}
