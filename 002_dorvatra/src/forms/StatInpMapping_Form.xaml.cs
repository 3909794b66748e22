/*
 * Manages a StatProject's input mappings as a master-detail pair of grids. The top grid lists
 * statPrj.inpMappings; selecting a row stores it in the mapping field and binds the detail grid to
 * it, and the add-detail and delete-detail buttons act on that stored row. Import picks another
 * project through StatProjectChoose_Form and loads that project's mappings into the current one.
 * Save persists the mappings with SaveColsMappings, while Cancel calls LoadColsMappings(0) before
 * closing.
 */
using dorvatra.models;
using System.Collections.Generic;
using System.Windows;

namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for StatInpMapping_Form.xaml
    /// </summary>
    public partial class StatInpMapping_Form : Window
    {
        public StatProject statPrj;
        /// <summary>
        /// Holds the last selected mapping row; it is not cleared when the selection becomes empty,
        /// so the detail buttons keep acting on the previous row.
        /// </summary>
        StatInpMapping mapping;
        public bool needColUpdate;

        public StatInpMapping_Form(StatProject pstatPrj)
        {
            InitializeComponent();

            statPrj = pstatPrj;

            StatInpMappingDG.DataContext = statPrj;
        }

        private void BTN_ADD_Click(object sender, RoutedEventArgs e)
        {
            // New mappings get id 0 and are given the project's column list, so they are created
            // against the current set of columns.
            statPrj.inpMappings.Add(new StatInpMapping(0, statPrj.id, 0, "", "", statPrj.columns, "",0));
        }

        private void BTN_DEL_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult res = MessageBox.Show(App.Dict.GetValue( "MSG_DEL", "", false).ToString(), App.Dict.GetValue("MSG_DEL", "", false).ToString(), System.Windows.MessageBoxButton.YesNo);

            if (res == MessageBoxResult.Yes)
            {
                statPrj.inpMappings.Remove(StatInpMappingDG.SelectedItem as StatInpMapping);
            }
        }

        private void BTN_FORMSAVE_Click(object sender, RoutedEventArgs e)
        {
            statPrj.SaveColsMappings();
            Close();
        }

        private void BTN_CANC_Click(object sender, RoutedEventArgs e)
        {
            statPrj.LoadColsMappings(0);
            Close();
        }

        private void StatInpMappingDG_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            mapping = ((System.Windows.Controls.DataGrid)sender).SelectedItem as StatInpMapping;

            // The detail grid is rebound only for a real row, so clearing the selection leaves the
            // previous details on screen.
            if (mapping != null)
            {
                StatInpMappingDetlDG.DataContext = mapping;
            }
        }

        private void BTN_ADDDTL_Click(object sender, RoutedEventArgs e)
        {
            
            // Does nothing until a mapping row has been selected.
            if (mapping != null)
            {
                mapping.AddDetl(0,0,0,"","");
            }
        }

        private void BTN_IMPORT_Click(object sender, RoutedEventArgs e)
        {
            StatProject chosenPrj = null;
            // The current project's id is passed as the excluded id, so the chooser does not list
            // the project being edited.
            StatProjectChoose_Form spc = new StatProjectChoose_Form(chosenPrj, statPrj.id);
            spc.ShowDialog();
            // The chooser's statPrj stays null on Cancel and on OK with no selection, so nothing
            // is imported in either case.
            if (spc.statPrj != null)
                {
                statPrj.LoadColsMappings(spc.statPrj.id);

                // The grid is rebound through null so it shows the mappings that LoadColsMappings
                // has just loaded.
                StatInpMappingDG.DataContext = null;
                StatInpMappingDG.DataContext = statPrj;
            }
            
        }

        private void BTN_DELDTL_Click(object sender, RoutedEventArgs e)
        {
            // The prompt appears only when a detail row is selected; the row is removed from the
            // stored mapping's detail list.
            if (StatInpMappingDetlDG.SelectedItem != null)
            {

                MessageBoxResult res = MessageBox.Show(App.Dict.GetValue("MSG_DEL","", false).ToString(), App.Dict.GetValue("MSG_DEL","",false).ToString(), System.Windows.MessageBoxButton.YesNo);

                if (res == MessageBoxResult.Yes)
                {
                    mapping.mappingDetl.Remove(StatInpMappingDetlDG.SelectedItem as StatInpMappingDetl);
                }

            }
        }
    }
}
