using System.Windows.Controls;
using System.Windows;

namespace dorvatra.common
{
    /// <summary>
    /// Логика взаимодействия для TextBoxFloat.xaml
    /// </summary>
    public partial class TextBoxFloat : UserControl
    {
        public TextBoxFloat()
        {
            // Must run first; it builds the child TextBox named tb from XAML.
            InitializeComponent();
        }
    }
}
