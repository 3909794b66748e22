using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Controls;
using DBUtil;
using dorvatra.models;
using ZedGraph;

namespace dorvatra.common
{
    /// <summary>
    /// One chart (one GraphPane) of a ChartArea, and the static loaders that fill a ChartArea with
    /// the program's charts. A loader reads its data (mostly from a DataGrid filled by
    /// Helper.LoadDataGrid: a value column and a depth column), builds a Chart and adds its pane
    /// through ChartArea.Load. Depth runs down the Y axis; groundwater levels are drawn as
    /// horizontal lines. Charts of one area that plot depth share the same depth range.
    /// </summary>
    public class Chart
    {
        #region Данные графика
        /// <summary>
        /// Curves of the chart; their colours, lines and legend texts come from CreateChart
        /// </summary>
        public List<PointPairList> series = new List<PointPairList>();
        /// <summary>
        /// Chart title
        /// </summary>
        public string title = "";
        /// <summary>
        /// Caption of the X axis
        /// </summary>
        public string xTitle = "";
        /// <summary>
        /// Caption of the Y axis
        /// </summary>
        public string yTitle = "";
        /// <summary>
        /// Groundwater levels (depths) drawn as horizontal lines
        /// </summary>
        public List<double> gwLevels = new List<double>();
        /// <summary>
        /// Horizontal bars (layers of a column)
        /// </summary>
        public List<HorizontalBar> hBars = new List<HorizontalBar>();
        /// <summary>
        /// Vertical bars (histogram columns, zone bands)
        /// </summary>
        public List<VerticalBar> vBars = new List<VerticalBar>();
        /// <summary>
        /// Other objects (lines, labels, boxes) added to the pane as they are
        /// </summary>
        public List<GraphObj> objects = new List<GraphObj>();
        /// <summary>
        /// Fixed axis limits; null leaves the limit automatic
        /// </summary>
        public double? xMin, xMax, yMin, yMax;
        /// <summary>
        /// True when the Y axis is depth: the pane then takes part in the common depth range of
        /// its area
        /// </summary>
        public bool isDepth;
        /// <summary>
        /// Show the scale labels of the X axis
        /// </summary>
        public bool xScaleVisible = true;
        /// <summary>
        /// Show the scale labels of the Y axis
        /// </summary>
        public bool yScaleVisible = true;
        /// <summary>
        /// Show the legend of this pane
        /// </summary>
        public bool legendVisible = false;
        #endregion

        private const float TitleFontSize = 11f;
        private const float AxisTitleFontSize = 10f;
        private const float ScaleFontSize = 9f;
        private const string DepthTag = "depth";

        #region Построение панели
        /// <summary>
        /// Builds the GraphPane of this chart. Curve i takes color[i] and isLine[i] (the last
        /// element is reused when the arrays are shorter; a colour with alpha 0 is black); an
        /// isLine of false or isSimbol draws point markers. legend[i], when given, names curve i
        /// in the legend. ForceScale starts the X axis at 0 (or at the data minimum when that is
        /// negative); yReverse turns the Y axis downward; titleGap, when positive, is the gap under
        /// the title in title heights.
        /// </summary>
        public GraphPane CreateChart(Color[] color, bool[] isLine, bool ForceScale, bool yReverse, string[] legend, float titleGap, bool isSimbol)
        {
            GraphPane pane = new GraphPane();
            pane.Border.IsVisible = false;
            // An empty title still reserves its line, so the chart rectangles of neighbouring
            // panes start at the same height.
            pane.Title.Text = string.IsNullOrEmpty(title) ? " " : title;
            pane.Title.FontSpec.Size = TitleFontSize;
            pane.Title.FontSpec.IsBold = true;
            if (titleGap > 0)
            {
                pane.TitleGap = titleGap;
            }
            pane.XAxis.Title.Text = string.IsNullOrEmpty(xTitle) ? " " : xTitle;
            pane.YAxis.Title.Text = yTitle ?? "";
            pane.XAxis.Title.FontSpec.Size = AxisTitleFontSize;
            pane.YAxis.Title.FontSpec.Size = AxisTitleFontSize;
            pane.XAxis.Scale.FontSpec.Size = ScaleFontSize;
            pane.YAxis.Scale.FontSpec.Size = ScaleFontSize;
            pane.XAxis.Scale.IsVisible = xScaleVisible;
            pane.YAxis.Scale.IsVisible = yScaleVisible;
            pane.XAxis.MajorGrid.IsVisible = true;
            pane.YAxis.MajorGrid.IsVisible = true;
            pane.XAxis.MajorGrid.Color = Color.LightGray;
            pane.YAxis.MajorGrid.Color = Color.LightGray;
            pane.YAxis.Scale.IsReverse = yReverse;
            pane.Legend.IsVisible = legendVisible || (legend != null && legend.Any(l => !string.IsNullOrEmpty(l)));
            pane.Legend.FontSpec.Size = ScaleFontSize;
            pane.Legend.Border.IsVisible = false;

            for (int i = 0; i < series.Count; i++)
            {
                Color c = Pick(color, i, Color.Black);
                if (c.A == 0)
                {
                    c = Color.Black;
                }
                bool line = Pick(isLine, i, true);
                string label = (legend != null && i < legend.Length) ? legend[i] : "";
                bool markers = isSimbol || !line;
                LineItem curve = pane.AddCurve(label, series[i], c, markers ? SymbolType.Circle : SymbolType.None);
                curve.Line.IsVisible = line;
                curve.Line.Width = 1.5f;
                curve.Symbol.Size = 4;
                curve.Symbol.Fill = new Fill(c);
            }

            SetScale(pane, ForceScale);

            // Bars are added after the curves, so the curves are drawn over them.
            foreach (VerticalBar vb in vBars)
            {
                vb.CreateBar(pane);
            }
            foreach (HorizontalBar hb in hBars)
            {
                hb.CreateBar(pane);
            }
            // CreateBar may set the X axis title; the chart's own caption wins.
            pane.XAxis.Title.Text = string.IsNullOrEmpty(xTitle) ? " " : xTitle;

            foreach (double gw in gwLevels)
            {
                LineObj gwLine = new LineObj(Color.Blue, 0, gw, 1, gw);
                gwLine.Location.CoordinateFrame = CoordType.XChartFractionYScale;
                gwLine.Line.Style = DashStyle.Dash;
                gwLine.Line.Width = 2f;
                gwLine.IsClippedToChartRect = true;
                gwLine.ZOrder = ZOrder.A_InFront;
                pane.GraphObjList.Add(gwLine);
            }
            foreach (GraphObj obj in objects)
            {
                pane.GraphObjList.Add(obj);
            }
            if (isDepth)
            {
                pane.Tag = DepthTag;
            }
            return pane;
        }

