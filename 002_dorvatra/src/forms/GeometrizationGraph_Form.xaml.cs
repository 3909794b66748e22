/*
 * Builds a WPF window that tabulates and plots the values of the parameter types in a
 * GeoVisualization, either for one test site or for all sites side by side. Selecting a node in
 * the site tree or a parameter type in the combobox leads to Preparegrd. Preparegrd rebuilds the
 * shared DataTable dt, the grid and the header array colname, and then Graph redraws the ZedGraph
 * chart from dt. The statistics button calls Preparegrd once per site, keeps the rows whose first
 * data column falls in the range of the chosen soil type, and opens Stat_Form on them.
 * GetDispGraph turns one column into histogram bins and a scaled normal curve for
 * DistributionGraph.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using ZedGraph;
using settings = dorvatra.models.Settings;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
using Chart = dorvatra.common.Chart;
using Models = dorvatra.models;
using DBUtil;
using dorvatra.common;
using System.Linq;
using System.Data;
using dorvatra.models;

namespace dorvatra.forms
{
    public partial class GeometrizationGraph_Form : Window
    {
        /// <summary>
        /// Id of the selected test site. A value of -1 means the model root is selected, and
        /// Preparegrd then builds the all-sites table instead of one site's table.
        /// </summary>
        private int TPId = -1;
        new int kk, max;
        string nm = "", dict = "";
        /// <summary>
        /// Dictionary keys for the soil list. Their order is the index passed to GetSoilBarrier, so
        /// reordering them changes which value range each entry filters.
        /// </summary>
        string[] soils = new string[] { "ST_ORGANIC_SOIL_TO_CLAY", "ST_CLAY", "ST_SILT_MIXTURE", "ST_SAND_MIXTURE", "ST_SAND", "ST_DENSE_TO_GRAVELLY_SAND" };
        Models.Test tst;
        TestPlace tp;
        public Models.Projects prj;
        Models.GeoVisualization vis;
        ChartArea chartArea;
        /// <summary>
        /// Latest table built by Preparegrd. The chart methods and the statistics button read it,
        /// so it must be rebuilt before they run.
        /// </summary>
        private DataTable dt;
        /// <summary>
        /// One DataView is kept and only its Table is replaced on each rebuild. dt is then taken
        /// from it with ToTable.
        /// </summary>
        DataView dv = new DataView();
        /// <summary>
        /// Column headers for DataDG. Preparegrd replaces them, ZGPaint_Graph labels curves by
        /// index into them, and the statistics form receives them, so their order must follow dt's
        /// columns.
        /// </summary>
        string[] colname = new string[1];
        /// <summary>
        /// vis must be assigned before FillTP and Fill run, because they read its site list and
        /// approximation list. kk picks the parameter type that is preselected in the combobox.
        /// </summary>
        public GeometrizationGraph_Form(Models.GeoVisualization _vis, int _kk = 0, int _max = 0)
        {
            InitializeComponent();
            // Wraps the ZedGraph control zgc. Graph replaces this instance on every redraw.
            chartArea = new ChartArea(zgc);
            prj = App.prj;
            vis = _vis;
            kk = _kk;
            max = _max;
            FillTP();
            Fill();
        }
        private void BTN_XLS_Click(object sender, RoutedEventArgs e)
        {
             // Exports the grid as it is currently shown. The target folder comes from settings,
             // and the dialog title and file filter come from the dictionary.
             string path = (string)Settings.Read("SET_REPORTPATH");
                Helper.exportDatagrid(new System.Windows.Controls.DataGrid[] { DataDG }, path, App.Dict.GetValue("LBL_EXCELSAVE", "", false).ToString(), App.Dict.GetValue("LBL_EXCELFILTER", "", false).ToString());
        }
        private void BTN_SAVEGRAPH_CLICK(object sender, RoutedEventArgs e)
        {
            chartArea.zgc.SaveAs();
        }
        /// <summary>
        /// Заполняем комбобокс в зависимости от выбоки в базе
        /// </summary>
        private void Fill()
        {
            // Only a kk inside the bounds of ApproxyList fills the lists. Otherwise both
            // comboboxes stay empty.
            if (vis.ApproxyList.Count > kk && kk > -1)
            {
                List<string> tscol = new List<string>();
                nm = vis.ApproxyList[kk].SrcDataType.nm;
                dict = vis.ApproxyList[kk].SrcDataType.mnemo;
                // Adds one combobox entry per ApproxyList item, in the same order, so Preparegrd
                // can use SelectedIndex directly as an ApproxyList index.
                for (int j = 0; j < vis.ApproxyList.Count; j++)
                {
                    string tsname = vis.ApproxyList[j].SrcDataType.mnemo;
                    tscol.Add(App.Dict.GetValue(tsname, "", false).ToString());
                }

                cbxtypelist.ItemsSource = tscol;
                cbxtypelist.SelectedIndex = kk;
                // Entries are translated from soils and keep its order, so the selected index
                // matches GetSoilBarrier.
                listsoiltype.ItemsSource = this.soils.Select(itm => App.Dict.GetValue(itm, "", false).ToString());
                listsoiltype.SelectedIndex = 0;

            }
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
           
                Stat_Form stf = new Stat_Form();
                DataTable dt = new DataTable();
                // When checked, the rows of every site are pooled. When unchecked, only the
                // selected site is used, or the first site when the model root is selected.
                if (chstat.IsChecked == true)
                {             
                    List<DataTable> tdlist = new List<DataTable>();
                    foreach (TestPlace tp in vis.Settings.TestPlaces)
                    {
                        if (tp != null)
                        {
                            // Preparegrd leaves its result in this.dt, which is read right after
                            // each call. The per-site tables all share the same column names, so
                            // merging them appends rows.
                            this.Preparegrd(tp.id);
                            tdlist.Add(this.dt);
                        }
                    }
                    dt = this.AddDataTbles(tdlist);
                    if (dt.Rows.Count > 0)
                    {
                        // Column 1 is the first parameter type after depth. The filter keeps rows
                        // whose value lies in the range (lower, upper] for the chosen soil; for
                        // example, soil index 1 keeps values above 2.95 and up to 3.6.
                        var tl = dt.Columns[1].ColumnName;
                        var rows = dt.Select(tl + " > '" + this.GetSoilBarrier(this.listsoiltype.SelectedIndex, 0) + "'" + " AND " + tl + "  <= '" + this.GetSoilBarrier(this.listsoiltype.SelectedIndex, 1) + "'");
                        if (rows.Length > 0)
                        {
                            dt = rows.CopyToDataTable();
                            stf = new Stat_Form(dt, colname.ToList(), App.Dict.GetValue("MFC_TAB10", "", false).ToString() + " Несколько выработок");
                            stf.ShowDialog();
                        }
                        else
                            System.Windows.MessageBox.Show("Значений для данного типа грунта не найдено");       
                    }
                }
                else
                {

                    // With the model root selected, the first site's table is used.
                    if (TPId != -1)
                    {
                        Preparegrd(TPId);
                        dt = this.dt;
                    }
                    else if (vis.Settings.TestPlaces.Count > 0)
                    {
                        var tp = vis.Settings.TestPlaces[0];
                        Preparegrd(tp.id);
                        dt = this.dt;
                    }
                    if (dt.Rows.Count > 0)
                    {
                        var tl = dt.Columns[1].ColumnName;
                        var rows = dt.Select(tl + " > '" + this.GetSoilBarrier(this.listsoiltype.SelectedIndex, 0) + "'" +
                                        " AND " + tl + "  <= '" + this.GetSoilBarrier(this.listsoiltype.SelectedIndex, 1) + "'");
                        if (rows.Length > 0)
                        {
                            dt = rows.CopyToDataTable();
                            stf = new Stat_Form(dt, colname.ToList(), App.Dict.GetValue("MFC_TAB10", "", false).ToString());
                            stf.ShowDialog();
                        }
                        else
                            System.Windows.MessageBox.Show("Значений для данного типа грунта не найдено");
                    }
                }
             
        }

        /// <summary>
        /// Merges each table in turn with preserveChanges set. The tables have no primary key, so
        /// rows are added one after another, and an empty list gives an empty table.
        /// </summary>
        private DataTable AddDataTbles(List<DataTable> dtb)
        {
            DataTable retdt = new DataTable();
            foreach (DataTable dt in dtb)
            {
                retdt.Merge(dt,true);
            }
            return retdt;
        }
        /// <summary>
        /// Returns the lower bound (k == 0) or the upper bound (any other k) of the value range for
        /// soil index soil. D is IL shifted by one place, so each soil's upper bound equals the
        /// lower bound of the soil before it: index 0 gives (3.6, 9] and index 5 gives (0, 1.31].
        /// </summary>
        private double GetSoilBarrier(int soil, int k)
        {
            double[] IL = new double[] { 3.6, 2.95, 2.6, 2.05, 1.31, 0 };
            double[] D = new double[] { 9, 3.6, 2.95, 2.6, 2.05, 1.31, 0 };
            if (k == 0)
            {
                return IL[soil];
            }
            else
                return D[soil];
        }
        /// <summary>
        /// Builds a root node named after the model and tagged "0", with one child per site tagged
        /// "tp:&lt;id&gt;". TrvTestPlaces_SelectedItemChanged parses these tags.
        /// </summary>
        private void FillTP()
        {
            TrvTestPlaces.Items.Clear();

            System.Windows.Controls.TreeViewItem
            rootItem = new System.Windows.Controls.TreeViewItem();
            var t = App.Dict.GetValue("", "", false);
            rootItem.Header = vis.Settings.Model.Name;
            rootItem.Tag = "0";
            rootItem.IsExpanded = true;

            System.Windows.Controls.TreeViewItem
            twi;
            foreach (var t1 in vis.Settings.TestPlaces)
            {
                twi = new System.Windows.Controls.TreeViewItem();
                twi.Header = t1.nm;
                twi.Tag = "tp:" + t1.id.ToString();
                rootItem.Items.Add(twi);
                twi.IsExpanded = true;
            }

            TrvTestPlaces.Items.Add(rootItem);
            rootItem.ExpandSubtree();
        }

        private void TrvTestPlaces_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue as System.Windows.Controls.TreeViewItem != null)
            {
                var tag = (e.NewValue as System.Windows.Controls.TreeViewItem).Tag.ToString();
                // A site node loads that site's test and test place. Graph uses the test id to
                // draw the lithology column.
                if (tag.Split(':')[0] == "tp")
                {
                    TPId = int.Parse(tag.Split(':')[1]);
                    tst = App.prj.GetTestByTestplace(TPId);
                    tp = App.prj.GetTestPlace(TPId);
                    Preparegrd(TPId);
                    Graph(0);
                }
                // The root is recognised by its header matching the model name, not by its tag.
                if ((string)(e.NewValue as System.Windows.Controls.TreeViewItem).Header == vis.Settings.Model.Name)
                {
                    TPId = -1;
                    Preparegrd();
                    Graph(0);
                }
            }
        }

        /// <summary>
        /// Rebuilds dt and the grid. With tpId -1 it makes one column per site for the type
        /// selected in cbxtypelist; otherwise it makes one column per ApproxyList type for that
        /// site. Depth is always column 0, and values are rounded to two decimals, with 0 where no
        /// value is found.
        /// </summary>
        private void Preparegrd(int tpId = -1)
        {
            List<string> colname0 = new List<string>();
            colname0.Add(App.Dict.GetValue("LBL_DEPTH", "", false).ToString());
            for (int j = 0; j < vis.ApproxyList.Count; j++)
            {
                var tsname = vis.ApproxyList[j].SrcDataType.Name;
                if (vis.ApproxyList[j].SrcDataType.unitsName != "")
                {
                    tsname = vis.ApproxyList[j].SrcDataType.Name + " " + vis.ApproxyList[j].SrcDataType.unitsName;
                }
                colname0.Add(tsname);
            }
            // These are the single-site headers; the all-sites branch overwrites them.
            colname = colname0.ToArray();
            if (tpId == -1)
            {
                colname = new string[1 + vis.Settings.TestPlaces.Count];
                colname[0] = App.Dict.GetValue("LBL_DEPTH", "", false).ToString();
                for (int j = 0; j < vis.Settings.TestPlaces.Count; j++)
                {
                    colname[j + 1] = vis.Settings.TestPlaces[j].nm;
                }
                dv.Table = new DataTable("Data");
                for (int i = 0; i < colname.Length; i++)
                {

                    DataColumn colZ;
                    // Column names starting with CHR_IC make ZGPaint_Graph draw the column with
                    // LoadChartSBTI instead of LoadChartLab.
                    if (vis.ApproxyList[cbxtypelist.SelectedIndex].SrcDataType.mnemo == "CHR_IC")
                        colZ = new DataColumn("CHR_IC" + i, typeof(double));
                    else
                        colZ = new DataColumn("col" + i, typeof(double));
                    colZ.ReadOnly = true;
                    dv.Table.Columns.Add(colZ);
                }

                // Finds the site whose test is deepest, and that test's layer depths become the
                // rows for all sites. For example, tests 5 and 8 deep plus a site with no test
                // give id 1.
                int id = -1; double maxz = 0;
                for (int i = 0; i < vis.Settings.TestPlaces.Count; i++)
                {
                    var tc = vis.Settings.TestPlaces[i].GetTest();
                    if (tc != null)
                    {
                        if (maxz < tc.GetTestDepth())
                        {
                            id = i;
                            maxz = tc.GetTestDepth();
                        }
                    }
                }
                // If no site has a test deeper than 0, id stays -1 and the grid is left empty.
                if (id == -1)
                {
                    dt = dv.ToTable();
                    Helper.LoadDataGrid(DataDG, dt.DefaultView, colname, true);
                    return;
                }
                Models.Test test = App.prj.GetTestByTestplace(vis.Settings.TestPlaces[id].id);
                var cz = vis.Settings.TestPlaces[0].z;
                for (int i = 0; i < test.layers.Count; i++)
                {
                    Models.Layer ly = test.layers[i];
                    DataRow nrow = dv.Table.NewRow();

                    nrow[0] = ly.depth;
                    for (int j = 0; j < vis.Settings.TestPlaces.Count; j++)
                    {
                        double val = 0;

                        Models.Test test0 = App.prj.GetTestByTestplace(vis.Settings.TestPlaces[j].id);
                        // Each site contributes the layer GetLayerByDepth returns for that depth.
                        // A site with no test or no such layer gets 0.
                        Models.Layer layer = test0 != null ? test0.GetLayerByDepth(ly.depth, true) : null;
                        if (layer != null)
                        {
                            var g = vis.ApproxyList[cbxtypelist.SelectedIndex].SrcDataType;
                            if (g != null && g is Paramtype)
                            {
                                val = layer.GetParamVal(((Paramtype)g).nm);
                            }
                            else if (g != null && g is Chartype)
                            {
                                // A Chartype value is looked up through the site's CM id for the
                                // layer's soil class and is used only when that id is positive. A
                                // non-empty paramNM replaces it with a plain parameter value.
                                int cm = vis.Settings.TestPlaces[j].GetTPCMid(App.soiltypes.GetSoilTypeClass(layer.soiltype), ((Chartype)g).id);
                                if (cm > 0)
                                    val = layer.GetCharValByCM(cm, ((Chartype)g).id);
                                if (((Chartype)g).paramNM != "")
                                {
                                    val = layer.GetParamVal(((Chartype)g).paramNM);
                                }
                            }
                        }
                        nrow[j + 1] = Math.Round(val, 2);
                    }
                    dv.Table.Rows.Add(nrow);
                }

                dt = dv.ToTable();
                Helper.LoadDataGrid(DataDG, dt.DefaultView, colname, true);
            }
            else
            {
                Models.Test test = App.prj.GetTestByTestplace(tpId);
                TestPlace tpl = App.prj.GetTestPlace(tpId);

                dv.Table = new DataTable("Data");
                // Items.Count equals ApproxyList.Count because Fill adds one item per entry, so i
                // - 1 indexes ApproxyList.
                for (int i = 0; i < cbxtypelist.Items.Count + 1; i++)
                {
                    DataColumn colZ;
                    if (i > 0 && vis.ApproxyList[i - 1].SrcDataType.mnemo == "CHR_IC")
                        colZ = new DataColumn("CHR_IC" + i, typeof(double));
                    else
                        colZ = new DataColumn("col" + i, typeof(double));
                    colZ.ReadOnly = true;
                    dv.Table.Columns.Add(colZ);
                }

                for (int i = 0; i < test.layers.Count; i++)
                {
                    test.layers[i].PrepareData("", 0);
                    Models.Layer ly = test.layers[i];
                    DataRow nrow = dv.Table.NewRow();

                    nrow[0] = ly.depth;
                    for (int j = 0; j < cbxtypelist.Items.Count; j++)
                    {
                        double val = 0;
                        var type = vis.ApproxyList[j].SrcDataType;
                        if (type != null && type is Paramtype)
                        {
                            val = ly.GetParamVal(((Paramtype)type).nm);
                        }
                        else if (type != null && type is Chartype)
                        {
                            int cm = tpl.GetTPCMid(App.soiltypes.GetSoilTypeClass(ly.soiltype), ((Chartype)type).id);
                            val = ly.GetCharValByCM(cm, ((Chartype)type).id);
                            if (((Chartype)type).paramNM != "")
                            {
                                val = ly.GetParamVal(((Chartype)type).paramNM);
                            }
                        }

                        nrow[j + 1] = Math.Round(val, 2);
                    }
                    dv.Table.Rows.Add(nrow);

                    // dt and the grid are refreshed after every added row, and the last pass
                    // leaves both holding all layers. A test with no layers leaves dt as it was.
                    dt = dv.ToTable();
                    Helper.LoadDataGrid(DataDG, dt.DefaultView, colname, true);
                }
            }
        }
        /// <summary>
        /// Selects the grid row of the chart point nearest the click. For curves built from dt rows
        /// in order, the point index is the row index.
        /// </summary>
        private void zedGraph_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                CurveItem curve;
                int pointIndex;
                GraphPane pane = chartArea.zgc.GraphPane;
                if (pane != null)
                {
                    // Sets the library-wide default hit tolerance to 10 pixels before searching.
                    GraphPane.Default.NearestTol = 10f;
                    bool find = pane.FindNearestPoint(e.Location, out curve, out pointIndex);

                    if (find)
                    {
                        DataDG.SelectedIndex = pointIndex;
                        DataDG.ScrollIntoView(DataDG.SelectedItem);
                    }
                }
            }
            catch
            {
                // Any error in the lookup shows a localized message instead of propagating.
                System.Windows.MessageBox.Show(App.Dict.GetValue("MSG_ERRZGRAPH", "", false).ToString());
            }
        }
        /// <summary>
        /// k == 1 draws only the distributions; k == 0 draws the depth profile plus, for a single
        /// site, its lithology column; any other k draws both. The chart area is cleared and
        /// recreated first so each redraw starts empty, and SetLayout is applied last.
        /// </summary>
        private void Graph(int k)
        {
            chartArea.Clear();
            chartArea = new ChartArea(zgc);
            if (k == 1)
            {
                DistributionGraph();
            }
            else if (k == 0)
            {
                ZGPaint_Graph();
                if (TPId != -1)
                    Chart.LoadChartLayers(chartArea, tst.id, "v_lithology", "LBL_LITHOLOGY");
            }
            else
            {

                ZGPaint_Graph();
                DistributionGraph();
            }
            chartArea.SetLayout();
        }
        /// <summary>
        /// Draws one curve per data column, with the column value on X and depth on Y.
        /// </summary>
        private void ZGPaint_Graph()
        {
            if (dt != null)
            {
                try
                {
                    double[] xData = new double[dt.Rows.Count];
                    double[] yData = new double[dt.Rows.Count];
                    for (int j = 1; j < dt.Columns.Count; j++)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            try
                            {
                                // A value that fails to convert ends the row loop for this column.
                                xData[i] = Convert.ToDouble(dt.Rows[i].ItemArray[j]);

                                yData[i] = Convert.ToDouble(dt.Rows[i].ItemArray[0]);
                            }
                            catch
                            {
                                break;
                            }
                        }
                        try
                        {
                            if (dt.Columns[j].ColumnName.Contains("CHR_IC"))
                            {
                                // CHR_IC columns are drawn from the grid by column index j rather
                                // than from the arrays.
                                Chart.LoadChartSBTI(chartArea, DataDG, j, 0, "",
                                        App.Dict.GetValue("LBL_DEPTH", "", false).ToString(), Chart.getChartTitle("Ic"), settings.ReadC("SET_DE_IC_COLOR"),null);
                            }
                            else
                            {
                                // The curve title is the column's header from colname, padded with
                                // spaces.
                                Chart.LoadChartLab(chartArea, xData, yData, "", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(), colname[j] + "               ", Color.Black);
                            }
                        }
                        catch { continue; }
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// For each data column, computes the mean and the sample standard deviation (n - 1
        /// divisor) and passes them to GetDispGraph. It then draws the bars and the curve under the
        /// column name. With no rows, Average throws and that column is skipped.
        /// </summary>
        private void DistributionGraph()
        {
            if (dt != null)
            {
                try
                {
                    double[] xData = new double[dt.Rows.Count];
                    double[] yData = new double[dt.Rows.Count];
                    for (int j = 1; j < dt.Columns.Count; j++)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            try
                            {
                                xData[i] = Convert.ToDouble(dt.Rows[i].ItemArray[j]);
                                yData[i] = Convert.ToDouble(dt.Rows[i].ItemArray[0]);
                            }
                            catch
                            {
                                break;
                            }
                        }
                        try
                        {
                            double[] yDataD, xDataD, yDataD2;
                            var colNum = j;
                            var fname = dt.Columns[j].ColumnName;
                            var pavg = xData.Average();
                            var psigma = 0.0;
                            for (int t = 0; t < xData.Length; t++)
                            {
                                psigma += Math.Pow(xData[t] - pavg, 2);
                            }
                            psigma = Math.Sqrt(psigma / (xData.Length - 1));
                            GetDispGraph(colNum, //номер столбца в таблице данных
                                pavg, //среднее значение
                                psigma,//среднеквадратическое отклонение 
                                xData,//данные для построения гистограммы
                                out xDataD,//точки по X для графика нормального распределения 
                                out yDataD,//точки по Y = количество значений в столбце
                                out yDataD2);//данные для построения кривой гауса
                            Chart.LoadChartBar(chartArea, fname, xDataD, yDataD, yDataD2);
                        }
                        catch { continue; }
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Changing the parameter type rebuilds the table for the current mode and redraws the
        /// chart.
        /// </summary>
        private void cbx_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbxtypelist != null && sender == cbxtypelist)
            {
                Preparegrd(TPId);
                Graph(0);
            }
        }
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // The splash image is shown while the help form is constructed and closed at once,
            // before the dialog opens.
            var splashScreeen = new SplashScreen("Resources/SplashScreen.png");
            splashScreeen.Show(false);
            var info_help = new info_help_Form("GeometrizationGraph", 1);
            splashScreeen.Close(TimeSpan.Zero);
            info_help.ShowDialog();
            info_help = null;
        }
        /// <summary>
        /// Bins the values into m = round(1 + 3.32 * log10 k) intervals of width h and returns m +
        /// 1 bin start points, their counts and a normal curve over those points. For example, k =
        /// 20 gives m = 5, and values from 1 to 6 then give h = 1 and points 1 to 6.
        /// </summary>
        public void GetDispGraph(int colNum, 
            double pavg, double psigma, 
            double[] yData0, 
            out double[] xData, out double[] yData, out double[] yData2)
        {
            try
            {
                int k = yData0.Length;
                double[] yData01 = new double[k];
                for (int i = 0; i < k; i++)
                {
                    yData01[i] = yData0[i];
                }

                int m = Convert.ToInt32(Math.Round((1 + 3.32 * Math.Log10(k))));
                double maxY = yData01.Max();
                double minY = yData01.Min();
                double h = (maxY - minY) / m;

                xData = new double[m + 1];
                yData = new double[m + 1];
                yData2 = new double[m + 1];

                for (int i = 0; i < m + 1; i++)
                {
                    xData[i] = Math.Round((minY + i * h), 3);
                    int cs = 0; //количество элементов
                    for (int j = 0; j < k; j++)
                    {
                        // Bins with i below m - 1 are half-open. For both i = m - 1 and i = m the
                        // closed interval [maxY - h, maxY] is counted, so the last two counts are
                        // equal; in the example the bins are [1,2) to [4,5), then [5,6] twice.
                        if (i < m - 1)
                        {
                            if (yData01[j] >= (minY + i * h) && yData01[j] < (minY + (i + 1) * h))
                            {
                                cs++;
                            }
                        }
                        else
                        {
                            if (yData01[j] >= (maxY- h) && yData01[j] <= maxY)
                            {
                                cs++;
                            }
                        }
                    }
                    yData[i] = cs;
                }

                // The curve is centred on the mean of the bin points and uses their spread with
                // divisor m for m + 1 points. For points 1 to 6 this gives a mean of 3.5 and sigma
                // = sqrt(17.5 / 5), about 1.87.
                double xavg = xData.Average();
                double xsigma = 0.0;
                for (int i = 0; i < m + 1; i++)
                {
                    xsigma += Math.Pow(xData[i] - xavg, 2);
                }
                xsigma = Math.Sqrt(xsigma / (m));
                for (int i = 0; i < m + 1; i++)
                {
                    double Up = ((xData[i] - xavg) / xsigma);
                    double Yd = (1 / Math.Sqrt(2 * Math.PI) * Math.Exp(-Math.Pow(Up, 2) / 2));
                    // The standard normal density is multiplied by k * h / xsigma, which puts it
                    // on the scale of the bar counts.
                    yData2[i] = (k * h) / xsigma * Yd;
                }
            }
            catch { xData = new double[1]; yData = new double[1]; yData2 = new double[1]; }

       }
    }
}
