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
        /// The matching layout declares only an empty grid, so this control shows nothing.
        /// </summary>
        public ApproxySettingsUC()
        {
            InitializeComponent();
        }

    }
}