        /// <summary>
        /// Applies the fixed limits of the chart; with ForceScale the X axis starts at zero.
        /// </summary>
        private void SetScale(GraphPane pane, bool ForceScale)
        {
            if (xMin.HasValue)
            {
                pane.XAxis.Scale.Min = xMin.Value;
            }
            else if (ForceScale)
            {
                double dataMin = DataMin(true);
                pane.XAxis.Scale.Min = (double.IsNaN(dataMin) || dataMin >= 0) ? 0 : dataMin;
            }
            if (xMax.HasValue)
            {
                pane.XAxis.Scale.Max = xMax.Value;
            }
            if (yMin.HasValue)
            {
                pane.YAxis.Scale.Min = yMin.Value;
            }
            else if (isDepth)
            {
                double dataMin = DataMin(false);
                pane.YAxis.Scale.Min = (double.IsNaN(dataMin) || dataMin >= 0) ? 0 : dataMin;
            }
            if (yMax.HasValue)
            {
                pane.YAxis.Scale.Max = yMax.Value;
            }
        }

        /// <summary>
        /// Smallest X (or Y) of all curve points; NaN when there are none.
        /// </summary>
        private double DataMin(bool ofX)
        {
            double min = double.NaN;
            foreach (PointPairList list in series)
            {
                foreach (PointPair p in list)
                {
                    if (p.IsInvalid) continue;
                    double v = ofX ? p.X : p.Y;
                    if (double.IsNaN(min) || v < min) min = v;
                }
            }
            return min;
        }

        /// <summary>
        /// Largest Y of all curve points and bars; 0 when there are none.
        /// </summary>
        public double MaxY()
        {
            double max = 0;
            foreach (PointPairList list in series)
            {
                foreach (PointPair p in list)
                {
                    if (!p.IsInvalid && p.Y > max) max = p.Y;
                }
            }
            foreach (HorizontalBar hb in hBars)
            {
                max = Math.Max(max, Math.Max(hb.y1, hb.y2));
            }
            return max;
        }

        private static T Pick<T>(T[] arr, int i, T def)
        {
            if (arr == null || arr.Length == 0) return def;
            return arr[Math.Min(i, arr.Length - 1)];
        }
        #endregion

        #region Вспомогательные функции
        /// <summary>
        /// X of the point at angle i degrees on a circle of radius R around the origin.
        /// </summary>
        public static double Fx(int i, double R)
        {
            return R * Math.Cos(i * Math.PI / 180.0);
        }

        /// <summary>
        /// Y of the point at angle i degrees on a circle of radius R around the origin.
        /// </summary>
        public static double Fy(int i, double R)
        {
            return R * Math.Sin(i * Math.PI / 180.0);
        }

        /// <summary>
        /// Axis caption of a parameter or characteristic by its short name (paramtypes.nm or
        /// chartypes.nm, any case): "name, unit". The name itself when it is not known.
        /// </summary>
        public static string getXLabel(string mnemo)
        {
            Paramtype pt = FindParam(mnemo);
            if (pt != null)
            {
                return string.IsNullOrEmpty(pt.parunt) ? pt.nm : pt.nm + ", " + pt.parunt;
            }
            Chartype ct = FindChar(mnemo);
            if (ct != null)
            {
                string unit = ct.unitsNm;
                return string.IsNullOrEmpty(unit) ? ct.nm : ct.nm + ", " + unit;
            }
            return mnemo;
        }

        /// <summary>
        /// Chart title of a parameter or characteristic by its short name: its full name. The
        /// name itself when it is not known.
        /// </summary>
        public static string getChartTitle(string mnemo)
        {
            Paramtype pt = FindParam(mnemo);
            if (pt != null)
            {
                return pt.parnm;
            }
            Chartype ct = FindChar(mnemo);
            if (ct != null)
            {
                return ct.charnm;
            }
            return mnemo;
        }

        private static Paramtype FindParam(string mnemo)
        {
            if (App.ParamtypeList == null || string.IsNullOrEmpty(mnemo)) return null;
            return App.ParamtypeList.items.FirstOrDefault(p => string.Equals(p.nm, mnemo, StringComparison.OrdinalIgnoreCase));
        }

