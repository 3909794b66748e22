/*
 * Lets the user pick a test place from a tree of the project's buildings and builds a depth, qc
 * and fs table from its test layers. That table and nine numeric inputs go to FreezeFoundStat,
 * whose results appear in a second grid, and the chart shows whichever columns are checked. Shared
 * state is dt (lab table), dt0 (results), the selected building and test place ids, and the
 * checklist in lst, whose item positions map onto the columns of dt and then dt0. Preparegrd must
 * run before listflag and ZGPaint_Graph, and a calculation needs dt from a selected test place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using dorvatra.common;
using dorvatra.models;
using DBUtil;

namespace dorvatra.forms {
    /// <summary>
    /// Interaction logic for Freezefoundstat_form.xaml
    /// </summary>
    
    #region Freezefoundstat_Form
    public partial class FreezeFoundStat_Form : Window {
        #region Declarations

        /// <summary>
        /// dt holds the lab table built by Preparegrd (depth, qc, fs); dt0 holds the result table
        /// from mnuCalc_Click, whose first column is also read as depth when plotting.
        /// </summary>
        public DataTable dt, dt0;
        /// <summary>
        /// Cleared by Preparegrd; mnuCalc_Click refuses to run while it is non-empty.
        /// </summary>
        private string err="";
        private ChartArea chartArea;
        public Projects prj = new Projects();
        /// <summary>
        /// ObjectId is the selected building and TPId the selected test place; TPId stays 0 until a
        /// test place node is chosen, and every action that needs a test place first checks that it
        /// is positive.
        /// </summary>
        private int ObjectId, TPId;
        private Building bld;
        private Test tst;
        private TestPlace tp;

        #endregion

        public ObservableCollection<LitColRow> LithList0 { get; private set; } // модель
        public FreezeFoundStat_Form(Projects pprj, int pObjectId = 0)
        {
            ObjectId = pObjectId;
            prj = pprj;
            InitializeComponent();
            chartArea=new ChartArea(zgc);
            ObjectId = pObjectId;
            // With no building id given, the project's first building is taken so the tree opens
            // on it; with no buildings, bld stays null and ObjectId stays 0.
            if (ObjectId > 0)
            {
                bld = App.prj.GetBuilding(ObjectId);
            }
            else if (App.prj.Buildings.Count > 0)
            {
                bld = App.prj.Buildings[0];
                ObjectId = bld.id;
            }
            FillTP();
            // Key handlers are attached once here, while the checklist is rebuilt again whenever
            // the grids change.
            AddTextBox();
            listflag();
        }
        /// <summary>
        /// Reused by Preparegrd, which replaces dv.Table and dc on every call.
        /// </summary>
        DataView dv = new DataView();
        DataColumn dc = new DataColumn();

        #region TestPlaces.tree

        /// <summary>
        /// Rebuilds the tree with the project as root, one child per building and one grandchild
        /// per test place row. The building matching ObjectId is selected and expanded, and the
        /// test place matching TPId is selected again, which keeps the current choice after a
        /// rebuild.
        /// </summary>
        private void FillTP() {
            TrvTestPlaces.Items.Clear();

            TreeViewItem rootItem = new TreeViewItem();
            TreeViewItem nodeItem = null;
            TreeViewItem item = null;
            var x = App.Dict.GetValue("", "", false);

            rootItem.Header = App.prj.nm;
            rootItem.Tag = "0";
            rootItem.IsExpanded = true;

            var dataSet = App.db.OpenSQLP(
                "select b.id as idBld, tp.id as idTp, b.nm as nmBld, tp.nm || ' - ' || et.nm as nmTp " +
                "from testplaces tp " +
                "join buildings b on b.id = tp.link_buildings " +
                "left join tests t2 on t2.link_testplaces = tp.id " +
                "left join equipment eq on t2.link_equipment = eq.id " +
                "left join equiptypes et on eq.link_equiptypes = et.id " +
                "where b.link_projects =  @p1 " +
                "order by b.id",
                new object[] { App.prj.id }
            );

            // Sentinel that makes the first row open a building node; rows are ordered by building
            // id, so a new node starts whenever idBld differs from the previous row.
            var prevBldId = -1;
            foreach (DataRow row in dataSet.Data.Rows) {
                if (prevBldId != int.Parse(row["idBld"].ToString())) {
                    nodeItem = new TreeViewItem();
                    nodeItem.Header = row["nmBld"].ToString();
                    // The 'bld:' and 'tp:' prefixes are parsed back in
                    // TrvTestPlaces_SelectedItemChanged.
                    nodeItem.Tag = "bld:" + row["idBld"].ToString();
                    rootItem.Items.Add(nodeItem);
                }
                if (int.Parse(row["idBld"].ToString()) == ObjectId) {
                    nodeItem.IsSelected = true;
                    nodeItem.IsExpanded = true;
                }
                if (row["idTp"].ToString() != "") {
                    item = new TreeViewItem();
                    item.Header = row["nmTp"].ToString();
                    item.Tag = "tp:" + row["idTp"].ToString();
                    nodeItem.Items.Add(item);
                  
                    
                    // TPId is 0 on first load, so no test place is preselected then.
                    if (TPId == int.Parse(row["idTp"].ToString())) {
                        
                        item.IsSelected = true;
                    }
                }
                prevBldId = int.Parse(row["idBld"].ToString());
            }

            TrvTestPlaces.Items.Add(rootItem);
            rootItem.ExpandSubtree();
        }

        /// <summary>
        /// изменение в дереве объектов
        /// </summary>
        private void TrvTestPlaces_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            // Selecting a test place reloads everything for it; selecting a building only records
            // its id and clears TPId, leaving grids and chart as they were.
            if ((TreeViewItem)e.NewValue != null) {
                int oldObjectId = ObjectId;
                string strTeg = ((TreeViewItem)e.NewValue).Tag.ToString();
                // For a test place the building id comes from the parent node's tag, e.g. parent
                // 'bld:7' and node 'tp:15' give ObjectId 7 and TPId 15.
                string strParent = strTeg.Split(':')[0] == "tp" ? ((TreeViewItem)((TreeViewItem)e.NewValue).Parent).Tag.ToString() : "";

                if (strTeg.Split(':')[0] == "tp") {
                    ObjectId = int.Parse(strParent.Split(':')[1]);
                    TPId = int.Parse(strTeg.Split(':')[1]);

                    tp = App.prj.GetTestPlace(TPId);
                    tst = App.prj.GetTestByTestplace(TPId);
                    tp = App.prj.GetTestPlace(TPId);
                    // Order matters: Preparegrd fills dt and lithcol, listflag reads lithcol's
                    // columns to build the checklist, and ZGPaint_Graph walks that checklist over
                    // dt.
                    Preparegrd(TPId);
                    listflag();
                    ZGPaint_Graph();
                    // Counts the building's test places whose equipment type code is TCPT and
                    // writes the count to n, whose text is passed to the calculation; n has no
                    // TextChanged handler, so fqcv is called explicitly afterwards.
                    int cpt = 0;
                    var ds = App.db.OpenSQLP(
                        "select eqtypecode from v_testplaces where link_buildings = @p1", new[] { ObjectId.ToString() }
                    );
                    foreach (DataRow row in ds.Data.Rows) {
                        if (row["eqtypecode"].ToString() == "TCPT") cpt++;
                    }
                    n.Text = cpt.ToString();
                    fqcv();
                }
                if (strTeg.Split(':')[0] == "bld") {
                    ObjectId = int.Parse(strTeg.Split(':')[1]);
                    TPId = 0;
                }

                // bld is reloaded only when the building actually changes.
                if (ObjectId > 0 && oldObjectId != ObjectId) {
                    bld = App.prj.GetBuilding(ObjectId);
                }
            }
        }
        /// <summary>
        /// экспорт таблицы результатов расчёта в Excel
        /// </summary>
        private void BTN_XLS_Click(object sender, RoutedEventArgs e) {

            // Exports the results grid litcol, not the lab grid, to the report folder read from
            // settings.
            string reportPath = (string)Settings.Read("SET_REPORTPATH");

            Helper.exportDatagrid(
                   new DataGrid[] { litcol }, reportPath,
                   App.Dict.GetValue("LBL_EXCELSAVE", "", false).ToString(),
                   App.Dict.GetValue("LBL_EXCELFILTER", "", false).ToString());
        }

        /// <summary>
        /// Builds the lab table for a test place: one row per layer of its test, with depth, qc and
        /// fs as read-only doubles under localized column names, then loads it into lithcol. With
        /// no test the table has columns but no rows.
        /// </summary>
        private void Preparegrd(int tpId)
        {
            err = "";
            // Parameter names matched to columns by index; index 0 is unused because depth comes
            // from l.depth, and 'temp' is not read here.
            var grlabclmnfld0 = new[] { "", "qc", "fs", "temp" };
            var grlabclmnfld = new[] { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(), App.Dict.GetValue("LBL_QC", "", false).ToString(), App.Dict.GetValue("LBL_FS", "", false).ToString() };
            Test tst = App.prj.GetTestByTestplace(tpId);
            dv.Table = new DataTable("Data");
            for (int i = 0; i < grlabclmnfld.Length; i++)
            {
                dc = new DataColumn(grlabclmnfld[i], typeof(double));
                dc.ReadOnly = true;
                dv.Table.Columns.Add(dc);
            }
            for (int i = 0; tst != null && i < tst.layers.Count; i++)
            {
                tst.layers[i].PrepareData("", 0);
                Layer l = tst.layers[i];
                DataRow r = dv.Table.NewRow();
                r[0] = l.depth;

                // The first stability test of the test place, if any, supplies the ratio qcv/qcs
                // used to scale qc; it is fetched again for every layer.
                List<TempStabTest> tts = TempStabTest.getByTestPlace(tpId);
                TempStabTest tempStabTest = (tts != null && tts.Count > 0) ? tts[0] : null;
                // With qcs = 0 the double division yields infinity or NaN instead of throwing, and
                // the condition below then keeps that value out of the row.
                double qcs1 = tempStabTest != null ? tempStabTest.qcv / tempStabTest.qcs : 0;

                if (tempStabTest != null && tempStabTest.qcs != 0 && tts[0].testData.Data != null)
                {
                    // Example: qcv 12 and qcs 10 give a factor of 1.2, so a layer qc of 5 becomes
                    // 6.00; without a usable stability test the raw qc is kept.
                    r[1] = Math.Round((qcs1 * l.GetParamVal(grlabclmnfld0[1])), 2);
                }
                else
                {
                   r[1] = l.GetParamVal(grlabclmnfld0[1]);
                }
                r[2] = l.GetParamVal(grlabclmnfld0[2]);
                dv.Table.Rows.Add(r);
            }
             
            // dt is a new table copied from the view, so later changes to dv leave it as it is.
            dt = dv.ToTable();
            Helper.LoadDataGrid(lithcol, dt.DefaultView, grlabclmnfld, true);
          }


        #endregion

        #region ToolbarButton

        /// <summary>
        /// Rebuilds the checklist, which re-checks every series, then redraws.
        /// </summary>
        private void BTN_RESET_Click(object sender, RoutedEventArgs e) {
            if (TPId > 0) {
                listflag();
                ZGPaint_Graph();
            } else {
                System.Windows.Forms.MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP", "", false).ToString());
            }
        }

        #endregion

        #region ribbon

        private void BTN_LITCOL_Click(object sender, RoutedEventArgs e) {
            if (TPId > 0) {
                var w = new LithologicColumn_Form(TPId, 1);
                w.ShowDialog();
            } else {
                System.Windows.Forms.MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP", "", false).ToString());
            }
        }

        private void mnuObjectParams_Click(object sender, RoutedEventArgs e) {
            if (ObjectId > 0) {
                var w = new Buildings_Form(ObjectId, true);
                w.ShowDialog();
            }
        }

        private void mnuTestPlaceParams_Click(object sender, RoutedEventArgs e) {
            if (TPId > 0) {
                var w = new TestPlaces_Form(TPId, false);
                w.ShowDialog();
                // The tree is rebuilt so edited names appear, and TPId keeps the current test
                // place selected.
                FillTP();
            } else {
                System.Windows.Forms.MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP", "", false).ToString());
            }
        }

        private void mnuSamples_Click(object sender, RoutedEventArgs e) {
            if (TPId > 0) {
                var w = new Samples_Form(TPId, 1);
                w.ShowDialog();
            } else {
                System.Windows.Forms.MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP", "", false).ToString());
            }
        }
        private void mnuHelp_Click(object sender, RoutedEventArgs e) {
            {
                System.Windows.SplashScreen splash = new
                    System.Windows.SplashScreen("Resources/SplashScreen.png");
                // The splash stays up while the help window is constructed and closes before the
                // modal dialog opens.
                splash.Show(false);

                info_help_Form f = new info_help_Form("FreezeFoundStat_Form", 1);
                splash.Close(TimeSpan.Zero);
                f.ShowDialog();
                f = null;
            }
        }
        private void mnuCalc_Click(object sender, RoutedEventArgs e) {
            // Requires dt from Preparegrd and an empty err.
            if (err != "" || dt == null)
            {
                System.Windows.Forms.MessageBox.Show("Нет лабораторных данных: " + err);
                return;
            }
            // '-1' in qcv is treated as an invalid value; the message names the qcv, pile width
            // and depth fields.
            if (qcv.Text == "-1")
            {
                System.Windows.Forms.MessageBox.Show("Некорректные данные, измените поля: "+App.Dict.GetValue("MFC_QCV", "", false).ToString()+";"+ Environment.NewLine +App.Dict.GetValue("MFC_PILE_WDT", "", false).ToString()+" или "+App.Dict.GetValue("MFC_DEEP_ZF", "", false).ToString());
                return;
            }
            SplashScreen splash = null;
            try
            {
                splash = new
                     System.Windows.SplashScreen("Resources/SplashScreen.png");
                splash.Show(false);
                // Inputs go in a fixed order: z, n, wdth, ldwdth, yt, ym, yg, k, qcv, then the lab
                // table and the two combo box indexes.
                var fr = new FreezeFoundStat(new[] { Helper.getDbl(z.Text), Helper.getDbl(n.Text), Helper.getDbl(wdth.Text), Helper.getDbl(ldwdth.Text), Helper.getDbl(yt.Text), Helper.getDbl(ym.Text), Helper.getDbl(yg.Text), Helper.getDbl(k.Text), Helper.getDbl(qcv.Text) }, dt, cbtype.SelectedIndex, cbyaf.SelectedIndex);
                fr.Calc0();
                // zfu is shown to four decimals; dt0 gets four columns (depth and three results)
                // under localized headers, and listflag then adds those result columns to the
                // checklist before the redraw.
                zfu.Text = Math.Round(fr.zfu, 4).ToString();
                dt0 = fr.dto;
                Helper.LoadDataGrid(litcol, dt0.DefaultView, new[] { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(), App.Dict.GetValue("MFC_RC", "", false).ToString(), App.Dict.GetValue("MFC_RAFC", "", false).ToString(), App.Dict.GetValue("MFC_FUU", "", false).ToString() });
                listflag();
                ZGPaint_Graph();
                
                splash.Close(TimeSpan.Zero);
            }
            catch
            {
                if (splash != null) splash.Close(TimeSpan.Zero);
                System.Windows.Forms.MessageBox.Show("Некоторые поля таблицы 'Входные данные' не заполнены");
            }
        }

        #endregion

        /// <summary>
        /// преобразует строку в число
        /// </summary>
        public static double getDbl(string Value) {
            // Both '.' and ',' are replaced with the current culture's decimal separator, so with
            // ',' as separator '2.75' becomes '2,75' and parses as 2.75; empty or unparsable text
            // returns 0.
            try {
                if(Value=="") return 0;
                return double.Parse(Value.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator).Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            } catch { return 0; }
        }

        /// <summary>
        /// Recomputes qcv from the lab table's depths and qc values with z and wdth, rounded to two
        /// places. Runs after a test place is selected and on each text change in z or wdth; does
        /// nothing before dt exists.
        /// </summary>
        private void fqcv()
        {
            if (dt != null)
            {
                FreezeFoundStat fr = new FreezeFoundStat();
                fr.dtb(dt);
                if (fr.hi != null || fr.qc != null)
                {
                    qcv.Text = (Math.Round(fr.fqcv(fr.hi, fr.qc, Helper.getDbl(z.Text), Helper.getDbl(wdth.Text)), 2)).ToString();
                }
            }
        }
       
        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            fqcv();
        }

        /// <summary>
        /// Only the top-row digit keys and Backspace pass through; every other key, including
        /// numpad digits, arrows and Delete, is suppressed. Comma, period and Oem2 are suppressed
        /// too, but a '.' is inserted at the caret by hand, so decimals always use a point.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {//проверка на ввод только цифр
            TextBox t = sender as TextBox;
            var index = t.CaretIndex;

            bool nonDigRemovable = e.Key == Key.Back;
            bool digit = (e.Key == Key.D0 || e.Key == Key.D1 || e.Key == Key.D2 || e.Key == Key.D3 || e.Key == Key.D4 ||
                e.Key == Key.D5 || e.Key == Key.D6 || e.Key == Key.D7 || e.Key == Key.D8 || e.Key == Key.D9);
           
            if (!digit && !nonDigRemovable)
            {
                e.Handled = true;
            }

            if ( e.Key == Key.OemComma || e.Key == Key.OemPeriod|| e.Key == Key.Oem2)
            {
                
                t.Text = t.Text.Insert(index, ".");
                t.CaretIndex = index + 1;
              }

            // Minus toggles the sign: if any '-' is present all are removed, otherwise one is
            // prefixed and the caret moves right to stay on the same character.
            if (e.Key == Key.OemMinus)
            {
                if (t.Text.Contains("-")) { string c = t.Text.Replace("-", "");
                    t.Text = c;
                    e.Handled = true;
                    return;
                }
                else
                {
                    t.Text = "-"+t.Text;
                    t.CaretIndex = index + 1;
                }
            }
        }
        /// <summary>
        /// All nine inputs get digit filtering; only the first two, z and wdth, trigger fqcv on
        /// change because they are its inputs.
        /// </summary>
        private void AddTextBox() {
                TextBox[] tbox = {z, wdth, n, ldwdth, yt, ym, yg, k, qcv };
                for (int i = 0; i < tbox.Length; i++) {
                    tbox[i].KeyDown += new KeyEventHandler(TextBox_KeyDown);
                    if (i < 2)  tbox[i].TextChanged += new TextChangedEventHandler(TextChanged);
                }
         }
      
        /// <summary>
        /// Redraws from scratch, using each checked item's position in the checklist to pick the
        /// column. The 'all' item resets j to 1, skipping depth, and j advances for unchecked items
        /// too, so positions stay aligned with columns.
        /// </summary>
        private void ZGPaint_Graph() {
            if (dt != null) {
                var tst = App.prj.GetTestByTestplace(TPId);

                chartArea.Clear();
                chartArea = new ChartArea(zgc);
                int j = 0;
                foreach (CheckList item in lst.ItemsSource) {
                    
                    if (item.id != 0) {
                        if (item.IsChecked && item.IsEnabled)
                        {
                            try
                            {
                                if (j < dt.Columns.Count)
                                {
                                    grph(j, dt);
                                }
                                else
                                {
                                    // Positions past dt's columns index dt0, whose column 0 is
                                    // depth. Example: with dt columns depth, qc, fs, positions 1
                                    // and 2 plot qc and fs, and position 3 gives k = 3 + 1 - 3 =
                                    // 1, the first result column.
                                    int k = j+1 - dt.Columns.Count;
                                    grph(k, dt0);
                                }
                            }
                            catch { }
                        }
                        j++;
                    } else {
                        j = 1;
                    }
                }
                try {
                    // The lithology column for the current test is drawn alongside, passing z; its
                    // errors are ignored.
                    if (tst != null) Chart.LoadChartPile(chartArea, tst.id, Helper.getDbl(z.Text), 1, "v_lithology", "LBL_LITHOLOGY", true, 0f);
                } catch {}
                chartArea.SetLayout();
            }
        }
        /// <summary>
        /// Plots column kk against column 0 as depth. Conversion stops at the first cell that is
        /// not a number, leaving later points at 0. Lab series are titled by the table's column
        /// name, result series by the litcol header.
        /// </summary>
        private void grph(int kk, DataTable dtb)
        {
            double[] masval = new double[dtb.Rows.Count];
            double[] deppth = new double[dtb.Rows.Count];
            for (int i = 0; i < dtb.Rows.Count; i++)
            {
                try
                {
                    masval[i] = Convert.ToDouble(dtb.Rows[i].ItemArray[kk]);
                    deppth[i] = Convert.ToDouble(dtb.Rows[i].ItemArray[0]);
                }
                catch{ break; }
            }
            if (dtb == dt) Chart.LoadChartLab(chartArea, masval, deppth, dtb.Columns[kk].ColumnName, App.Dict.GetValue("LBL_DEPTH", "", false).ToString(), dtb.Columns[kk].ColumnName, System.Drawing.Color.Black, false, null);
            else Chart.LoadChartLab(chartArea, masval, deppth, litcol.Columns[kk].Header.ToString(), App.Dict.GetValue("LBL_DEPTH", "", false).ToString(), litcol.Columns[kk].Header.ToString(), System.Drawing.Color.Black, false, null);

        }
        /// <summary>
        /// Finds the point nearest the click within 10 pixels and selects the row with the same
        /// index in a grid on the tablyr tab. If any checklist item before the last three, the
        /// result series, is checked, lithcol is used; otherwise litcol.
        /// </summary>
        private void zedGraph_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e) {
            try {
                ZedGraph.CurveItem nearestCurve;
                int n = 1, kk;
                var graph = chartArea.zgc.GraphPane;

                if (graph != null) {
                    ZedGraph.GraphPane.Default.NearestTol = 10;
                    var found = graph.FindNearestPoint(e.Location, out nearestCurve, out kk);

                    if (found) {
                        int k=0;
                        foreach (CheckList item in lst.ItemsSource) {
                            if (item.IsChecked&& k < lst.Items.Count - 3)
                            {
                                n = 0;
                                break;
                            }
                            k++;
                        }
                        tablyr.IsSelected = true;
                        if (n == 0)
                        {
                            lithcol.SelectedIndex = kk;
                            lithcol.ScrollIntoView(lithcol.SelectedItem);
                        }
                        else
                        {
                            litcol.SelectedIndex = kk;
                            litcol.ScrollIntoView(litcol.SelectedItem);
                        }
                    }
                }
            } catch { MessageBox.Show(App.Dict.GetValue("MSG_ERRZGRAPH", "", false).ToString()); }
        }
        /// <summary>
        /// Builds the checklist: item 0 is 'all', then one item per lithcol column after depth (ids
        /// 1, 2, ...), then, only when lithcol has columns, one per litcol column after depth with
        /// ids continuing from lithcol.Columns.Count. Example: lithcol with 3 columns and litcol
        /// with 4 give ids 0 to 5, all checked and enabled.
        /// </summary>
        private void listflag() {
           
            List<CheckList> list = new List<CheckList>();
            // The list is not an observable collection, so CheckBoxChanged calls Items.Refresh
            // after changing states.
            lst.ItemsSource = list;
            list.Clear();
            list.Add(new CheckList() { id = 0, Name = App.Dict.GetValue("LBL_CALCALL", "", false).ToString(), IsChecked = true, IsEnabled = true });
            int n;
            for (n = 1; n < lithcol.Columns.Count; n++)
            {
                list.Add(new CheckList() { id = n, Name = lithcol.Columns[n].Header.ToString(), IsChecked = true, IsEnabled = true });
            }
            if (lithcol.Columns.Count > 0)
                for (int k = 0; k < litcol.Columns.Count - 1; k++)
                {
                    list.Add(new CheckList() { id = lithcol.Columns.Count + k, Name = litcol.Columns[k + 1].Header.ToString(), IsChecked = true, IsEnabled = true });
                }

        }
        /// <summary>
        /// The 'all' box is recognized by its localized label. Toggling it copies its state to
        /// every other item, relying on item 0 coming first so var is set before the rest are
        /// visited.
        /// </summary>
        private void CheckBoxChanged(object sender, RoutedEventArgs e) {
            CheckBox ch = (CheckBox)sender;
            CheckList var = new CheckList();
            if (ch.Content.ToString() == App.Dict.GetValue("LBL_CALCALL", "", false).ToString()) {
                foreach (CheckList item in lst.ItemsSource) {
                    if (item.id == 0) {
                        var = item;
                    } else {
                        item.IsChecked = var.IsChecked;
                    }
                }
                lst.Items.Refresh();
            } else {
                // For any other box, n counts items whose state differs from 'all'. If all differ,
                // 'all' flips to match them, e.g. 'all' checked and every item unchecked gives n =
                // Count - 1 and 'all' becomes unchecked; a mixed state clears 'all'.
                int n = 0;
                foreach (CheckList item in lst.ItemsSource) {
                    if (item.id == 0) {
                        var = item;
                    }
                    if (item.IsChecked != var.IsChecked && item.id != 0) {
                        n++;
                    }
                }
                if (n == lst.Items.Count - 1) {
                    var.IsChecked = !var.IsChecked;
                } else {
                    var.IsChecked = false;
                }
                lst.Items.Refresh();
            }
            // The chart is redrawn after every change.
            ZGPaint_Graph();
        }
    }
    #endregion
}
