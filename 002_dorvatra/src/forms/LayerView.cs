/*
 * Wraps one TPIGEItem depth interval with its brush and color, so a view can draw it as a band
 * scaled from depth units.
 */
using System.Windows.Media;
using dorvatra.models;

namespace dorvatra.forms
{
    public class LayerView
    {
        public TPIGEItem IgeItem { get; set; }
        public Brush Color { get; set; }
        public System.Windows.Media.Color BrushColor { get; set; }
        /// <summary>
        /// Recomputed on every read: StartH 2, EndH 5 and Scale 10 give 30. The parameterless
        /// constructor leaves Scale at 0, so the thickness is 0.
        /// </summary>
        public double LayerThickness => (EndH - StartH) * Scale;
        public double StartH { get; set; }
        public double EndH { get; set; }
        public double Scale { get; set; }
        public string ColorStr => DBUtil.Helper.getColorStr(BrushColor);

        public LayerView(TPIGEItem pigeItem, double pscale)
        {
            StartH = pigeItem.DepthFrom;
            EndH = pigeItem.DepthTo;
            Scale = pscale;
            BrushColor = pigeItem.IGEColor;
            Color = pigeItem.IGEBrush;
            IgeItem = pigeItem;
        }

        public LayerView()
        {
        }
    }
}
