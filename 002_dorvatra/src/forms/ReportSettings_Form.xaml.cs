/*
 * Edits the shared report settings in App.RepSet for the current project's buildings and can open
 * the report viewer from there. The building list feeds a combo box, and each selection change
 * refreshes the report groups list through UpdateLB. Callers read isok after the dialog closes to
 * tell Save from Cancel.
 */
using System.Windows;

namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for ReportSettings_Form.xaml
    /// </summary>
    public partial class ReportSettings_Form : Window
    {
        /// <summary>
        /// Set to true only by Save; Cancel and the window's close button leave it false.
        /// </summary>
        public bool isok { get; set; }
        public int testtype { get; set; }

        public ReportSettings_Form()
        {
            InitializeComponent();
            testtype = 1;
            OBJ_CB.ItemsSource = App.prj.Buildings;
            this.DataContext = App.RepSet;
            isok = false;

            UpdateLB();

        }
        /// <summary>
        /// Calls GetBuilding with the stored building id, then rebinds the groups control to
        /// RepSet.ReportGroups.
        /// </summary>
        void UpdateLB()
        {
            App.prj.GetBuilding(App.RepSet.repbldid);
            tcRepGroups.ItemsSource = App.RepSet.ReportGroups;

        }

        private void BTN_SAVE_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            isok = true;
            Close();
        }

        private void BTN_CANCEL_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        private void BTN_REPORT_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The report form is opened only when the project has at least one building.
            if (App.prj.Buildings.Count > 0)
            {
                Reports_Form rf = new Reports_Form();
                rf.ShowDialog();
            }

        }

        private void OBJ_CB_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UpdateLB();
        }
    }
}
