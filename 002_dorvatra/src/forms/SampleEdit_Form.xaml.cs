/*
 * Edits a Sample's colour and characteristic type in a modal dialog bound directly to the Sample
 * object. The colour button opens the WinForms colour picker and converts its result into a WPF
 * colour. Save copies the chosen characteristic's name and units onto the sample and sets isok,
 * but only when a characteristic is selected.
 */
using System.Windows;
using System.Windows.Controls;
using dorvatra.models;

namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for SamplesEdit_Form.xaml
    /// </summary>
    public partial class SampleEdit_Form : Window
    {
        public Sample s { get; set; }
        public bool isok { get; set; }
        public SampleEdit_Form(Sample ps)
        {
            InitializeComponent();

            CHARTYPE_CB.ItemsSource = App.ChartypeList.items;
            s = ps;
            this.DataContext = s;
            isok = false;

        }
        private void ChooseColor(object sender, RoutedEventArgs e)
        {

            System.Windows.Forms.ColorDialog cd = new System.Windows.Forms.ColorDialog();
            if (cd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // WinForms and WPF use different Color types, so the ARGB channels are copied
                // across one by one.
                System.Windows.Media.Color c = System.Windows.Media.Color.FromArgb(cd.Color.A, cd.Color.R, cd.Color.G, cd.Color.B);

                int idx = int.Parse(((System.Windows.Controls.Button)sender).Tag.ToString());
                // Отобразить изменения
                s.clr = c;
                // Resetting the DataContext through null forces the bound controls to show the new
                // colour.
                this.DataContext = null;
                this.DataContext = s;
            }
        }

        private void BTN_SAVE_Click(object sender, RoutedEventArgs e)
        {
            // Without a selection the dialog stays open and shows a prompt, so isok can never be
            // true while the characteristic is empty.
            if (CHARTYPE_CB.SelectedItem != null)
            {
                isok = true;
                s.charnm = (CHARTYPE_CB.SelectedItem as dorvatra.models.Chartype).charnm;
                s.charunt = (CHARTYPE_CB.SelectedItem as dorvatra.models.Chartype).unitsNm;
                Close();

            }
            else
            {
                MessageBox.Show("Выберите характеристику");
            }
        }

        private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