        private static Chartype FindChar(string mnemo)
        {
            if (App.ChartypeList == null || string.IsNullOrEmpty(mnemo)) return null;
            return App.ChartypeList.items.FirstOrDefault(c => string.Equals(c.nm, mnemo, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A colour stored as "A|R|G|B"; gray when the text is not of that form.
        /// </summary>
        private static Color ParseColor(string s)
        {
            string[] p = (s ?? "").Split('|');
            byte a, r, g, b;
            if (p.Length == 4 && byte.TryParse(p[0].Trim(), out a) && byte.TryParse(p[1].Trim(), out r) && byte.TryParse(p[2].Trim(), out g) && byte.TryParse(p[3].Trim(), out b))
            {
                return Color.FromArgb(a, r, g, b);
            }
            return Color.Gray;
        }

        /// <summary>
        /// A number from a grid or table cell; null for an empty cell or text that is not a number.
        /// </summary>
        private static double? CellValue(object o)
        {
            if (o == null || o is DBNull) return null;
            if (o is double) return (double)o;
            string s = Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture).Trim();
            if (s == "" || !Helper.isDouble(s)) return null;
            return Helper.getDbl(s);
        }

        /// <summary>
        /// The rows of a grid as points (value of column col, depth from column depthCol). A row
        /// with an empty cell breaks the curve.
        /// </summary>
        private static PointPairList ReadGrid(DataGrid grid, int col, int depthCol)
        {
            PointPairList list = new PointPairList();
            object[] xs = Helper.getDataColumnFromGrid(grid, col);
            object[] ys = Helper.getDataColumnFromGrid(grid, depthCol);
            for (int i = 0; i < Math.Min(xs.Length, ys.Length); i++)
            {
                double? x = CellValue(xs[i]);
                double? y = CellValue(ys[i]);
                if (x.HasValue && y.HasValue)
                    list.Add(x.Value, y.Value);
                else
                    list.Add(PointPair.Missing, PointPair.Missing);
            }
            return list;
        }

        /// <summary>
        /// The index of a grid data column by its name (as in the bound table); -1 when absent.
        /// </summary>
        private static int GridColumn(DataGrid grid, string name)
        {
            DataView dv = grid.ItemsSource as DataView;
            if (dv == null) return -1;
            return dv.Table.Columns.IndexOf(name);
        }

        private static PointPairList ToList(IList<double> x, IList<double> y)
        {
            PointPairList list = new PointPairList();
            if (x == null || y == null) return list;
            for (int i = 0; i < Math.Min(x.Count, y.Count); i++)
            {
                list.Add(x[i], y[i]);
            }
            return list;
        }

        private static Chart NewChart(string xTitle, string yTitle, string title, bool isDepth)
        {
            Chart ch = new Chart();
            ch.xTitle = xTitle ?? "";
            ch.yTitle = yTitle ?? "";
            ch.title = title ?? "";
            ch.isDepth = isDepth;
            return ch;
        }

        private static void AddLevels(Chart ch, List<double> gw)
        {
            if (gw != null)
            {
                ch.gwLevels.AddRange(gw);
            }
        }

        /// <summary>
        /// A vertical reference line at x across the whole height of the chart.
        /// </summary>
        private static LineObj VerticalLine(double x, Color color, DashStyle style)
        {
            LineObj line = new LineObj(color, x, 0, x, 1);
            line.Location.CoordinateFrame = CoordType.XScaleYChartFraction;
            line.Line.Style = style;
            line.Line.Width = 1.5f;
            line.IsClippedToChartRect = true;
            return line;
        }

        /// <summary>
        /// A horizontal reference line at y across the whole width of the chart.
        /// </summary>
        private static LineObj HorizontalLine(double y, Color color, DashStyle style)
        {
            LineObj line = new LineObj(color, 0, y, 1, y);
            line.Location.CoordinateFrame = CoordType.XChartFractionYScale;
            line.Line.Style = style;
            line.Line.Width = 1.5f;
            line.IsClippedToChartRect = true;
            return line;
        }

        private static TextObj Label(string text, double x, double y, CoordType frame, AlignH alignH, AlignV alignV, float size = 8f)
        {
            TextObj t = new TextObj(text, x, y, frame, alignH, alignV);
            t.FontSpec.Size = size;
            t.FontSpec.Border.IsVisible = false;
            t.FontSpec.Fill = new Fill(Color.Transparent);
            t.FontSpec.FontColor = Color.Black;
            t.IsClippedToChartRect = true;
            return t;
        }

        /// <summary>
        /// Adds the chart to the area as a new pane, then gives every depth pane of the area the
        /// same depth range (from the top of the shallowest to the bottom of the deepest).
        /// </summary>
        private static void Add(ChartArea area, Chart ch, Color[] colors, bool[] isLine, bool forceScale, bool yReverse,
            string[] legend = null, float titleGap = 0, bool isSimbol = false)
        {
            area.Load(new Chart[] { ch }, colors, isLine, forceScale, yReverse, legend, titleGap, isSimbol);
            AlignDepth(area);
        }

        private static void AlignDepth(ChartArea area)
        {
            List<GraphPane> panes = area.plist.Where(p => DepthTag.Equals(p.Tag)).ToList();
            if (panes.Count < 2)
            {
                return;
            }
            area.zgc.AxisChange();
            double min = panes.Min(p => p.YAxis.Scale.Min);
            double max = panes.Max(p => p.YAxis.Scale.Max);
            foreach (GraphPane p in panes)
            {
                p.YAxis.Scale.Min = min;
                p.YAxis.Scale.Max = max;
            }
            area.zgc.AxisChange();
            area.zgc.Invalidate();
        }
        #endregion

        #region Графики по таблице (глубина - значение)
        /// <summary>
        /// A log: the values of grid column col against the depths of column depthCol, with the
        /// groundwater levels. titleGap aligns the panes of one page; refLine, when not 0, draws a
        /// dashed red vertical line at that value (e.g. the safety factor 1); forceScale starts
        /// the value axis at 0.
        /// </summary>
        public static void LoadChart(ChartArea area, DataGrid grid, int col, int depthCol, string xLabel, string yLabel, string title, Color color,
            List<double> gw = null, float titleGap = 0, double refLine = 0, bool forceScale = false)
        {
            Chart ch = NewChart(xLabel, yLabel, title, true);
            ch.series.Add(ReadGrid(grid, col, depthCol));
            AddLevels(ch, gw);
            if (refLine != 0)
            {
                ch.objects.Add(VerticalLine(refLine, Color.Red, DashStyle.Dash));
            }
            Add(area, ch, new[] { color }, new[] { true }, forceScale, true, null, titleGap);
        }

        /// <summary>
        /// The Ic log over the soil behaviour type zones of Robertson (1990): coloured bands at
        /// the Ic limits 1.31, 2.05, 2.6, 2.95 and 3.6, the Ic axis from 1 to 4.
        /// </summary>
        public static void LoadChartSBTI(ChartArea area, DataGrid grid, int col, int depthCol, string xLabel, string yLabel, string title, Color color,
            List<double> gw = null)
        {
            Chart ch = NewChart(xLabel, yLabel, title, true);
            PointPairList list = ReadGrid(grid, col, depthCol);
            ch.series.Add(list);
            AddLevels(ch, gw);
            ch.xMin = 1;
            ch.xMax = 4;
            double bottom = Math.Max(ch.MaxY(), 1);
            double[] limits = { 1, 1.31, 2.05, 2.6, 2.95, 3.6, 4 };
            Color[] zones =
            {
                Color.FromArgb(255, 230, 200),  // 7: gravelly sand to dense sand
                Color.FromArgb(255, 245, 180),  // 6: sands
                Color.FromArgb(230, 245, 190),  // 5: sand mixtures
                Color.FromArgb(200, 235, 220),  // 4: silt mixtures
                Color.FromArgb(200, 220, 245),  // 3: clays
                Color.FromArgb(220, 210, 235)   // 2: organic soils
            };
            for (int i = 0; i < zones.Length; i++)
            {
                ch.vBars.Add(new VerticalBar(zones[i], limits[i], limits[i + 1], 0, bottom));
            }
            Add(area, ch, new[] { color }, new[] { true }, false, true);
        }

        /// <summary>
        /// A computed characteristic log (grid column col against depth) with the laboratory
        /// samples of the same characteristic as points in their own colours.
        /// </summary>
        public static void LoadChartSample(ChartArea area, DataGrid grid, int col, int depthCol, string xLabel, string yLabel, string title, Color color,
            IEnumerable<dorvatra.models.Sample> samples)
        {
            Chart ch = NewChart(xLabel, yLabel, title, true);
            ch.series.Add(ReadGrid(grid, col, depthCol));
            List<Color> colors = new List<Color> { color };
            List<bool> lines = new List<bool> { true };
            if (samples != null)
            {
                foreach (dorvatra.models.Sample s in samples)
                {
                    ch.series.Add(ToList(s.chars, s.depths));
                    colors.Add(s.sclr);
                    lines.Add(false);
                }
            }
            Add(area, ch, colors.ToArray(), lines.ToArray(), false, true);
        }

        /// <summary>
        /// Temperature of the probing (grid column col against depth) with the 0 °C line.
        /// </summary>
        public static void LoadTempProbingChart(ChartArea area, DataGrid grid, int col, int depthCol, string xLabel, string yLabel, string title, Color color,
            List<double> gw)
        {
            Chart ch = NewChart(xLabel, yLabel, title, true);
            ch.series.Add(ReadGrid(grid, col, depthCol));
            AddLevels(ch, gw);
            ch.objects.Add(VerticalLine(0, Color.SteelBlue, DashStyle.Dash));
            Add(area, ch, new[] { color }, new[] { true }, false, true);
        }

        /// <summary>
        /// Natural ground temperature Tn of the stabilisation tests (points at their depths) with
        /// the 0 °C line; the depth range follows column 0 (depth) of the grid.
        /// </summary>
        public static void LoadChartTempNature(ChartArea area, double[] tn, double[] depths, DataGrid grid, string xLabel, string yLabel, string title)
        {
            Chart ch = NewChart(xLabel, yLabel, title, true);
            PointPairList list = new PointPairList();
            if (tn != null && depths != null)
            {
                foreach (int i in Enumerable.Range(0, Math.Min(tn.Length, depths.Length)).OrderBy(i => depths[i]))
                {
                    list.Add(tn[i], depths[i]);
                }
            }
            ch.series.Add(list);
            double bottom = Helper.getDataColumnFromGrid(grid, 0).Select(CellValue).Where(v => v.HasValue).Select(v => v.Value).DefaultIfEmpty(0).Max();
            if (bottom > 0)
            {
                ch.yMax = Math.Max(bottom, ch.MaxY());
            }
            ch.objects.Add(VerticalLine(0, Color.SteelBlue, DashStyle.Dash));
            Add(area, ch, new[] { Color.DarkRed }, new[] { true }, false, true, null, 0, true);
        }

        /// <summary>
        /// Column of the ground state (thawed, chilled, frozen) from the grid column with the given
        /// name, against the depths of grid column 0: each row's state holds down to its depth.
        /// </summary>
        public static void LoadChartFreezeColumn(ChartArea area, DataGrid grid, string column, string yLabel)
        {
            Chart ch = NewChart(" ", yLabel, column, true);
            ch.xMin = 0;
            ch.xMax = 1;
            ch.xScaleVisible = false;
            int stateCol = GridColumn(grid, column);
            if (stateCol >= 0)
            {
                object[] depths = Helper.getDataColumnFromGrid(grid, 0);
                object[] states = Helper.getDataColumnFromGrid(grid, stateCol);
                // Rows of the same state in a row make one interval, labelled once.
                double top = 0;
                double runTop = 0;
                string run = null;
                for (int i = 0; i < Math.Min(depths.Length, states.Length); i++)
                {
                    double? d = CellValue(depths[i]);
                    if (!d.HasValue || d.Value <= top) continue;
                    string state = Convert.ToString(states[i]);
                    if (run != null && state != run)
                    {
                        AddFreezeRun(ch, run, runTop, top);
                        runTop = top;
                    }
                    run = state;
                    top = d.Value;
                }
                if (run != null)
                {
                    AddFreezeRun(ch, run, runTop, top);
                }
            }
            Add(area, ch, null, null, false, true);
        }

        private static void AddFreezeRun(Chart ch, string state, double top, double bottom)
        {
            ch.hBars.Add(new HorizontalBar(FreezeColor(state), "", top, bottom, 0, 1, Color.White));
            ch.objects.Add(Label(state, 0.5, (top + bottom) / 2, CoordType.AxisXYScale, AlignH.Center, AlignV.Center));
        }

        private static Color FreezeColor(string state)
        {
            string s = (state ?? "").ToLowerInvariant();
            if (s.StartsWith("мёрз") || s.StartsWith("мерз")) return Color.FromArgb(90, 140, 230);
            if (s.StartsWith("охл")) return Color.FromArgb(170, 215, 245);
            if (s.StartsWith("тал")) return Color.FromArgb(230, 200, 150);
            return Color.WhiteSmoke;
        }

        /// <summary>
        /// Two curves against one depth column on one chart (e.g. the self-weight stress, drawn
        /// negative, and the additional stress of a settlement diagram; or CSR and CRR). Lines are
        /// drawn at the foundation base (depth 0, when embedment is set) and at the compressible
        /// thicknesses hc and hct; maxDepth, when set, is the depth range of the chart; load and
        /// height, when set, are written at the top. legend names the curves; forceScale starts the
        /// value axis at 0; isSimbol marks the points; gw2 adds further groundwater levels.
        /// </summary>
        public static void LoadChartDiagram(ChartArea area, DataGrid grid, int col1, int col2, int depthCol, string xLabel, string yLabel, string title,
            List<double> gw, double embedment, double hc, double hct, double height, Color[] colors, bool[] isLine,
            double maxDepth = 0, double load = 0, string[] legend = null, bool forceScale = false, bool isSimbol = false, List<double> gw2 = null)
        {
            Chart ch = NewChart(xLabel, yLabel, title, maxDepth <= 0);
            ch.series.Add(ReadGrid(grid, col1, depthCol));
            ch.series.Add(ReadGrid(grid, col2, depthCol));
            AddLevels(ch, gw);
            AddLevels(ch, gw2);
            if (embedment > 0)
            {
                // Depths of the settlement diagram are counted from the foundation base; the
                // ground surface is at -embedment.
                ch.yMin = -embedment;
                ch.objects.Add(HorizontalLine(0, Color.Black, DashStyle.Solid));
                ch.objects.Add(Label("FL", 0.02, 0, CoordType.XChartFractionYScale, AlignH.Left, AlignV.Bottom));
            }
            if (hc > 0)
            {
                ch.objects.Add(HorizontalLine(hc, Color.DarkGreen, DashStyle.Dash));
                ch.objects.Add(Label("Hc = " + Math.Round(hc, 2), 0.98, hc, CoordType.XChartFractionYScale, AlignH.Right, AlignV.Bottom));
            }
            if (hct > 0)
            {
                ch.objects.Add(HorizontalLine(hct, Color.DarkOrange, DashStyle.DashDot));
                ch.objects.Add(Label("Hc' = " + Math.Round(hct, 2), 0.98, hct, CoordType.XChartFractionYScale, AlignH.Right, AlignV.Top));
            }
            double bottom = Math.Max(maxDepth, Math.Max(hc, hct));
            if (maxDepth > 0 && bottom > 0)
            {
                ch.yMax = bottom;
                if (!ch.yMin.HasValue) ch.yMin = 0;
            }
            string info = "";
            if (load > 0) info += "p = " + Math.Round(load, 1);
            if (height > 0) info += (info == "" ? "" : "; ") + "H = " + Math.Round(height, 2);
            if (info != "")
            {
                ch.objects.Add(Label(info, 0.5, 0.01, CoordType.ChartFraction, AlignH.Center, AlignV.Top));
            }
            ch.legendVisible = legend != null;
            Add(area, ch, colors, isLine, forceScale, true, legend, 0, isSimbol);
        }

        /// <summary>
        /// Pile capacity components against depth (from two lists of equal length).
        /// </summary>
        public static void LoadChartCapacity(ChartArea area, List<double> values, List<double> depths, string xLabel, string yLabel)
        {
            Chart ch = NewChart(xLabel, yLabel, "", true);
            ch.series.Add(ToList(values, depths));
            Add(area, ch, new[] { Color.DarkBlue }, new[] { true }, true, true);
        }
        #endregion

        #region Литологические колонки
        /// <summary>
        /// Layers of a test from a lithology view (columns depth = bottom of the layer, soiltype =
        /// name, color = "A|R|G|B"; filtered by link_tests and link_languages, ordered by depth).
        /// Consecutive rows of the same soil type are merged into one layer.
        /// </summary>
        private static List<(double top, double bottom, string name, Color color)> ReadLayers(int testId, string view)
        {
            var layers = new List<(double top, double bottom, string name, Color color)>();
            ResultData rd = App.db.OpenSQLP("select depth, soiltype, color from " + view + " where link_tests = @p1 and link_languages = @p2 order by depth",
                new object[] { testId, App.idLng });
            if (rd == null || rd.Data == null)
            {
                return layers;
            }
            double top = 0;
            foreach (DataRow r in rd.Data.Rows)
            {
                double? d = CellValue(r["depth"]);
                if (!d.HasValue || d.Value <= top) continue;
                string name = Convert.ToString(r["soiltype"]);
                Color color = ParseColor(Convert.ToString(r["color"]));
                if (layers.Count > 0 && layers[layers.Count - 1].name == name && layers[layers.Count - 1].color == color)
                {
                    var last = layers[layers.Count - 1];
                    layers[layers.Count - 1] = (last.top, d.Value, last.name, last.color);
                }
                else
                {
                    layers.Add((top, d.Value, name, color));
                }
                top = d.Value;
            }
            return layers;
        }

        /// <summary>
        /// A lithology column chart: each layer a coloured bar across the column.
        /// </summary>
        private static Chart LayersChart(int testId, string view, string titleKey, bool showNames, int width, List<double> gw)
        {
            string title = string.IsNullOrEmpty(titleKey) ? "" : Convert.ToString(App.Dict.GetValue(titleKey, "", false));
            Chart ch = NewChart(" ", Convert.ToString(App.Dict.GetValue("LBL_DEPTH", "", false)), title, true);
            ch.xMin = 0;
            ch.xMax = width > 0 ? width : 4;
            ch.xScaleVisible = false;
            foreach (var l in ReadLayers(testId, view))
            {
                ch.hBars.Add(new HorizontalBar(l.color, "", l.top, l.bottom, 0, ch.xMax.Value, Color.Black));
                if (showNames)
                {
                    ch.objects.Add(Label(l.name, ch.xMax.Value / 2, (l.top + l.bottom) / 2, CoordType.AxisXYScale, AlignH.Center, AlignV.Center));
                }
            }
            AddLevels(ch, gw);
            return ch;
        }

        /// <summary>
        /// The lithology column of a test. titleKey is a dictionary key of the title ("" for
        /// none); showNames writes the soil names on the layers; width is the width of the column
        /// in X units; showDepthScale shows the depth labels.
        /// </summary>
        public static void LoadChartLayers(ChartArea area, int testId, string view, string titleKey, bool showNames = false, float titleGap = 0,
            List<double> gw = null, int width = 4, bool showDepthScale = true)
        {
            Chart ch = LayersChart(testId, view, titleKey, showNames, width, gw);
            ch.yScaleVisible = showDepthScale;
            Add(area, ch, null, null, false, true, null, titleGap);
        }

        /// <summary>
        /// The lithology column with a pile (or a foundation) of the given length and width drawn
        /// in the middle of the column from the surface down; a length of 0 draws no pile.
        /// </summary>
        public static void LoadChartPile(ChartArea area, int testId, double length, double width, string view, string titleKey, bool showNames,
            float titleGap = 0)
        {
            Chart ch = LayersChart(testId, view, titleKey, showNames, 4, null);
            if (length > 0)
            {
                double w = Math.Min(Math.Max(width, 0.1), ch.xMax.Value);
                double x1 = (ch.xMax.Value - w) / 2;
                BoxObj pile = new BoxObj(x1, 0, w, length, Color.Black, Color.DimGray);
                pile.Location.CoordinateFrame = CoordType.AxisXYScale;
                pile.ZOrder = ZOrder.A_InFront;
                pile.IsClippedToChartRect = true;
                ch.objects.Add(pile);
                if (ch.MaxY() < length) ch.yMax = length;
            }
            area.LoadPile(ch, null, null, false, true, null, titleGap);
            AlignDepth(area);
        }

        /// <summary>
        /// Liquefaction potential of sands by layer beside the lithology column: the left half is
        /// the lithology, the right half the class of each interval. liqData holds, in depth
        /// order, the bottom depth of each interval with its class: a dictionary or list of
        /// (depth, class key) or (depth, probability) pairs, or a table with the depth in column 0
        /// and the class key or probability in column 1. Class keys are PSANDLIQ_HIGH,
        /// PSANDLIQ_POSSIBLE, PSANDLIQ_LOW, PSANDLIQ_IMPOSSIBLE, PSANDLIQ_IMPOSSIBLE_CLAY; the
        /// probabilities 0.9, 0.6, 0.2, 0.1 stand for the first four.
        /// </summary>
        public static void LoadChartPSandLiq(ChartArea area, int testId, string view, string titleKey, bool showNames, float titleGap, object liqData,
            List<double> gw)
        {
            Chart ch = LayersChart(testId, view, titleKey, false, 4, gw);
            // Lithology on the left half only.
            foreach (HorizontalBar hb in ch.hBars)
            {
                hb.x2 = 2;
            }
            // Intervals of the same class in a row are drawn as one bar.
            double top = 0;
            double runTop = 0;
            string run = null;
            foreach (KeyValuePair<double, string> p in LiqIntervals(liqData).OrderBy(p => p.Key))
            {
                if (p.Key <= top) continue;
                if (run != null && p.Value != run)
                {
                    AddLiqRun(ch, run, runTop, top, showNames);
                    runTop = top;
                }
                run = p.Value;
                top = p.Key;
            }
            if (run != null)
            {
                AddLiqRun(ch, run, runTop, top, showNames);
            }
            Add(area, ch, null, null, false, true, null, titleGap);
        }

        private static void AddLiqRun(Chart ch, string key, double top, double bottom, bool showNames)
        {
            ch.hBars.Add(new HorizontalBar(LiqColor(key), "", top, bottom, 2, 4, Color.White));
            if (showNames && !string.IsNullOrEmpty(key))
            {
                string text = Convert.ToString(App.Dict.GetValue(key, key, false));
                ch.objects.Add(Label(text, 3, (top + bottom) / 2, CoordType.AxisXYScale, AlignH.Center, AlignV.Center, 7f));
            }
        }

        private static IEnumerable<KeyValuePair<double, string>> LiqIntervals(object liqData)
        {
            List<KeyValuePair<double, string>> res = new List<KeyValuePair<double, string>>();
            if (liqData is IEnumerable<KeyValuePair<double, string>>)
            {
                res.AddRange((IEnumerable<KeyValuePair<double, string>>)liqData);
            }
            else if (liqData is IEnumerable<KeyValuePair<double, double>>)
            {
                foreach (KeyValuePair<double, double> p in (IEnumerable<KeyValuePair<double, double>>)liqData)
                    res.Add(new KeyValuePair<double, string>(p.Key, LiqKey(p.Value)));
            }
            else if (liqData is DataTable)
            {
                foreach (DataRow r in ((DataTable)liqData).Rows)
                {
                    double? d = CellValue(r[0]);
                    if (!d.HasValue) continue;
                    double? v = CellValue(r[1]);
                    res.Add(new KeyValuePair<double, string>(d.Value, v.HasValue ? LiqKey(v.Value) : Convert.ToString(r[1])));
                }
            }
            return res;
        }

        private static string LiqKey(double probability)
        {
            if (probability >= 0.9) return "PSANDLIQ_HIGH";
            if (probability >= 0.6) return "PSANDLIQ_POSSIBLE";
            if (probability >= 0.2) return "PSANDLIQ_LOW";
            return "PSANDLIQ_IMPOSSIBLE";
        }

        private static Color LiqColor(string key)
        {
            switch (key)
            {
                case "PSANDLIQ_HIGH": return Color.FromArgb(230, 60, 50);
                case "PSANDLIQ_POSSIBLE": return Color.FromArgb(245, 160, 50);
                case "PSANDLIQ_LOW": return Color.FromArgb(250, 230, 110);
                case "PSANDLIQ_IMPOSSIBLE": return Color.FromArgb(140, 200, 120);
                case "PSANDLIQ_IMPOSSIBLE_CLAY": return Color.FromArgb(190, 190, 190);
            }
            return Color.White;
        }

        /// <summary>
        /// The soil column under a plate-load test: the layers of the given thicknesses from the
        /// surface down, named and coloured by their soil type, the plate depth as a red line and
        /// the groundwater levels.
        /// </summary>
        public static void LoadChartSBTN(ChartArea area, ObservableCollection<StampLithologic> layers, List<double> gw, double? stampDepth)
        {
            Chart ch = NewChart(" ", Convert.ToString(App.Dict.GetValue("LBL_DEPTH", "", false)), Convert.ToString(App.Dict.GetValue("LBL_LITHOLOGY", "", false)), true);
            ch.xMin = 0;
            ch.xMax = 4;
            ch.xScaleVisible = false;
            double top = 0;
            foreach (StampLithologic l in layers)
            {
                if (l.thickness <= 0) continue;
                SoilTypeItem st = l.stiFrm;
                Color color = st != null ? ParseColor(st.Color) : Color.Gray;
                ch.hBars.Add(new HorizontalBar(color, "", top, top + l.thickness, 0, 4, Color.Black));
                if (st != null)
                {
                    ch.objects.Add(Label(st.Name, 2, top + l.thickness / 2, CoordType.AxisXYScale, AlignH.Center, AlignV.Center));
                }
                top += l.thickness;
            }
            if (stampDepth.HasValue)
            {
                ch.objects.Add(HorizontalLine(stampDepth.Value, Color.Red, DashStyle.Solid));
                if (stampDepth.Value > top) ch.yMax = stampDepth.Value;
            }
            if (top > 0 && !ch.yMax.HasValue) ch.yMax = top;
            ch.yMin = 0;
            AddLevels(ch, gw);
            Add(area, ch, null, null, false, true);
        }
        #endregion

        #region Графики по массивам
        /// <summary>
        /// A curve of y against x (depth downward; callers that plot something else turn the axis
        /// back).
        /// </summary>
        public static void LoadChart(ChartArea area, double[] x, double[] y, string xLabel, string yLabel, string title = "", Color color = default(Color),
            bool isLine = true, List<double> gw = null)
        {
            Chart ch = NewChart(xLabel, yLabel, title, false);
            ch.series.Add(ToList(x, y));
            AddLevels(ch, gw);
            Add(area, ch, new[] { color }, new[] { isLine }, false, true);
        }

        /// <summary>
        /// Laboratory values against depth, as points (isLine false) or a line.
        /// </summary>
        public static void LoadChartLab(ChartArea area, double[] x, double[] y, string xLabel, object yLabel, string title, Color color,
            bool isLine = true, List<double> gw = null)
        {
            Chart ch = NewChart(xLabel, Convert.ToString(yLabel), title, true);
            ch.series.Add(ToList(x, y));
            AddLevels(ch, gw);
            Add(area, ch, new[] { color }, new[] { isLine }, false, true, null, 0, !isLine);
        }

        /// <summary>
        /// Shear-wave velocity of the tests against their depths, down to maxDepth when it is set.
        /// </summary>
        public static void LoadChartVsDepth(ChartArea area, double[] x, double[] y, string xLabel, string yLabel, string title, Color color,
            bool isLine, double maxDepth, List<double> gw)
        {
            LoadDepthPoints(area, x, y, xLabel, yLabel, title, color, isLine, maxDepth, gw);
        }

        /// <summary>
        /// Arrival time of the shear wave of the tests against their depths, down to maxDepth
        /// when it is set.
        /// </summary>
        public static void LoadChartVs_DepthTime(ChartArea area, double[] x, double[] y, string xLabel, string yLabel, string title, Color color,
            bool isLine, double maxDepth, List<double> gw)
        {
            LoadDepthPoints(area, x, y, xLabel, yLabel, title, color, isLine, maxDepth, gw);
        }

        private static void LoadDepthPoints(ChartArea area, double[] x, double[] y, string xLabel, string yLabel, string title, Color color,
            bool isLine, double maxDepth, List<double> gw)
        {
            Chart ch = NewChart(xLabel, yLabel, title, true);
            PointPairList list = ToList(x, y);
            list.Sort(SortType.YValues);
            ch.series.Add(list);
            AddLevels(ch, gw);
            if (maxDepth > 0)
            {
                ch.yMax = Math.Max(maxDepth, ch.MaxY());
            }
            Add(area, ch, new[] { color }, new[] { isLine }, true, true, null, 0, true);
        }

        /// <summary>
        /// Pore pressure dissipation u2 against time with the hydrostatic pressure u0 as a dashed
        /// line.
        /// </summary>
        public static void LoadDissipationChart(ChartArea area, double[] x, double[] y, string xLabel, string yLabel, string title, Color color,
            bool isLine, double u0)
        {
            Chart ch = NewChart(xLabel, yLabel, title, false);
            ch.series.Add(ToList(x, y));
            ch.objects.Add(HorizontalLine(u0, Color.Blue, DashStyle.Dash));
            ch.objects.Add(Label("u0 = " + Math.Round(u0, 1), 0.98, u0, CoordType.XChartFractionYScale, AlignH.Right, AlignV.Bottom));
            Add(area, ch, new[] { color }, new[] { isLine }, true, false);
        }

        /// <summary>
        /// Load against displacement of the foundation (finite element result).
        /// </summary>
        public static void LoadDisplacementChart(ChartArea area, double[] x, double[] y, string xLabel, string yLabel)
        {
            Chart ch = NewChart(xLabel, yLabel, "", false);
            ch.series.Add(ToList(x, y));
            Add(area, ch, new[] { Color.DarkBlue }, new[] { true }, true, false, null, 0, true);
        }

        /// <summary>
        /// Lateral displacement index against depth.
        /// </summary>
        public static void LoadLDIChart(ChartArea area, double[] x, double[] y, string xLabel, string yLabel)
        {
            Chart ch = NewChart(xLabel, yLabel, "", true);
            ch.series.Add(ToList(x, y));
            Add(area, ch, new[] { Color.DarkRed }, new[] { true }, true, true);
        }

        /// <summary>
        /// Ground temperature against time with the 0 °C line.
        /// </summary>
        public static void LoadFreezeChart(ChartArea area, double[] x, double[] y, string xLabel, string yLabel)
        {
            Chart ch = NewChart(xLabel, yLabel, "", false);
            ch.series.Add(ToList(x, y));
            ch.objects.Add(HorizontalLine(0, Color.SteelBlue, DashStyle.Dash));
            Add(area, ch, new[] { Color.DarkRed }, new[] { true }, false, false);
        }

        /// <summary>
        /// Temperature stabilisation of a test: the readings against time, the natural temperature
        /// tn as a line and, when param (a, b) is given, the fitted curves tn + a/t and
        /// tn·exp(b/t).
        /// </summary>
        public static void LoadTempChart(ChartArea area, double[] time, double[] temp, double tn, double[] param)
        {
            Chart ch = NewChart(Convert.ToString(App.Dict.GetValue("LBL_TIME_S", "t, c", false)),
                Convert.ToString(App.Dict.GetValue("LBL_TEMP", "T, °C", false)), "", false);
            ch.series.Add(ToList(time, temp));
            List<Color> colors = new List<Color> { Color.Black };
            List<bool> lines = new List<bool> { false };
            string[] legend = null;
            if (param != null && param.Length >= 2 && time != null && time.Length > 0)
            {
                double t0 = time.Where(t => t > 0).DefaultIfEmpty(1).Min();
                double t1 = time.Max();
                PointPairList hyper = new PointPairList();
                PointPairList expo = new PointPairList();
                for (int i = 0; i <= 50; i++)
                {
                    double t = t0 + (t1 - t0) * i / 50.0;
                    if (t <= 0) continue;
                    hyper.Add(t, tn + param[0] / t);
                    expo.Add(t, tn * Math.Exp(param[1] / t));
                }
                ch.series.Add(hyper);
                ch.series.Add(expo);
                colors.Add(Color.Blue);
                colors.Add(Color.Green);
                lines.Add(true);
                lines.Add(true);
                legend = new[] { "T", "Tn + a/t", "Tn·exp(b/t)" };
            }
            ch.objects.Add(HorizontalLine(tn, Color.Red, DashStyle.Dash));
            ch.objects.Add(Label("Tn = " + Math.Round(tn, 2), 0.98, tn, CoordType.XChartFractionYScale, AlignH.Right, AlignV.Bottom));
            Add(area, ch, colors.ToArray(), lines.ToArray(), false, false, legend, 0, true);
        }

        /// <summary>
        /// Plate-load test: settlement against pressure with the points, and the secant between
        /// the given points (the interval of the deformation modulus) in red.
        /// </summary>
        public static void LoadSecChart(ChartArea area, double[] x, double[] y, List<System.Windows.Point> points, string xLabel, string yLabel, string title, Color color)
        {
            Chart ch = NewChart(xLabel, yLabel, title, false);
            ch.series.Add(ToList(x, y));
            PointPairList sec = new PointPairList();
            if (points != null)
            {
                foreach (System.Windows.Point p in points.OrderBy(p => p.X))
                {
                    sec.Add(p.X, p.Y);
                }
            }
            ch.series.Add(sec);
            Add(area, ch, new[] { color, Color.Red }, new[] { true, true }, true, false, null, 0, true);
        }
        #endregion

        #region Статистика
        /// <summary>
        /// Histogram (bars of yData at the bin starts xData) with the normal curve yData2.
        /// </summary>
        public static void LoadChartBar(ChartArea area, string title, double[] xData, double[] yData, double[] yData2)
        {
            Chart ch = NewChart(title, Convert.ToString(App.Dict.GetValue("LBL_STATCOUNT", "n", false)), title, false);
            ch.series.Add(ToList(xData, yData2));
            int n = Math.Min(xData?.Length ?? 0, yData?.Length ?? 0);
            double step = n > 1 ? xData[1] - xData[0] : 1;
            if (step <= 0) step = 1;
            for (int i = 0; i < n; i++)
            {
                ch.vBars.Add(new VerticalBar(Color.LightSteelBlue, xData[i], xData[i] + step, 0, yData[i]));
            }
            if (n > 0)
            {
                ch.xMin = xData[0];
                ch.xMax = xData[n - 1] + step;
                ch.yMin = 0;
                ch.yMax = Math.Max(yData.Take(n).Max(), (yData2 ?? new double[0]).DefaultIfEmpty(0).Max()) * 1.1 + 0.001;
            }
            Add(area, ch, new[] { Color.DarkRed }, new[] { true }, false, false);
        }

        /// <summary>
        /// Statistics chart: each series as a line or points with its colour and legend text; the
        /// axis captions come from the first series. yReverse turns the Y axis downward (depth).
        /// </summary>
        public static void LoadChartStat(ChartArea area, string title, List<StatGraphData> data, bool yReverse = false)
        {
            StatGraphData first = data.FirstOrDefault();
            Chart ch = NewChart(first?.xTitle, first?.yTitle, title, yReverse);
            LoadStatSeries(area, ch, data, yReverse);
        }

        /// <summary>
        /// Values of each correlation method and the normative value against depth, with a
        /// legend. The series of this chart carry the depth caption first (as xTitle) and the
        /// characteristic second.
        /// </summary>
        public static void LoadChartNormative(ChartArea area, string title, List<StatGraphData> data)
        {
            StatGraphData first = data.FirstOrDefault();
            Chart ch = NewChart(first?.yTitle, first?.xTitle, title, true);
            LoadStatSeries(area, ch, data, true);
        }

        /// <summary>
        /// The same series as LoadChartNormative, as one log of a row of depth charts: no legend,
        /// xLabel as the value caption.
        /// </summary>
        public static void LoadChartNormative2(ChartArea area, string xLabel, List<StatGraphData> data)
        {
            StatGraphData first = data.FirstOrDefault();
            Chart ch = NewChart(xLabel, first?.xTitle, "", true);
            foreach (StatGraphData d in data)
            {
                ch.series.Add(ToList(d.xData, d.yData));
            }
            Add(area, ch, data.Select(d => d.color).ToArray(), data.Select(d => !d.isDot).ToArray(), false, true, null, 0,
                data.Any(d => d.isDot));
        }

        private static void LoadStatSeries(ChartArea area, Chart ch, List<StatGraphData> data, bool yReverse)
        {
            foreach (StatGraphData d in data)
            {
                PointPairList list = ToList(d.xData, d.yData);
                if (!d.isDot && !yReverse)
                {
                    list.Sort(SortType.XValues);
                }
                ch.series.Add(list);
            }
            ch.legendVisible = data.Any(d => !string.IsNullOrEmpty(d.name));
            Add(area, ch, data.Select(d => d.color).ToArray(), data.Select(d => !d.isDot).ToArray(), false, yReverse,
                data.Select(d => d.name ?? "").ToArray(), 0, false);
        }
        #endregion
    }
}
