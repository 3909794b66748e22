/*
 * Lets the user pick the interface locale from the languages table and store it under the
 * Common/Language ini key. For users whose App.adm is 1, it also exports the selected locale's
 * dictionary to a CSV file or imports one from a CSV file. The constructor fills the combo box and
 * preselects the locale equal to App.lng. The three button handlers each work only from the combo
 * box's current selection and the file dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for Language_Form.xaml
    /// </summary>
    public partial class Language_Form : Window
    {
        public Language_Form(int id = 0)
        {
            InitializeComponent();
            var rdResult = App.db.OpenSQLP("select * from languages");
            var lngIds = new List<int>();
            // One combo item is added per table row. The preselection is an exact, case-sensitive
            // string match against App.lng, so no item is selected when nothing matches.
            foreach (System.Data.DataRow dr in rdResult.Data.Rows)
            {
                cmbLng.Items.Add(dr["locale"].ToString());
                lngIds.Add(int.Parse(dr["id"].ToString()));
                if (dr["locale"].ToString().Equals(App.lng))
                {
                    cmbLng.SelectedValue = dr["locale"].ToString();
                }
            }
            // Hidden, unlike Collapsed, keeps the buttons' layout space, so the window looks the
            // same for every user.
            if (App.adm == 1)
            {
                btnLoad.Visibility = Visibility.Visible;
                btnUnload.Visibility = Visibility.Visible;
            }
            else
            {
                btnLoad.Visibility = Visibility.Hidden;
                btnUnload.Visibility = Visibility.Hidden;
            }
        }

        private void btnSet_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is stored if nothing is selected, which happens when no locale row matches App.lng and
            // the user picks none. The new language is only stored here, so a restart message
            // follows.
            if (cmbLng.SelectedValue == null) return;
            App.ini.Write("Common", "Language", cmbLng.SelectedValue.ToString());
            MessageBox.Show(App.Dict.GetValue(Define.MSG_REBOOT,"").ToString(), "MessageBox",MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        private void btnUnload_Click(object sender, RoutedEventArgs e)
        {
            // The selected locale is both the default file name and the dictionary that gets
            // exported. For example, "en" suggests "en.csv".
            if (cmbLng.SelectedValue == null) return;
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = "language files (*.csv)|*.csv";
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.FileName = cmbLng.SelectedValue + ".csv";
            // ShowDialog returns bool?, so a cancelled or closed dialog exports nothing.
            if (saveFileDialog.ShowDialog() == true)
            {
                string path = saveFileDialog.FileName;
                var dictionary = new dorvatra.models.Dictionary(cmbLng.SelectedValue.ToString());
                if (dictionary.Export(path))
                {
                    MessageBox.Show(App.Dict.GetValue(Define.MSG_OPERATION_SUCCESS, "").ToString());
                }
                else
                {
                    MessageBox.Show(App.Dict.GetValue(Define.MSG_OPERATION_FAILED, "").ToString());
                }
            }
        }

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "language files (*.csv)|*.csv";
            if (openFileDialog.ShowDialog() == true)
            {
                string path = openFileDialog.FileName;
                // Unlike the export, the dictionary here is built without a locale, and only the
                // CSV path is passed to Import.
                var dictionary = new dorvatra.models.Dictionary();
                if (dictionary.Import(path))
                {
                    MessageBox.Show(App.Dict.GetValue(Define.MSG_OPERATION_SUCCESS, "").ToString());
                }
                else
                {
                    MessageBox.Show(App.Dict.GetValue(Define.MSG_OPERATION_FAILED, "").ToString());
                }
            }
        }
    }
}
