using System.Windows;
using System.Windows.Controls;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для FeaTable_Form.xaml
    /// </summary>
    public partial class FeaTable_Form : Window
    {
        public FeaTable_Form()
        {
            InitializeComponent();
        }

        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void FeaDataDG_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Without a DataContext, the generated header stays as the bound property name.
            // Otherwise the view model maps that name to the caption shown.
            if (this.DataContext != null)
                e.Column.Header = ((FeaTable_ViewModel)this.DataContext).GetInpTableHeader(e.Column.Header.ToString());
        }

        private void BTN_XLS_Click(object sender, RoutedEventArgs e)
        {
            ((FeaTable_ViewModel)this.DataContext).ExpExcel();
        }

        private void KuDataDG_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // This grid uses the view model's separate header mapping for its own table.
            if (this.DataContext != null)
                e.Column.Header = ((FeaTable_ViewModel)this.DataContext).GetKuTableHeader(e.Column.Header.ToString());
        }
    }
}
