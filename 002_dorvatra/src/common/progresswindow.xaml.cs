/*
 * WPF code-behind whose constructor only loads the window's XAML-declared content.
 */
namespace dorvatra.common
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class ProgressWindow
    {
        public ProgressWindow()
        {
            // Must run first so that the named XAML elements exist.
            InitializeComponent();
        }
    }
}
