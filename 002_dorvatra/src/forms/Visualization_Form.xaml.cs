/*
 * Shows a geo model's 3D scene through a Fea_ViewModel that draws into the window's viewport and
 * canvases. The constructor fills the combo boxes and check boxes. Window_Loaded picks the model
 * type and clears _Loading, and from then on changes to the controls rebuild or redraw the scene.
 * Build reads the model type from _ModelTypes by combo index, so CB_MODELTYPE's items must stay in
 * the same order as that list. The settings dialog reloads the data and rebuilds the scene. Camera
 * moves go to Fea_Form's static helpers, and each export asks for a file name and then calls the
 * view model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using dorvatra.models;

namespace dorvatra.forms
{
    /// <summary>
    /// 3D view of a geo model: block model, continuous model, horizontal or vertical sections and
    /// the borehole columns. DataContext is a Fea_ViewModel, whose scene the window shows.
    /// </summary>
    public partial class Visualization_Form : Window
    {
        private readonly Fea_ViewModel VM;
        private readonly GeoModelSettings _Settings;
        /// <summary>
        /// The same order as the items added to CB_MODELTYPE in the constructor, so an index in one
        /// is the matching index in the other.
        /// </summary>
        private readonly List<Model3DType> _ModelTypes = new List<Model3DType>() { Model3DType.Cubic, Model3DType.OneBlock, Model3DType.HorizontalSections, Model3DType.Section3D };
        // Set while the controls are filled from the view model, so their handlers do nothing.
        private bool _Loading = true;
        /// <summary>
        /// Mouse position at the last right-button press or move, in ViewGrid coordinates.
        /// </summary>
        private Point _LastMouse;

        /// <summary>
        /// pMode 1 opens the view from the slope stability calculation: the model settings belong
        /// to that window and cannot be changed here.
        /// </summary>
        public Visualization_Form(GeoModelSettings pSettings, int pMode = 0)
        {
            InitializeComponent();
            _Settings = pSettings;
            // The view model draws the scene in MainViewport and the axes on VPCanvas; clearing
            // VPCanvas removes the axes.
            VM = new Fea_ViewModel(pSettings.Visualization, MainViewport, VPCanvas, MainCanvas);
            DataContext = VM;

            Title = App.Dict.GetValue("LBL_3DMODEL", "Трёхмерная модель", false) + (pSettings.Model != null ? ": " + pSettings.Model.Name : "");
            if (pMode == 1)
                BTN_SETTINGS.Visibility = Visibility.Collapsed;

            CB_MODELTYPE.Items.Add(App.Dict.GetValue("GEOM3D_CUBEELEMENTS", "Кубические элементы") + "");
            CB_MODELTYPE.Items.Add(App.Dict.GetValue("GEOM3D_ONEBLOCK", "Непрерывная модель") + "");
            CB_MODELTYPE.Items.Add(App.Dict.GetValue("GEOM3D_HORIZSECT", "Горизонтальные разрезы") + "");
            CB_MODELTYPE.Items.Add(App.Dict.GetValue("GEOM3D_VERTSECT", "Вертикальный разрез") + "");
            CB_LAYERS.Items.Add("Модель и скважины");
            CB_LAYERS.Items.Add("Только модель");
            CB_LAYERS.Items.Add("Только скважины");
            // Index 0 shows model and boreholes; Build passes this index to BuildScene as the
            // layer choice.
            CB_LAYERS.SelectedIndex = 0;

            CB_AXES.IsChecked = VM.cbaxes;
            CB_TPNAMES.IsChecked = VM.showTPNames;
            CB_OBJECTS.IsChecked = pSettings.Visualization.ObjModelNeeded;

            double size = pSettings.Visualization.Width + pSettings.Visualization.Length;
            // The slider's upper limit is five times width plus length, with a floor of 10. For
            // example, width 20 and length 30 give 250, while 1 and 1 give 10.
            SL_DISTANCE.Maximum = Math.Max(10, size * 5);
        }

        /// <summary>
        /// The scene is built before the window is shown, so the controls take its model type
        /// here and the legend and axes are drawn at the real size.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Uses the view model's type first and the settings' type second. If neither is in the
            // list, idx stays -1, nothing is selected and Build returns early. Because _Loading is
            // still true here, setting SelectedIndex does not trigger a build.
            int idx = _ModelTypes.IndexOf(VM.ModelType);
            if (idx < 0)
                idx = _ModelTypes.IndexOf(_Settings.ModelType);
            CB_MODELTYPE.SelectedIndex = idx;
            _Loading = false;
            RedrawOverlays();
        }

        private bool Is3D
        {
            // Overlays and camera moves apply only while the 3D viewport is visible.
            get { return VM.Is3DVisible == Visibility.Visible; }
        }

        private void RedrawOverlays()
        {
            if (!Is3D)
                return;
            // Draws the scale first. With axes off, the overlay canvas is cleared instead of
            // drawn.
            VM.ShowScale();
            if (VM.cbaxes)
                VM.ShowAxis(VM.showTPNames);
            else
                VPCanvas.Children.Clear();
        }

        private void Build()
        {
            // With no model type selected there is nothing to build.
            if (CB_MODELTYPE.SelectedIndex < 0)
                return;
            try
            {
                using (var splash = common.SplashScreenScope.Open())
                {
                    // A missing layer choice (-1) is clamped to 0. The splash closes on dispose
                    // even when BuildScene throws, and the catch then shows the message.
                    VM.BuildScene(Math.Max(0, CB_LAYERS.SelectedIndex), true, _ModelTypes[CB_MODELTYPE.SelectedIndex]);
                }
                // Removes any axes left on the overlay canvas when axes are switched off.
                if (!VM.cbaxes)
                    VPCanvas.Children.Clear();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void CB_MODELTYPE_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_Loading)
                Build();
        }

        private void CB_LAYERS_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Redraws only once a scene exists (HorSections set) and is visible. Otherwise the new
            // choice takes effect at the next Build.
            if (!_Loading && VM.HorSections != null && Is3D)
                VM.ShowScene(CB_LAYERS.SelectedIndex);
        }

        private void BTN_REBUILD_Click(object sender, RoutedEventArgs e)
        {
            Build();
        }

        private void ViewFlag_Click(object sender, RoutedEventArgs e)
        {
            // The flags reach the view model even during loading, but the scene is redrawn only
            // after loading and once it has been built.
            VM.cbaxes = CB_AXES.IsChecked == true;
            VM.showTPNames = CB_TPNAMES.IsChecked == true;
            VM.NeedFoundationChange(CB_OBJECTS.IsChecked);
            if (_Loading || VM.HorSections == null)
                return;
            VM.ShowScene(Math.Max(0, CB_LAYERS.SelectedIndex));
            if (!VM.cbaxes)
                VPCanvas.Children.Clear();
        }

        /// <summary>
        /// Edits the model settings (colours, model type, sections) and builds the scene again
        /// with the reloaded data.
        /// </summary>
        private void BTN_SETTINGS_Click(object sender, RoutedEventArgs e)
        {
            GeoModelEdit_Form form = new GeoModelEdit_Form();
            form.DataContext = new GeoModelEdit_ViewModel(_Settings);
            form.Owner = this;
            form.ShowDialog();
            try
            {
                using (var splash = common.SplashScreenScope.Open())
                {
                    string msg;
                    // If reloading fails, the message is shown and the method returns without
                    // rebuilding.
                    _Settings.Visualization.VisData.FillData(out msg, false, true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // _Loading suppresses the selection handler, so a changed model type does not build
            // here. The explicit Build after it then runs exactly once.
            _Loading = true;
            CB_MODELTYPE.SelectedIndex = _ModelTypes.IndexOf(_Settings.ModelType);
            _Loading = false;
            Build();
        }

        private void ViewGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!_Loading)
                RedrawOverlays();
        }

        private void ViewGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Start point of a right-button drag.
            _LastMouse = e.GetPosition(ViewGrid);
        }

        /// <summary>
        /// Dragging with the right button turns the camera around the model.
        /// </summary>
        private void ViewGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.RightButton != MouseButtonState.Pressed || !Is3D)
                return;
            Point p = e.GetPosition(ViewGrid);
            // Passes the movement since the last event. Updating _LastMouse keeps each step
            // incremental rather than measured from the drag start.
            Fea_Form.TurnCamera(VM, p - _LastMouse);
            _LastMouse = p;
        }

        private void ViewGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!Is3D)
                return;
            // The event is marked handled so the wheel goes no further up the element tree.
            Fea_Form.ZoomCamera(VM, e.Delta, SL_DISTANCE);
            e.Handled = true;
        }

        #region Export

        private string AskFileName(string pFilter)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = pFilter;
            // Suggests the model's name, or "model" when there is none.
            dlg.FileName = _Settings.Model != null ? _Settings.Model.Name : "model";
            if (dlg.ShowDialog(this) == true)
                return dlg.FileName;
            // Null on cancel; each caller then returns without exporting.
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
                    VM.ExportData(fn);
                }
                MessageBox.Show(App.Dict.GetValue("MSG_EXPORTDONE", "Экспорт завершён", false) + "");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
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
                    // pWhat comes unchanged from the menu item: 0 or 1.
                    VM.ExportIFC4(fn, pWhat);
                }
                MessageBox.Show(App.Dict.GetValue("MSG_EXPORTDONE", "Экспорт завершён", false) + "");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void MI_EXPPNG_Click(object sender, RoutedEventArgs e)
        {
            string fn = AskFileName("PNG (*.png)|*.png");
            if (fn == null)
                return;
            try
            {
                // Renders ViewGrid at its current size, with the sizes truncated to whole pixels.
                File.WriteAllBytes(fn, Fea_Form.RenderPng(ViewGrid, (int)ViewGrid.ActualWidth, (int)ViewGrid.ActualHeight));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // The splash is visible while the help form is being constructed and closes just
            // before the dialog opens.
            SplashScreen splashScreen = new SplashScreen("Resources/SplashScreen.png");
            splashScreen.Show(false);
            info_help_Form form = new info_help_Form("Visualization_Form", 1);
            splashScreen.Close(TimeSpan.Zero);
            form.ShowDialog();
        }

        private void BTN_CLOSE_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
