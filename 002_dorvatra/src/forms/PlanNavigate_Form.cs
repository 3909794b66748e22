/*
 * Code-behind for the plan navigation window. The cancel button closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using dorvatra.models;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для PlanNavigate_Form.xaml
    /// </summary>
    public partial class PlanNavigate_Form : Window
    {
        public PlanNavigate_Form()
        {
            InitializeComponent();
        }

        private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
