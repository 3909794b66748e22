/*
 * A WPF window that lists the dissipation tests stored for one test place, shows the selected
 * test's depth and data rows in a grid, and plots those rows on a chart. The combo box drives the
 * display: choosing an entry calls LoadData, which fills the grid and then redraws the chart
 * through update_graph. Importing from a file or deleting a test changes the database, and
 * update_grids then re-reads the list and rebuilds the combo box. The field ldt is the shared
 * state that every handler indexes by the combo selection.
 */
using dorvatra.common;
using dorvatra.models;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System;

namespace dorvatra.forms
{
    public partial class DissipationTests_Form : Window
    {
        public int TestPlaceId { get; set; }
        public int DissipationTestNum { get; set; }

        /// <summary>
        /// Tests for TestPlaceId in combo order, so combo entry "i+1" maps to ldt[i].
        /// </summary>
        List<DissipationTest> ldt;
        ChartArea chartArea;
        public DissipationTests_Form(int pTestPlaceId)
        {
            InitializeComponent();
            chartArea = new ChartArea(zgc);
            TestPlaceId = pTestPlaceId;

            ldt = DissipationTest.getByTestPlace(TestPlaceId);
            // With two tests the combo gets "1" and "2" and selects index 1, the most recent one.
            if (ldt.Count >= 1)
            {
                for (int i = 0; i < ldt.Count; i++)
                {
                    cmbdistestnum.Items.Add((i + 1).ToString());
                }
                cmbdistestnum.SelectedIndex = cmbdistestnum.Items.Count - 1;
                // Chart host visibility depends only on whether the first test has data.
                if (ldt[0].testData.Data != null)
                    wfh.Visibility = Visibility.Visible;
            }
            else
            {
                // A placeholder "1" keeps the combo non-empty when no tests exist; handlers that
                // index ldt check its bounds because of this.
                cmbdistestnum.Items.Add("1");
                cmbdistestnum.SelectedIndex = 0;
                wfh.Visibility = Visibility.Hidden;
            }
        }

        public void LoadData(int num)
        {
            // Only ldt[0] is checked for data, yet ldt[num] is the test displayed.
            if(ldt != null && ldt.Count > 0 && ldt[0].testData.Data != null) 
            {
                // Clearing the source first lets LoadDataGrid bind the new view from scratch.
                grid_data.ItemsSource = null;
                DissipationTest d = ldt[num];
                txtdepth.Text = d.depth.ToString();
                DBUtil.Helper.LoadDataGrid(grid_data, d.testData, null, true, new string[] { "LINK_DISSIPATIONTESTS" });
                wfh.Visibility = Visibility.Visible;
            }
            else
            {
                txtdepth.Text = "";
                // An empty table with ID, T and U columns keeps the grid's headers visible when
                // there is nothing to show.
                DataTable dt = new DataTable();
                dt.Columns.Add("ID");
                dt.Columns.Add("T");
                dt.Columns.Add("U");
                DBUtil.Helper.LoadDataGrid(grid_data, dt.DefaultView, null, true, new string[] { "LINK_DISSIPATIONTESTS" });
                wfh.Visibility = Visibility.Hidden;
            }
            update_graph();
        }

        void update_grids()
        {
            ldt = DissipationTest.getByTestPlace(TestPlaceId);
            cmbdistestnum.Items.Clear();
            // Unlike the constructor, the list is kept only if the first test also has data;
            // otherwise the placeholder branch runs.
            if (ldt.Count >= 1 && ldt[0].testData.Data != null)
            {
                for (int i = 0; i < ldt.Count; i++)
                {
                    cmbdistestnum.Items.Add((i + 1).ToString());
                }
                cmbdistestnum.SelectedIndex = cmbdistestnum.Items.Count - 1;
                wfh.Visibility = Visibility.Visible;
            }
            else
            {
                cmbdistestnum.Items.Add("1");
                cmbdistestnum.SelectedIndex = 0;
                wfh.Visibility = Visibility.Hidden;
            }
        }

