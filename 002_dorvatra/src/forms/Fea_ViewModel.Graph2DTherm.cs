/*
 * Redraws the 2D canvas for one result. It walks the nodes of either the current FEA data set or
 * `_Visualization.NodeList`, depending on whether `LastResult` is `Shift`. Each node is moved by
 * its "u"/"v" values, and the absolute value of the selected graph quantity is folded into
 * `MinVal2D` and `MaxVal2D`. The moved points are Delaunay-triangulated, and each cell is kept
 * only if it passes a section-contour test and edge and area limits; kept cells are drawn as mesh
 * lines, colour fills or both. Node markers and load arrows are optional, and `Show2DScale(1)`
 * runs only after the min/max pass has finished.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using MIConvexHull;
using dorvatra.common;
using dorvatra.models;

namespace dorvatra.forms {
    #region ViewModel
	
    public partial class Fea_ViewModel : INotifyPropertyChanged
    {
		
		/// <summary>
		/// Reads shared view-model state (`LastResult`, `CurrFeaIndex`, the `cbshow*` flags,
		/// `_Visualization`) and writes `MinVal2D`/`MaxVal2D`, so those fields reflect the last
		/// drawn result after each call.
		/// </summary>
		public void View2DGraphTherm()
        {
            // `fea1` is replaced only when `LastResult` is not `Shift`; every later read of it is
            // guarded by the same test, so the empty instance is never drawn from.
            var fea1 = new FeaData();
            // Backing fields are set directly, which raises no notification, so
            // `OnPropertyChanged` is called for both names below.
            _Is2DVisible = true;
            _Is3DVisible = false;
            // Clearing first keeps repeated calls from stacking shapes from earlier draws.
            _VPCanvas.Children.Clear();
            double TempMax = 0;
            var pnts = new List<Vertex>();
            OnPropertyChanged("Is2DVisible");
            OnPropertyChanged("Is3DVisible");
            int idx = 0;
            // Sentinels that any real value replaces; if no node carries the selected code, they
            // stay at 1e18 and -1e18.
            MinVal2D = 1e18;
            MaxVal2D = -1e18;

            // Both branches run identical per-node logic and differ only in the node source.
            if (LastResult != ResultType.Shift) {
                fea1 = _Visualization.FeaDataList[CurrFeaIndex];

                foreach (NodeInfo n1 in fea1.NodeList) {
                    double Ux = 0;
                    double Uz = 0;
                    double Val = 0;
                    // A missing "u" or "v" leaves that component at 0, so the node is drawn at its
                    // original X/Z.
                    if (n1.values.FirstOrDefault(x => x.Mnemo == "u") != null) {
                        Ux = n1.values.FirstOrDefault(x => x.Mnemo == "u").Value;
                    }
                    if (n1.values.FirstOrDefault(x => x.Mnemo == "v") != null) {
                        Uz = n1.values.FirstOrDefault(x => x.Mnemo == "v").Value;
                    }
                    // Displacement length; for example, Ux=3 and Uz=4 give 5.
                    var Len1 = Math.Sqrt(Ux * Ux + Uz * Uz);

                    if (Len1 > TempMax) {
                        TempMax = Len1;
                    }
                    if (n1.values.FirstOrDefault(x => x.Mnemo == _Visualization.GraphValInfo.Code) != null) {
                        // Min/max track magnitudes, so values -7 and 2 give `MinVal2D`=2 and
                        // `MaxVal2D`=7. A node without the code keeps `Val`=0, which leaves the
                        // range untouched but still enters triangle colour averages.
                        Val = Math.Abs(n1.values.FirstOrDefault(x => x.Mnemo == _Visualization.GraphValInfo.Code).Value);
                        if (MaxVal2D < Val) {
                            MaxVal2D = Val;
                        }
                        if (MinVal2D > Val) {
                            MinVal2D = Val;
                        }
                    }
                    // A 6×6 dot is centred on the moved point by the -3 offsets. The label sits 8
                    // units higher, since canvas Y grows downward.
                    if (cbshownodes == true) {
                        var p1 = GetCanvPoint(n1.X + Ux, n1.Z + Uz, false);

                        var r1 = new Ellipse();
                        r1.Stroke = new SolidColorBrush(Colors.Black);
                        r1.Fill = new SolidColorBrush(Colors.Black);
                        r1.StrokeThickness = 1;
                        r1.Height = 6;
                        r1.Width = 6;

                        r1.SetValue(Canvas.TopProperty, p1.Y - 3);
                        r1.SetValue(Canvas.LeftProperty, p1.X - 3);
                        _VPCanvas.Children.Add(r1);

                        var t1 = new TextBlock();
                        t1.Text = $"{n1.num}";
                        t1.SetValue(Canvas.TopProperty, p1.Y - 8);
                        t1.SetValue(Canvas.LeftProperty, p1.X - 3);
                        t1.FontSize = 4;
                        _VPCanvas.Children.Add(t1);
                    }
                    // The vertex holds the moved position for triangulation and drawing, the
                    // original position for the contour test, and `Val` for colouring.
                    pnts.Add(new Vertex(n1.X + Ux, n1.Z + Uz, new Point(n1.X, n1.Z), Val));
                    idx += 1;
                }
            } else {
                // Same steps as above, applied to `_Visualization.NodeList`.
                foreach (NodeInfo n1 in _Visualization.NodeList) {
                    double Ux = 0;
                    double Uz = 0;
                    double Val = 0;
                    if (n1.values.FirstOrDefault(x => x.Mnemo == "u") != null) {
                        Ux = n1.values.FirstOrDefault(x => x.Mnemo == "u").Value;
                    }
                    if (n1.values.FirstOrDefault(x => x.Mnemo == "v") != null) {
                        Uz = n1.values.FirstOrDefault(x => x.Mnemo == "v").Value;
                    }
                    var Len1 = Math.Sqrt(Ux * Ux + Uz * Uz);

                    if (Len1 > TempMax) {
                        TempMax = Len1;
                    }
                    if (n1.values.FirstOrDefault(x => x.Mnemo == _Visualization.GraphValInfo.Code) != null) {
                        Val = Math.Abs(n1.values.FirstOrDefault(x => x.Mnemo == _Visualization.GraphValInfo.Code).Value);
                        if (MaxVal2D < Val) {
                            MaxVal2D = Val;
                        }
                        if (MinVal2D > Val) {
                            MinVal2D = Val;
                        }
                    }
                    if (cbshownodes == true) {
                        var p1 = GetCanvPoint(n1.X + Ux, n1.Z + Uz, false);

                        var r1 = new Ellipse();
                        r1.Stroke = new SolidColorBrush(Colors.Black);
                        r1.Fill = new SolidColorBrush(Colors.Black);
                        r1.StrokeThickness = 1;
                        r1.Height = 6;
                        r1.Width = 6;

                        r1.SetValue(Canvas.TopProperty, p1.Y - 3);
                        r1.SetValue(Canvas.LeftProperty, p1.X - 3);
                        _VPCanvas.Children.Add(r1);

                        var t1 = new TextBlock();
                        t1.Text = $"{n1.num}";
                        t1.SetValue(Canvas.TopProperty, p1.Y - 8);
                        t1.SetValue(Canvas.LeftProperty, p1.X - 3);
                        t1.FontSize = 4;
                        _VPCanvas.Children.Add(t1);
                    }
                    pnts.Add(new Vertex(n1.X + Ux, n1.Z + Uz, new Point(n1.X, n1.Z), Val));
                    idx += 1;
                }
            }
            // Adds five grid-cell diagonals to the largest displacement. With `StepX`=3, `StepZ`=4
            // and a largest displacement of 2, the limit becomes 2+5·5=27.
            TempMax += 5 * Math.Sqrt(_Visualization.StepX * _Visualization.StepX + _Visualization.StepZ * _Visualization.StepZ);

            GeoPolygon zone;
            // The contour comes from the same node source as the points, so the inside test
            // matches what was triangulated.
            if (LastResult != ResultType.Shift) {
                zone = _Visualization.GetSectionContour(fea1);
            } else {
                zone = _Visualization.GetSectionContour(_Visualization.NodeList);
            }
            var polyZone = new Polygon();
            polyZone.Stroke = new SolidColorBrush(Colors.Red);
            polyZone.StrokeThickness = 2;
            foreach (Point p1 in zone.Points) {
                polyZone.Points.Add(GetCanvPoint(p1, false));
            }
            // Triangulation runs only when mesh lines or colours are requested.
            if (cbshowmesh == true || cbshowcolors == true) {
                // Triangulation uses the moved positions. Each 2D cell has three vertices, which
                // is why sums below are divided by 3.
                var triangles = Triangulation.CreateDelaunay(pnts).Cells;
                // Triangles with area below a quarter of one grid cell are dropped; with `StepX`=2
                // and `StepZ`=4 the cutoff is 2.
                var maxArea = _Visualization.StepX * _Visualization.StepZ / 4;
                foreach (var tr in triangles) {
                    Polygon ln;
                    // With colours only, the stroke width is 0 so just the fill shows.
                    if (cbshowmesh == true) {
                        ln = new Polygon() { Stroke = new SolidColorBrush(Colors.Black), StrokeThickness = 1 };
                    } else {
                        ln = new Polygon() { Stroke = new SolidColorBrush(Colors.Black), StrokeThickness = 0 };
                    }
                    double centerX = 0;
                    double centerY = 0;
                    double val = 0;
                    // Sums the vertex values and the original coordinates to get the cell's mean
                    // value and undeformed centroid.
                    foreach (var v in tr.Vertices) {
                        ln.Points.Add(GetCanvPoint(v.Position[0], v.Position[1], false));
                        val += v.Value;
                        centerX += v.OldPosition.X;
                        centerY += v.OldPosition.Y;
                    }
                    if (cbshowcolors == true) {
                        // The mean of the three vertex values is mapped into the
                        // `MinVal2D`..`MaxVal2D` range computed above.
                        ln.Fill = new SolidColorBrush(GeoUtils.GetMColor(val / 3, MinVal2D, MaxVal2D));
                    }
                    // The centroid is tested in original coordinates against the contour, so cells
                    // bridging gaps or concave parts outside the section are skipped.
                    if (zone.PointInPolygon(centerX / 3, centerY / 3)) {
                        var pl1 = new List<Point>();
                        foreach (var v in tr.Vertices) {
                            pl1.Add(new Point(v.Position[0], v.Position[1]));
                        }
                        if (GeoUtils.PointToPointDist(pl1[0], pl1[1]) <= TempMax && GeoUtils.PointToPointDist(pl1[1], pl1[2]) <= TempMax && GeoUtils.GetTriangleArea(pl1) >= maxArea) {
                            _VPCanvas.Children.Add(ln);
                        }
                    }
                }
            }
            // Each node with a nonzero "inpLoad" gets a fixed-size arrow whatever the load's sign
            // or size. The shaft runs from the moved node up `Lvl`=1 in Z. Two barbs run from the
            // node to ±0.2 in X at +0.2 in Z. For example, a node at (10,0) gets its shaft to
            // (10,1) and barbs to (10.2,0.2) and (9.8,0.2).
            if (cbshowload == true) {
                double Lvl = 1;
                double r1 = 0.2;
                if (LastResult != ResultType.Shift) {
                    foreach (NodeInfo n1 in fea1.NodeList) {
                        var val = n1.values.FirstOrDefault(x => x.Mnemo == "inpLoad");
                        if (val != null) {

                            // Zero loads are skipped, so only nodes actually loaded get an arrow.
                            if (Math.Abs(val.Value) > 0) {
                                double Ux = 0;
                                double Uz = 0;
                                if (n1.values.FirstOrDefault(x => x.Mnemo == "u") != null) {
                                    Ux = n1.values.FirstOrDefault(x => x.Mnemo == "u").Value;
                                }
                                if (n1.values.FirstOrDefault(x => x.Mnemo == "v") != null) {
                                    Uz = n1.values.FirstOrDefault(x => x.Mnemo == "v").Value;

                                }

                                // The arrow is anchored at the moved node position, matching the
                                // markers and mesh.
                                var x1 = n1.X + Ux;
                                var y1 = n1.Z + Uz;

                                var x2 = n1.X + Ux;
                                var y2 = n1.Z + Uz + Lvl;

                                var x3 = n1.X + Ux + r1;
                                var y3 = n1.Z + Uz + r1;

                                var x4 = n1.X + Ux - r1;
                                var y4 = n1.Z + Uz + r1;

                                var pp1 = GetCanvPoint(x1, y1, false);
                                var pp2 = GetCanvPoint(x2, y2, false);
                                var pp3 = GetCanvPoint(x3, y3, false);
                                var pp4 = GetCanvPoint(x4, y4, false);

                                var l1 = new Line() {
                                    X1 = pp1.X,
                                    Y1 = pp1.Y,
                                    X2 = pp2.X,
                                    Y2 = pp2.Y,
                                    Stroke = new SolidColorBrush(Colors.Black),
                                    StrokeThickness = 1
                                };

                                var l2 = new Line() {
                                    X1 = pp1.X,
                                    Y1 = pp1.Y,
                                    X2 = pp3.X,
                                    Y2 = pp3.Y,
                                    Stroke = new SolidColorBrush(Colors.Black),
                                    StrokeThickness = 1
                                };

                                var l3 = new Line() {
                                    X1 = pp1.X,
                                    Y1 = pp1.Y,
                                    X2 = pp4.X,
                                    Y2 = pp4.Y,
                                    Stroke = new SolidColorBrush(Colors.Black),
                                    StrokeThickness = 1
                                };

                                _VPCanvas.Children.Add(l1);
                                _VPCanvas.Children.Add(l2);
                                _VPCanvas.Children.Add(l3);
                            }
                        }
                    }
                } else {
                    // Same arrow drawing, using `_Visualization.NodeList`.
                    foreach (NodeInfo n1 in _Visualization.NodeList) {
                        var val = n1.values.FirstOrDefault(x => x.Mnemo == "inpLoad");
                        if (val != null) {

                            if (Math.Abs(val.Value) > 0) {
                                double Ux = 0;
                                double Uz = 0;
                                if (n1.values.FirstOrDefault(x => x.Mnemo == "u") != null) {
                                    Ux = n1.values.FirstOrDefault(x => x.Mnemo == "u").Value;
                                }
                                if (n1.values.FirstOrDefault(x => x.Mnemo == "v") != null) {
                                    Uz = n1.values.FirstOrDefault(x => x.Mnemo == "v").Value;

                                }

                                var x1 = n1.X + Ux;
                                var y1 = n1.Z + Uz;

                                var x2 = n1.X + Ux;
                                var y2 = n1.Z + Uz + Lvl;

                                var x3 = n1.X + Ux + r1;
                                var y3 = n1.Z + Uz + r1;

                                var x4 = n1.X + Ux - r1;
                                var y4 = n1.Z + Uz + r1;

                                var pp1 = GetCanvPoint(x1, y1, false);
                                var pp2 = GetCanvPoint(x2, y2, false);
                                var pp3 = GetCanvPoint(x3, y3, false);
                                var pp4 = GetCanvPoint(x4, y4, false);

                                var l1 = new Line() {
                                    X1 = pp1.X,
                                    Y1 = pp1.Y,
                                    X2 = pp2.X,
                                    Y2 = pp2.Y,
                                    Stroke = new SolidColorBrush(Colors.Black),
                                    StrokeThickness = 1
                                };

                                var l2 = new Line() {
                                    X1 = pp1.X,
                                    Y1 = pp1.Y,
                                    X2 = pp3.X,
                                    Y2 = pp3.Y,
                                    Stroke = new SolidColorBrush(Colors.Black),
                                    StrokeThickness = 1
                                };

                                var l3 = new Line() {
                                    X1 = pp1.X,
                                    Y1 = pp1.Y,
                                    X2 = pp4.X,
                                    Y2 = pp4.Y,
                                    Stroke = new SolidColorBrush(Colors.Black),
                                    StrokeThickness = 1
                                };

                                _VPCanvas.Children.Add(l1);
                                _VPCanvas.Children.Add(l2);
                                _VPCanvas.Children.Add(l3);
                            }
                        }
                    }
                }
            }
            // Called last, after `MinVal2D` and `MaxVal2D` hold this draw's range.
            Show2DScale(1);
        }
    }
    #endregion
}
