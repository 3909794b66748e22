/*
 * Drives the finite-element results view: an orbit camera for the 3D viewport, a 2D canvas drawing
 * of the section, and the commands that open the settings, table, graph and plan dialogs. The
 * camera properties compute position, look direction and up vector from a distance and two angles
 * around the centre of the model box, and the CamDistance setter tells bindings to re-read them.
 * View2DGraph picks one node set, either the current result step or the bare model, and uses it
 * for node markers, a Delaunay mesh coloured by the chosen value, load arrows and the fracture
 * line. MakeSettings rebuilds the calculator for the selected analysis type and then redraws
 * through ViewGraph. Change notification goes through OnPropertyChanged, which raises the
 * PropertyChanged event held in the ary field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.ComponentModel;
using dorvatra.models;
using MIConvexHull;
using dorvatra.common;

namespace dorvatra.forms
{
    public partial class Fea_ViewModel : INotifyPropertyChanged
    {
        #region Camera Vision

        /// <summary>
        /// Places the camera on a sphere of radius _CamDistance around the centre of the model box:
        /// _CamXAngle turns it in the XY plane and _CamYAngle raises it toward +Z. With both angles
        /// 0 and distance 10 the camera sits at the centre plus (10, 0, 0).
        /// </summary>
        private Point3D GetCamPos()
        {
            Point3D pos = new Point3D(_Visualization.Width / 2 + _CamDistance * Math.Cos(_CamYAngle) * Math.Cos(_CamXAngle),
                _Visualization.Length / 2 + _CamDistance * Math.Cos(_CamYAngle) * Math.Sin(_CamXAngle),
                _Visualization.Depth / 2 + _CamDistance * Math.Sin(_CamYAngle));
            return pos;
        }

        /// <summary>
        /// Points from the camera to the centre of the model box and scales the result to unit
        /// length. It reads camPos, so it follows the same three fields that GetCamPos uses.
        /// </summary>
        private Vector3D GetCamDir()
        {
            Vector3D dir = new Vector3D(_Visualization.Width / 2 - camPos.X,
                _Visualization.Length / 2 - camPos.Y,
                _Visualization.Depth / 2 - camPos.Z);
            dir.Normalize();
            return dir;
        }

        //Camera position
        public Point3D camPos
        {
            // Recomputed on every read and never cached, so the caller has to raise "camPos"
            // itself whenever the distance or an angle changes.
            get
            {                
                return GetCamPos();
            }
        }

        //Camera direction vector
        public Vector3D lookDir
        {
            // Reading this property also turns the directional light so it shines along the view,
            // which keeps the light on whatever side the camera faces. GetCamDir is evaluated
            // twice, and both calls return the same vector.
            get
            {
                _Light.Direction = GetCamDir();
                return GetCamDir();
            }
        }

        //Up Direction
        public Vector3D upDir
        {
            // This is the derivative of the camera position with respect to the elevation angle.
            // At _CamYAngle = 0 it is (0, 0, 1). At 90° it lies flat in the XY plane, pointing
            // opposite the azimuth, so the view never gets an up vector parallel to the look
            // direction.
            get
            {             
                // This is perpendicular to the view vector and tilts with the camera, pointing
                // toward +Z.
                Vector3D v1 = new Vector3D(-Math.Sin(_CamYAngle) * Math.Cos(_CamXAngle),
                    -Math.Sin(_CamYAngle) * Math.Sin(_CamXAngle),
                    Math.Cos(_CamYAngle));
                v1.Normalize();
                
                return v1;
            }
        }
                
        //The FieldOfView changes "how much" of the 3d scene is seen on the 2D screen. 
        public double fieldOfView
        {
            // A fixed value in degrees. Nothing in this file changes it.
            get
            {
                return 60;
            }
        }

        //camera distance
        public double CamDistance
        {
            get
            {
                return _CamDistance;
            }
            // The three camera properties are derived and not stored, so each of them has to be
            // named here for bindings to re-read it. ShowAxis then rebuilds the axis display for
            // the new distance, using the current showTPNames flag.
            set
            {
                _CamDistance = value;
                OnPropertyChanged("camPos");
                OnPropertyChanged("lookDir");
                OnPropertyChanged("upDir");
                ShowAxis(showTPNames);
            }
        }
        #endregion

        #region Methods

        //View 2D-xz section with loads   
        public void View2DGraph()
        {
            // The fresh FeaData stands in for the case with no result. Its FracSurfInfo is read at
            // the end of this method, before LastResult is tested.
            FeaData feaData = new FeaData();
            _Is2DVisible = true;
            _Is3DVisible = false;
            // Wipes everything on the 2D canvas, including the previous scale, fracture line and
            // arrows. Each call redraws the whole picture from scratch.
            _VPCanvas.Children.Clear();

            // Ends up holding the largest displacement length |(u, v)| over all nodes, which later
            // becomes the cut-off length for triangle edges.
            double maxHyp = 0;
            List<Vertex> Verts = new List<Vertex>();

            OnPropertyChanged("Is2DVisible");
            OnPropertyChanged("Is3DVisible");

            int k = 0;
            // The sentinels ±1e18 guarantee that the first node carrying the graph value replaces
            // both bounds. If no node carries it, the bounds stay at these extremes.
            MinVal2D = 1e18;
            MaxVal2D = -1e18;                  

            // When a result exists the nodes come from the result step at CurrFeaIndex; otherwise
            // they come from the model's own node list. The two branches do the same work apart
            // from that source.
            if (LastResult != ResultType.ResNone)
            {
                feaData = _Visualization.FeaDataList[CurrFeaIndex];
                foreach (NodeInfo node in feaData.NodeList)
                {                    
                    double dU = 0;
                    double dV = 0;
                    double yData = 0;
                    // A node with no "u" or "v" entry is treated as undisplaced. The drawn point
                    // is (X + u, Z + v): the model's Z axis is used as the vertical axis of the
                    // section.
                    if (node.values.FirstOrDefault(x => x.Mnemo == "u") != null)
                    {
                        dU = node.values.FirstOrDefault(x => x.Mnemo == "u").Value;
                    }
                    if (node.values.FirstOrDefault(x => x.Mnemo == "v") != null)
                    {
                        dV = node.values.FirstOrDefault(x => x.Mnemo == "v").Value;
                    }
                    double hyp = Math.Sqrt(dU * dU + dV * dV);
                    if (hyp > maxHyp) maxHyp = hyp;

                    // The graph value is looked up by the Code of the selected GraphValInfo. Nodes
                    // without that entry keep yData = 0 for colouring, but they do not move the
                    // min/max bounds.
                    if (_Visualization.GraphValInfo != null)
                    {
                        if (node.values.FirstOrDefault(x => x.Mnemo == _Visualization.GraphValInfo.Code) != null)
                        {
                            yData = node.values.FirstOrDefault(x => x.Mnemo == _Visualization.GraphValInfo.Code).Value;
                            if (MaxVal2D < yData)
                                MaxVal2D = yData;
                            if (MinVal2D > yData)
                                MinVal2D = yData;
                        }
                    }                    

                    if(cbshownodes == true)
                    {
                        // Node dots are 6×6 and shifted by half their size, 3, so they are centred
                        // on the point. The number label sits 8 units above and 3 to the left.
                        Point nodP = GetCanvPoint(node.X + dU, node.Z + dV);
                        Ellipse nodOt = new Ellipse();
                        nodOt.Stroke = new SolidColorBrush(Colors.Black);
                        nodOt.Fill = new SolidColorBrush(Colors.Black);
                        nodOt.StrokeThickness = 1;
                        nodOt.Height = 6;
                        nodOt.Width = 6;
                        nodOt.SetValue(Canvas.TopProperty, nodP.Y - 3);
                        nodOt.SetValue(Canvas.LeftProperty, nodP.X - 3);
                        _VPCanvas.Children.Add(nodOt);

                        var nodNum = new TextBlock();
                        nodNum.Text = $"{node.num}";

                        nodNum.SetValue(Canvas.TopProperty, nodP.Y - 8);
                        nodNum.SetValue(Canvas.LeftProperty, nodP.X - 3);
                        nodNum.FontSize = 4;
                        _VPCanvas.Children.Add(nodNum);
                    }
                    // Each vertex keeps both positions. The deformed one is used for triangulation
                    // and drawing, and the original (X, Z) is used later to test whether a
                    // triangle lies inside the section contour.
                    Verts.Add(new Vertex(node.X + dU, node.Z + dV, new Point(node.X, node.Z), yData));
                    k++;
                }
            }
            else
            {
                foreach (NodeInfo node in _Visualization.NodeList)
                {                    
                    double dU = 0;
                    double dV = 0;
                    double yData = 0;
                    if (node.values.FirstOrDefault(x => x.Mnemo == "u") != null)
                    {
                        dU = node.values.FirstOrDefault(x => x.Mnemo == "u").Value;
                    }
                    if (node.values.FirstOrDefault(x => x.Mnemo == "v") != null)
                    {
                        dV = node.values.FirstOrDefault(x => x.Mnemo == "v").Value;
                    }
                    double hyp = Math.Sqrt(dU * dU + dV * dV);
                    if (hyp > maxHyp) maxHyp = hyp;

                    if (_Visualization.GraphValInfo != null)
                    {
                        if (node.values.FirstOrDefault(x => x.Mnemo == _Visualization.GraphValInfo.Code) != null)
                        {
                            yData = node.values.FirstOrDefault(x => x.Mnemo == _Visualization.GraphValInfo.Code).Value;
                            if (MaxVal2D < yData) MaxVal2D = yData;
                            if (MinVal2D > yData) MinVal2D = yData;
                        }
                    }

                    if (cbshownodes == true)
                    {
                        Point nodP = GetCanvPoint(node.X + dU, node.Z + dV);
                        Ellipse nodOt = new Ellipse();
                        nodOt.Stroke = new SolidColorBrush(Colors.Black);
                        nodOt.Fill = new SolidColorBrush(Colors.Black);
                        nodOt.StrokeThickness = 1;
                        nodOt.Height = 6;
                        nodOt.Width = 6;
                        nodOt.SetValue(Canvas.TopProperty, nodP.Y - 3);
                        nodOt.SetValue(Canvas.LeftProperty, nodP.X - 3);
                        _VPCanvas.Children.Add(nodOt);

                        var nodNum = new TextBlock();
                        nodNum.Text = $"{node.num}";

                        nodNum.SetValue(Canvas.TopProperty, nodP.Y - 8);
                        nodNum.SetValue(Canvas.LeftProperty, nodP.X - 3);
                        nodNum.FontSize = 4;
                        _VPCanvas.Children.Add(nodNum);
                    }
                    Verts.Add(new Vertex(node.X + dU, node.Z + dV, new Point(node.X, node.Z), yData));
                    k++;
                }
            }
            
            // Adds five grid-cell diagonals to the largest displacement to get the longest edge a
            // triangle may have. With StepX = 3 and StepZ = 4 the diagonal is 5, so 25 is added.
            maxHyp += 5 * Math.Sqrt(_Visualization.StepX * _Visualization.StepX + _Visualization.StepZ * _Visualization.StepZ);

            //зона геологического разреза
            GeoPolygon gp = null;
            // The contour is built from the same node source as the vertices, so the inside test
            // below matches the mesh being drawn.
            if (LastResult != ResultType.ResNone) gp = _Visualization.GetSectionContour(feaData);
            else gp = _Visualization.GetSectionContour(_Visualization.NodeList);

            Polygon plon = new Polygon();
            plon.Stroke = new SolidColorBrush(Colors.Red);
            plon.StrokeThickness = 2;
            foreach (Point dp in gp.Points)
            {
                plon.Points.Add(GetCanvPoint(dp));
            }
            //Штамп
            if (cbshowmesh == true || cbshowcolors == true)
            {
                // Delaunay triangulation of the deformed points covers their whole convex hull.
                // The contour test and the edge-length test below remove the triangles that bridge
                // gaps or lie outside the section.
                IEnumerable<DefaultTriangulationCell<Vertex>> cells = Triangulation.CreateDelaunay(Verts).Cells;

                foreach (var cell in cells)
                {
                    Polygon plg;
                    // With only colours on, the outline thickness is 0, so the triangles are drawn
                    // as fill alone.
                    if (cbshowmesh == true)
                    {
                        plg = new Polygon();
                        plg.Stroke = new SolidColorBrush(Colors.Black);
                        plg.StrokeThickness = 1;
                    }
                    else
                    {
                        plg = new Polygon();
                        plg.Stroke = new SolidColorBrush(Colors.Black);
                        plg.StrokeThickness = 0;
                    }
                    double averX = 0;
                    double averY = 0;
                    double averVal = 0;
                    // A 2D Delaunay cell has three vertices, which is why the sums below are
                    // divided by 3. The average value picks the fill colour, and the average
                    // original position is the centroid used for the inside test.
                    foreach (Vertex vert in cell.Vertices)
                    {
                        plg.Points.Add(GetCanvPoint(vert.Position[0], vert.Position[1]));
                        averVal += vert.Value;
                        averX += vert.OldPosition.X;
                        averY += vert.OldPosition.Y;
                    }
                    if (cbshowcolors == true)
                    {
                        // The colour scale runs between the min and max gathered in the node loop.
                        // Example: with bounds 0 and 10 and vertex values 2, 4 and 6, the average
                        // is 4, so the colour is taken at 40 % of the range.
                        plg.Fill = new SolidColorBrush(GeoUtils.GetMColor(averVal / 3, MinVal2D, MaxVal2D));
                    }
                    // The test uses the undeformed centroid, so a large displacement cannot push a
                    // triangle out of, or into, the section.
                    if (gp.PointInPolygon(averX/3, averY/3))
                    {
                        List<Point> verts = new List<Point>();
                        foreach (Vertex v in cell.Vertices)
                        {
                            verts.Add(new Point(v.Position[0], v.Position[1]));
                        }
                        // A triangle is added only when its first-to-second and second-to-third
                        // edges, measured in deformed coordinates, are no longer than maxHyp.
                        if (!(GeoUtils.PointToPointDist(verts[0], verts[1]) > maxHyp) && !(GeoUtils.PointToPointDist(verts[1], verts[2]) > maxHyp))
                            _VPCanvas.Children.Add(plg);
                    }
                }
            }

            //Нагрузка
            if (cbshowload == true)
            {
                // Arrow sizes are in model units: the shaft is 1 long, and each barb reaches 0.2
                // sideways and 0.2 along +Z. The arrow length ignores the load's magnitude, and
                // only a nonzero "inpLoad" causes an arrow to be drawn.
                double destLength = 1;
                double sArrow = 0.2;
                if (LastResult != ResultType.ResNone)
                {
                    foreach (NodeInfo node in feaData.NodeList)
                    {
                        ValueInfo nodeLoad = node.values.FirstOrDefault(x => x.Mnemo == "inpLoad");
                        if (nodeLoad != null)
                        {
                            if (Math.Abs(nodeLoad.Value) > 0)
                            {
                                double dU = 0;
                                double dV = 0;
                                if (node.values.FirstOrDefault(x => x.Mnemo == "u") != null)
                                {
                                    dU = node.values.FirstOrDefault(x => x.Mnemo == "u").Value;
                                }
                                if (node.values.FirstOrDefault(x => x.Mnemo == "v") != null)
                                {
                                    dV = node.values.FirstOrDefault(x => x.Mnemo == "v").Value;
                                }

                                // P1 is the displaced node, P2 is the far end of the shaft one
                                // unit along +Z, and P3 and P4 are the barb ends. Both barbs start
                                // at P1, so the tip of the arrow touches the node.
                                double x1 = node.X + dU;
                                double y1 = node.Z + dV;

                                double x2 = node.X + dU;
                                double y2 = node.Z + dV + destLength;

                                double x3 = node.X + dU + sArrow;
                                double y3 = node.Z + dV + sArrow;

                                double x4 = node.X + dU - sArrow;
                                double y4 = node.Z + dV + sArrow;

                                Point P1 = GetCanvPoint(x1, y1);
                                Point P2 = GetCanvPoint(x2, y2);
                                Point P3 = GetCanvPoint(x3, y3);
                                Point P4 = GetCanvPoint(x4, y4);

                                Line l1 = new Line();
                                l1.X1 = P1.X;
                                l1.Y1 = P1.Y;
                                l1.X2 = P2.X;
                                l1.Y2 = P2.Y;
                                l1.Stroke = new SolidColorBrush(Colors.Black);
                                l1.StrokeThickness = 1;

                                Line l2 = new Line();
                                l2.X1 = P1.X;
                                l2.Y1 = P1.Y;
                                l2.X2 = P3.X;
                                l2.Y2 = P3.Y;
                                l2.Stroke = new SolidColorBrush(Colors.Black);
                                l2.StrokeThickness = 1;

                                Line l3 = new Line();
                                l3.X1 = P1.X;
                                l3.Y1 = P1.Y;
                                l3.X2 = P4.X;
                                l3.Y2 = P4.Y;
                                l3.Stroke = new SolidColorBrush(Colors.Black);
                                l3.StrokeThickness = 1;

                                _VPCanvas.Children.Add(l1);
                                _VPCanvas.Children.Add(l2);
                                _VPCanvas.Children.Add(l3);
                            }
                        }
                    }
                }
                else
                {
                    foreach (NodeInfo node in _Visualization.NodeList)
                    {
                        ValueInfo nodeLoad = node.values.FirstOrDefault(x => x.Mnemo == "inpLoad");
                        if (nodeLoad != null)
                        {
                            if (Math.Abs(nodeLoad.Value) > 0)
                            {
                                double dU = 0;
                                double dV = 0;
                                if (node.values.FirstOrDefault(x => x.Mnemo == "u") != null)
                                {
                                    dU = node.values.FirstOrDefault(x => x.Mnemo == "u").Value;
                                }
                                if (node.values.FirstOrDefault(x => x.Mnemo == "v") != null)
                                {
                                    dV = node.values.FirstOrDefault(x => x.Mnemo == "v").Value;
                                }

                                double x1 = node.X + dU;
                                double y1 = node.Z + dV;

                                double x2 = node.X + dU;
                                double y2 = node.Z + dV + destLength;

                                double x3 = node.X + dU + sArrow;
                                double y3 = node.Z + dV + sArrow;

                                double x4 = node.X + dU - sArrow;
                                double y4 = node.Z + dV + sArrow;

                                Point P1 = GetCanvPoint(x1, y1);
                                Point P2 = GetCanvPoint(x2, y2);
                                Point P3 = GetCanvPoint(x3, y3);
                                Point P4 = GetCanvPoint(x4, y4);

                                Line l1 = new Line();
                                l1.X1 = P1.X;
                                l1.Y1 = P1.Y;
                                l1.X2 = P2.X;
                                l1.Y2 = P2.Y;
                                l1.Stroke = new SolidColorBrush(Colors.Black);
                                l1.StrokeThickness = 1;

                                Line l2 = new Line();
                                l2.X1 = P1.X;
                                l2.Y1 = P1.Y;
                                l2.X2 = P3.X;
                                l2.Y2 = P3.Y;
                                l2.Stroke = new SolidColorBrush(Colors.Black);
                                l2.StrokeThickness = 1;

                                Line l3 = new Line();
                                l3.X1 = P1.X;
                                l3.Y1 = P1.Y;
                                l3.X2 = P4.X;
                                l3.Y2 = P4.Y;
                                l3.Stroke = new SolidColorBrush(Colors.Black);
                                l3.StrokeThickness = 1;

                                _VPCanvas.Children.Add(l1);
                                _VPCanvas.Children.Add(l2);
                                _VPCanvas.Children.Add(l3);
                            }
                        }
                    }
                }
            }
            
            // The fracture line is drawn only for an existing result whose step carries fracture
            // data. It uses the current step's feaData, not the model nodes.
            if(feaData.FracSurfInfo!=null && LastResult!=ResultType.ResNone)
            {
                var frLine = new Polyline();
                frLine.Stroke = new SolidColorBrush(Colors.Black);
                frLine.StrokeThickness = 4;
                // The Ku label is placed near the first point of the line, 25 units above it and
                // 10 to the left, and only when the line has at least one point.
                if(feaData.FracSurfInfo.Line.Count>0)
                {
                    var KuText = new TextBlock();
                    KuText.Text = "Ku = " + feaData.FracSurfInfo.Ku.ToString();
                    Point firstPoint = GetCanvPoint(feaData.FracSurfInfo.Line[0]);
                    KuText.SetValue(Canvas.TopProperty, firstPoint.Y - 25);
                    KuText.SetValue(Canvas.LeftProperty, firstPoint.X - 10);
                    KuText.FontSize = 14;
                    _VPCanvas.Children.Add(KuText);
                }                
                foreach(Point p in feaData.FracSurfInfo.Line)
                {
                    frLine.Points.Add(GetCanvPoint(p));
                }                
                _VPCanvas.Children.Add(frLine);
            }
            // The scale is drawn last, after the canvas was cleared at the start of this method.
            Show2DScale(1);
        }

        public void SaveToReport(byte[] cut, byte[] section)
        {
            // Hands the two image byte arrays, together with the current visualization, to the
            // shared report table on App.
            App.TableReportFEM.UploadReport(_Visualization, cut, section);
        }

        //изменение флага о пересчете сеток
        public void NeedFoundationChange(bool? need)
        {
            // Null and false both clear the flag. Only an explicit true sets it.
            if (need == true)
                _Visualization.ObjModelNeeded = true;
            else
                _Visualization.ObjModelNeeded = false;
        }

        //Settings
        public void MakeSettings()
        {
            // ShowDialog blocks, so everything after it runs only once the settings form has
            // closed and the user's changes are already in _Visualization.
            FeaSettings_Form FeaFrm = new FeaSettings_Form();
            FeaSettings_ViewModel fvm = new FeaSettings_ViewModel(_Visualization, this);
            FeaFrm.DataContext = fvm;
            FeaFrm.ShowDialog();

            // Passing false to Show disables the automatic close, so the splash stays up while the
            // model is rebuilt, until Close at the end of this method.
            SplashScreen splashscreen = new SplashScreen("Resources/SplashScreen.png");
            splashscreen.Show(false);
            OnPropertyChanged("IsClFeaVis");
            OnPropertyChanged("IsNotClFeaVis");
            OnPropertyChanged("IsPrevNextGroupVis");
            OnPropertyChanged("IsFeaDataVis");
            // The calculator object is chosen by analysis type and rebuilt with
            // PrepareModel(true). A type that matches neither test keeps the previous _FemCalc.
            if (_Visualization.FeaType == FeaType.SmithP63)
            {
                _FemCalc = new FemCalcSmithP63(_Visualization);
                _FemCalc.PrepareModel(true);
            }
            if (_Visualization.FeaType == FeaType.ClFeaElastic || _Visualization.FeaType == FeaType.ClFeaSlope || _Visualization.FeaType == FeaType.StabilitySlope)
            {
                _FemCalc = new FemCalcClFeaElastic(_Visualization);
                _FemCalc.PrepareModel(true);
            }
            
            OnPropertyChanged("FeaTypeInpValues");
            OnPropertyChanged("FeaTypeExpValues");
            
            // In slope analysis "Ku" is preselected. If that code is missing from the list,
            // FirstOrDefault leaves the selection null. Other types take the first output value.
            if (FeaTypeExpValues.Count > 0)
            {
                if (_Visualization.FeaType == FeaType.ClFeaSlope)
                {
                    SelectedValueExpFrm = FeaTypeExpValues.FirstOrDefault(x => x.Code == "Ku");
                }
                else
                {
                    SelectedValueExpFrm = FeaTypeExpValues[0];
                }
                OnPropertyChanged("SelectedValueInpFrm");
                OnPropertyChanged("SelectedValueExpFrm");
            }
            
            OnPropertyChanged("FeaTypeInpValuesFrm");
            OnPropertyChanged("FeaTypeExpValuesFrm");
            // Redraws only if a result already exists, because without one there is no result to
            // show.
            if (LastResult != ResultType.ResNone)
            {
                ViewGraph(true, true, false, false);
            }
            IsGeoSectionVis = Visibility.Visible;
            OnPropertyChanged("IsGeoSectionVis");
            // The splash fades out over 500 ms instead of disappearing at once.
            splashscreen.Close(TimeSpan.FromMilliseconds(500));
        }

        public void Refresh()
        {
            // Re-raises the visibility and value-list notifications without recomputing anything,
            // so bound controls re-read the current state.
            OnPropertyChanged("IsClFeaVis");
            OnPropertyChanged("IsNotClFeaVis");
            OnPropertyChanged("IsPrevNextGroupVis");
            OnPropertyChanged("IsGeoSectionVis");
            OnPropertyChanged("IsFeaDataVis");
            OnPropertyChanged("FeaTypeValues");            
        }

        //Визуализация
        public void MakeVisualizationSettings()
        {
            VisualizationSettings_Form VisFrm = new VisualizationSettings_Form();
            // The visualization form uses the same view-model type as the FEA settings form, both
            // built on the shared _Visualization and this view model.
            FeaSettings_ViewModel fvm = new FeaSettings_ViewModel(_Visualization, this);
            VisFrm.DataContext = fvm;
            VisFrm.ShowDialog();
        }

        //Manual settings
        public void SettingsFromGeometrization(Geometrization g)
        {
            _Visualization.SettingsFromGeometrization(g);
        }

        //View table
        public void ViewTable()
        {
            // Without a result there is nothing to tabulate, so the call does nothing.
            if (LastResult != ResultType.ResNone)
            {
                FeaTable_Form FTrm = new FeaTable_Form();
                // The table view model receives the form's two data grids directly.
                FeaTable_ViewModel FTvm = new FeaTable_ViewModel(this, FTrm.FeaDataDG, FTrm.KuDataDG);
                // The Ku tab is shown only for slope calculations. Hidden, unlike Collapsed, keeps
                // the space of the tab in the layout.
                if (_Visualization.CalcType == CalcType.Slope)
                {
                    FTrm.KuDataTI.Visibility = Visibility.Visible;
                }
                else
                {
                    FTrm.KuDataTI.Visibility = Visibility.Hidden;
                }
                FTrm.DataContext = FTvm;

                FTrm.ShowDialog();
            }
        }

        //View result graph
        public void ViewResGraph()
        {
            // Last() on the list below throws if FeaDataList is empty, so this method relies on a
            // result existing whenever LastResult is set.
            if (LastResult != ResultType.ResNone)
            {
                FeaGraph_Form FGfrm = null;
                if (_Visualization.FeaType == FeaType.ClmFeaTherm)
                {
                    // The thermal task charts the temperature of every result step. Other types
                    // chart only the last step's ResultList against Presc − Incs.
                    FGfrm = new FeaGraph_Form(_Visualization.FeaDataList.ToList(), _Visualization.qStep, NodeNum);
                }
                else
                {
                    FGfrm = new FeaGraph_Form(_Visualization.FeaDataList.Last().ResultList, _Visualization.Presc - _Visualization.Incs);
                }                
                FGfrm.ShowDialog();
            }
        }

        //Edit plan
        public void EditPlan()
        {
            // UpdateSectionPlan runs before ShowDialog, so the plan is prepared before the form
            // appears.
            Section_Form SecFrm = new Section_Form(_Visualization.ModelSection, false);
            SecFrm.UpdateSectionPlan();
            SecFrm.ShowDialog();
        }

        #endregion

        #region Events
        /// <summary>
        /// Custom accessors store subscribers in the ary field, which is the delegate that
        /// OnPropertyChanged invokes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { ary += value; }
            remove { ary -= value; }
        }
        /// <summary>
        /// When no name is passed, CallerMemberName fills in the calling member's name. Calls made
        /// on behalf of other properties pass the name explicitly. With no subscribers, nothing is
        /// raised.
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            if (ary != null) ary(this, new PropertyChangedEventArgs(prop));
        }
        #endregion

    }
}
