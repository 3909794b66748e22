using System.Windows;
using System.Windows.Controls;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для VisualizationSettings_Form.xaml
    /// </summary>
    public partial class VisualizationSettings_Form : Window
    {
        public VisualizationSettings_Form()
        {
            InitializeComponent();
        }

        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            // DataContext may be unset; then OK only closes. The FEA window hands a
            // FeaSettings_ViewModel, the 3D model window a VisualizationSettings_ViewModel.
            if (DataContext is VisualizationSettings_ViewModel)
            {
                ((VisualizationSettings_ViewModel)DataContext).VUpdateObjects();
            }
            else if (DataContext != null)
            {
                ((FeaSettings_ViewModel)DataContext).VUpdateObjects();
            }
            // Closes after the refresh so objects update before the dialog goes.
            this.Close();
        }
    }
}
