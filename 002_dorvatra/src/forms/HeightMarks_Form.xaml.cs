/*
 * Window whose code-behind only builds its components and closes the window when the cancel button
 * is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using dorvatra.models;

namespace dorvatra.forms
{
    public partial class HeightMarks_Form : Window
    {
        public HeightMarks_Form()
        {
            InitializeComponent();
        }

        private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
