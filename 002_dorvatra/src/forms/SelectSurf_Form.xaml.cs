/*
 * Dialog window that, on OK, has its SelectSurf_ViewModel gather the checked surfaces before it
 * closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для SelectSurf_Form.xaml
    /// </summary>
    public partial class SelectSurf_Form : Window
    {
        public SelectSurf_Form()
        {
            InitializeComponent();
        }

        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            // Result is rebuilt only on OK. Closing the window any other way leaves Result
            // unchanged.
            if (this.DataContext != null)
                ((SelectSurf_ViewModel)(this.DataContext)).UpdateResult();
            this.Close();
        }
    }
}
