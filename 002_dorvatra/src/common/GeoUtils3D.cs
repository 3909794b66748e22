using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using dorvatra.models;

namespace dorvatra.common
{
    /// <summary>
    /// Helpers for the 3D model views: 2D overlays drawn on a canvas laid over a Viewport3D.
    /// </summary>
    public static class GeoUtils3D
    {
        /// <summary>
        /// Tag of the elements ShowAxis puts on the canvas, so a redraw removes only them.
        /// </summary>
        private const string AxisTag = "GeoUtils3D.Axis";

        /// <summary>
        /// Draws the X, Y and Z axes of the model box (0..Width, 0..Length, 0..Depth in model
        /// units) with metre ticks and captions on the canvas over the viewport, projected through
        /// the viewport camera; Z is labelled with the elevation (VisData.NullPointZ + z). With
        /// pShowTPNames the test place names are written above their columns. Earlier axes are
        /// removed first, so the call can follow every camera move.
        /// </summary>
        public static void ShowAxis(Canvas pCanvas, Viewport3D pViewport, GeoVisualization pVis, bool pShowTPNames)
        {
            if (pCanvas == null || pViewport == null)
                return;

            foreach (UIElement el in pCanvas.Children.OfType<FrameworkElement>().Where(x => AxisTag.Equals(x.Tag)).ToList())
                pCanvas.Children.Remove(el);

            if (pVis == null || pViewport.Camera == null || pViewport.ActualWidth <= 0 || pViewport.ActualHeight <= 0)
                return;

            double w = pVis.Width;
            double l = pVis.Length;
            double d = pVis.Depth;
            string unit = App.Dict.GetValue("UNT_M", "m", false).ToString();

            double z0 = pVis.VisData != null ? pVis.VisData.NullPointZ : 0;

            DrawAxis(pCanvas, pViewport, new Point3D(0, 0, 0), new Vector3D(1, 0, 0), w, new Vector3D(0, -1, 0), 0,
                App.Dict.GetValue("LBL_XAXIS", "X", false).ToString() + ", " + unit);
            DrawAxis(pCanvas, pViewport, new Point3D(0, 0, 0), new Vector3D(0, 1, 0), l, new Vector3D(-1, 0, 0), 0,
                App.Dict.GetValue("LBL_Y", "Y", false).ToString() + ", " + unit);
            DrawAxis(pCanvas, pViewport, new Point3D(0, 0, 0), new Vector3D(0, 0, 1), d, new Vector3D(-1, -1, 0), z0,
                App.Dict.GetValue("LBL_ZAXIS", "Z", false).ToString() + ", " + unit);

            if (pShowTPNames && pVis.VisData != null && pVis.VisData.TestPlaces != null)
            {
                foreach (TestPlace tp in pVis.VisData.TestPlaces)
                {
                    Point3D top = pVis.VisData.ConvertCoordinates(new Point3D(tp.x, tp.y, tp.z));
                    Point? p = Project(pCanvas, pViewport, top);
                    if (p == null)
                        continue;
                    TextBlock tb = new TextBlock
                    {
                        Text = tp.nm,
                        Tag = AxisTag,
                        FontWeight = FontWeights.Bold,
                        Background = new SolidColorBrush(Color.FromArgb(160, 255, 255, 255))
                    };
                    tb.SetValue(Canvas.LeftProperty, p.Value.X + 3);
                    tb.SetValue(Canvas.TopProperty, p.Value.Y - 18);
                    tb.SetValue(Panel.ZIndexProperty, 12);
                    pCanvas.Children.Add(tb);
                }
            }
        }

