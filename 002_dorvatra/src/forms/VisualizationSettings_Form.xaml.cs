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
            // DataContext may be unset; then OK only closes. When set, it must be a
            // FeaSettings_ViewModel or the cast throws.
            if (DataContext != null)
            {
                ((FeaSettings_ViewModel)DataContext).VUpdateObjects();
            }
            // Closes after the refresh so objects update before the dialog goes.
            this.Close();
        }
    }
}
