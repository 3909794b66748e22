/*
 * Dialog for choosing IGEs in a statistics project through a grid bound to that project. Save
 * persists the choice and sets needVarUpdate; Cancel reloads the IGEs, so edits made in the grid
 * are dropped.
 */
using System.Windows;
using System.Windows.Controls;
using dorvatra.models;

namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for StatIGEs_Form.xaml
    /// </summary>
    public partial class StatIGEs_Form : Window
    {
        public StatProject statPrj;
        /// <summary>
        /// Set only by Save, so a caller can check after the dialog closes whether the selection
        /// was saved.
        /// </summary>
        public bool needVarUpdate;
        public StatIGEs_Form(StatProject pstatPrj)
        {
            this.InitializeComponent();
            this.statPrj = pstatPrj;
            this.StatIGEsDG.DataContext = this.statPrj;
        }
        #region UI events

        private void BTN_FORMSAVE_Click(object sender, RoutedEventArgs e)
        {
            statPrj.SaveIGEs();
            this.needVarUpdate = true;
            this.Close();
        }
        private void BTN_CANC_Click(object sender, RoutedEventArgs e)
        {
            statPrj.LoadIGEs();
            this.Close();
        }
        private void BTN_SELECTALL_Click(object sender, RoutedEventArgs e)
        {
            statPrj.SelectAllIGEs();           
            // Refresh redraws the rows so the changed selection shows in the grid.
            this.StatIGEsDG.Items.Refresh();
        }
        private void BTN_SELECTNONE_Click(object sender, RoutedEventArgs e)
        {
            statPrj.UnSelectAllIGEs();
            this.StatIGEsDG.Items.Refresh();
        }
        #endregion

    }
}
