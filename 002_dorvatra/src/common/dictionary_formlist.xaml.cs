/*
 * Shows the model's grid data in a DataGrid and lets the user add, edit or delete rows. New opens
 * Dictionary_Form with no id, and Edit or a double-click opens it with the id of the selected row.
 * The row id is read from the first column of the selected DataRowView. The grid reloads only
 * after a delete or a Refresh, not after an edit form closes.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DBUtil;
using ClosedXML.Excel;
using dorvatra.models;
using System.Data.SqlClient;
using Microsoft.Win32;

namespace dorvatra.common
{
    /// <summary>
    /// Interaction logic for Dictionary_FormList.xaml
    /// </summary>
    public partial class Dictionary_FormList : Window
    {
        Model model;
        string[] colNames;
        /// <summary>
        /// colNames_ is passed straight to Helper.LoadDataGrid and may be null.
        /// </summary>
        public Dictionary_FormList(string s_Title, Model model_, string[] colNames_ = null)
        {
            InitializeComponent();
            this.Title = s_Title;   this.model = model_;  this.colNames = colNames_;
            Helper.LoadDataGrid(list, this.model.getGridData(), colNames, true);
        }

        private void mnuNew_Click(object sender, RoutedEventArgs e)
        {
            OpenEditForm(true);
        }

        private void mnuEdit_Click(object sender, RoutedEventArgs e)
        {
            OpenEditForm();
        }

        private void list_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenEditForm();
        }

        private void mnuDelete_Click(object sender, RoutedEventArgs e)
        {
            // Both the message and the caption come from App.Dict; an empty string is used when a
            // key is missing.
            if (MessageBox.Show(App.Dict.GetValue(Define.DLG_CONFIRM, "").ToString(), App.Dict.GetValue(Define.LBL_DELETE, "").ToString(), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                //  Удаление выбранной строки
                DataRowView dataRowView = list.SelectedValue as DataRowView;
                if (dataRowView != null)
                {
                    // The first column of the grid data must hold the integer id; int.Parse throws
                    // otherwise.
                    int id = int.Parse(dataRowView.Row.ItemArray[0].ToString());
                    this.model.Delete(id);
                    RefreshGrid();
                }
            }
        }

        /// <summary>
        /// With New true no id is passed, so the edit form uses 0 and calls Create on save.
        /// Otherwise nothing happens when no row is selected.
        /// </summary>
        private void OpenEditForm(bool New = false)
        {
            if (New)
            {
                var edForm = new Dictionary_Form(this.Title, this.model);
                edForm.ShowDialog();
            }
            else {
                //  Открытие формы редактирования для выбранной строки
                DataRowView dataRowView = list.SelectedValue as DataRowView;
                if (dataRowView != null)
                {
                    int id = int.Parse(dataRowView.Row.ItemArray[0].ToString());
                    var edForm = new Dictionary_Form(this.Title, this.model, id);
                    edForm.ShowDialog();
                }
            }
        }

        private void mnuRefresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshGrid();
        }

        private void RefreshGrid()
        {
            // Clears the current binding before LoadDataGrid binds the fresh data from
            // getGridData.
            list.ItemsSource = null;
            Helper.LoadDataGrid(list, this.model.getGridData(), colNames, true);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
