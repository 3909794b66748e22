/*
 * Hosts the finite-element analysis of a geo model around a Fea_ViewModel, which the constructor
 * builds over the window's 3D viewport and two canvases; the handlers below mostly forward to it.
 * The constructor sets the default display flags and fills the combo boxes, and Window_Loaded then
 * selects the model type and clears _Loading, which until then keeps the selection, flag and size
 * handlers from rebuilding or redrawing. The analysis buttons run or step through results and open
 * the settings windows, after which RefreshPanels or UpdateStatus re-read the view model. In 3D,
 * mouse drags and the wheel move the camera, with _LastMouse carrying the last point from one
 * event to the next. The export and report handlers ask for a file or render PNG pictures and pass
 * them to the view model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using dorvatra.models;

namespace dorvatra.forms
{
    /// <summary>
    /// Finite element analysis of a geo model: the 3D model of the ground, the 2D section with its
    /// mesh and the results of the analysis. DataContext is a Fea_ViewModel.
    /// </summary>
    public partial class Fea_Form : Window
    {
        private readonly Fea_ViewModel VM;
        private readonly GeoModelSettings _Settings;
        /// <summary>
        /// The order must match the items added to CB_MODELTYPE in the constructor, because the
        /// combo's SelectedIndex is used as an index into this list.
        /// </summary>
        private readonly List<Model3DType> _ModelTypes = new List<Model3DType>() { Model3DType.Cubic, Model3DType.OneBlock, Model3DType.HorizontalSections, Model3DType.Section3D };
        // Set while the controls are filled from the view model, so their handlers do nothing.
        private bool _Loading = true;
        private Point _LastMouse;

        /// <summary>
        /// InitializeComponent has to run first, because the view model is built over MainViewport,
        /// VPCanvas and MainCanvas, which it creates.
        /// </summary>
        public Fea_Form(GeoModelSettings pSettings)
        {
            InitializeComponent();
            _Settings = pSettings;
            VM = new Fea_ViewModel(pSettings.Visualization, MainViewport, VPCanvas, MainCanvas);
            // Colours and mesh start on, and nodes and load start off; the other flags keep the
            // view model's own values, and the check boxes below are set from all of them.
            VM.cbshowcolors = true;
            VM.cbshowmesh = true;
            VM.cbshownodes = false;
            VM.cbshowload = false;
            DataContext = VM;

            Title = App.Dict.GetValue("FEA_TITLE", "МКЭ", false) + (pSettings.Model != null ? ": " + pSettings.Model.Name : "");

            CB_MODELTYPE.Items.Add(App.Dict.GetValue("GEOM3D_CUBEELEMENTS", "Кубические элементы") + "");
            CB_MODELTYPE.Items.Add(App.Dict.GetValue("GEOM3D_ONEBLOCK", "Непрерывная модель") + "");
            CB_MODELTYPE.Items.Add(App.Dict.GetValue("GEOM3D_HORIZSECT", "Горизонтальные разрезы") + "");
            CB_MODELTYPE.Items.Add(App.Dict.GetValue("GEOM3D_VERTSECT", "Вертикальный разрез") + "");
            // The position of each entry is the layer choice that BuildScene and ShowScene
            // receive: 0 is model and boreholes, 1 is model only, 2 is boreholes only.
            CB_LAYERS.Items.Add("Модель и скважины");
            CB_LAYERS.Items.Add("Только модель");
            CB_LAYERS.Items.Add("Только скважины");
            CB_LAYERS.SelectedIndex = 0;

            CB_COLORS.IsChecked = VM.cbshowcolors;
            CB_MESH.IsChecked = VM.cbshowmesh;
            CB_NODES.IsChecked = VM.cbshownodes;
            CB_LOAD.IsChecked = VM.cbshowload;
            CB_OLDPOS.IsChecked = VM.cboldpos;
            CB_VECTORS.IsChecked = VM.cbvector;
            CB_AXES.IsChecked = VM.cbaxes;
            CB_TPNAMES.IsChecked = VM.showTPNames;
            CB_OBJECTS.IsChecked = pSettings.Visualization.ObjModelNeeded;

            // The distance slider's upper limit is five times width plus length, and never less
            // than 10; for example, a width of 40 and a length of 60 give 500.
            double size = pSettings.Visualization.Width + pSettings.Visualization.Length;
            SL_DISTANCE.Maximum = Math.Max(10, size * 5);
        }

        /// <summary>
        /// The scene is built before the window is shown (GeoModel_ViewModel.OnBuildCGM), so the
        /// controls take its model type here and the overlays are drawn at the real size.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the view model's type is not in the list, the type from the settings is used; if
            // neither is found, the index stays -1 and Build3D returns without building.
            int idx = _ModelTypes.IndexOf(VM.ModelType);
            if (idx < 0)
                idx = _ModelTypes.IndexOf(_Settings.ModelType);
            CB_MODELTYPE.SelectedIndex = idx;
            // _Loading is cleared only after the selection is set, so the SelectionChanged raised
            // by that assignment does not rebuild the scene.
            _Loading = false;
            RedrawOverlays();
            UpdateStatus();
        }

        private bool Is3D
        {
            get { return VM.Is3DVisible == Visibility.Visible; }
        }

        /// <summary>
        /// Legend and axes of the 3D view, or the 2D drawing again.
        /// </summary>
        private void RedrawOverlays()
        {
            // In 3D the scale is redrawn, and the axes too when they are on; the 2D drawing is
            // redrawn only if VPCanvas already holds something, that is, if a section has been
            // drawn.
            if (Is3D)
            {
                VM.ShowScale();
                if (VM.cbaxes)
                    VM.ShowAxis(VM.showTPNames);
            }
            else if (VM.Is2DVisible == Visibility.Visible && VPCanvas.Children.Count > 0)
                VM.ViewGraph(VM.cbshowcolors, VM.cbshowmesh, VM.cbshownodes, VM.cbshowload);
        }

        private void UpdateStatus()
        {
            // Shows the 1-based result number and q rounded to three places; for example, index 0
            // of 4 results with q 12.34567 shows "1 из 4" and "q = 12.346".
            if (VM.LastResult != ResultType.ResNone && VM.CurrFeaIndex > -1 && VM._Visualization.FeaDataList.Count > 0)
                TB_STATUS.Text = "Результат " + (VM.CurrFeaIndex + 1) + " из " + VM._Visualization.FeaDataList.Count +
                    "   q = " + Math.Round(VM._Visualization.FeaDataList[VM.CurrFeaIndex].Currq, 3);
            else
                TB_STATUS.Text = "Нет результатов расчёта";
        }

        private void RefreshPanels()
        {
            // After Refresh, the three property names are raised by hand so the bindings of the
            // section panel and of the input and output values read them again.
            VM.Refresh();
            VM.OnPropertyChanged("IsGeoSectionVisFrm");
            VM.OnPropertyChanged("FeaTypeInpValues");
            VM.OnPropertyChanged("FeaTypeExpValues");
            UpdateStatus();
        }

        private void ShowError(Exception ex)
        {
            MessageBox.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        #region Analysis

        private void BTN_RUN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The splash scope is disposed when the block ends, even when RunFea throws; the
                // error then goes to ShowError and the panels are not refreshed.
                using (var splash = common.SplashScreenScope.Open())
                {
                    VM.RunFea();
                }
                RefreshPanels();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BTN_PREV_Click(object sender, RoutedEventArgs e)
        {
            VM.PrevFea();
            UpdateStatus();
        }

        private void BTN_NEXT_Click(object sender, RoutedEventArgs e)
        {
            VM.NextFea();
            UpdateStatus();
        }

        private void BTN_SETTINGS_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VM.MakeSettings();
                RefreshPanels();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BTN_VISSETTINGS_Click(object sender, RoutedEventArgs e)
        {
            // Afterwards the check boxes are read back from the view model, so any flags changed
            // in the visualisation settings window (FeaSettings_ViewModel.VUpdateObjects writes
            // them there) show up here.
            VM.MakeVisualizationSettings();
            CB_COLORS.IsChecked = VM.cbshowcolors;
            CB_MESH.IsChecked = VM.cbshowmesh;
            CB_NODES.IsChecked = VM.cbshownodes;
            CB_LOAD.IsChecked = VM.cbshowload;
            CB_OLDPOS.IsChecked = VM.cboldpos;
            CB_VECTORS.IsChecked = VM.cbvector;
            CB_AXES.IsChecked = VM.cbaxes;
        }

        private void BTN_PLAN_Click(object sender, RoutedEventArgs e)
        {
            VM.EditPlan();
        }

        private void BTN_TABLE_Click(object sender, RoutedEventArgs e)
        {
            VM.ViewTable();
        }

        private void BTN_GRAPH_Click(object sender, RoutedEventArgs e)
        {
            VM.ViewResGraph();
        }

        #endregion

        #region Views

        /// <summary>
        /// 2D section: the results, or the mesh of the model section before the analysis.
        /// </summary>
        private void BTN_VIEW2D_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A section needs at least two points to define a line on the plan.
                if (VM._Visualization.ModelSection.SectionPoints.Count < 2)
                {
                    MessageBox.Show(App.Dict.GetValue("MSG_NO_SECTION", "Покажите направление разреза на ситуационном плане", false) + "");
                    return;
                }
                // Before any analysis the mesh of the section is prepared, through _FemCalc when
                // one exists and otherwise through the visualisation; fewer than three nodes
                // cannot form an element, so the section is reported as outside the model.
                if (VM.LastResult == ResultType.ResNone)
                {
                    using (var splash = common.SplashScreenScope.Open())
                    {
                        if (VM._FemCalc != null)
                            VM._FemCalc.PrepareModel(false);
                        else
                            VM._Visualization.PrepareModelForExp2D(false);
                    }
                    if (VM._Visualization.NodeList.Count < 3)
                    {
                        MessageBox.Show(App.Dict.GetValue("MSG_FEASECTIONNOTVIS", "Разрез вне области модели", false) + "");
                        return;
                    }
                }
                // With no result chosen yet, index 0 is used, so ViewGraph has a result to draw.
                if (VM.CurrFeaIndex < 0)
                    VM.CurrFeaIndex = 0;
                VM.ViewGraph(VM.cbshowcolors, VM.cbshowmesh, VM.cbshownodes, VM.cbshowload);
                VM.OnPropertyChanged("IsGeoSectionVisFrm");
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BTN_VIEW3D_Click(object sender, RoutedEventArgs e)
        {
            Build3D();
        }

        private void Build3D()
        {
            if (CB_MODELTYPE.SelectedIndex < 0)
                return;
            try
            {
                using (var splash = common.SplashScreenScope.Open())
                {
                    // With no layer choice selected, 0 (model and boreholes) is used.
                    VM.BuildScene(Math.Max(0, CB_LAYERS.SelectedIndex), true, _ModelTypes[CB_MODELTYPE.SelectedIndex]);
                }
                // When axes are off, leftover overlays on VPCanvas are removed after the scene is
                // built.
                if (!VM.cbaxes)
                    VPCanvas.Children.Clear();
                VM.OnPropertyChanged("IsGeoSectionVisFrm");
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void CB_MODELTYPE_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_Loading)
                Build3D();
        }

        private void CB_LAYERS_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A new layer choice only shows the existing scene again and does not rebuild it, so
            // nothing happens until a scene with HorSections exists.
            if (!_Loading && VM.HorSections != null && Is3D)
                VM.ShowScene(CB_LAYERS.SelectedIndex);
        }

        /// <summary>
        /// Display flags: the 2D drawing or the 3D scene is redrawn with them.
        /// </summary>
        private void ViewFlag_Click(object sender, RoutedEventArgs e)
        {
            // The flags are copied even while loading, and the handler returns before redrawing.
            // Colours, mesh, nodes and load keep the nullable check state, while the other flags
            // treat an unset box as off.
            VM.cbshowcolors = CB_COLORS.IsChecked;
            VM.cbshowmesh = CB_MESH.IsChecked;
            VM.cbshownodes = CB_NODES.IsChecked;
            VM.cbshowload = CB_LOAD.IsChecked;
            VM.cboldpos = CB_OLDPOS.IsChecked == true;
            VM.cbvector = CB_VECTORS.IsChecked == true;
            VM.cbaxes = CB_AXES.IsChecked == true;
            VM.showTPNames = CB_TPNAMES.IsChecked == true;
            if (_Loading)
                return;
            if (Is3D)
            {
                if (VM.HorSections != null)
                    VM.ShowScene(Math.Max(0, CB_LAYERS.SelectedIndex));
                if (!VM.cbaxes)
                    VPCanvas.Children.Clear();
            }
            else if (VM.Is2DVisible == Visibility.Visible && VPCanvas.Children.Count > 0)
                VM.ViewGraph(VM.cbshowcolors, VM.cbshowmesh, VM.cbshownodes, VM.cbshowload);
        }

        private void CB_OBJECTS_Click(object sender, RoutedEventArgs e)
        {
            VM.NeedFoundationChange(CB_OBJECTS.IsChecked);
            if (Is3D && VM.HorSections != null)
                VM.ShowScene(Math.Max(0, CB_LAYERS.SelectedIndex));
        }

        private void ViewGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Size changes that happen before Window_Loaded are ignored; Window_Loaded draws the
            // overlays itself.
            if (!_Loading)
                RedrawOverlays();
        }

        /// <summary>
        /// A click on the 2D drawing shows the values of the nearest node (Fea_ViewModel); it is
        /// passed on only when a 2D mesh is shown.
        /// </summary>
        private void ViewGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GeoVisualization vis = VM._Visualization;
            bool hasNodes;
            // Nodes are taken from the current result when a valid result index exists, and
            // otherwise from the mesh prepared for the 2D view.
            if (VM.LastResult != ResultType.ResNone && VM.CurrFeaIndex > -1 && VM.CurrFeaIndex < vis.FeaDataList.Count)
                hasNodes = vis.FeaDataList[VM.CurrFeaIndex].NodeList.Count > 0;
            else
                hasNodes = vis.NodeList.Count > 0;
            // Marking the event handled keeps the click from reaching the drawing when it is a 3D
            // view or there are no nodes to pick.
            if (Is3D || !hasNodes)
                e.Handled = true;
        }

        private void ViewGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Stores the start point of a right-button drag for ViewGrid_PreviewMouseMove.
            _LastMouse = e.GetPosition(ViewGrid);
        }

        /// <summary>
        /// Dragging with the right button turns the camera around the model.
        /// </summary>
        private void ViewGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Each move turns the camera by the distance from the previous event, then stores the
            // new point as the reference.
            if (e.RightButton != MouseButtonState.Pressed || !Is3D)
                return;
            Point p = e.GetPosition(ViewGrid);
            Fea_Form.TurnCamera(VM, p - _LastMouse);
            _LastMouse = p;
        }

        private void ViewGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!Is3D)
                return;
            // The event is handled so the wheel zooms only and is not passed on to other elements.
            Fea_Form.ZoomCamera(VM, e.Delta, SL_DISTANCE);
            e.Handled = true;
        }

        #endregion

        #region Export and report

        private string AskFileName(string pFilter)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = pFilter;
            // The suggested name is the model's name, or "model" if there is none; a cancelled
            // dialog returns null and the callers stop.
            dlg.FileName = _Settings.Model != null ? _Settings.Model.Name : "model";
            if (dlg.ShowDialog(this) == true)
                return dlg.FileName;
            return null;
        }

        private void MI_EXPCSV_Click(object sender, RoutedEventArgs e)
        {
            string fn = AskFileName("CSV (*.csv)|*.csv");
            if (fn == null)
                return;
            try
            {
                using (var splash = common.SplashScreenScope.Open())
                {
                    // The 3D data set is written when the 3D view is shown, and the 2D section
                    // data otherwise.
                    if (Is3D)
                        VM.ExportData(fn);
                    else
                        VM.ExportData2D(fn);
                }
                MessageBox.Show(App.Dict.GetValue("MSG_EXPORTDONE", "Экспорт завершён", false) + "");
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void MI_EXPIFC_Click(object sender, RoutedEventArgs e)
        {
            ExportIFC(0);
        }

        private void MI_EXPIFCTP_Click(object sender, RoutedEventArgs e)
        {
            ExportIFC(1);
        }

        private void ExportIFC(int pWhat)
        {
            string fn = AskFileName("IFC (*.ifc)|*.ifc");
            if (fn == null)
                return;
            try
            {
                using (var splash = common.SplashScreenScope.Open())
                {
                    VM.ExportIFC4(fn, pWhat);
                }
                MessageBox.Show(App.Dict.GetValue("MSG_EXPORTDONE", "Экспорт завершён", false) + "");
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Saves the current picture of the results and a plan of the model with the section to
        /// the report.
        /// </summary>
        private void BTN_REPORT_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The results picture is ViewGrid at its current on-screen size, while the plan is
                // a canvas built off-screen at 800 by 600.
                byte[] cut = RenderPng(ViewGrid, (int)ViewGrid.ActualWidth, (int)ViewGrid.ActualHeight);
                byte[] section = RenderPng(MakePlanCanvas(800, 600), 800, 600);
                VM.SaveToReport(cut, section);
                MessageBox.Show(App.Dict.GetValue("MSG_SAVEDTOREPORT", "Сохранено в отчёт", false) + "");
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Turns the camera around the model by a right-button drag of d pixels (both 3-D
        /// windows use it).
        /// </summary>
        public static void TurnCamera(Fea_ViewModel pVM, Vector d)
        {
            // Each pixel of drag changes the angle by 0.01; for example, a drag of (100, 50)
            // lowers CamXAngle by 1.0 and raises CamYAngle by 0.5. CamYAngle is clamped to [-1.5,
            // 1.5] and CamXAngle is not limited.
            pVM.CamXAngle = pVM.CamXAngle - d.X * 0.01;
            pVM.CamYAngle = Math.Max(-1.5, Math.Min(1.5, pVM.CamYAngle + d.Y * 0.01));
        }

        /// <summary>
        /// Moves the camera nearer (wheel forward) or farther, within the distance slider's range.
        /// </summary>
        public static void ZoomCamera(Fea_ViewModel pVM, int pDelta, Slider pDistance)
        {
            // Each wheel step scales the distance by 0.9 going forward or 1.1 going back; for
            // example, 100 becomes 90 or 110, then the result is clamped to the slider's minimum
            // and maximum.
            double dist = pVM.CamDistance * (pDelta > 0 ? 0.9 : 1.1);
            pVM.CamDistance = Math.Max(pDistance.Minimum, Math.Min(pDistance.Maximum, dist));
        }

        /// <summary>
        /// PNG image of an element.
        /// </summary>
        public static byte[] RenderPng(FrameworkElement pElement, int pWidth, int pHeight)
        {
            // Sizes are raised to at least 1, so an element with zero size still gives a 1 by 1
            // image instead of an invalid bitmap size.
            pWidth = Math.Max(1, pWidth);
            pHeight = Math.Max(1, pHeight);
            // At 96 dpi, one pixel equals one device-independent unit, so the image has the
            // element's layout size.
            RenderTargetBitmap bmp = new RenderTargetBitmap(pWidth, pHeight, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(pElement);
            PngBitmapEncoder enc = new PngBitmapEncoder();
            enc.Frames.Add(BitmapFrame.Create(bmp));
            using (MemoryStream ms = new MemoryStream())
            {
                enc.Save(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Plan of the model: its outline, the test places and the section line.
        /// </summary>
        private Canvas MakePlanCanvas(double pWidth, double pHeight)
        {
            GeoVisualization vis = VM._Visualization;
            Canvas c = new Canvas() { Width = pWidth, Height = pHeight, Background = Brushes.White };
            double margin = 40;
            // The scale fits the model rectangle inside a 40-unit margin on every side; for
            // example, 800 by 600 with width 100 and length 50 gives min(720/100, 520/50) = 7.2.
            double sc = Math.Min((pWidth - 2 * margin) / vis.Width, (pHeight - 2 * margin) / vis.Length);
            // Y is flipped because canvas Y grows downward, so the model's origin lands at the
            // bottom-left corner inside the margin.
            Func<Point, Point> toCanv = p => new Point(margin + p.X * sc, pHeight - margin - p.Y * sc);

            Rectangle r = new Rectangle() { Width = vis.Width * sc, Height = vis.Length * sc, Stroke = Brushes.Black, StrokeThickness = 1 };
            Canvas.SetLeft(r, margin);
            Canvas.SetTop(r, pHeight - margin - vis.Length * sc);
            c.Children.Add(r);

            foreach (TestPlace tp in vis.VisData.TestPlaces)
            {
                // Test-place coordinates are first converted into the model's 2D frame, then
                // scaled onto the canvas.
                Point p = toCanv(vis.VisData.ConvertCoordinates2D(new Point(tp.x, tp.y)));
                Ellipse el = new Ellipse() { Width = 6, Height = 6, Fill = Brushes.Black };
                // The 6-unit dot is centred on the point by shifting it 3, and its label is placed
                // to the right of the dot and above it.
                Canvas.SetLeft(el, p.X - 3);
                Canvas.SetTop(el, p.Y - 3);
                c.Children.Add(el);
                TextBlock tb = new TextBlock() { Text = tp.nm, FontSize = 11 };
                Canvas.SetLeft(tb, p.X + 4);
                Canvas.SetTop(tb, p.Y - 14);
                c.Children.Add(tb);
            }

            Polyline sect = new Polyline() { Stroke = Brushes.Red, StrokeThickness = 2 };
            foreach (Point p in vis.VisData.GetSectionModelPoints(vis.ModelSection, false))
                sect.Points.Add(toCanv(p));
            c.Children.Add(sect);

            // The canvas is never shown in a window, so it is measured and arranged here;
            // otherwise RenderPng would render its children without positions.
            c.Measure(new Size(pWidth, pHeight));
            c.Arrange(new Rect(0, 0, pWidth, pHeight));
            c.UpdateLayout();
            return c;
        }

        #endregion

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // The splash is shown only while the help form is created, then closed at once before
            // the modal dialog opens.
            SplashScreen splashScreen = new SplashScreen("Resources/SplashScreen.png");
            splashScreen.Show(false);
            info_help_Form form = new info_help_Form("Fea_Form", 1);
            splashScreen.Close(TimeSpan.Zero);
            form.ShowDialog();
        }

        private void BTN_CLOSE_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
