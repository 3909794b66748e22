/*
 * Lists every StatProject except one excluded id, reading them from the stat_project table, so the
 * user can pick one project or delete one. The picked project is returned through the public
 * statPrj field, which OK overwrites with the selected row and Cancel leaves as it was passed in.
 * Delete removes the project through StatProject.Delete and also drops it from the bound list.
 */
using dorvatra.models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;

namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for StatProjectChoose_Form.xaml
    /// </summary>
    public partial class StatProjectChoose_Form : Window
    {
        public StatProject statPrj;
        public System.Collections.ObjectModel.ObservableCollection<StatProject> statprojects;
        public bool needColUpdate;

        /// <summary>
        /// When no id is given but a project is passed, that project's own id is excluded; with
        /// neither, the filter uses 0.
        /// </summary>
        public StatProjectChoose_Form(StatProject pstatPrj, int pexceptId = 0)
        {
            InitializeComponent();

            statPrj = pstatPrj;
            if (statPrj != null && pexceptId == 0)
            {
                pexceptId = statPrj.id;
            }
            statprojects = new System.Collections.ObjectModel.ObservableCollection<StatProject>();

            // The exclusion is sent as the parameter @p1 and the results are sorted by name, so
            // the grid shows the projects alphabetically.
            DBUtil.ResultData dr = App.db.OpenSQLP("select id, nm, dsc from stat_project where id != @p1 order by nm", new object[] { pexceptId }, false, true);
            foreach (DataRow item in dr.Data.Rows)
            {
                // Each row becomes a StatProject built only from id, name and description.
                statprojects.Add(new StatProject(Convert.ToInt32(item["id"]), item["nm"].ToString(), item["dsc"].ToString()));

            }

            StatProjectsDG.ItemsSource = statprojects;
        }


        private void BTN_CANC_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            // A null selection makes statPrj null, which callers such as the mapping import treat
            // as nothing chosen.
            statPrj = (StatProject)StatProjectsDG.SelectedItem;
            Close();
        }

        private void BTN_DEL_Click(object sender, RoutedEventArgs e)
        {
            StatProject curPrj = (StatProject)StatProjectsDG.SelectedItem;
            if (curPrj != null)
            {
                MessageBoxResult res = MessageBox.Show(App.Dict.GetValue("MSG_DEL", "",false).ToString(), App.Dict.GetValue("MSG_DEL", "", false).ToString(), System.Windows.MessageBoxButton.YesNo);

                if (res == MessageBoxResult.Yes)
                {
                    // Delete is called on the project first, and the row is taken out of the bound
                    // collection only after that call returns.
                    curPrj.Delete();
                    statprojects.Remove(curPrj);
                }
            }
        }
    }
}