        /// <summary>
        /// One axis from pStart along pDir, pLength long: the line, ticks at round values of
        /// pLabelBase + distance from pStart (labelled with that value) and the caption past its
        /// end. pTickDir gives the side the ticks point to.
        /// </summary>
        private static void DrawAxis(Canvas pCanvas, Viewport3D pViewport, Point3D pStart, Vector3D pDir, double pLength, Vector3D pTickDir, double pLabelBase, string pCaption)
        {
            if (pLength <= 0)
                return;

            Point? p0 = Project(pCanvas, pViewport, pStart);
            Point? p1 = Project(pCanvas, pViewport, pStart + pDir * pLength);
            if (p0 == null || p1 == null)
                return;
            pCanvas.Children.Add(MakeLine(p0.Value, p1.Value, 1.5));

            double step = NiceStep(pLength / 5);
            double tickLen = pLength / 50;
            // The first tick is the first multiple of step at or after pLabelBase.
            double first = Math.Ceiling(pLabelBase / step - 1e-9) * step - pLabelBase;
            for (double s = first; s <= pLength + step / 1000; s += step)
            {
                Point3D at = pStart + pDir * s;
                Point? t0 = Project(pCanvas, pViewport, at);
                Point? t1 = Project(pCanvas, pViewport, at + pTickDir * tickLen);
                if (t0 == null || t1 == null)
                    continue;
                pCanvas.Children.Add(MakeLine(t0.Value, t1.Value, 1));

                Vector off = t1.Value - t0.Value;
                TextBlock tb = new TextBlock { Text = Math.Round(pLabelBase + s, 2).ToString(), Tag = AxisTag, FontSize = 11 };
                tb.SetValue(Canvas.LeftProperty, t1.Value.X + off.X * 0.5 - 6);
                tb.SetValue(Canvas.TopProperty, t1.Value.Y + off.Y * 0.5 - 8);
                tb.SetValue(Panel.ZIndexProperty, 12);
                pCanvas.Children.Add(tb);
            }

            Point? pc = Project(pCanvas, pViewport, pStart + pDir * (pLength * 1.08));
            if (pc != null)
            {
                TextBlock cap = new TextBlock { Text = pCaption, Tag = AxisTag, FontWeight = FontWeights.Bold };
                cap.SetValue(Canvas.LeftProperty, pc.Value.X - 10);
                cap.SetValue(Canvas.TopProperty, pc.Value.Y - 8);
                cap.SetValue(Panel.ZIndexProperty, 12);
                pCanvas.Children.Add(cap);
            }
        }

        private static Line MakeLine(Point p1, Point p2, double pThickness)
        {
            Line ln = new Line
            {
                X1 = p1.X,
                Y1 = p1.Y,
                X2 = p2.X,
                Y2 = p2.Y,
                Stroke = Brushes.Black,
                StrokeThickness = pThickness,
                Tag = AxisTag
            };
            ln.SetValue(Panel.ZIndexProperty, 11);
            return ln;
        }

        /// <summary>
        /// 1, 2 or 5 times a power of ten, the nearest at or above pRaw.
        /// </summary>
        private static double NiceStep(double pRaw)
        {
            if (pRaw <= 0 || double.IsNaN(pRaw) || double.IsInfinity(pRaw))
                return 1;
            double mag = Math.Pow(10, Math.Floor(Math.Log10(pRaw)));
            double f = pRaw / mag;
            if (f <= 1) return mag;
            if (f <= 2) return 2 * mag;
            if (f <= 5) return 5 * mag;
            return 10 * mag;
        }

        /// <summary>
        /// Canvas position of a scene point as the viewport camera shows it (perspective or
        /// orthographic camera); null for a point behind the camera.
        /// </summary>
        private static Point? Project(Canvas pCanvas, Viewport3D pViewport, Point3D pPoint)
        {
            ProjectionCamera cam = pViewport.Camera as ProjectionCamera;
            if (cam == null)
                return null;

            Point3D pos = cam.Position;
            Vector3D look = cam.LookDirection;
            Vector3D up = cam.UpDirection;
            if (cam.Transform != null && !cam.Transform.Value.IsIdentity)
            {
                Matrix3D m = cam.Transform.Value;
                pos = m.Transform(pos);
                look = m.Transform(look);
                up = m.Transform(up);
            }
            if (look.Length == 0)
                return null;

            // Camera frame: zc points back from the view direction, xc to the right, yc up.
            Vector3D zc = -look;
            zc.Normalize();
            Vector3D xc = Vector3D.CrossProduct(up, zc);
            if (xc.Length == 0)
                return null;
            xc.Normalize();
            Vector3D yc = Vector3D.CrossProduct(zc, xc);

            Vector3D v = pPoint - pos;
            double cx = Vector3D.DotProduct(v, xc);
            double cy = Vector3D.DotProduct(v, yc);
            double cz = Vector3D.DotProduct(v, zc);

            double vw = pViewport.ActualWidth;
            double vh = pViewport.ActualHeight;
            double scale;
            PerspectiveCamera pc = cam as PerspectiveCamera;
            if (pc != null)
            {
                if (cz >= -1e-9)
                    return null;
                // The field of view of a WPF camera is horizontal; pixels are square.
                scale = (vw / 2) / (-cz * Math.Tan(pc.FieldOfView * Math.PI / 360));
            }
            else
            {
                OrthographicCamera oc = cam as OrthographicCamera;
                if (oc == null || oc.Width <= 0)
                    return null;
                scale = vw / oc.Width;
            }

            Point sp = new Point(vw / 2 + cx * scale, vh / 2 - cy * scale);
            try
            {
                return pViewport.TranslatePoint(sp, pCanvas);
            }
            catch (InvalidOperationException)
            {
                // Not in one visual tree: the canvas is taken to cover the viewport exactly.
                return sp;
            }
        }
    }
}
