using System.Drawing;
using ZedGraph;
using System.Windows;

namespace dorvatra.common
{
    //==========================================================================
    #region Столбик на графике (вертикальный)
    /// <summary>
    /// Столбик на графике (вертикальный)
    /// </summary>
    public class VerticalBar
    {
        /// <summary>
        /// Координата X левой стороны
        /// </summary>
        public double x1;
        /// <summary>
        /// Координата X правой стороны
        /// </summary>
        public double x2;
        /// <summary>
        /// Координата Y от какого значения рисовать (если не задано, то с нижней границы графика)
        /// </summary>
        public double? y1;
        /// <summary>
        /// Координата Y до какого значения рисовать (если не задано, то до верхней планки графика)
        /// </summary>
        public double? y2;
        /// <summary>
        /// Цвет заливки
        /// </summary>
        public System.Drawing.Color fillColor;
        /// <summary>
        /// Создает столбик на графике
        /// </summary>
        /// <param name="pColor">Цвет заливки столбика</param>
        /// <param name="px1">Координата X левой стороны</param>
        /// <param name="px2">Координата X правой стороны</param>
        /// <param name="py1">Координата Y нижней стороны (если не задано, то от нижней границы графика)</param>
        /// <param name="py2">Координата Y верхней стороны (если не задано, то до верхней планки графика)</param>
        public VerticalBar(System.Drawing.Color pColor, double px1, double px2, double? py1 = null, double? py2 = null)
        {
            this.x1 = px1;
            this.x2 = px2;
            this.y1 = py1;
            this.y2 = py2;
            this.fillColor = pColor;
        }
        /// <summary>
        /// Создание столбика на графике
        /// </summary>
        /// <param name="pane">график</param>
        public void CreateBar(GraphPane pane)
        {
            // The outline is five points: x1,y1 → x1,y2 → x2,y2 → x2,y1 → back to x1,y1, so the
            // filled polygon is closed. For example, x1=2, x2=4 with defaults on a 0..100 axis
            // gives the corners (2,0),(2,100),(4,100),(4,0),(2,0).
            PointPairList list1 = new PointPairList();
            // A null bound is replaced by the axis limit at the moment of drawing and stored back
            // into the field. A later call therefore reuses the old limits even if the axis scale
            // has changed since.
            if (this.y1 == null) this.y1 = pane.YAxis.Scale.Min; //---по умолчанию с нижней границы графика
            if (this.y2 == null) this.y2 = pane.YAxis.Scale.Max; //---по умолчанию до верхней планки графика
            list1.Add(this.x1, this.y1.Value);
            list1.Add(this.x1, this.y2.Value);
            list1.Add(this.x2, this.y2.Value);
            list1.Add(this.x2, this.y1.Value);
            list1.Add(this.x1, this.y1.Value);
            // The empty label keeps the bar out of the legend. SymbolType.None draws only the
            // outline, with no markers at the corners.
            LineItem myCurve1 = pane.AddCurve("", list1, this.fillColor, SymbolType.None);
            // The line fill paints the area enclosed by the curve in the same colour as its
            // outline.
            myCurve1.Line.Fill = new Fill(this.fillColor);
        }
    }
    #endregion
    //==========================================================================
    #region Столбик на графике (радиальный)
    /// <summary>
    /// Столбик на графике (радиальный)
    /// </summary>
    public class RadialBar
    {
        /// <summary>
        /// Координата X центра
        /// </summary>
        public double x1;
        /// <summary>
        /// Координата Y центра
        /// </summary>
        public double x2;
        /// <summary>
        /// Ширина радиального бара
        /// </summary>
        public double R;
        /// <summary>
        /// Цвет заливки
        /// </summary>
        public System.Drawing.Color fillColor;
        /// <summary>
        /// Создает радиальный бар на графике
        /// </summary>
        /// <param name="pColor">Цвет заливки бара</param>
        /// <param name="px1">Координата X центра</param>
        /// <param name="px2">Координата Y центра</param>
        /// <param name="pR">Ширина радиального бара</param>
        public RadialBar(System.Drawing.Color pColor, double px1, double px2, double pR)
        {
            this.x1 = px1;
            this.x2 = px2;
            this.R = pR;
            this.fillColor = pColor;
        }
        /// <summary>
        /// Создание радиального бара на графике
        /// </summary>
        /// <param name="pane">график</param>
        public void CreateBar(GraphPane pane)
        {
            PointPairList list1 = new PointPairList();
            // The loop includes both i=0 and i=360, giving 361 points. The last point returns to
            // the first, so the filled circle is closed.
            for (int i = 0; i <= 360; i++)
            {
                // Each point is the centre shifted by Chart.Fx and Chart.Fy for the step i and
                // radius R.
                list1.Add(this.x1 + Chart.Fx(i, this.R), this.x2 + Chart.Fy(i, this.R));
            }
            LineItem myCurve1 = pane.AddCurve("", list1, this.fillColor, SymbolType.None);
            // Unlike VerticalBar, this curve is plotted against the Y2 axis. The centre's second
            // coordinate must therefore be in Y2 units.
            myCurve1.IsY2Axis = true;
            myCurve1.Line.Fill = new Fill(this.fillColor);
        }
    }
    #endregion
}
