/*
 * Window that lists App.ChartypeList in a data grid and lets the user add, edit or delete entries.
 * Add and edit open AddChartype_Form as a modal dialog and check its isAdded flag after it closes.
 * Delete asks for confirmation, calls Delete on the item and removes it from the list's items.
 * After each change Refresh rebinds the grid so it shows what the list now holds.
 */
using dorvatra.models;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для Chartype_Form.xaml
    /// </summary>
    public partial class Chartype_Form : Window
    {
        public Chartype_Form()
        {
            InitializeComponent();
            ChartypeDG.DataContext = App.ChartypeList;
        }

        private void BTN_CANC_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        
        public void Refresh() {
            // Clearing DataContext first forces the grid to rebind, because assigning the same
            // list object again is not seen by WPF as a change.
            ChartypeDG.DataContext = null;
            ChartypeDG.DataContext = App.ChartypeList;
        }

        private void BTN_DEL_Click(object sender, RoutedEventArgs e)
        {
             Chartype tmp = (Chartype)ChartypeDG.SelectedItem;
            if (tmp != null)
            {
                if(MessageBox.Show(App.Dict.GetValue("MSG_DEL", "", false).ToString(), App.Dict.GetValue("MSG_DEL", "", false).ToString(), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    tmp.Delete();
                    App.ChartypeList.items.Remove(tmp);
                    Refresh();
                }
            }
            
        }

        private void BTN_ADD_Click(object sender, RoutedEventArgs e)
        {
            // The blank item with id 0 and the "CT_" value joins the list only if the dialog
            // reports isAdded, so a cancelled dialog leaves the list unchanged.
            Chartype tmp = new Chartype(0, "","", "", "CT_", "", true,false, "");
            AddChartype_Form f = new AddChartype_Form(tmp);
            f.ShowDialog();
            if (f.isAdded)
            {
                App.ChartypeList.items.Add(tmp);
                Refresh();
            }
        }

        private void ChartypeDG_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Chartype tmp = (Chartype)ChartypeDG.SelectedItem;
            if (tmp != null)
            {
              
                AddChartype_Form f = new AddChartype_Form(tmp);
                f.ShowDialog();
                // The selected object itself was given to the dialog, so here the list is left as
                // it is and only the grid is redrawn.
                if (f.isAdded)
                {
                    Refresh();
                }
            }
        }
    }
}
