/*
 * Shows and edits the temperature stabilization (relaxation) tests of one test place next to the
 * cone-probing results of that place's test. The constructor loads the test and its temperature
 * tests, fills the probing grid and chart, and lists one combo entry per temperature test.
 * Choosing an entry loads that test's parameters, data grid and relaxation curve. Import buttons
 * read a user-chosen file into a new temperature test or into the probing test, then rebuild the
 * combo, grids and charts. The probing chart draws from BaseIntGrid, so the grid is always filled
 * before the chart.
 */
using DBUtil;
using dorvatra.common;
using dorvatra.models;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace dorvatra.forms
{
    public partial class TempTests_Form : Window
    {


        /// <summary>
        /// Id of the test place shown here, set once in the constructor; imports, reloads, deletion
        /// and processing all look the test place up by it.
        /// </summary>
        public int TestPlaceId { get; set; }
        /// <summary>
        /// Zero-based index of the entry chosen in cmbdistestnum; Refresh uses it to pick the test
        /// whose Tn1 and Tn2 it computes, and SaveData stores it as testnum of a new record.
        /// </summary>
        public int TempTestNum { get; set; }
        /// <summary>
        /// Test of this test place from the project; its tempstabtests list is replaced with a
        /// fresh read by the constructor and by RefreshRelaxationGrids.
        /// </summary>
        Test tst;
        /// <summary>
        /// Wraps zgc and holds the relaxation curve of the selected temperature test.
        /// </summary>
        ChartArea chartArea;
        /// <summary>
        /// Wraps zgc1 and holds the probing chart built by UpdateProbingGraph.
        /// </summary>
        ChartArea chartArea1;

        public TempTests_Form(int pTestPlaceId)
        {
            InitializeComponent();
            chartArea = new ChartArea(zgc);
            chartArea1 = new ChartArea(zgc1);
            TestPlaceId = pTestPlaceId;
            tst = App.prj.GetTestByTestplace(TestPlaceId);
            // Temperature tests must be loaded before UpdateProbingGrids, which reads them to
            // choose between the derived-Tn table and the plain probing columns.
            tst.tempstabtests = TempStabTest.getByTestPlace(TestPlaceId);
            UpdateProbingGrids();

            // With three tests the combo holds "1", "2", "3" and index 2 is selected, making the
            // newest test current.
            if (tst.tempstabtests.Count >= 1)
            {
                for (int i = 0; i < tst.tempstabtests.Count; i++)
                    cmbdistestnum.Items.Add((i + 1).ToString());
                cmbdistestnum.SelectedIndex = cmbdistestnum.Items.Count - 1;

                if (tst.tempstabtests[0].testData.Data != null)
                {
                    wfh.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                // With no temperature tests a single placeholder entry keeps the combo selectable,
                // and the chart host is hidden.
                cmbdistestnum.Items.Add("1");
                cmbdistestnum.SelectedIndex = 0;
                wfh.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Builds a new temperature test for this test place from a file the user picks, derives
        /// its tn, stores it, and rebuilds the combo, probing grid and charts; a missing test place
        /// or a cancelled dialog stores nothing.
        /// </summary>
        public void ImportRelaxation()
        {
            TestPlace testplace = App.prj.GetTestPlace(TestPlaceId);
            if (testplace == null)
            {
                MessageBox.Show(App.Dict.GetValue("MSG_NO_TESTPLACE").ToString());
                return;
            }
            TempStabTest res = new TempStabTest(TestPlaceId);
            OpenFileDialog dlg = new OpenFileDialog();
            // An empty SET_IMPORTPATH setting falls back to a Logs folder under the user's
            // Documents folder.
            string importPath = (string)Settings.Read("SET_IMPORTPATH");
            if (importPath == "")
                importPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\JalrovanField\\Logs";
            dlg.InitialDirectory = importPath;
            bool? dlgRes = dlg.ShowDialog();
            // ShowDialog gives true only when a file was accepted; false and null both skip the
            // import.
            if ((dlgRes == true) && (dlgRes != null))
            {
                res.ImportData(dlg.FileName, testplace);
                // GetTn runs after ImportData and before Save, so the saved record carries
                // whatever tn was derived from the imported data.
                res.GetTn();
                res.Save();
                // Rereads the tests from storage and selects the last combo entry; Refresh then
                // recomputes Tn1, Tn2 and the soil state label.
                RefreshRelaxationGrids();
                UpdateProbingGrids();
                this.Refresh();
            }
        }

        /// <summary>
        /// Imports probing data from a chosen file into the test of the given test place, using its
        /// own lookup instead of the tst field. Only j equal to 0 rebuilds the probing grid and
        /// chart here.
        /// </summary>
        public void ImportProbing(int TestPlaceId, int j)
        {
            Test tst = App.prj.GetTestByTestplace(TestPlaceId);
            TestPlace testplace = App.prj.GetTestPlace(TestPlaceId);
            if (testplace == null)
            {
                MessageBox.Show(App.Dict.GetValue("MSG_NO_TESTPLACE").ToString());
                return;
            }
            if (tst != null)
            {
                OpenFileDialog dlg = new OpenFileDialog();
                string importPath = (string)Settings.Read("SET_IMPORTPATH");
                if (importPath == "")
                    importPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\JalrovanField\\Logs";
                dlg.InitialDirectory = importPath;
                bool? dlgRes = dlg.ShowDialog();
                if ((dlgRes == true) && (dlgRes != null))
                {
                    tst.ImportData(dlg.FileName, tst, testplace);
                    if (j == 0)
                        UpdateProbingGrids();
                }
            }
            else
                MessageBox.Show(App.Dict.GetValue("MSG_NO_TEST1").ToString() + " " + testplace.nm + " " + App.Dict.GetValue("MSG_NO_TEST2").ToString());
        }

        /// <summary>
        /// Fills the parameter boxes and data grid for the temperature test at index num, or blanks
        /// them and shows an empty grid with header columns. Whether data exists is judged from the
        /// first test in the list.
        /// </summary>
        public void LoadRelaxationData(int num)
        {
            if ((tst.tempstabtests != null) && (tst.tempstabtests.Count > 0) && (tst.tempstabtests[0].testData.Data != null))
            {
                // Clearing ItemsSource first drops the previous test's rows before the new source
                // is loaded.
                grid_data.ItemsSource = null;
                txtdepth.Text = tst.tempstabtests[num].depth.ToString();
                txttn.Text = tst.tempstabtests[num].tn.ToString();
                txtt.Text = tst.tempstabtests[num].t.ToString();
                txtqcv.Text = tst.tempstabtests[num].qcv.ToString();
                txtqcs.Text = tst.tempstabtests[num].qcs.ToString();
                txta.Text = tst.tempstabtests[num].a.ToString();
                txtb.Text = tst.tempstabtests[num].b.ToString();

                Helper.LoadDataGrid(grid_data, tst.tempstabtests[num].testData, null, true, new String[] { "LINK_TEMPTESTS" });
                wfh.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                txtdepth.Text = "";
                txttn.Text = "";
                txtt.Text = "";
                txtqcv.Text = "";
                txtqcs.Text = "";
                txta.Text = "";
                txtb.Text = "";
                DataTable dt;
                // Empty table whose four headers give the grid its layout when there is nothing to
                // show.
                dt = new DataTable();
                dt.Columns.Add("ID");
                dt.Columns.Add("Tcs, °C");
                dt.Columns.Add("t, c");
                dt.Columns.Add("qc, МПа");
                Helper.LoadDataGrid(grid_data, dt.DefaultView, null, true, new String[] { "LINK_TEMPTESTS" });
                wfh.Visibility = System.Windows.Visibility.Hidden;
            }
            // Every load ends in Refresh, which recomputes Tn1, Tn2 and the soil state and
            // rebuilds the probing grid.
            this.Refresh();
        }

        /// <summary>
        /// Fills BaseIntGrid and the probing chart only for a test whose link_testtypes is 6 and
        /// whose equipment is found. Equipment type "12" with temperature data gets a per-layer
        /// table with derived Tn and soil state; otherwise the basic query rows are loaded.
        /// renderGrid runs in every case.
        /// </summary>
        public void UpdateProbingGrids()
        {
            Equipment eq = Equipment.Select(tst.link_equipment.ToString(), true);
            // Tbf is copied from tst.c1 before the layer loop, because each row's soil state
            // parses it from this box.
            txttbf.Text = (tst.c1).ToString();
            if ((tst.link_testtypes == 6) && (eq != null))
            {
                // Обновление таблицы со значениями зондирования
                if (eq.equiptype == "12")
                {
                    if ((tst.tempstabtests.Count > 0) && tst.tempstabtests[0].testData.Data != null)
                    {
                        App.db.OpenSQLP("select id, depth, qc, fs, temp from v_baseinterpretation bi where bi.link_tests = @p1 and bi.link_languages = @p2",
                            new Object[] { tst.id, App.idLng });

                        // Five double columns (depth, qc, fs, Tcs, Tn) and one string column for
                        // soil state; the chart reads the soil-state and temperature series from
                        // the grid by these headers.
                        DataTable dt;
                        dt = new DataTable();
                        DataColumn dc = new DataColumn();
                        dc.DataType = System.Type.GetType("System.Double");
                        dc.ColumnName = "Глубина, м";
                        dt.Columns.Add(dc);
                        dc = new DataColumn();
                        dc.DataType = System.Type.GetType("System.Double");
                        dc.ColumnName = "qc, МПа";
                        dt.Columns.Add(dc);
                        dc = new DataColumn();
                        dc.DataType = System.Type.GetType("System.Double");
                        dc.ColumnName = "fs, кПа";
                        dt.Columns.Add(dc);
                        dc = new DataColumn();
                        dc.DataType = System.Type.GetType("System.Double");
                        dc.ColumnName = "Тcs, °С";
                        dt.Columns.Add(dc);
                        dc = new DataColumn();
                        dc.DataType = System.Type.GetType("System.Double");
                        dc.ColumnName = "Tn, °C";
                        dt.Columns.Add(dc);
                        dc = new DataColumn();
                        dc.ColumnName = "Состояние грунта";
                        dc.DataType = System.Type.GetType("System.String");
                        dt.Columns.Add(dc);

                        TestPlace testplace = App.prj.GetTestPlace(TestPlaceId);
                        int i = 0;
                        foreach (Layer layer in tst.layers)
                        {
                            DataRow dr = dt.NewRow();
                            // PrepareData runs on each layer before its qc, fs and temp values are
                            // read.
                            layer.PrepareData("", 0);

                            dr[0] = layer.depth;
                            dr[1] = layer.GetParamVal("qc");
                            dr[2] = layer.GetParamVal("fs");
                            dr[3] = layer.GetParamVal("temp");
                            // Fits the temperature test returned for this layer's depth with its a
                            // and b; maxR2a and maxR2b, compared next, hold the quality of the two
                            // fits.
                            TempStabTest tmptst = tst.getTempStabTestByDepth(layer.depth);
                            tmptst.ApproxyTn(tmptst.a, tmptst.b);
                            // The better fit picks the Tn formula, and a tie goes to the
                            // exponential one. Example: Tcs -1.5 with a 36 gives -1.5 + 36/180 =
                            // -1.3; with b 18 the exponential form gives -1.5 × exp(0.1) ≈ -1.66.
                            if (tmptst.maxR2a > tmptst.maxR2b)
                            {
                                dr[4] = Math.Round(layer.GetParamVal("temp") + tmptst.a / (180), 2);
                                dr[5] = tmptst.UpdateFreezeType(DBUtil.Helper.getDbl(txttbf.Text));
                            }
                            else
                            {
                                dr[4] = Math.Round(layer.GetParamVal("temp") * Math.Exp(tmptst.b / (180)), 2);
                                dr[5] = tmptst.UpdateFreezeType(DBUtil.Helper.getDbl(txttbf.Text));
                            }
                            dt.Rows.Add(dr);
                            ++i;
                        }
                        // Bound as a DataView so the grid and the chart drawn from it read the
                        // same rows.
                        DataView dvd = new DataView(dt);
                        BaseIntGrid.ItemsSource = dvd;
                    }
                    else
                    {
                        // Without temperature data the query rows go straight into the grid under
                        // localized headers, with the fifth column titled Tcs.
                        DBUtil.Helper.LoadDataGrid(BaseIntGrid, App.db.OpenSQLP("select id, depth, qc, fs, temp from v_baseinterpretation bi where bi.link_tests = @p1 and bi.link_languages = @p2",
                           new Object[] { tst.id, App.idLng }),
                           new String[] { "ID", App.Dict.GetValue("LBL_DEPTH").ToString(), App.Dict.GetValue("LBL_QC").ToString(), App.Dict.GetValue("LBL_FS").ToString(), "Tcs, °С" }, true, new String[] { "COLOR" });
                    }
                }

                // Drawn after the grid is filled because the chart reads its series from
                // BaseIntGrid; groundwater levels from GetGwLevels are passed to each series.
                UpdateProbingGraph(eq.equiptype, tst.GetGwLevels());
            }

            BaseIntGrid.renderGrid();
        }

        /// <summary>
        /// Redraws the probing chart from BaseIntGrid. With temperature data it adds qc, fs and Tcs
        /// at indices 1–3 of row 0 plus natural temperature against depth and the soil-state
        /// column; without data qc, fs and Tcs go to indices 2–4 of row 1.
        /// </summary>
        void UpdateProbingGraph(String eqtype, List<double> gw = null)
        {
            chartArea1.Clear();
            if ((tst.tempstabtests.Count > 0) && tst.tempstabtests[0].testData.Data != null)
            {
                // 1-й ряд
                Chart.LoadChart(chartArea1, BaseIntGrid, 1, 0, Chart.getXLabel("qc"), App.Dict.GetValue("LBL_DEPTH").ToString(), Chart.getChartTitle("qc"), Settings.ReadC("SET_DE_QC_COLOR"), gw);
                Chart.LoadChart(chartArea1, BaseIntGrid, 2, 0, Chart.getXLabel("fs"), App.Dict.GetValue("LBL_DEPTH").ToString(), Chart.getChartTitle("fs"), Settings.ReadC("SET_DE_FS_COLOR"), gw);
                Chart.LoadTempProbingChart(chartArea1, BaseIntGrid, 3, 0, "Tcs, °С", App.Dict.GetValue("LBL_TEMP").ToString(), Chart.getChartTitle("temp"), Settings.ReadC("SET_DE_FS_COLOR"), gw);

                // a holds tn and b holds depth of each temperature test, in list order, giving one
                // Tn point per tested depth.
                double[] a = new double[tst.tempstabtests.Count];
                double[] b = new double[tst.tempstabtests.Count];
                int i = 0;
                foreach (TempStabTest tmpstab in tst.tempstabtests)
                {
                    a[i] = tst.tempstabtests[i].tn;
                    b[i] = tst.tempstabtests[i].depth;
                    ++i;
                }
                Chart.LoadChartTempNature(chartArea1, a, b, BaseIntGrid, "Tn, °С", App.Dict.GetValue("LBL_DEPTH").ToString(), "");
                Chart.LoadChartFreezeColumn(chartArea1, BaseIntGrid, "Состояние грунта", App.Dict.GetValue("LBL_DEPTH").ToString());
            }
            else
            {
                Chart.LoadChart(chartArea1, BaseIntGrid, 2, 1, Chart.getXLabel("qc"), App.Dict.GetValue("LBL_DEPTH").ToString(), Chart.getChartTitle("qc"), Settings.ReadC("SET_DE_QC_COLOR"), gw);
                Chart.LoadChart(chartArea1, BaseIntGrid, 3, 1, Chart.getXLabel("fs"), App.Dict.GetValue("LBL_DEPTH").ToString(), Chart.getChartTitle("fs"), Settings.ReadC("SET_DE_FS_COLOR"), gw);
                Chart.LoadTempProbingChart(chartArea1, BaseIntGrid, 4, 1, "Tcs, °С", App.Dict.GetValue("LBL_TEMP").ToString(), Chart.getChartTitle("temp"), Settings.ReadC("SET_DE_FS_COLOR"), gw);
            }
            // Layout is applied once after all series are added.
            chartArea1.SetLayout();
        }

        /// <summary>
        /// Rereads the temperature tests from storage and rebuilds the combo, selecting the last
        /// entry. Unlike the constructor, numbered entries appear only when the first test has
        /// data; otherwise one placeholder entry is added.
        /// </summary>
        void RefreshRelaxationGrids()
        {
            tst.tempstabtests = TempStabTest.getByTestPlace(TestPlaceId);
            // Clearing the combo drops its selection, so SelectedIndex becomes -1 until an entry
            // is selected below.
            cmbdistestnum.Items.Clear();
            if ((tst.tempstabtests.Count >= 1) && (tst.tempstabtests[0].testData.Data != null))
            {
                for (int i = 0; i < tst.tempstabtests.Count; i++)
                    cmbdistestnum.Items.Add((i + 1).ToString());
                cmbdistestnum.SelectedIndex = cmbdistestnum.Items.Count - 1;
                wfh.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                cmbdistestnum.Items.Add("1");
                cmbdistestnum.SelectedIndex = 0;
                wfh.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Plots the selected temperature test: column 1 of each data row is the x value and column
        /// 0 the y value, and tn and the optional [a, b] pair go to LoadTempChart.
        /// </summary>
        void RefreshRelaxationGraph(double[] pparam = null)
        {
            if (tst.tempstabtests[cmbdistestnum.SelectedIndex].testData.Data != null)
            {
                chartArea.Clear();
                double[] arg = new double[tst.tempstabtests[cmbdistestnum.SelectedIndex].testData.Data.Rows.Count];
                double[] val = new double[tst.tempstabtests[cmbdistestnum.SelectedIndex].testData.Data.Rows.Count];
                for (int i = 0; i < tst.tempstabtests[cmbdistestnum.SelectedIndex].testData.Data.Rows.Count; ++i)
                {
                    arg[i] = Convert.ToDouble(tst.tempstabtests[cmbdistestnum.SelectedIndex].testData.Data.Rows[i].ItemArray[1]);
                    val[i] = Convert.ToDouble(tst.tempstabtests[cmbdistestnum.SelectedIndex].testData.Data.Rows[i].ItemArray[0]);
                }
                App.prj.GetTestByTestplace(TestPlaceId);
                Chart.LoadTempChart(chartArea, arg, val, tst.tempstabtests[cmbdistestnum.SelectedIndex].tn, pparam);
                // The Y axis is set to ascending after LoadTempChart, then AxisChange recomputes
                // the scales and Invalidate repaints zgc.
                zgc.GraphPane.YAxis.Scale.IsReverse = false;
                zgc.AxisChange();
                zgc.Invalidate();

                chartArea.SetLayout();
            }
        }

        #region Events

        private void cmbdistestnum_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips index -1, which occurs when the combo is cleared or has nothing selected.
            if (cmbdistestnum.SelectedIndex >= 0)
            {
                TempTestNum = cmbdistestnum.SelectedIndex;
                LoadRelaxationData(cmbdistestnum.SelectedIndex);
            }
        }

        private void grid_data_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {

        }

        private void btndeldis_Click(object sender, RoutedEventArgs e)
        {
            // Deletes the selected temperature test's row by id, then rereads the list and
            // rebuilds the probing grid so the removed depth drops out.
            App.db.ExecSQLP("delete from temptests where id = @p1", new Object[] { tst.tempstabtests[cmbdistestnum.SelectedIndex].id });
            RefreshRelaxationGrids();
            UpdateProbingGrids();
        }

        private void btnadddis_Click(object sender, RoutedEventArgs e)
        {
            // Tbf is required before import; it is saved to tst.c1 first because
            // UpdateProbingGrids overwrites the box from c1.
            if (txttbf.Text == "")
            {
                MessageBox.Show("Ввведите температуру начала замерзания Tbf");
                return;
            }

            tst.c1 = DBUtil.Helper.getDbl(txttbf.Text);
            tst.Save();
            ImportRelaxation();
        }

        private void BTN_IMP_Click(object sender, RoutedEventArgs e)
        {
            // Same Tbf save as the relaxation import, since the probing rebuild rewrites txttbf
            // from tst.c1; here an empty box is not rejected.
            tst.c1 = DBUtil.Helper.getDbl(txttbf.Text);
            tst.Save();
            ImportProbing(TestPlaceId, 0);
        }

        /// <summary>
        /// Updates only the depth of the first stored temperature test, or creates a new record
        /// from every parameter box when none exist. Then each grid row with a non-zero id writes
        /// its columns 2, 3 and 4 through saveTestData.
        /// </summary>
        private void SaveData()
        {
            Test tst = this.tst;
            List<TempStabTest> tmpTsts = TempStabTest.getByTestPlace(TestPlaceId);
            TempStabTest testpl;
            if ((tmpTsts != null) && (tmpTsts.Count > 0))
            {
                testpl = tmpTsts[0];
                testpl.depth = Helper.getDbl(txtdepth.Text);
                testpl.Save();
            }
            else
            {
                // A new record takes its id from GetId for TEMPTESTS before its fields are filled.
                int id = App.db.GetId("TEMPTESTS");
                testpl = new TempStabTest();
                testpl.id = id;
                testpl.link_tests = tst.id;
                testpl.testnum = TempTestNum;
                testpl.depth = Helper.getDbl(txtdepth.Text);
                testpl.qcv = Helper.getDbl(txtqcv.Text);
                testpl.qcs = Helper.getDbl(txtqcs.Text);
                testpl.tn = Helper.getDbl(txttn.Text);
                testpl.t = Helper.getDbl(txtt.Text);
                testpl.a = Helper.getDbl(txta.Text);
                testpl.b = Helper.getDbl(txtb.Text);
                testpl.Save();
            }

            foreach (DataGridRow dgr in Helper.GetDataGridRows(grid_data))
            {
                DataRowView rowview = (DataRowView)dgr.Item;
                int datatempid = Helper.getInt((rowview.Row.ItemArray[0].ToString()));
                double tcs = Helper.getDbl(rowview.Row.ItemArray[2].ToString());
                double t = Helper.getDbl(rowview.Row.ItemArray[3].ToString());
                double q = Helper.getDbl(rowview.Row.ItemArray[4].ToString());
                // Rows whose id reads as 0 are skipped.
                if (datatempid == 0)
                    continue;

                testpl.saveTestData(datatempid, tcs, t, q);
            }
        }

        /// <summary>
        /// Recomputes Tn1 = tn + a/t and Tn2 = tn × exp(b/t) for the selected test, using a and b
        /// from the text boxes. It stores both on the test, redraws the relaxation curve, sets the
        /// soil state label and rebuilds the probing grid.
        /// </summary>
        void Refresh()
        {
            txttbf.Text = (tst.c1).ToString();
            // Guards the index, since TempTestNum can exceed the list after a reload. Example: tn
            // -2, t 20, a 4 gives Tn1 -1.8; b 2 gives Tn2 -2 × exp(0.1) ≈ -2.21.
            if (TempTestNum < tst.tempstabtests.Count)
            {
                txtTn1.Text = (Math.Round(tst.tempstabtests[TempTestNum].tn + Helper.getDbl(txta.Text) / tst.tempstabtests[TempTestNum].t, 2)).ToString();
                txtTn2.Text = (Math.Round(tst.tempstabtests[TempTestNum].tn * Math.Exp(Helper.getDbl(txtb.Text) / tst.tempstabtests[TempTestNum].t), 2)).ToString();
                tst.tempstabtests[TempTestNum].tn1 = tst.tempstabtests[TempTestNum].tn + Helper.getDbl(txta.Text) / tst.tempstabtests[TempTestNum].t;
                tst.tempstabtests[TempTestNum].tn2 = tst.tempstabtests[TempTestNum].tn * Math.Exp(Helper.getDbl(txtb.Text) / tst.tempstabtests[TempTestNum].t);
                double[] pparam = { Helper.getDbl(txta.Text), Helper.getDbl(txtb.Text) };
                RefreshRelaxationGraph(pparam);
            }

            // Soil state from tn against Tbf: tn 0 or above is thawed, tn below 0 but at least Tbf
            // is cooled, lower is frozen. With Tbf -0.3, tn -0.1 is cooled and tn -0.5 is frozen;
            // tn equal to Tbf counts as cooled.
            if (Helper.getDbl(txttn.Text) >= 0)
                MethodA.Content = "Талый";
            else if ((Helper.getDbl(txttn.Text) < 0) && (Helper.getDbl(txttn.Text) >= Helper.getDbl(txttbf.Text)))
                MethodA.Content = "Охлажденный";
            else if (Helper.getDbl(txttn.Text) <= Helper.getDbl(txttbf.Text))
                MethodA.Content = "Мёрзлый";
            // Runs last so the probing table reflects the Tbf now in the box.
            UpdateProbingGrids();
        }

        private void BTN_REFRESH_Click(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        private void BTN_STB_Click(object sender, RoutedEventArgs e)
        {
            // Opens the freeze diagram modally with qcs and qcv parsed from the text boxes.
            FreezeDiagram_Form frm = new FreezeDiagram_Form(DBUtil.Helper.getDbl(txtqcs.Text), DBUtil.Helper.getDbl(txtqcv.Text));
            frm.ShowDialog();
        }

        private void BTN_PRC_Click(object sender, RoutedEventArgs e)
        {
            // Processes the test with a splash screen, then opens Correlations_Form for this test
            // place; a missing test place or test only shows a message.
            Test tst = App.prj.GetTestByTestplace(TestPlaceId);
            TestPlace testplace = App.prj.GetTestPlace(TestPlaceId);
            if (testplace == null)
            {
                MessageBox.Show(App.Dict.GetValue("MSG_NO_TESTPLACE").ToString());
                return;
            }
            if (tst != null)
            {
                System.Windows.SplashScreen splashScreen = new System.Windows.SplashScreen("Resources/SplashScreen.png");
                // Show(false) keeps the splash up until Close, which fades it out over 500 ms
                // after processing.
                splashScreen.Show(false);
                // Process, GetAllIds and SaveChars run in this order before the correlations
                // window opens.
                tst.Process();
                tst.GetAllIds(false);
                tst.SaveChars(null);
                splashScreen.Close(TimeSpan.FromMilliseconds(500));
                Correlations_Form frm = new Correlations_Form(TestPlaceId);
                frm.ShowDialog();
            }
            else
                MessageBox.Show(App.Dict.GetValue("MSG_NO_TEST1").ToString() + " " + testplace.nm + " " + App.Dict.GetValue("MSG_NO_TEST2").ToString());
        }

        #endregion
    }
}
