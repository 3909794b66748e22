using System.Windows;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для GeoSection_Form.xaml
    /// </summary>
    public partial class GeoSection_Form : Window
    {
        /// <summary>
        /// The XAML bindings expect a DataContext with Name and the three commands.
        /// </summary>
        public GeoSection_Form()
        {
            InitializeComponent();
        }
    }
}
