/*
 * Draws one filled rectangular band on a ZedGraph pane from y1 to y2 and from x1 to x2, with an
 * optional label. A constructor sets the bounds and colours, then CreateBar adds the label and the
 * outline curve to the pane.
 */
using System;
using System.Drawing;
using ZedGraph;

namespace dorvatra.common
{
    public class HorizontalBar
    {
        private int labelsXfontSize = 10;
        private int labelsYfontSize = 10;

        public double y1;
        public double y2;
        /// <summary>
        /// If null, CreateBar uses the pane's X scale Min or Max instead.
        /// </summary>
        public double? x1;
        public double? x2;

        public System.Drawing.Color fillColor;
        public Color frameColor;
        public string text;

        public HorizontalBar(Color pColor, string ptext, double py1, double py2, double px1, double px2, Color pFrameColor)
        {
            y1 = py1; y2 = py2; x1 = px1; x2 = px2; text = ptext; fillColor = pColor; frameColor = pFrameColor;
            // A white frame colour means no distinct frame, so the outline takes the fill colour.
            if (frameColor == Color.White) { frameColor = fillColor; }
        }
        /// <summary>
        /// Offsets both x bounds by right; for example, px1 = 1, px2 = 2 and right = 10 give x1 =
        /// 11 and x2 = 12.
        /// </summary>
        public HorizontalBar(Color pColor, string ptext, double py1, double py2, double px1, double px2, Color pFrameColor, double right)
        {
            y1 = py1; y2 = py2; x1 = right + px1; x2 = right + px2; text = ptext; fillColor = pColor; frameColor = pFrameColor;
            if (frameColor == Color.White) { frameColor = fillColor; }
        }
        public void CreateBar(GraphPane pane)
        {
            pane.XAxis.Title.Text = " ";
            pane.XAxis.Scale.FontSpec.Size = labelsXfontSize;
            pane.YAxis.Scale.FontSpec.Size = labelsYfontSize;                                         // Задать параметры формирования колонки

            PointPairList points = new PointPairList();
            if (!x1.HasValue) { x1 = pane.XAxis.Scale.Min; }
            if (!x2.HasValue) { x2 = pane.XAxis.Scale.Max; }
            // Five points trace the four corners and return to the start, so the outline closes.
            points.Add(x1.Value, y1); // Добавить точки для построения массива колонки
            points.Add(x2.Value, y1);
            points.Add(x2.Value, y2);
            points.Add(x1.Value, y2);
            points.Add(x1.Value, y1);
            // Only bars taller than 0.09 in y get a label; for example, y1 = 1.0 and y2 = 1.05 get
            // none.
            if (text.Length > 0 && Math.Abs(y2 - y1) > 0.09)
            {
                if (text == "Песок") { text = "Песокк"; }
                TextObj textlabel = new TextObj(text, 3.7, (y2 + y1) / 2);
                textlabel.Location.AlignH = AlignH.Left;
                textlabel.FontSpec.Border.IsVisible = false;
                textlabel.FontSpec.FontColor = Color.Black;
                textlabel.FontSpec.Size = 10;
                textlabel.FontSpec.Fill = new Fill(Color.Transparent);
                pane.GraphObjList.Add(textlabel);
            }
            // Adds the outline as a width-2 curve in frameColor, filled with fillColor.
            LineItem Curve = pane.AddCurve("", points, frameColor, SymbolType.None);
            Curve.Line.Width = 2.0F;
            Curve.Line.Fill = new Fill(fillColor);
        }
    }
}
