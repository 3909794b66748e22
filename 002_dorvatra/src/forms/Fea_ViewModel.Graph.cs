/*
 * Runs the finite element calculation and draws its results for the view model. RunFea prepares
 * the model through either the _FemCalc object or _Visualization, checks that a cross-section
 * exists and lies in the model area, runs one of the two calculation paths, and then sets
 * CurrFeaIndex to the first result or -1. ViewGraph picks a drawing routine by FeaType, and
 * NextFea and PrevFea step CurrFeaIndex through FeaDataList and redraw. The 2D drawing places its
 * shapes on _VPCanvas through GetCanvPoint, which turns model metres into canvas pixels with one
 * uniform scale and a flipped vertical axis. View3DGraphSmith instead rebuilds the 3D viewport as
 * a scene that holds only the shared light.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using dorvatra.common;
using dorvatra.models;

namespace dorvatra.forms
{
    public partial class Fea_ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Redraws only when CurrFeaIndex points at a result. RunFea sets it to -1 when FeaDataList
        /// is empty, so nothing is drawn then. The three classic 2D types share View2DGraph, and
        /// SmithP63 and SmithP610 share View2DGraphEmptySmith. The 3D thermal, SmithP51 and
        /// SmithP57 cases make no drawing call here, and neither does any type that is not listed.
        /// </summary>
        public void ViewGraph(bool? showcolors = true, bool? showmesh = true, bool? shownodes = false, bool? showload = false)
        {
            if (CurrFeaIndex > -1)
            {
                switch (_Visualization.FeaType)
                {
                    case FeaType.ClFeaSlope:
                        View2DGraph();
                        break;
                    case FeaType.ClmFeaTherm:
                        View2DGraph();
                        break;
                    case FeaType.ClFeaElastic:
                        View2DGraph();
                        break;
                    case FeaType.ClmFeaTherm3D:
                        break;
                    case FeaType.SmithP51:
                        break;
                    case FeaType.SmithP57:
                        break;
                    case FeaType.SmithP63:
                        View2DGraphEmptySmith();
                        break;
                    case FeaType.SmithP610:
                        View2DGraphEmptySmith();
                        break;
                }
            }
        }

        public void RunFea()
        {
            // This branch runs when a _FemCalc object exists and is either a SmithP63 or a classic
            // elastic calculator, or when the type is ClFeaSlope or StabilitySlope. Because &&
            // applies to the whole parenthesis, a null _FemCalc always falls through to the
            // branches below, even for slope types. LastResult is set here, before the section
            // checks that follow.
            if (_FemCalc != null && (_FemCalc is FemCalcSmithP63 || _FemCalc is FemCalcClFeaElastic || _Visualization.FeaType == FeaType.ClFeaSlope || _Visualization.FeaType == FeaType.StabilitySlope))
            {
                _FemCalc.PrepareModel(false);
                LastResult = _FemCalc.PerformFeaCalc();
            }
            else if (_Visualization.FeaType == FeaType.ClFeaSlope || _Visualization.FeaType == FeaType.ClFeaElastic || _Visualization.FeaType == FeaType.ClmFeaTherm)
            {
                // Without a matching calculator, the classic 2D types build their model through
                // _Visualization and the 3D thermal type uses its own 3D preparation. Other types
                // prepare nothing at this point.
                _Visualization.PrepareModelForExp2D(false);
            }
            else if (_Visualization.FeaType == FeaType.ClmFeaTherm3D)
            {
                _Visualization.PrepareModelForExp3DThermo();
            }

            // Types drawn along a cross-section need at least one section point. If there are
            // none, a localized message is shown and RunFea returns, which leaves CurrFeaIndex
            // unchanged and skips both the _Visualization calculation and the redraw.
            if (_Visualization.FeaType == FeaType.ClFeaSlope || _Visualization.FeaType == FeaType.ClFeaElastic || _Visualization.FeaType == FeaType.SmithP610|| _Visualization.FeaType == FeaType.SmithP63)
            {
                if (_Visualization.ModelSection.SectionPoints.Count == 0)
                {
                    MessageBox.Show(App.Dict.GetValue("MSG_FEASECTIONNEEDED", "", false).ToString());
                    return;
                }
            }

            // The section must also lie within the model area. This is checked only after the
            // point count, so an empty section reports the first message rather than this one.
            if (_Visualization.FeaType == FeaType.ClFeaSlope || _Visualization.FeaType == FeaType.ClFeaElastic || _Visualization.FeaType == FeaType.SmithP610|| _Visualization.FeaType == FeaType.SmithP63)
            {
                if (!_Visualization.IsSectionInArea)
                {
                    MessageBox.Show(App.Dict.GetValue("MSG_FEASECTIONNOTVIS", "", false).ToString());
                    return;
                }
            }

            // This condition is the exact negation of the one that chose the _FemCalc branch. In a
            // run that passes the checks, exactly one path sets LastResult: either the calculator
            // above or _Visualization here.
            if (_FemCalc == null || !(_FemCalc is FemCalcSmithP63 || _FemCalc is FemCalcClFeaElastic || _Visualization.FeaType == FeaType.ClFeaSlope || _Visualization.FeaType == FeaType.StabilitySlope))
            {
                LastResult = _Visualization.PerformFeaCalc();
            }
            
            // Index 0 makes ViewGraph draw the first result set. With no results, -1 makes
            // ViewGraph skip drawing and keeps NextFea and PrevFea from moving.
            if (_Visualization.FeaDataList.Count > 0)
                CurrFeaIndex = 0;
            else
                CurrFeaIndex = -1;

            ViewGraph();
        }

        /// <summary>
        /// Moves to the next result and redraws. Nothing happens at the last index, or with an
        /// empty list, where Count - 1 is -1.
        /// </summary>
        public void NextFea()
        {
            if (CurrFeaIndex < _Visualization.FeaDataList.Count - 1)
            {
                CurrFeaIndex++;
                ViewGraph();
            }
        }

        /// <summary>
        /// Moves back one result and redraws. Nothing changes at index 0 or -1.
        /// </summary>
        public void PrevFea()
        {
            if (CurrFeaIndex > 0)
            {
                CurrFeaIndex--;
                ViewGraph();
            }
        }

        /// <summary>
        /// Splits the Point into X and Y and applies the same mapping in either direction.
        /// </summary>
        public Point GetCanvPoint(Point p, bool pReverse = false)
        {
            return GetCanvPoint(p.X, p.Y,pReverse);
        }

        /// <summary>
        /// Maps a model position (px along the section, py as height from the bottom) to canvas
        /// pixels, or back again when pReverse is true. The drawing area is the canvas minus an 8%
        /// margin on each side. The scale im is the smaller of the horizontal and vertical pixels
        /// per metre, so shapes keep their proportions, and the margin on the other axis is widened
        /// to centre the model.
        /// </summary>
        public Point GetCanvPoint(double px, double py, bool pReverse = false)
        {
            double cw = _VPCanvas.ActualWidth;
            double ch = _VPCanvas.ActualHeight;
            double w = _Visualization.VisData.GetSectionLength(_Visualization.VisData.ModelSection);
            double h = _Visualization.Depth;
            double wx = 0.08 * cw;
            double wy = 0.08 * ch;
            double xim = 0;
            // A zero or negative section length leaves xim at 0, and so does a canvas that has not
            // been laid out yet. Then im becomes 0 whenever yim is positive, and every point
            // collapses to the single spot (wx, ch / 2).
            if (w > 0)
                xim = (cw - (2 * wx)) / w;

            double yim = (ch - (2 * wy)) / h;
            double im = xim;
            if (yim < im)
                im = yim;

            // Example: a 1000 x 500 canvas and a 100 m by 20 m model give margins of 80 and 40,
            // xim = 840 / 100 = 8.4 and yim = 420 / 20 = 21. So im = 8.4 and wy becomes (500 -
            // 168) / 2 = 166, and the point (50, 10) lands at (500, 250), the canvas centre.
            if (im == xim)
                wy = (ch - h * im) / 2;
            else
                wx = (cw - w * im) / 2;

            if (!pReverse)
            {
                // Canvas y grows downward, so height is measured from the top as h - py. That puts
                // py = h at wy and py = 0 at wy + h * im.
                return new Point(px * im + wx, wy + (h-py) * im);
            }
            else
            {
                // Inverse of the forward mapping: subtract the offsets, divide by im and flip y
                // back. It gives finite values only when im is non-zero.
                return new Point((px-wx) / im, h - ((py-wy) / im));
            }
        }

        /// <summary>
        /// Shows the 3D view while keeping the 2D canvas visible, and rebuilds it from scratch.
        /// Both canvases and the viewport are cleared, the model is prepared with true, and the
        /// camera distance is set to the model width plus its length. The final notifications make
        /// bindings re-read camPos, lookDir and upDir.
        /// </summary>
        public void View3DGraphSmith()
        {
            _Is2DVisible = true;
            _Is3DVisible = true;
            OnPropertyChanged("Is2DVisible");
            OnPropertyChanged("Is3DVisible");


            _MainCanvas.Children.Clear();
            _VPCanvas.Children.Clear();
            ShowScale();

            _Visualization.PrepareModel(true);
            _CamDistance = _Visualization.Width + _Visualization.Length;

            Model3DGroup main3D = new Model3DGroup();
            main3D.Children.Add(_Light);

            ModelVisual3D main3Dv = new ModelVisual3D();
            main3Dv.Content = main3D;

            _MainViewport.Children.Clear();
            _MainViewport.Children.Add(main3Dv);

            OnPropertyChanged("camPos");
            OnPropertyChanged("lookDir");
            OnPropertyChanged("upDir");
        }

        /// <summary>
        /// Draws the 2D view for the Smith types on _VPCanvas: optional axes first. When a result
        /// exists it then draws the FeaData at CurrFeaIndex (nodes, element numbers, vectors,
        /// coloured mesh, load arrows and the colour scale). Without a result it draws the
        /// undeformed mesh and the loads from _Visualization.
        /// </summary>
        public void View2DGraphEmptySmith()
        {
            // Pixel offset that moves the horizontal axis and the depth ticks 4 px below the model
            // baseline, so they sit just under the mesh edge.
            double dxy = 4;
            _Is2DVisible = true;
            _Is3DVisible = false;
            _VPCanvas.Children.Clear();
            _MainCanvas.Children.Clear();
            OnPropertyChanged("Is2DVisible");
            OnPropertyChanged("Is3DVisible");

            // The range starts at opposite extremes, so the first active element's value replaces
            // both bounds.
            MinVal2D = 1e+18;
            MaxVal2D = -1e+18;
            // Counts the nodes whose inpLoad value is non-zero, in the node loop below.
            int fnum = 0;

            // Axes have ZIndex 11 and their labels 12, so they draw above the mesh, node dots and
            // arrows, which keep the default ZIndex.
            if (cbaxes)
            {
                // Draws one 5 px tick per metre of depth on the left edge, from 0 up to but not
                // including Depth. Only every fifth tick gets a number.
                for (int j = 0; j < _Visualization.VisData.Depth; j++)
                {
                    Point p = GetCanvPoint(0, j);
                    Line linez = new Line();
                    linez.X1 = p.X;
                    linez.Y1 = p.Y + dxy;
                    linez.X2 = linez.X1 - 5;
                    linez.Y2 = linez.Y1;
                    linez.Stroke = System.Windows.Media.Brushes.Black;
                    linez.StrokeThickness = 1;
                    linez.SetValue(Panel.ZIndexProperty, 11);
                    _VPCanvas.Children.Add(linez);

                    // True only when j is a multiple of 5. For j = 10 both sides are 2.0, while
                    // for j = 7 the value 1.4 is compared with a rounded 1.
                    if (Math.Round(j / 5.0) == (j / 5.0))
                    {
                        TextBlock textz = new TextBlock();
                        textz.Text = j.ToString();
                        textz.SetValue(Canvas.TopProperty, p.Y + dxy - 7);
                        textz.SetValue(Canvas.LeftProperty, p.X - 22);
                        textz.SetValue(Panel.ZIndexProperty, 12);
                        _VPCanvas.Children.Add(textz);
                    }
                }

                // The horizontal axis runs from the origin to the end of the section, dxy pixels
                // below the y = 0 line.
                Line linex = new Line();
                double w = _Visualization.VisData.GetSectionLength(_Visualization.ModelSection);
                Point pxend = GetCanvPoint(w, 0);
                Point pxorigin = GetCanvPoint(0, 0);
                linex.Y1 = pxorigin.Y + dxy;
                linex.X1 = pxorigin.X;
                linex.Y2 = linex.Y1;
                linex.X2 = pxend.X;
                linex.Stroke = System.Windows.Media.Brushes.Black;
                linex.StrokeThickness = 1;
                linex.SetValue(Panel.ZIndexProperty, 11);
                _VPCanvas.Children.Add(linex);

                // pdx starts at the axis end, so the X title still has a position when the section
                // length is zero or negative and the loop does not run. Otherwise pdx ends at the
                // last integer tick below w; for w = 12 that is metre 11.
                Point pdx = pxend;
                for (int i = 0; i < w; i++)
                {
                    pdx = GetCanvPoint(i, 0);
                    Line linex2 = new Line();
                    linex2.Y1 = pdx.Y + dxy;
                    linex2.X1 = pdx.X;
                    linex2.Y2 = linex2.Y1 + 5;
                    linex2.X2 = linex2.X1;
                    linex2.Stroke = System.Windows.Media.Brushes.Black;
                    linex2.StrokeThickness = 1;
                    linex2.SetValue(Panel.ZIndexProperty, 11);
                    _VPCanvas.Children.Add(linex2);

                    // Every fifth metre is labelled, using the same test as for depth, 16 px below
                    // the tick's base point.
                    if (Math.Round(i / 5.0) == (i / 5.0))
                    {
                        TextBlock textx = new TextBlock();
                        textx.Text = i.ToString();
                        textx.SetValue(Canvas.TopProperty, pdx.Y + 16);
                        textx.SetValue(Canvas.LeftProperty, pdx.X - 4);
                        textx.SetValue(Panel.ZIndexProperty, 12);
                        _VPCanvas.Children.Add(textx);
                    }
                }

                TextBlock textxm = new TextBlock();
                textxm.Text = App.Dict.GetValue("LBL_XAXIS", "X", false).ToString() + ", " + App.Dict.GetValue("UNT_M", "", false).ToString();
                textxm.FontWeight = FontWeights.Bold;
                textxm.SetValue(Canvas.TopProperty, pdx.Y + 18 + dxy);
                textxm.SetValue(Canvas.LeftProperty, pdx.X - 20);
                textxm.SetValue(Panel.ZIndexProperty, 12);
                _VPCanvas.Children.Add(textxm);

                // The Z title and the vertical axis reach up to the model top at height Depth. The
                // vertical line starts 7 px below the origin, so it crosses the horizontal axis
                // drawn dxy pixels down.
                Point pz = GetCanvPoint(0, _Visualization.VisData.Depth);
                TextBlock textz2 = new TextBlock();
                textz2.Text = App.Dict.GetValue("LBL_ZAXIS", "Z", false).ToString() + ", " + App.Dict.GetValue("UNT_M", "", false).ToString();
                textz2.FontWeight = FontWeights.Bold;
                textz2.SetValue(Canvas.TopProperty, pz.Y + 0);
                textz2.SetValue(Canvas.LeftProperty, pz.X - 50);
                textz2.SetValue(Panel.ZIndexProperty, 12);
                _VPCanvas.Children.Add(textz2);

                Line linez2 = new Line();
                linez2.Y1 = pxorigin.Y + 7;
                linez2.X1 = pxorigin.X;
                linez2.Y2 = pz.Y;
                linez2.X2 = pxorigin.X;
                linez2.Stroke = System.Windows.Media.Brushes.Black;
                linez2.StrokeThickness = 1;
                linez2.SetValue(Panel.ZIndexProperty, 11);
                _VPCanvas.Children.Add(linez2);
            }

            FeaData fd = null;
            // A result set is read only when LastResult is not ResNone, and CurrFeaIndex must then
            // be a valid index into FeaDataList.
            if (LastResult != ResultType.ResNone)
            {

                fd = _Visualization.FeaDataList[CurrFeaIndex];
            }
            if (fd != null)
            {
                // Node pass: counts loaded nodes and, when node display is on, marks each node
                // with a 6 px dot and its number. Inactive nodes appear only when cboldpos is set.
                foreach (NodeInfo ni in fd.NodeList)
                {
                    ValueInfo vi = ni.values.FirstOrDefault(x => x.Mnemo == "inpLoad");
                    if (vi != null)
                    {
                        if (Math.Abs(vi.Value) > 0)
                        {
                            fnum += 1;
                        }
                    }

                    if (cbshownodes ?? false)
                    {
                        if (cboldpos || ni.Active)
                        {
                            double x, z;
                            x = ni.newX;
                            z = ni.newZ;
                            // Deformed coordinates are used unless cboldpos asks for original
                            // positions or both are exactly 0. In those cases the original X and Z
                            // are used instead.
                            if (cboldpos || (x == 0 && z == 0))
                            {
                                x = ni.X;
                                z = ni.Z;
                            }
                            Point p = GetCanvPoint(x, z);

                            Ellipse el = new Ellipse();
                            el.Stroke = new SolidColorBrush(Colors.Black);
                            el.Fill = new SolidColorBrush(Colors.Black);
                            el.StrokeThickness = 1;
                            el.Height = 6;
                            el.Width = 6;
                            // Offsets of 3 centre the 6 px dot on the point.
                            el.SetValue(Canvas.TopProperty, p.Y - 3);
                            el.SetValue(Canvas.LeftProperty, p.X - 3);
                            _VPCanvas.Children.Add(el);

                            TextBlock textn = new TextBlock();
                            textn.Text = ni.num.ToString();
                            textn.SetValue(Canvas.TopProperty, p.Y - 8);
                            textn.SetValue(Canvas.LeftProperty, p.X - 3);
                            textn.FontSize = 6;
                            _VPCanvas.Children.Add(textn);


                        }
                    }
                }


                // Element pass: gathers the colour range from active elements and, when node
                // display is on, writes each element's number at its x, z position.
                foreach (ElementInfo ei in fd.ElementList)
                {
                    if (ei.Active)
                    {
                        if (_Visualization.GraphValInfo != null && ei.values.FirstOrDefault(x => x.Mnemo == _Visualization.GraphValInfo.Code) != null)
                        {
                            // The range uses the absolute value of the quantity whose Mnemo
                            // matches GraphValInfo.Code. For example, values -3 and 2 give a range
                            // from 2 to 3.
                            double val = Math.Abs(ei.values.FirstOrDefault(x => x.Mnemo == _Visualization.GraphValInfo.Code).Value);
                            if (MaxVal2D < val)
                                MaxVal2D = val;

                            if (MinVal2D > val)
                                MinVal2D = val;
                        }
                        else
                        {
                            // An active element without that quantity, or a missing GraphValInfo,
                            // sets both bounds to 0. Since later values are absolute, MinVal2D
                            // then stays at 0 and MaxVal2D grows only from later elements.
                            MinVal2D = 0;
                            MaxVal2D = 0;
                        }
                    }

                    if (cbshownodes ?? false)
                    {
                        if (ei.Active || cboldpos)
                        {
                            double x, z;
                            x = ei.x;
                            z = ei.z;
                            Point p = GetCanvPoint(x, z);

                            TextBlock textn = new TextBlock();
                            textn.Text = ei.num.ToString();
                            textn.SetValue(Canvas.TopProperty, p.Y - 8);
                            textn.SetValue(Canvas.LeftProperty, p.X - 3);
                            textn.FontSize = 8;
                            _VPCanvas.Children.Add(textn);


                        }
                    }
                }

                if (cbvector)
                {
                    // VectorList holds start and end points in pairs. The extra i += 1 moves to
                    // the end point, so each pass uses two entries and draws a thin black shaft
                    // between them.
                    for (int i = 0; i < fd.VectorList.Count; i++)
                    {
                        Point pp1 = GetCanvPoint(fd.VectorList[i].X, fd.VectorList[i].Y);
                        i += 1;
                        Point pp2 = GetCanvPoint(fd.VectorList[i].X, fd.VectorList[i].Y);

                        Line l = new Line();
                        l.X1 = pp1.X;
                        l.Y1 = pp1.Y;
                        l.X2 = pp2.X;
                        l.Y2 = pp2.Y;
                        l.Stroke = new SolidColorBrush(Colors.Black);
                        l.StrokeThickness = 0.5;
                        _VPCanvas.Children.Add(l);

                        System.Windows.Vector vd, v1, vdp;
                        vd = new System.Windows.Vector(pp2.X, pp2.Y);
                        v1 = new System.Windows.Vector(pp1.X, pp1.Y);
                        // vdp lies 20% of the way back from the end toward the start, and the red
                        // segment from the end to vdp marks the tip. For example, start (0, 0) and
                        // end (100, 0) give vdp = (80, 0).
                        vdp = vd + (v1 - vd) * 0.2;

                        l = new Line();
                        l.X1 = pp2.X;
                        l.Y1 = pp2.Y;
                        l.X2 = vdp.X;
                        l.Y2 = vdp.Y;
                        l.Stroke = new SolidColorBrush(Colors.Red);
                        l.StrokeThickness = 1;
                        _VPCanvas.Children.Add(l);
                    }
                }

                // Mesh and colour pass over the result elements. The polygons are added after the
                // dots and numbers with the same ZIndex, so filled polygons are drawn over them.
                if ((cbshowmesh ?? false) || (cbshowcolors ?? false))
                {
                    foreach (var ei in fd.ElementList)
                    {
                        if (ei.Active || cboldpos)
                        {
                            Polygon poly = new Polygon();

                            // Vertices follow the order of nodeNums. Node numbers not found in
                            // NodeList are skipped, which gives the polygon fewer corners.
                            foreach (int nn in ei.nodeNums)
                            {
                                NodeInfo ni = fd.NodeList.FirstOrDefault(x => x.num == nn);
                                if (ni != null)
                                {
                                    double x = ni.newX;
                                    double z = ni.newZ;
                                    if (cboldpos || (x == 0 && z == 0))
                                    {
                                        x = ni.X;
                                        z = ni.Z;
                                    }
                                    Point p = GetCanvPoint(x, z);
                                    poly.Points.Add(p);
                                }
                            }
                            // Elements without the selected quantity stay gray. inpPRM_IC values
                            // are coloured by GetIcColor from the value alone, and every other
                            // quantity by GetMColor using the range gathered above.
                            Brush b = new SolidColorBrush(Colors.Gray);
                            if (_Visualization.GraphValInfo != null && ei.values.FirstOrDefault(x => x.Mnemo == _Visualization.GraphValInfo.Code) != null)
                            {
                                double val = Math.Abs(ei.values.FirstOrDefault(x => x.Mnemo == _Visualization.GraphValInfo.Code).Value);
                                if (_Visualization.GraphValInfo.Code != "inpPRM_IC")
                                {
                                    b = new SolidColorBrush(GeoUtils.GetMColor(val, MinVal2D, MaxVal2D));
                                }
                                else
                                {
                                    b = new SolidColorBrush(GeoUtils.GetIcColor(val));
                                }
                            }
                            // With the mesh on, outlines are black. Otherwise the outline uses the
                            // fill brush at zero thickness, so neighbouring polygons show no
                            // border.
                            if (cbshowmesh ?? false)
                            {
                                poly.Stroke = new SolidColorBrush(Colors.Black);
                                poly.StrokeThickness = 1;
                            }
                            else
                            {
                                poly.Stroke = b;
                                poly.StrokeThickness = 0;
                            }

                            // Without showcolors the polygon has no fill, so only the mesh lines
                            // remain.
                            if (cbshowcolors ?? false)
                            {
                                poly.Fill = b;
                            }

                            _VPCanvas.Children.Add(poly);
                        }
                    }
                }

                // Load arrows for surface elements with a positive inpLoad: a shaft from 1.5 to
                // 0.5 StepZ above the element's z, with the red tip at the lower end, pointing
                // downward.
                if (cbshowload ?? false)
                {
                    foreach (ElementInfo ei in fd.ElementList.Where(x => x.IsOnSurface && x.values.FirstOrDefault(y => y.Mnemo == "inpLoad").Value > 0))
                    {
                        Point pz2, pz;
                        pz2 = GetCanvPoint(ei.x, ((ei.z + _Visualization.StepZ * 1.5)));
                        pz = GetCanvPoint(ei.x, ei.z + _Visualization.StepZ * 0.5);

                        Line linez = new Line();
                        linez.X1 = pz2.X;
                        linez.Y1 = pz2.Y;
                        linez.X2 = pz.X;
                        linez.Y2 = pz.Y;
                        linez.Stroke = new SolidColorBrush(Colors.Black);
                        linez.StrokeThickness = 0.5;
                        _VPCanvas.Children.Add(linez);

                        System.Windows.Vector vd, v1, vdp;
                        vd = new System.Windows.Vector(pz.X, pz.Y);
                        v1 = new System.Windows.Vector(pz2.X, pz2.Y);
                        vdp = vd + (v1 - vd) * 0.2;

                        linez = new Line();
                        linez.X1 = pz.X;
                        linez.Y1 = pz.Y;
                        linez.X2 = vdp.X;
                        linez.Y2 = vdp.Y;
                        linez.Stroke = new SolidColorBrush(Colors.Red);
                        linez.StrokeThickness = 1;
                        _VPCanvas.Children.Add(linez);
                    }
                }
                // The colour scale is shown only for quantities coloured through GetMColor.
                // inpPRM_IC uses GetIcColor, which takes no range.
                if (_Visualization.GraphValInfo != null)
                    if (_Visualization.GraphValInfo.Code != "inpPRM_IC")
                        Show2DScale();
            }
            else
            {
                // With no result, the undeformed mesh is drawn from _Visualization using original
                // node positions. Every element is drawn gray, with no active filter.
                if ((cbshowmesh ?? false) || (cbshowcolors ?? false))
                {
                    foreach (var ei in _Visualization.ElementList)
                    {
                        Polygon poly = new Polygon();

                        foreach (int nn in ei.nodeNums)
                        {
                            NodeInfo ni = _Visualization.NodeList.FirstOrDefault(x => x.num == nn);
                            if (ni != null)
                            {
                                double x = ni.X;
                                double z = ni.Z;
                                Point p = GetCanvPoint(x, z);
                                poly.Points.Add(p);
                            }
                        }
                        Brush b = new SolidColorBrush(Colors.Gray);
                        if (cbshowmesh ?? false)
                        {
                            poly.Stroke = new SolidColorBrush(Colors.Black);
                            poly.StrokeThickness = 1;
                        }
                        else
                        {
                            poly.Stroke = b;
                            poly.StrokeThickness = 0;
                        }

                        if (cbshowcolors ?? false)
                        {
                            poly.Fill = b;
                        }

                        _VPCanvas.Children.Add(poly);
                    }
                }


                // Same load arrows as above, taken from _Visualization.ElementList instead of a
                // result set.
                if (cbshowload ?? false)
                {
                    foreach (ElementInfo ei in _Visualization.ElementList.Where(x => x.IsOnSurface && x.values.FirstOrDefault(y => y.Mnemo == "inpLoad").Value > 0))
                    {
                        Point pz2, pz;
                        pz2 = GetCanvPoint(ei.x, ((ei.z + _Visualization.StepZ * 1.5)));
                        pz = GetCanvPoint(ei.x, ei.z + _Visualization.StepZ * 0.5);

                        Line linez = new Line();
                        linez.X1 = pz2.X;
                        linez.Y1 = pz2.Y;
                        linez.X2 = pz.X;
                        linez.Y2 = pz.Y;
                        linez.Stroke = new SolidColorBrush(Colors.Black);
                        linez.StrokeThickness = 0.5;
                        _VPCanvas.Children.Add(linez);

                        System.Windows.Vector vd, v1, vdp;
                        vd = new System.Windows.Vector(pz.X, pz.Y);
                        v1 = new System.Windows.Vector(pz2.X, pz2.Y);
                        vdp = vd + (v1 - vd) * 0.2;

                        linez = new Line();
                        linez.X1 = pz.X;
                        linez.Y1 = pz.Y;
                        linez.X2 = vdp.X;
                        linez.Y2 = vdp.Y;
                        linez.Stroke = new SolidColorBrush(Colors.Red);
                        linez.StrokeThickness = 1;
                        _VPCanvas.Children.Add(linez);
                    }
                }
            }
        }
    }
}
