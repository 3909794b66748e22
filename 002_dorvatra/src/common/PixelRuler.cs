using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace dorvatra.common
{
    /// <summary>
    /// Ruler beside a zoomable view. It is vertical when it is taller than wide, otherwise
    /// horizontal. StartValue is the value at the ruler's origin (left end, or top end of a
    /// vertical ruler) in units of 1/Divider of a plan metre, as ZoomBorder and
    /// GeometrizationView_Form compute it; one screen pixel is App.RasterRes / Zoom metres.
    /// Horizontal values grow to the right, vertical values fall downwards (plan Y points up).
    /// </summary>
    public class PixelRuler : FrameworkElement
    {
        /// <summary>
        /// Minimum distance in screen pixels between two labelled ticks.
        /// </summary>
        private const double MinLabelSpacing = 60;

        public static readonly DependencyProperty StartValueProperty = DependencyProperty.Register(
            "StartValue", typeof(double), typeof(PixelRuler),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(
            "Zoom", typeof(double), typeof(PixelRuler),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty DividerProperty = DependencyProperty.Register(
            "Divider", typeof(double), typeof(PixelRuler),
            new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Value at the ruler's origin, in 1/Divider metres (callers round it to tens).
        /// </summary>
        public double StartValue
        {
            get { return (double)GetValue(StartValueProperty); }
            set { SetValue(StartValueProperty, value); }
        }

        /// <summary>
        /// Scale of the view the ruler measures (screen pixels per canvas pixel).
        /// </summary>
        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        /// <summary>
        /// Number of StartValue units in one shown unit (metre). The default 100 lets callers
        /// that round StartValue to tens place the origin to 0.1 m.
        /// </summary>
        public double Divider
        {
            get { return (double)GetValue(DividerProperty); }
            set { SetValue(DividerProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            double w = RenderSize.Width;
            double h = RenderSize.Height;
            if (w <= 0 || h <= 0)
                return;

            bool vertical = h > w;
            double length = vertical ? h : w;
            double thickness = vertical ? w : h;

            dc.PushClip(new RectangleGeometry(new Rect(0, 0, w, h)));
            dc.DrawRectangle(SystemColors.ControlBrush, null, new Rect(0, 0, w, h));

            Pen pen = new Pen(SystemColors.ControlDarkDarkBrush, 1);
            pen.Freeze();

            // Edge line on the side that faces the measured view.
            if (vertical)
                dc.DrawLine(pen, new Point(w - 0.5, 0), new Point(w - 0.5, h));
            else
                dc.DrawLine(pen, new Point(0, h - 0.5), new Point(w, h - 0.5));

            double res = App.RasterRes > 0 ? App.RasterRes : 1;
            double zoom = Zoom > 0 ? Zoom : 1;
            double divider = Divider != 0 ? Divider : 1;
            // Metres per screen pixel and the value at the origin in metres.
            double unitPerPx = res / zoom;
            double start = StartValue / divider;

            double step = GetStep(unitPerPx * MinLabelSpacing);
            double mantissa = Math.Round(step / Math.Pow(10, Math.Floor(Math.Log10(step))));
            int subdiv = mantissa == 2 ? 4 : 5;
            double minor = step / subdiv;
            int decimals = Math.Max(0, (int)-Math.Floor(Math.Log10(step)));

            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            Typeface face = new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            double fontSize = Math.Max(8, Math.Min(11, thickness * 0.45));

            // Values shown along the ruler: from start upwards (horizontal) or downwards (vertical).
            double valueEnd = vertical ? start - length * unitPerPx : start + length * unitPerPx;
            double vMin = Math.Min(start, valueEnd);
            double vMax = Math.Max(start, valueEnd);

            long first = (long)Math.Floor(vMin / minor);
            long last = (long)Math.Ceiling(vMax / minor);
            for (long i = first; i <= last; i++)
            {
                double v = i * minor;
                double pos = vertical ? (start - v) / unitPerPx : (v - start) / unitPerPx;
                if (pos < 0 || pos > length)
                    continue;

                bool major = i % subdiv == 0;
                bool middle = !major && subdiv % 2 == 0 && i % (subdiv / 2) == 0;
                double tick = thickness * (major ? 0.5 : (middle ? 0.35 : 0.2));
                double p = Math.Floor(pos) + 0.5;

                if (vertical)
                    dc.DrawLine(pen, new Point(w - tick, p), new Point(w, p));
                else
                    dc.DrawLine(pen, new Point(p, h - tick), new Point(p, h));

                if (major)
                {
                    double shown = Math.Round(v, decimals);
                    if (shown == 0)
                        shown = 0;
                    FormattedText text = new FormattedText(shown.ToString("F" + decimals, CultureInfo.CurrentCulture),
                        CultureInfo.CurrentCulture, FlowDirection.LeftToRight, face, fontSize,
                        SystemColors.ControlTextBrush, pixelsPerDip);

                    if (vertical)
                    {
                        // Text runs bottom-to-top, just above the tick, along the left edge.
                        dc.PushTransform(new RotateTransform(-90, 1, p - 2));
                        dc.DrawText(text, new Point(1, p - 2));
                        dc.Pop();
                    }
                    else
                    {
                        dc.DrawText(text, new Point(p + 2, 1));
                    }
                }
            }

            dc.Pop();
        }

        /// <summary>
        /// Smallest step of the form 1, 2 or 5 times a power of ten that is not below minStep.
        /// For example 0.37 gives 0.5 and 130 gives 200.
        /// </summary>
        private static double GetStep(double minStep)
        {
            if (minStep <= 0 || double.IsNaN(minStep) || double.IsInfinity(minStep))
                return 1;
            double pow = Math.Pow(10, Math.Floor(Math.Log10(minStep)));
            foreach (double m in new double[] { 1, 2, 5, 10 })
            {
                if (m * pow >= minStep * (1 - 1e-9))
                    return m * pow;
            }
            return 10 * pow;
        }
    }
}
