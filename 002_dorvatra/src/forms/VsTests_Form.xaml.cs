/*
 * Lets the user browse and edit the Vs tests of one test place. A combo box picks a test by
 * number, and selecting a test fills the depth/time/Vs fields and the data grid, then redraws the
 * chart. The list ldt is shared state: the constructor and update_grids reload it, and combo index
 * i always maps to ldt[i], with item text i+1. The add and delete buttons change storage first and
 * then call update_grids to rebuild the combo. The chart host wfh is shown only when the first
 * test has data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Forms.Integration;
using DBUtil;
using ZedGraph;
using System.Windows.Interop;

using dorvatra.common;
using dorvatra.models;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для VsTests_Form.xaml
    /// </summary>
    public partial class VsTests_Form : Window
    {
        /// <summary>
        /// Tests of TestPlaceId, kept in the same order as the combo items.
        /// </summary>
        private List<VsTest> ldt;
        private dorvatra.common.ChartArea chartArea;
        public int TestPlaceId { get; set; }
        /// <summary>
        /// Read only by SaveData, as testnum for a newly created record.
        /// </summary>
        public int VsTestNum { get; set; }

        /// <summary>
        /// Lists "1".."n" and selects the last entry, so 3 tests give index 2. With no tests, it
        /// adds a single placeholder "1" and hides the chart host.
        /// </summary>
        public VsTests_Form(int pTestPlaceId)
        {
            InitializeComponent();
            chartArea = new dorvatra.common.ChartArea(zgc);
            TestPlaceId = pTestPlaceId;
            ldt = VsTest.getByTestPlace(TestPlaceId);
            if (ldt.Count >= 1)
            {                
                for (int i = 0; i < ldt.Count; i++)
                {
                    cmbdistestnum.Items.Add((i + 1).ToString());
                }
                cmbdistestnum.SelectedIndex = cmbdistestnum.Items.Count - 1;
                if (ldt[0].testData.Data != null)
                    wfh.Visibility = Visibility.Visible;                
            }
            else
            {
                cmbdistestnum.Items.Add("1");
                cmbdistestnum.SelectedIndex = 0;
                wfh.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// num is an index into ldt. When the first test has data, this shows test num's fields and
        /// data table. Otherwise it shows an empty table with ID, depth and Vs columns, and clears
        /// only the depth field. Both branches end by redrawing the chart.
        /// </summary>
        public void LoadData(int num)
        {
            VsTest dth;
            DataTable dt;
            if (ldt != null && ldt.Count > 0 && ldt[0].testData.Data != null)
            {
                // Detaches the previous source before the grid is loaded with the new test's data.
                grid_data.ItemsSource = null;
                dth = ldt[num];
                this.txtdepth.Text = dth.depth.ToString();
                this.txttime.Text = dth.time.ToString();
                this.txtvs.Text = dth.Vs.ToString();
                Helper.LoadDataGrid(grid_data, dth.testData, null, true, new string[1] { "LINK_VSTESTS" });
                wfh.Visibility = Visibility.Visible;
            }
            else
            {
                this.txtdepth.Text = "";
                dt = new DataTable();
                dt.Columns.Add("ID");
                dt.Columns.Add("глубина, м");
                dt.Columns.Add("Vs, м/с");
                Helper.LoadDataGrid(grid_data, dt.DefaultView, null, true, new string[1] { "LINK_VSTESTS" });
                wfh.Visibility = Visibility.Hidden;

            }
            update_graph();
        }

        /// <summary>
        /// Unlike the constructor, keeps the numbered list only when the first test also has data.
        /// Otherwise it falls back to the "1" placeholder.
        /// </summary>
        private void update_grids()
        {
            ldt  = VsTest.getByTestPlace(TestPlaceId);
            cmbdistestnum.Items.Clear();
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
        /// <summary>
        /// Redraws only when the selection is inside ldt and the selected test has a data table.
        /// Rows use column 0 as time and column 1 as amplitude. The chart then adds lithology
        /// layers for the place's test, and from all tests it plots Vs against depth and time
        /// against depth.
        /// </summary>
        private void update_graph()
        {
            if (cmbdistestnum.SelectedIndex >= 0 && cmbdistestnum.SelectedIndex < ldt.Count && ldt[cmbdistestnum.SelectedIndex].testData.Data != null)
            {
                chartArea.Clear();
                double[] x, y;
                x = new double[ldt[cmbdistestnum.SelectedIndex].testData.Data.Rows.Count];
                y = new double[ldt[cmbdistestnum.SelectedIndex].testData.Data.Rows.Count];
                int i;
                for (i = 0; i < ldt[cmbdistestnum.SelectedIndex].testData.Data.Rows.Count; i++)
                {
                    x[i] = Convert.ToDouble(ldt[cmbdistestnum.SelectedIndex].testData.Data.Rows[i].ItemArray[0]);
                    y[i] = Convert.ToDouble(ldt[cmbdistestnum.SelectedIndex].testData.Data.Rows[i].ItemArray[1]);

                }

                Test test = App.prj.GetTestByTestplace(TestPlaceId);
                dorvatra.common.Chart.LoadChart(chartArea, x, y, "время, c", "A", "", System.Drawing.Color.Black, true, null);
                dorvatra.common.Chart.LoadChartLayers(chartArea, test.id, "v_lithology", "LBL_LITHOLOGY", false, 0, null, 4, false);
                double[] x1, y1, y2;
                x1 = new double[ldt.Count];
                y1 = new double[ldt.Count];
                y2 = new double[ldt.Count];
                int ii = 0;
                // ii follows ldt order, so entry k of each array belongs to test k.
                foreach (var vst in ldt)
                {
                    x1[ii] = ldt[ii].Vs;
                    y1[ii] = ldt[ii].depth;
                    y2[ii] = ldt[ii].time;
                    ii++;
                }
                TestPlace testplace = App.prj.GetTestPlace(TestPlaceId);
                dorvatra.common.Chart.LoadChartVsDepth(chartArea, x1, y1, "Vs, м/c", "глубина, м", "", System.Drawing.Color.Black, true, testplace.testdepth, null);
                dorvatra.common.Chart.LoadChartVs_DepthTime(chartArea, y2, y1, "время, c", "глубина, м", "", System.Drawing.Color.Black, true, testplace.testdepth, null);
                // After the loaders run, forces the main pane's Y axis to non-reversed, recomputes
                // the axis scales, then repaints.
                zgc.GraphPane.YAxis.Scale.IsReverse = false;
                zgc.AxisChange();
                zgc.Invalidate();
               
                chartArea.SetLayout();
            }
        }

        private void cmbdistestnum_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, for example after update_grids clears
            // the items.
            if (cmbdistestnum.SelectedIndex >= 0)
            {
                this.LoadData(cmbdistestnum.SelectedIndex);
            }
        }

        private void grid_data_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
        }

        private void btndelvs_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when the selection is the placeholder of an empty list.
            if (this.cmbdistestnum.SelectedIndex < 0 || this.cmbdistestnum.SelectedIndex >= this.ldt.Count)
                return;
            App.db.ExecSQLP("delete from vstests where id = @p1", new object[] { this.ldt[this.cmbdistestnum.SelectedIndex].id },true,true );
            update_grids();
        }

        /// <summary>
        /// Stops with a message when the test place does not exist. Otherwise it opens a file
        /// picker at the stored import path, or at a fixed folder under the user's Personal folder
        /// when that setting is empty. On confirm, it imports the file into a new VsTest for this
        /// place and reloads the list.
        /// </summary>
        private void btnaddvs_Click(object sender, RoutedEventArgs e)
        {
            TestPlace testplace = App.prj.GetTestPlace(TestPlaceId);
            if (testplace == null)
            {
                MessageBox.Show(App.Dict.GetValue("MSG_NO_TESTPLACE", "", false).ToString());
                return;
            }
            VsTest vstest = new VsTest(TestPlaceId);
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            string path = (string)Settings.Read("SET_IMPORTPATH");
            if (path == "")
                path = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\JalrovanField\\Logs";
            dlg.InitialDirectory = path;
            if (dlg.ShowDialog() == true)
            {
                vstest.ImportData((string)dlg.FileName, testplace);
                update_grids();
            }    
        } 
        /// <summary>
        /// Writes the fields and the grid back to storage. If the place already has tests, depth
        /// and Vs overwrite the first one. Otherwise a record is created with a new VSTESTS id and
        /// testnum VsTestNum. Each grid row then saves its id, x and y from columns 0–2 against
        /// that record.
        /// </summary>
        private void SaveData()
        {
            Test test = new Test();
            List<VsTest> v = VsTest.getByTestPlace(this.TestPlaceId);
            VsTest vst = new VsTest();
            if (v != null && v.Count > 0)
            {
                vst = v[0];
                vst.depth = Helper.getDbl(this.txtdepth.Text);
                vst.Vs = Helper.getDbl(this.txtvs.Text);
                vst.Save();

            }
            else
            {
                int id = App.db.GetId("VSTESTS");
                vst = new VsTest();
                vst.id = id;
                vst.link_tests = test.id;
                vst.testnum = this.VsTestNum;
                vst.depth = Helper.getDbl(this.txtdepth.Text);
                vst.Vs = Helper.getDbl(this.txtvs.Text);
                vst.Save();
            }
            foreach (DataGridRow gridrow in Helper.GetDataGridRows(grid_data))
            {
                DataRowView row = (DataRowView)gridrow.Item;
                int id1 = Helper.getInt(row.Row.ItemArray[0].ToString());
                double x = Helper.getDbl(row.Row.ItemArray[1].ToString());
                double y = Helper.getDbl(row.Row.ItemArray[2].ToString());
                // Rows whose id parses to 0 are not saved.
                if (id1 == 0)
                {
                    continue;
                }
                vst.saveTestData(id1, x, y);
            }
        }

        private void adddis_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
