using System.Windows;
using System.Windows.Controls;
using dorvatra.models;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для ApproxySettingsUC.xaml
    /// </summary>
    public partial class ApproxySettingsUC : UserControl
    {
        
        /// <summary>
        /// Approximation settings of a geo model field; DataContext is an ApproxySettings_ViewModel.
        /// </summary>
        public ApproxySettingsUC()
        {
            InitializeComponent();
        }

    }
}
