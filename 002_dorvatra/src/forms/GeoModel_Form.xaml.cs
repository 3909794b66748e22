/*
 * Window for working with geological models. The constructor enables the two 3-D model buttons
 * according to the licence. SwitchToRandomFieldMode turns the window into a mode where a
 * GaussianField supplies the approximation. It hides the field add/delete buttons and locks the
 * property choice. It wraps the edit-settings command and handles model selection changes: both
 * sample the field on the current visualization grid and install a factory that builds
 * Approxy_RandomField from those samples. The help button shows a splash screen while the help
 * window is built.
 */
using System;
using System.Collections.Generic;
using dorvatra.models;
using System.Windows;
using dorvatra.common;
using dorvatra.computing;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для GeoModel_Form.xaml
    /// </summary>
    public partial class GeoModel_Form : System.Windows.Window
    {
        public GeoModel_Form()
        {
            InitializeComponent();
            // The engineering-geological and the geotechnical 3-D models each need their licence.
            btnCIGM.IsEnabled = App.LicInfo.Is3digmActive;
            btnCGM.IsEnabled = App.LicInfo.Is3dgtmActive;
        }

        /// <summary>
        /// Call only after DataContext holds a GeoModel_ViewModel; otherwise the cast or the
        /// command calls below fail.
        /// </summary>
        public void SwitchToRandomFieldMode(GaussianField field)
        {

            GeoModel_ViewModel vm = (GeoModel_ViewModel)this.DataContext;
            vm.AddSettingsCommand.Execute(null);


            this.btnAddField.Visibility = System.Windows.Visibility.Collapsed;
            this.btnDeleteField.Visibility = System.Windows.Visibility.Collapsed;
            this.cmbProperties.IsEnabled = false;
 

            // The previous delegate is kept so the wrapper can still run it before sampling.
            var editCmdOriginalHandler = vm.EditSettingsCommand.ExecuteDelegate;
            vm.EditSettingsCommand.ExecuteDelegate = (handlerArg) =>
                {
                    using (var splashScreenScope = SplashScreenScope.Open())
                    {
                        // Running the original handler first means the VisData read next already
                        // reflects the edit.
                        editCmdOriginalHandler(handlerArg);

                        GeoVisData visData = vm.SelectedSettings.Settings.Visualization.VisData;

                        // The field is sampled once here over the grid given by the model's X/Y
                        // shift and the step and extent values. The factory below captures these
                        // samples, so each call reuses them rather than drawing new ones.
                        List<double[,]> samples = field.Generate3D(
                            vm.SelectedModel.XShift,
                            vm.SelectedModel.YShift,
                            visData.StepX,
                            visData.StepY,
                            visData.StepZ,
                            visData.Width,
                            visData.Length,
                            visData.Depth);

                        // Marks the approximation type with id -1 and the label "random field".
                        vm.SelectedSettings.Settings.ApproxyType = new GeomApproxyType(-1, "Случайное поле");
                        vm.SelectedSettings.Settings.Visualization.OverridingApproxyCreationFunction = () =>
                            {
                                return new Approxy_RandomField(samples, visData);
                            };
                    }
                };


            // A model change resamples the field using the new model's shifts. It does nothing
            // while no settings entry is selected, because the grid is read through
            // SelectedSettings.
            this.cmbSelectedModel.SelectionChanged += (param0, param1) =>
                {
                    if (vm.SelectedSettings == null)
                        return;

                    using (var splashScreenScope = SplashScreenScope.Open())
                    {
                        GeoVisData visData = vm.SelectedSettings.Settings.Visualization.VisData;

                        List<double[,]> samples = field.Generate3D(
                            vm.SelectedModel.XShift, 
                            vm.SelectedModel.YShift,
                            visData.StepX,
                            visData.StepY,
                            visData.StepZ,
                            visData.Width,
                            visData.Length,
                            visData.Depth);

                        vm.SelectedSettings.Settings.ApproxyType = new GeomApproxyType(-1, "Случайное поле");
                        vm.SelectedSettings.Settings.Visualization.OverridingApproxyCreationFunction = () =>
                            {
                                return new Approxy_RandomField(samples, visData);
                            };
                    }
                };
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.SplashScreen splashScreen = new System.Windows.SplashScreen(@"Resources/SplashScreen.png");
            // The splash covers the time the help form's constructor takes and is closed with no
            // fade before the modal dialog opens.
            splashScreen.Show(false);
            info_help_Form infoHeLPForm = new info_help_Form("GeoModel_Form", 1);
            splashScreen.Close(TimeSpan.Zero);
            infoHeLPForm.ShowDialog();
            infoHeLPForm = null;
        }
    }
}
