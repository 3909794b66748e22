/*
 * Renders two 2D views of finite-element results onto the shared canvas _VPCanvas.
 * View2DGraphSmith colours polygons built from each run of eight consecutive nodes of the current
 * FeaData, at their undeformed X/Z positions. View2DGraphEmpty works from _Visualization.NodeList
 * and shifts each node by its u and v values. It can draw node markers, a Delaunay mesh filtered
 * by the section contour and an edge-length limit, and load arrows, each behind its own checkbox
 * flag. Both methods clear the canvas, switch the 2D/3D flags, scan nodes to set MinVal2D and
 * MaxVal2D before colouring, since GetMColor maps values into that range, then call a scale
 * method.
 */
using dorvatra.models;
using MIConvexHull;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace dorvatra.forms
{

    public partial class Fea_ViewModel : INotifyPropertyChanged
    {
        #region View Methods






        /// <summary>
        /// Draws the current result set as filled polygons, one per eight nodes, each coloured by
        /// the mean absolute value of the selected quantity over those nodes. Coordinates are the
        /// raw X and Z, with no displacement added.
        /// </summary>
        public void View2DGraphSmith()
        {
            // CurrFeaIndex must be a valid index into FeaDataList; nothing here checks it.
            FeaData Data = _Visualization.FeaDataList[CurrFeaIndex];
            _Is2DVisible = true;
            _Is3DVisible = false;

            // Clearing first means each call redraws from scratch rather than stacking on an
            // earlier view.
            _VPCanvas.Children.Clear();
            double maxlen = 0;
            // The backing fields are set directly above, so the bindings learn of the change only
            // through these notifications.
            OnPropertyChanged("Is2DVisible");
            OnPropertyChanged("Is3DVisible");
            int CurrNodePos = 0;

      
            // The range starts inverted so that the first value found becomes both the minimum and
            // the maximum.
            MinVal2D = 1e18;
            MaxVal2D = -1e18;

            foreach (var node in Data.NodeList)
            {

                double u = 0, v = 0, val = 0;
                if (node.values is not null)
                {
                    if (node.values.FirstOrDefault(x => x.Mnemo == "u") is not null)
                    {
                        u = node.values.FirstOrDefault(x => x.Mnemo == "u").Value;
                    }
                    if (node.values.FirstOrDefault(x => x.Mnemo == "v") is not null)
                    {
                        v = node.values.FirstOrDefault(x => x.Mnemo == "v").Value;
                    }
                    var len = Math.Sqrt(u * u + v * v);
                    if (len > maxlen)
                    {
                        maxlen = len;
                    }


                    // Only the absolute value counts, so the range and the colours ignore sign;
                    // for example, values -5 and 3 give a range of 3 to 5.
                    if (node.values.FirstOrDefault(x => x.Mnemo == _Visualization.GraphValInfo.Code) is not null)
                    {
                        val = Math.Abs(node.values.FirstOrDefault(x => x.Mnemo == _Visualization.GraphValInfo.Code).Value);



                        if (MaxVal2D < val)
                            MaxVal2D = val;
                        if (MinVal2D > val)
                            MinVal2D = val;
                    }
                    else
                    {
                        // A node with no value for the selected code resets the range to 0..1.
                        // Nodes scanned later can still raise the maximum, while the minimum stays
                        // at 0 because absolute values never go below it.
                        MaxVal2D = 1;
                        MinVal2D = 0;
                    }
                }
                else
                {
                    // A node with no values list at all gets the same 0..1 reset.
                    MaxVal2D = 1;
                    MinVal2D = 0;
                }


               
                CurrNodePos++;
            }
            maxlen += Math.Sqrt(_Visualization.StepX * _Visualization.StepX + _Visualization.StepZ * _Visualization.StepZ);


            // Nodes are consumed eight at a time, in list order, as the corners of one polygon.
            // The node count must be a multiple of eight, or the last group indexes past the end
            // of NodeList.
            for (int CurrNum = 0; CurrNum < Data.NodeList.Count; CurrNum += 8)
            {

                Polygon contourElement = new Polygon()
                {
                    Stroke = new SolidColorBrush(Colors.Black),
                    StrokeThickness = 1
                };
                double val = 0;
                contourElement.Points.Add(GetCanvPoint(Data.NodeList[CurrNum].X, Data.NodeList[CurrNum].Z, false));
                contourElement.Points.Add(GetCanvPoint(Data.NodeList[CurrNum + 1].X, Data.NodeList[CurrNum + 1].Z, false));
                contourElement.Points.Add(GetCanvPoint(Data.NodeList[CurrNum + 2].X, Data.NodeList[CurrNum + 2].Z, false));
                contourElement.Points.Add(GetCanvPoint(Data.NodeList[CurrNum + 3].X, Data.NodeList[CurrNum + 3].Z, false));
                contourElement.Points.Add(GetCanvPoint(Data.NodeList[CurrNum + 4].X, Data.NodeList[CurrNum + 4].Z, false));
                contourElement.Points.Add(GetCanvPoint(Data.NodeList[CurrNum + 5].X, Data.NodeList[CurrNum + 5].Z, false));
                contourElement.Points.Add(GetCanvPoint(Data.NodeList[CurrNum + 6].X, Data.NodeList[CurrNum + 6].Z, false));
                contourElement.Points.Add(GetCanvPoint(Data.NodeList[CurrNum + 7].X, Data.NodeList[CurrNum + 7].Z, false));
                
                // A missing values list or a missing code adds 0, which still counts in the
                // division by eight below.
                val += Math.Abs(Data.NodeList[CurrNum].values?.FirstOrDefault<ValueInfo>(x => x.Mnemo == _Visualization.GraphValInfo.Code)?.Value ?? 0);
                val += Math.Abs(Data.NodeList[CurrNum + 1].values?.FirstOrDefault<ValueInfo>(x => x.Mnemo == _Visualization.GraphValInfo.Code)?.Value ?? 0);
                val += Math.Abs(Data.NodeList[CurrNum + 2].values?.FirstOrDefault<ValueInfo>(x => x.Mnemo == _Visualization.GraphValInfo.Code)?.Value ?? 0);
                val += Math.Abs(Data.NodeList[CurrNum + 3].values?.FirstOrDefault<ValueInfo>(x => x.Mnemo == _Visualization.GraphValInfo.Code)?.Value ?? 0);
                val += Math.Abs(Data.NodeList[CurrNum + 4].values?.FirstOrDefault<ValueInfo>(x => x.Mnemo == _Visualization.GraphValInfo.Code)?.Value ?? 0);
                val += Math.Abs(Data.NodeList[CurrNum + 5].values?.FirstOrDefault<ValueInfo>(x => x.Mnemo == _Visualization.GraphValInfo.Code)?.Value ?? 0);
                val += Math.Abs(Data.NodeList[CurrNum + 6].values?.FirstOrDefault<ValueInfo>(x => x.Mnemo == _Visualization.GraphValInfo.Code)?.Value ?? 0);
                val += Math.Abs(Data.NodeList[CurrNum + 7].values?.FirstOrDefault<ValueInfo>(x => x.Mnemo == _Visualization.GraphValInfo.Code)?.Value ?? 0);

                // Mean of the eight absolute values: for example, 1 through 8 sum to 36 and give
                // 4.5. This mean is mapped to a colour against the range found above.
                contourElement.Fill = new SolidColorBrush(common.GeoUtils.GetMColor(val / 8, MinVal2D, MaxVal2D));


               




                _VPCanvas.Children.Add(contourElement);

            }
            // Show2DScale is called once, after all polygons are on the canvas.
            Show2DScale();
        }



        /// <summary>
        /// Draws the deformed section from _Visualization.NodeList, with every node moved by its u
        /// and v values. The optional layers are chosen by cbshownodes, cbshowmesh, cbshowcolors
        /// and cbshowload, and a null flag counts as off.
        /// </summary>
        public void View2DGraphEmpty()
        {
            _Is2DVisible = true;
            _Is3DVisible = false;

            _VPCanvas.Children.Clear();
            double maxlen = 0;
            var nodes = new List<Vertex>();
            OnPropertyChanged("Is2DVisible");
            OnPropertyChanged("Is3DVisible");
            int CurrNodePos = 0;


            MinVal2D = 1e18;
            MaxVal2D = -1e18;

            // This loop reads node.values without a null check, so every node here needs a values
            // list.
            foreach (var node in _Visualization.NodeList)
            {
                
                double u = 0, v = 0, val = 0;
                if (node.values.FirstOrDefault(x => x.Mnemo == "u") is not null) 
                {
                    u = node.values.FirstOrDefault(x => x.Mnemo == "u").Value;
                }
                if (node.values.FirstOrDefault(x => x.Mnemo == "v") is not null)
                {
                    v = node.values.FirstOrDefault(x => x.Mnemo == "v").Value;
                }
                // maxlen ends as the largest displacement magnitude; for example, u = 0.3 and v =
                // 0.4 give 0.5.
                var len = Math.Sqrt(u * u + v * v);
                if (len > maxlen)
                {
                    maxlen = len;
                }


                // Nodes lacking the selected code leave the range untouched here, unlike the 0..1
                // reset in View2DGraphSmith.
                if (node.values.FirstOrDefault(x => x.Mnemo == _Visualization.GraphValInfo.Code) is not null)
                {
                    val = Math.Abs(node.values.FirstOrDefault(x => x.Mnemo == _Visualization.GraphValInfo.Code).Value);



                    if (MaxVal2D < val)
                        MaxVal2D = val;
                    if (MinVal2D > val)
                        MinVal2D = val;
                }
                if (cbshownodes ?? false)
                {
                    // The marker sits at the displaced position. The 6 by 6 ellipse is shifted by
                    // 3 both ways so its centre lands on the point, and ZIndex 1 keeps it and its
                    // label above the triangles.
                    Point pt = GetCanvPoint(node.X + u, node.Z + v, false);
                    var el = new Ellipse();
                    el.Stroke = new SolidColorBrush(Colors.Black);
                    el.Fill = new SolidColorBrush(Colors.Black);
                    el.StrokeThickness = 1;
                    el.Height = 6;
                    el.Width = 6;
                    el.SetValue(Canvas.TopProperty, pt.Y - 3);
                    el.SetValue(Canvas.LeftProperty, pt.X-3);
                    el.SetValue(Panel.ZIndexProperty, 1);
                    _VPCanvas.Children.Add(el);
                    var txt = new TextBlock();
                    txt.Text =  $"{node.num}";
                    txt.SetValue(Canvas.TopProperty, pt.Y - 8);
                    txt.SetValue(Canvas.LeftProperty, pt.X - 3);
                    txt.SetValue(Panel.ZIndexProperty, 1);
                    txt.FontSize = 4;
                    _VPCanvas.Children.Add(txt);
                }
                // Each vertex keeps both positions: the displaced one drives the triangulation and
                // drawing, and the original one drives the inside-contour test below. val is 0
                // when the node has no value for the code.
                nodes.Add(new Vertex(node.X + u, node.Z + v, new Point(node.X, node.Z), val));





                CurrNodePos++;
            }
            // Edge-length limit for triangles, equal to the largest displacement plus five grid
            // diagonals. For example, with StepX 3 and StepZ 4: 0.5 + 5 * sqrt(3*3 + 4*4) = 25.5.
            maxlen += 5 * Math.Sqrt(_Visualization.StepX * _Visualization.StepX + _Visualization.StepZ * _Visualization.StepZ);


            // The contour is built from the same node list and is used below for the inside test
            // through PointInPolygon.
            var contour = _Visualization.GetSectionContour(_Visualization.NodeList);

         

            Polygon contourElement = new Polygon()
            {
                Stroke = new SolidColorBrush(Colors.Red),
                StrokeThickness = 2
            };
            foreach (var point in contour.Points)
                contourElement.Points.Add(GetCanvPoint(point,false));

            if ((cbshowmesh ?? false) || (cbshowcolors ?? false))
            {
                // The Delaunay triangulation covers the convex hull of the displaced points, so it
                // also spans gaps and concave parts of the section. The two tests below discard
                // such triangles.
                var triangles = Triangulation.CreateDelaunay(nodes).Cells;

                    

                foreach (var triangle in triangles)
                {
                    Polygon element;
                    // Without the mesh flag the outline thickness is 0, so only the colour fill
                    // shows.
                    if (cbshowmesh ?? false)
                    {
                        element = new Polygon()
                        {
                            Stroke = new SolidColorBrush(Colors.Black),
                            StrokeThickness = 1
                        };
                    }
                    else
                    {
                        element = new Polygon()
                        {
                            Stroke = new SolidColorBrush(Colors.Black),
                            StrokeThickness = 0
                        };

                    }
                    double CenterX = 0;
                    double CenterY = 0;
                    double val = 0;
                    // Each 2D Delaunay cell has three vertices, hence the division by 3 for both
                    // the mean value and the centroid.
                    foreach (var vertice in triangle.Vertices)
                    {
                        element.Points.Add(GetCanvPoint(vertice.Position[0], vertice.Position[1], false));

                        val += vertice.Value;
                        CenterX += vertice.OldPosition.X;
                        CenterY += vertice.OldPosition.Y;

                    }
                    if (cbshowcolors??false)
                        element.Fill = new SolidColorBrush(common.GeoUtils.GetMColor(val / 3, MinVal2D, MaxVal2D));

                    // The centroid comes from the undeformed positions, so this test against the
                    // contour does not depend on how far the nodes moved.
                    if (contour.PointInPolygon(CenterX / 3, CenterY / 3))
                    {
                        var points = new List<Point>();
                        foreach (var vertice in triangle.Vertices)
                        {
                            points.Add(new Point(vertice.Position[0], vertice.Position[1]));
                        }
                        // Only the edges from vertex 0 to 1 and from 1 to 2 are compared with
                        // maxlen, measured in displaced coordinates.
                        if (common.GeoUtils.PointToPointDist(points[0], points[1]) <= maxlen && common.GeoUtils.PointToPointDist(points[1], points[2]) <= maxlen)
                            _VPCanvas.Children.Add(element);

                    }
                }
            }
            // Load arrows are drawn only on nodes whose inpLoad value is present and nonzero; the
            // value's size and sign do not change the drawing.
            if (cbshowload ?? false)
            {
                var KoeffLoad = 1;
                // Shape in model units: a stem of length KoeffLoad from the node along Z, plus two
                // head strokes reaching step along X on either side and step along Z.
                var step = 0.2;
                foreach (var node in _Visualization.NodeList)
                {
                    var valload = node.values.FirstOrDefault(x => x.Mnemo == "inpLoad");
                    if (valload is not null&&Math.Abs(valload.Value) > 0)
                    {
                        double u = 0, v = 0;
                        if (node.values.FirstOrDefault(x => x.Mnemo == "u") is not null)
                        {
                            u = node.values.FirstOrDefault(x => x.Mnemo == "u").Value;
                        }
                        if (node.values.FirstOrDefault(x => x.Mnemo == "v") is not null)
                        {
                            v = node.values.FirstOrDefault(x => x.Mnemo == "v").Value;
                        }
                        double X = node.X + u,
            Z = node.Z + v;
                        


                        double cX = X,
                            cY1 = Z + KoeffLoad,
                            lX3 = X + step, lY3 = Z + step,
                            rX3 = X - step, rY3 = Z + step;
                        // All three lines start at the displaced node point, so the arrow head is
                        // drawn at the node itself.
                        var cPoint = GetCanvPoint(cX, Z, false);
                        var cPointV = GetCanvPoint(cX, cY1, false);


                        var lPoint2 = GetCanvPoint(lX3, lY3, false);

                        var rPoint3 = GetCanvPoint(rX3, rY3, false);

                        Line line = new Line()
                        {
                            X1 = cPoint.X,
                            Y1 = cPoint.Y,
                            X2 = cPointV.X,
                            Y2 = cPointV.Y,

                            Stroke = new SolidColorBrush(Colors.Black),
                            StrokeThickness = 1,


                        };
                        Line line2 = new Line()
                        {
                            X1 = cPoint.X,
                            Y1 = cPoint.Y,
                            X2 = lPoint2.X,
                            Y2 = lPoint2.Y,

                            Stroke = new SolidColorBrush(Colors.Black),
                            StrokeThickness = 1,


                        };
                        Line line3 = new Line()
                        {
                            X1 = cPoint.X,
                            Y1 = cPoint.Y,
                            X2 = rPoint3.X,
                            Y2 = rPoint3.Y,

                            Stroke = new SolidColorBrush(Colors.Black),
                            StrokeThickness = 1,


                        };
                        _VPCanvas.Children.Add(line);
                        _VPCanvas.Children.Add(line2);
                        _VPCanvas.Children.Add(line3);
                    }
                }
            }
            // Show2DScaleEmpty is the scale counterpart for this view and is called once all
            // layers are drawn.
            Show2DScaleEmpty();
        }
        #endregion
    }

}