        void update_graph()
        {
            // The bounds check skips drawing for the placeholder entry, since ldt is then empty
            // and index 0 fails the check.
            if (cmbdistestnum.SelectedIndex >= 0 && cmbdistestnum.SelectedIndex < ldt.Count && ldt[cmbdistestnum.SelectedIndex].testData.Data != null)
            {
                chartArea.Clear();
                double[] x = new double[ldt[cmbdistestnum.SelectedIndex].testData.Data.Rows.Count];
                double[] y = new double[ldt[cmbdistestnum.SelectedIndex].testData.Data.Rows.Count];
                for (int i = 0; i < ldt[cmbdistestnum.SelectedIndex].testData.Data.Rows.Count; i++)
                {
                    x[i] = Convert.ToDouble(ldt[cmbdistestnum.SelectedIndex].testData.Data.Rows[i].ItemArray[0]);
                    y[i] = Convert.ToDouble(ldt[cmbdistestnum.SelectedIndex].testData.Data.Rows[i].ItemArray[1]);
                }
                Test t = App.prj.GetTestByTestplace(TestPlaceId);
                // The U0 value from the owning test at this test's depth is passed to the chart
                // together with the points.
                Chart.LoadDissipationChart(chartArea, x, y, "время, мин", "u2, кПа", "", System.Drawing.Color.Black, true, t.GetU0(ldt[cmbdistestnum.SelectedIndex].depth, 10));
                // The y axis is set to not reversed before the axes are rescaled and the control
                // repainted.
                zgc.GraphPane.YAxis.Scale.IsReverse = false;
                zgc.AxisChange();
                zgc.Invalidate();
                chartArea.SetLayout();
            }
        }

        private void cmbdistestnum_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(cmbdistestnum.SelectedIndex >= 0)
            {
                LoadData(cmbdistestnum.SelectedIndex);
            }
        }

        private void grid_data_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {

        }

        private void btndeldis_Click(object sender, RoutedEventArgs e)
        {
            // Guards against the placeholder entry when no tests are loaded.
            if (cmbdistestnum.SelectedIndex < 0 || cmbdistestnum.SelectedIndex >= ldt.Count)
                return;
            // Deletes by the selected test's id, then reloads so the combo and grid match the
            // database.
            App.db.ExecSQLP("delete from dissipationtests where id = @p1", new object[] { ldt[cmbdistestnum.SelectedIndex].id }, true, true);
            update_grids();
        }

        private void btnadddis_Click(object sender, RoutedEventArgs e)
        {

            TestPlace tp = App.prj.GetTestPlace(TestPlaceId);
            if (tp == null)
            {
                MessageBox.Show(App.Dict.GetValue("MSG_NO_TESTPLACE", "", false).ToString());
                return;
            }
            DissipationTest d = new DissipationTest(TestPlaceId);
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // With no saved import path, the dialog opens in a Logs folder under the user's
            // documents folder.
            string path = (string)Settings.Read("SET_IMPORTPATH");
            if (path == "")
            {
                path = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\JalrovanField\\Logs";
            }
            dlg.InitialDirectory = path;
            bool? result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool, and only true means a file was chosen.
            if (result != null && result == true)
            {
                d.ImportData(dlg.FileName, tp);
                update_grids();
            }
        }

        private void SaveData()
        {
            Test t = new Test();
            // This local list shadows the field ldt, so saving does not change what the form
            // displays.
            List<DissipationTest> ldt = DissipationTest.getByTestPlace(TestPlaceId);
            DissipationTest d = new DissipationTest();
            // An existing test place updates only the depth of its first test; otherwise a new row
            // is created with an id from GetId.
            if (ldt != null && ldt.Count > 0)
            {
                d = ldt[0];
                d.depth = DBUtil.Helper.getDbl(txtdepth.Text);
                d.Save();
            }
            else
            {
                int ld = App.db.GetId("DISSIPATIONTESTS", true, true);
                d = new DissipationTest();
                d.id = ld;
                d.link_tests = t.id;
                d.testnum = DissipationTestNum;
                d.depth = DBUtil.Helper.getDbl(txtdepth.Text);
                d.Save();
            }
            // Each grid row is read as ID, time and u in that column order, and rows whose ID
            // parses to 0 are skipped.
            foreach (DataGridRow dGridRow in DBUtil.Helper.GetDataGridRows(grid_data))
            {
                DataRowView rv = (DataRowView)dGridRow.Item;
                int id = DBUtil.Helper.getInt(rv.Row.ItemArray[0].ToString());
                double t1 = DBUtil.Helper.getDbl(rv.Row.ItemArray[1].ToString());
                double u = DBUtil.Helper.getDbl(rv.Row.ItemArray[2].ToString());
                if (id == 0)
                {
                    continue;
                }
                d.saveTestData(id, t1, u);
            }
        }

        private void adddis_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
