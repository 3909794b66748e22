/*
 * Edits the column list of a StatProject in a grid bound to the project. Add and Delete change
 * statPrj.columns in memory. Save calls SaveColumns and sets needColUpdate for the caller, while
 * Cancel calls LoadColumns(0) before closing.
 */
using dorvatra.models;
using System.Collections.Generic;
using System.Windows;

namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for StatColumns_Form.xaml
    /// </summary>
    public partial class StatColumns_Form : Window
    {
        public StatProject statPrj;
        /// <summary>
        /// Set only on the save path; callers read it after the dialog closes to decide whether to
        /// rebuild their columns.
        /// </summary>
        public bool needColUpdate;

        public StatColumns_Form(StatProject pstatPrj)
        {
            InitializeComponent();

            statPrj = pstatPrj;

            StatColumnsDG.DataContext = statPrj;
        }

        private void BTN_ADD_Click(object sender, RoutedEventArgs e)
        {
            // A new column starts with id 0 and format "F", and takes its order number from
            // GetNextColOrd so it goes after the existing columns.
            statPrj.columns.Add(new StatColumn(0, statPrj.id, "","","F", 0, 0, statPrj.GetNextColOrd(),"",""));
        }

        private void BTN_DEL_Click(object sender, RoutedEventArgs e)
        {
            // The same dictionary entry serves as both the message and the caption of the Yes/No
            // confirmation.
            MessageBoxResult res = MessageBox.Show(App.Dict.GetValue("MSG_DEL", "", false).ToString(), App.Dict.GetValue("MSG_DEL", "", false).ToString(), System.Windows.MessageBoxButton.YesNo);

            if (res == MessageBoxResult.Yes)
            {
                statPrj.columns.Remove(StatColumnsDG.SelectedItem as StatColumn);
            }
        }

        private void BTN_FORMSAVE_Click(object sender, RoutedEventArgs e)
        {
            statPrj.SaveColumns();
            needColUpdate = true;
            Close();
        }

        private void BTN_CANC_Click(object sender, RoutedEventArgs e)
        {
            // Cancel calls LoadColumns(0) where Save would call SaveColumns.
            statPrj.LoadColumns(0);
            Close();
        }
    }
}
