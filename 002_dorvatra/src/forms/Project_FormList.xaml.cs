/*
 * Lists all projects from the v_projects view in a grid and lets the user open or delete one. The
 * three open actions (menu item, double-click, Open button) share openProject, which switches the
 * application's current project through App.changeProject and closes the window. Deleting is
 * refused for the project currently open (App.idPrj), asks for confirmation otherwise, then
 * reloads the grid.
 */
using System.Windows;
using System.Windows.Controls;
using dorvatra.models;
using System.Data;
using Microsoft.Win32;

namespace dorvatra.forms
{
	/// <summary>
	/// Логика взаимодействия для Project_FormList.xaml
	/// </summary>
	public partial class Project_FormList : Window
	{
      //--------------------------------------------------------------------------
      public Project_FormList(int id = 0)
      {
        // The grid named list is created by the XAML, so it must exist before LoadData fills it.
        InitializeComponent();
        LoadData();
      }

      //--------------------------------------------------------------------------
      // Заполняем список
      //--------------------------------------------------------------------------
      public void LoadData()
      {
        // The ten header captions match the ten selected columns in order, with captions taken
        // from App.Dict. The id column comes first, so the handlers below read the project id from
        // index 0 of the selected row.
        DBUtil.Helper.LoadDataGrid(list,
          App.db.OpenSQLP(@"select id, nm, adress, foremanname, ordernum, commentary, latitude, longitude, date_create, date_update from v_projects", null, false, true),
          new string[] {"ID", App.Dict.GetValue(Define.LBL_PROJECTS_NM).ToString(), App.Dict.GetValue(Define.LBL_PROJECTS_ADRESS).ToString(), 
            App.Dict.GetValue(Define.LBL_PROJECTS_FOREMANNAME).ToString(), App.Dict.GetValue(Define.LBL_PROJECTS_ORDERNUM).ToString(), 
            App.Dict.GetValue(Define.LBL_COMMENT).ToString(), App.Dict.GetValue(Define.LBL_PROJECTS_LATITUDE).ToString(), App.Dict.GetValue(Define.LBL_PROJECTS_LONGITUDE).ToString(), 
            App.Dict.GetValue(Define.LBL_DATEINS).ToString(), App.Dict.GetValue(Define.LBL_DATEUPD).ToString()},
          true);
      }

      //--------------------------------------------------------------------------
      private void mnuOPENPROJECT_Click(object sender, RoutedEventArgs e)
      {
        openProject();
      }

      //--------------------------------------------------------------------------
      private void list_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
      {
        openProject();
      }
      //--------------------------------------------------------------------------
      private void openProject()
      {
        // SelectedValue gives the selected row as a DataRowView, or null when nothing is selected,
        // in which case nothing happens.
        DataRowView v_s = list.SelectedValue as DataRowView;
        if (v_s != null)
        {
          // The id is read back from its string form in column 0. The window closes only after the
          // current project has been switched.
          App.changeProject(int.Parse(v_s[0].ToString()), 0, 0, 1);
          this.Close();
        }
      }
      //--------------------------------------------------------------------------
      private void btnOpen_Click(object sender, RoutedEventArgs e)
      {
        openProject();
      }

      //--------------------------------------------------------------------------
      private void bntCancel_Click(object sender, RoutedEventArgs e)
      {
        this.Close();
      }

      //--------------------------------------------------------------------------
      private void btnDelete_Click(object sender, RoutedEventArgs e)
      {
        DataRowView v_s = list.SelectedValue as DataRowView;
        if (v_s != null)
        {
          int id = int.Parse(v_s[0].ToString());
          // The currently open project cannot be deleted. The user gets a message, and the
          // confirmation dialog is never shown.
          if (id == App.idPrj)
          {
            MessageBox.Show(App.Dict.GetValue("MSG_DEL_PROJECT_DENY").ToString());
            return;
          }          
          // The project is deleted only if the user answers Yes. A No answer leaves the grid
          // unchanged.
          if (MessageBox.Show(App.Dict.GetValue(Define.DLG_CONFIRM).ToString(), App.Dict.GetValue(Define.LBL_DELETE).ToString(), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
          {
            Projects v_field = new Projects(id);
            v_field.Delete();
            // The grid is re-queried so the deleted row disappears from the list.
            LoadData();
          }
        }
      }
    }
}
