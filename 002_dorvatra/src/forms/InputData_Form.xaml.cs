/*
 * Shows the input and interpretation data of one test place in a WPF window. A tree of the
 * project's buildings and test places lets the user pick a place; that loads its Test into the tst
 * field and calls updateGrids. updateGrids uses the test type and equipment type to choose the
 * panel, import buttons and title, fills BaseIntGrid from a matching select list, and sets
 * iColorFrom, iColorTo and the Ic index to positions in that list. The LoadReport methods then
 * chart columns of that grid by position, so select lists and indices must change together.
 * Buttons open related dialogs for TestPlaceId, import files, run processing and export the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using DBUtil;
using dorvatra.models;
using dorvatra.common;

namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for InputData_Form.xaml
    /// </summary>
    public partial class InputData_Form : Window
    {
        /// <summary>
        /// The test currently shown. It stays null in the parameterless constructor until a test
        /// place node is picked, and updateGrids dereferences it without a check.
        /// </summary>
        Test tst;
        /// <summary>
        /// Wraps the zgc chart control. Each LoadReport method clears it, adds the curves and then
        /// lays it out.
        /// </summary>
        ChartArea chartArea;
        /// <summary>
        /// Positions in BaseIntGrid's bound row. iColorFrom is the color column and iColorTo the
        /// soil type column of the current select list. updateGrids resets both per equipment type,
        /// e.g. 11 and 6 for equipment type "1", where color is the twelfth selected field.
        /// </summary>
        int iColorFrom = 14;
        int iColorTo = 8;

        /// <summary>
        /// Stays 0 until a test place is chosen or passed in. The button handlers all act on this
        /// id.
        /// </summary>
        public int TestPlaceId { get; set; }
        /// <summary>
        /// Set from TypeDta (1 for drill equipment, otherwise 0) or from the constructor argument.
        /// It is passed on only to the lithologic column form.
        /// </summary>
        private int typer;
        /// <summary>
        /// Opens with no test loaded: the tree is filled but nothing is selected, and no LoadingRow
        /// handler is attached to BaseIntGrid.
        /// </summary>
        public InputData_Form()
        {
            InitializeComponent();
            chartArea = new ChartArea(zgc);
            FillTreeView();

        }

        /// <summary>
        /// Rebuilds the tree as project root, then buildings, then test places. Nodes carry tags
        /// "0", "bld:&lt;id&gt;" and "tp:&lt;id&gt;", which the selection handler parses.
        /// </summary>
        private void FillTreeView()
        {
            
            TrvTestPlaces.Items.Clear();
             TreeViewItem trvi1 = new TreeViewItem();
            trvi1.Header = App.prj.nm;
            trvi1.Tag = "0";
            TreeViewItem trvi11 = null;
            TreeViewItem trvi111 = null;


            // The left joins yield one row per test at a test place, and a place with no test
            // still gets one row. The coalesce keeps the bare place name when there is no
            // equipment type, because ' - ' || null is null.
            DBUtil.ResultData res = App.db.OpenSQLP(@"select b.id as idBld, tp.id as idTp, b.nm as nmBld, tp.nm || coalesce(' - ' || et.nm, '') as nmTp
                                                        from testplaces tp join buildings b on b.id = tp.link_buildings
                                                                            left join tests t2 on t2.link_testplaces = tp.id
                                                                            left join equipment eq on t2.link_equipment = eq.id
                                                                            left join equiptypes et on eq.link_equiptypes = et.id
                                                        where b.link_projects =  @p1
                                                        order by b.id", new object[] { App.prj.id });
            // Starts at -1 so the first row always opens a building node, and trvi11 is never null
            // when place nodes are added.
            int idBld = -1;
            foreach (System.Data.DataRow dr in res.Data.Rows)
            {
                // A new building node is made only when the building id changes. This groups
                // correctly because the query orders rows by b.id.
                if (idBld != Int32.Parse(dr["idBld"].ToString()))
                {
                    trvi11 = new TreeViewItem();
                    trvi11.Header = dr["nmBld"].ToString();
                    trvi11.Tag = "bld:" + dr["idBld"].ToString(); ;
                    trvi1.Items.Add(trvi11);
                }
                trvi111 = new TreeViewItem();
                trvi111.Header = dr["nmTp"].ToString();
                trvi111.Tag = "tp:" + dr["idTp"].ToString();
                trvi11.Items.Add(trvi111);
                // When a test is already loaded, the node of its test place is marked selected, so
                // the tree opens on that place.
                if (tst != null)
                {
                    if (tst.link_testplaces == Int32.Parse(dr["idTp"].ToString()))
                        trvi111.IsSelected = true;
                }
                idBld = Int32.Parse(dr["idBld"].ToString());
            }
            TrvTestPlaces.Items.Add(trvi1);
            trvi1.ExpandSubtree();
        }

        /// <summary>
        /// Only "tp:" nodes load data; clicks on the root or on building nodes are ignored.
        /// </summary>
        private void TrvTestPlaces_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue != null)
            {
                System.Windows.Controls.TreeViewItem selTvi;
                selTvi = (System.Windows.Controls.TreeViewItem)e.NewValue;
                string s = selTvi.Tag.ToString();
                if (s.Split(':')[0] == "tp")
                {
                    TestPlaceId = Int32.Parse(s.Split(':')[1]);
                    // The existing Test object is reused and refilled for the new place; one is
                    // created only on the first pick.
                    if (tst != null)
                    {
                        tst.SelectByPlace(TestPlaceId);
                    }
                    else
                    {
                        tst = new Test();
                        tst.SelectByPlace(TestPlaceId);
                    }
                    // typer must be refreshed before updateGrids so the lithology dialog gets the
                    // type of the place now shown.
                    typer = TypeDta(TestPlaceId);
                    updateGrids();
                }
            }
        }

        /// <summary>
        /// Queries the equipment type code of the place. Any row with "DRILL" gives 1; no rows or
        /// other codes give 0.
        /// </summary>
        public int TypeDta(int tpi)
        {
            int typer = 0;
            DBUtil.ResultData res = App.db.OpenSQLP(@"select eqtypecode from v_testplaces where id = @p1", new object[] { tpi.ToString() });
            foreach (System.Data.DataRow dr in res.Data.Rows)
            {
                if (dr["eqtypecode"].ToString() == "DRILL") typer = 1;
            }
            return typer;
        }
        /// <summary>
        /// Chooses panel, buttons, title, grid contents and chart by link_testtypes and equiptype.
        /// When no equipment is found for the test, only renderGrid runs and the previous grid
        /// contents stay.
        /// </summary>
        public void updateGrids()
        {
            // Equipment is looked up from the test's link_equipment each time, so a changed
            // assignment shows after the next refresh.
            Equipment equipment = Equipment.Select(tst.link_equipment.ToString(), true);
            // Index of the ic column passed to LoadReportST. It stays 0 if the equipment type
            // matches none of the branches below.
            int idx = 0;
            // Test type 1 shows STGrid and fills the readings, groundwater and other-parameter
            // grids before the interpretation grid.
            if (tst.link_testtypes == 1 && equipment != null)
            {
                this.Title = App.Dict.GetValue("TTL_INPUTDATA1", "") + App.EqTypes[equipment.id] + App.Dict.GetValue("TTL_INPUTDATA2", "");
                STGrid.Visibility = System.Windows.Visibility.Visible;
                DTGrid.Visibility = System.Windows.Visibility.Hidden;
                DRTGrid.Visibility = System.Windows.Visibility.Hidden;
                DBUtil.Helper.LoadDataGrid(grid_readings,
                    App.db.OpenSQLP("SELECT ID,DEPTH,QC,FS,U from v_readings where link_tests = @p1",
                        new object[] { tst.id.ToString() }),
                    new string[] { "ID", App.Dict.GetValue("LBL_DEPTH", ""), App.Dict.GetValue("LBL_QC", ""),
                        App.Dict.GetValue("LBL_FS", ""), App.Dict.GetValue("LBL_U", "") });

                DBUtil.Helper.LoadDataGrid(grid_groundwater,
                    App.db.OpenSQLP("select id, initdepth, finaldepth from v_groundwaters where link_tests = @p1",
                        new object[] { tst.id.ToString() }),
                    new string[] { "ID", App.Dict.GetValue("LBL_INITDEPTH", ""), App.Dict.GetValue("LBL_FINALDEPTH", "") });

                // grid_otherparam must keep vs as its third column, because LoadReportST charts
                // position 2 of this grid for equipment type "7".
                DBUtil.Helper.LoadDataGrid(
                    grid_otherparam,
                    App.db.OpenSQLP("select id, depth, vs, temp, inclination from v_otherparams where link_tests = @p1",
                    new object[] { tst.id.ToString() }),
                    new string[] { "ID", App.Dict.GetValue("LBL_DEPTH", ""), App.Dict.GetValue("LBL_VELOCITY", ""), 
                        App.Dict.GetValue("LBL_TEMP", ""), App.Dict.GetValue("LBL_INCLINATION", "") });
                // Select list id, depth, qc, fs, rf, qtn, soiltype, ic, ... color puts soiltype at
                // 6, ic at 7 and color at 11. The header array has no entry for color, which is
                // passed separately.
                if (equipment.equiptype == "1")
                {
                    iColorFrom = 11;
                    iColorTo = 6;
                    idx = 7;

                    BTN_IMPDIS.Visibility = System.Windows.Visibility.Hidden;
                    BTN_IMPVS.Visibility = System.Windows.Visibility.Hidden;
                    BTN_IMPTEMP.Visibility = System.Windows.Visibility.Hidden;
                    DBUtil.Helper.LoadDataGrid(
                        this.BaseIntGrid,
                        App.db.OpenSQLP("select id, depth, qc, fs, rf, qtn, soiltype, ic, gamma, sigmav, sigmav2, color from v_baseinterpretation bi where bi.link_tests = @p1 and bi.link_languages = @p2",
                            new object[] { tst.id, App.idLng }),
                        new string[] { "ID", App.Dict.GetValue("LBL_DEPTH", ""), App.Dict.GetValue("LBL_QC", ""), App.Dict.GetValue("LBL_FS", ""), App.Dict.GetValue("LBL_RF", ""),
                            App.Dict.GetValue("LBL_QTN", ""), App.Dict.GetValue("LBL_SOILTYPE", ""), App.Dict.GetValue("LBL_IC", ""), App.Dict.GetValue("LBL_GAMMA2", ""),
                            App.Dict.GetValue("LBL_SIGMAV", ""), App.Dict.GetValue("LBL_SIGMAV2", "") },
                        new string[] { "COLOR" });

                }
                // Adding u2, qt and bq shifts the list to bq 6, rf 7, soiltype 9, ic 10 and color
                // 14. LoadReportST reads rf and bq at those positions.
                if (equipment.equiptype == "3")
                {
                    iColorFrom = 14;
                    iColorTo = 9;
                    idx = 10;

                    BTN_IMPDIS.Visibility = System.Windows.Visibility.Visible;
                    BTN_IMPVS.Visibility = System.Windows.Visibility.Hidden;
                    BTN_IMPTEMP.Visibility = System.Windows.Visibility.Hidden;
                    DBUtil.Helper.LoadDataGrid(
                            this.BaseIntGrid,
                            App.db.OpenSQLP("select id, depth, qc, fs, u2, round(qt / 1000, 2) qt, bq, rf, qtn, soiltype, ic, gamma, sigmav, sigmav2, color from v_baseinterpretation bi where bi.link_tests = @p1 and bi.link_languages = @p2",
                                new object[] { tst.id, App.idLng }),
                            new string[] { "ID", App.Dict.GetValue("LBL_DEPTH", ""), App.Dict.GetValue("LBL_QC", ""), App.Dict.GetValue("LBL_FS", ""), App.Dict.GetValue("LBL_U2", ""), App.Dict.GetValue("LBL_QT", ""),
                                App.Dict.GetValue("LBL_BQ", ""), App.Dict.GetValue("LBL_RF", ""),
                                App.Dict.GetValue("LBL_QTN", ""), App.Dict.GetValue("LBL_SOILTYPE", ""), App.Dict.GetValue("LBL_IC", ""), App.Dict.GetValue("LBL_GAMMA", ""),
                                App.Dict.GetValue("LBL_SIGMAV", ""), App.Dict.GetValue("LBL_SIGMAV2", "") },
                            new string[] { "COLOR" });

                }
                if (equipment.equiptype == "7")
                {
                    // vs adds one more column, so color is at 15 and ic moves to 11.
                    iColorFrom = 15;
                    iColorTo = 10;
                    idx = 11;

                    BTN_IMPDIS.Visibility = System.Windows.Visibility.Visible;
                    BTN_IMPVS.Visibility = System.Windows.Visibility.Visible;
                    BTN_IMPTEMP.Visibility = System.Windows.Visibility.Hidden;
                    DBUtil.Helper.LoadDataGrid(
                            this.BaseIntGrid,
                            App.db.OpenSQLP("select id, depth, qc, fs, u2, vs, round(qt / 1000, 2) qt, bq, rf, qtn, soiltype, ic, gamma, sigmav, sigmav2, color from v_baseinterpretation bi where bi.link_tests = @p1 and bi.link_languages = @p2",
                                new object[] { tst.id, App.idLng }),
                            new string[] { "ID", App.Dict.GetValue("LBL_DEPTH", ""), App.Dict.GetValue("LBL_QC", ""), App.Dict.GetValue("LBL_FS", ""), App.Dict.GetValue("LBL_U2", ""), 
                                App.Dict.GetValue("LBL_VS", ""), App.Dict.GetValue("LBL_QT", ""), App.Dict.GetValue("LBL_BQ", ""), App.Dict.GetValue("LBL_RF", ""),
                                App.Dict.GetValue("LBL_QTN", ""), App.Dict.GetValue("LBL_SOILTYPE", ""), App.Dict.GetValue("LBL_IC", ""), App.Dict.GetValue("LBL_GAMMA", ""),
                                App.Dict.GetValue("LBL_SIGMAV", ""), App.Dict.GetValue("LBL_SIGMAV2", "")},
                            new string[] { "COLOR" });
                }
                // Passes the groundwater levels of the test so every curve can draw them.
                LoadReportST(equipment.equiptype, idx, tst.GetGwLevels());
            }

            // Test type 6 leaves the panel visibility and title as they were. Only equipment type
            // "12" fills the grid, with the same column layout as type "1".
            if (tst.link_testtypes == 6 && equipment != null)
            {
                if (equipment.equiptype == "12")
                {
                    iColorFrom = 11;
                    iColorTo = 6;
                    idx = 7;

                    BTN_IMPDIS.Visibility = System.Windows.Visibility.Hidden;
                    BTN_IMPVS.Visibility = System.Windows.Visibility.Hidden;
                    BTN_IMPTEMP.Visibility = System.Windows.Visibility.Visible;
                    DBUtil.Helper.LoadDataGrid(
                        this.BaseIntGrid,
                        App.db.OpenSQLP("select id, depth, qc, fs, rf, qtn, soiltype, ic, gamma, sigmav, sigmav2, color from v_baseinterpretation bi where bi.link_tests = @p1 and bi.link_languages = @p2",
                            new object[] { tst.id, App.idLng }),
                        new string[] { "ID", App.Dict.GetValue("LBL_DEPTH", ""), App.Dict.GetValue("LBL_QC", ""), App.Dict.GetValue("LBL_FS", ""), App.Dict.GetValue("LBL_RF", ""),
                            App.Dict.GetValue("LBL_QTN", ""), App.Dict.GetValue("LBL_SOILTYPE", ""), App.Dict.GetValue("LBL_IC", ""), App.Dict.GetValue("LBL_GAMMA2", ""),
                            App.Dict.GetValue("LBL_SIGMAV", ""), App.Dict.GetValue("LBL_SIGMAV2", "") },
                        new string[] { "COLOR" });

                }
                LoadReportST(equipment.equiptype, idx, tst.GetGwLevels());
            }
            // Test type 2 switches to DTGrid and hides the button that opens the SBT diagram.
            if (tst.link_testtypes == 2 && equipment != null)
            {
                this.DTGrid.Visibility = System.Windows.Visibility.Visible;
                this.STGrid.Visibility = System.Windows.Visibility.Hidden;
                this.DRTGrid.Visibility = System.Windows.Visibility.Hidden;
                this.BTN_STB.Visibility = System.Windows.Visibility.Hidden;
                BTN_IMPDIS.Visibility = System.Windows.Visibility.Hidden;
                BTN_IMPVS.Visibility = System.Windows.Visibility.Hidden;
                BTN_IMPTEMP.Visibility = System.Windows.Visibility.Hidden;

                DBUtil.Helper.LoadDataGrid(grid_readings_dt,
                        App.db.OpenSQLP("select id, depth, n from v_baseparams_dt where link_tests = @p1",
                            new object[] { tst.id }),
                        new string[] { "ID", App.Dict.GetValue("LBL_DEPTH", ""), App.Dict.GetValue("LBL_N", "") });

                // Positions: id 0, depth 1, n 2, n60 3, soiltype 4, color 5, then c, ce, cb, cs,
                // cr. Headers cover only the first five columns.
                if (equipment.equiptype == "5")
                {
                    iColorFrom = 5;
                    iColorTo = 4;

                    this.Title = App.Dict.GetValue("TTL_INPUTDATASPT", "");
                    DBUtil.Helper.LoadDataGrid(
                        this.BaseIntGrid,
                        App.db.OpenSQLP("select id, depth, n,  round(n60), soiltype, color, c, ce, cb, cs, cr from v_baseinterpretation_dt where link_tests = @p1 and link_languages = @p2",
                            new object[] { tst.id, App.idLng }),
                        new string[] { "ID", App.Dict.GetValue("LBL_DEPTH", ""), App.Dict.GetValue("LBL_N", ""), App.Dict.GetValue("LBL_N60", ""), App.Dict.GetValue("LBL_SOILTYPE", "") },
                        new string[] { "COLOR" });
                    LoadReportDT(equipment.equiptype, tst.GetGwLevels());
                }
                // Positions: n 2, a 3, k1 4, k2 5, pd 6, nn 7, soiltype 8, color 9. LoadReportDT
                // charts 6 and 7 from this layout.
                if (equipment.equiptype == "6")
                {
                    iColorFrom = 9;
                    iColorTo = 8;

                    this.Title = App.Dict.GetValue("TTL_INPUTDATAGOST", "");
                    DBUtil.Helper.LoadDataGrid(
                        this.BaseIntGrid,
                        App.db.OpenSQLP("select id, depth, n, round(a,2), round(k1,2), round(k2,2), round(pd,2), nn, soiltype, color from v_baseinterpretation_dt where link_tests = @p1 and link_languages = @p2",
                            new object[] { tst.id, App.idLng }),
                        new string[] { "ID", App.Dict.GetValue("LBL_DEPTH", ""), App.Dict.GetValue("LBL_N", ""), App.Dict.GetValue("LBL_A", ""), App.Dict.GetValue("LBL_K1", ""),
                            App.Dict.GetValue("LBL_K2", ""), App.Dict.GetValue("LBL_PD", ""), App.Dict.GetValue("LBL_NN", ""), App.Dict.GetValue("LBL_SOILTYPE", "") },
                        new string[] { "COLOR" });
                    LoadReportDT(equipment.equiptype, tst.GetGwLevels());
                }
            }
            // Test type 3 switches to DRTGrid. Only equipment type "9" fills the grid and the
            // chart.
            if (tst.link_testtypes == 3 && equipment != null)
            {
                this.DTGrid.Visibility = System.Windows.Visibility.Hidden;
                this.STGrid.Visibility = System.Windows.Visibility.Hidden;
                this.DRTGrid.Visibility = System.Windows.Visibility.Visible;
                this.BTN_STB.Visibility = System.Windows.Visibility.Hidden;
                BTN_IMPDIS.Visibility = System.Windows.Visibility.Hidden;
                BTN_IMPVS.Visibility = System.Windows.Visibility.Hidden;
                BTN_IMPTEMP.Visibility = System.Windows.Visibility.Hidden;

                // Positions: force 2, moment 3, frequency 4, speed 5, soiltype 6, color 7.
                // LoadReportDRT charts 2 to 5.
                if (equipment.equiptype == "9")
                {
                    BTN_IMPDIS.Visibility = System.Windows.Visibility.Hidden;

                    iColorFrom = 7;
                    iColorTo = 6;

                    this.Title = App.Dict.GetValue("TTL_INPUTDATA", "");

                    DBUtil.Helper.LoadDataGrid(
                        this.BaseIntGrid,
                        App.db.OpenSQLP("select id, depth, round(force,0), round(moment,0), round(frequency,2), round(speed,2), soiltype, color from v_baseinterpretation_drt where link_tests = @p1 and link_languages = @p2",
                            new object[] { tst.id, App.idLng }),
                        new string[] { "ID", App.Dict.GetValue("LBL_DEPTH", ""), App.Dict.GetValue("LBL_FORCE", ""), App.Dict.GetValue("LBL_MOMENT", ""), App.Dict.GetValue("LBL_FREQUENCY", ""), 
                            App.Dict.GetValue("LBL_SPEED", ""), App.Dict.GetValue("LBL_SOILTYPE", "") },
                        new string[] { "COLOR" });
                    LoadReportDRT(equipment.equiptype, tst.GetGwLevels());
                }
            }
            // Test type 5 updates only the buttons and title; grids and chart keep their previous
            // contents.
            if (tst.link_testtypes == 5 && equipment != null)
            {
                BTN_IMPDIS.Visibility = System.Windows.Visibility.Hidden;
                BTN_IMPVS.Visibility = System.Windows.Visibility.Hidden;
                BTN_IMPTEMP.Visibility = System.Windows.Visibility.Hidden;

                this.Title = App.Dict.GetValue("TTL_INPUTDATA1", "") + App.EqTypes[equipment.id] + App.Dict.GetValue("TTL_INPUTDATA2", "");
            }
            // Runs after every branch, so the grid is re-rendered even when nothing was loaded.
            Helper.renderGrid(BaseIntGrid);

        }
        /// <summary>
        /// Opens on a given test place. The test is fetched before InitializeComponent, and the SBT
        /// button is set up after it, since the button exists only then.
        /// </summary>
        public InputData_Form(int pTestPlaceId, int typr)
        {
            
            typer = typr;
            TestPlaceId = pTestPlaceId;
            tst = App.prj.GetTestByTestplace(TestPlaceId);
            InitializeComponent();
            // Only test type 1 shows the SBT diagram button; types 2, 3 and 5 hide it. Other types
            // keep the XAML default.
            if (tst.link_testtypes == 1)
            {
                BTN_STB.Visibility = System.Windows.Visibility.Visible;
               
            }
            if (tst.link_testtypes == 2)
            {
                BTN_STB.Visibility = System.Windows.Visibility.Hidden;
            }
            if (tst.link_testtypes == 3)
            {
                BTN_STB.Visibility = System.Windows.Visibility.Hidden;
            }
            if (tst.link_testtypes == 5)
            {
                BTN_STB.Visibility = System.Windows.Visibility.Hidden;
            }
            chartArea = new ChartArea(zgc);
            // The row handler is attached only in this constructor.
            BaseIntGrid.LoadingRow += new EventHandler<DataGridRowEventArgs>(BaseIntGrid_LoadingRow);
            FillTreeView();

        }

        /// <summary>
        /// Reads the color column of each loading row at iColorFrom. A cast failure or an
        /// out-of-range index is caught and ignored, so rows still load.
        /// </summary>
        private void BaseIntGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            
            try
            {
                DataRowView rowView = (DataRowView)e.Row.DataContext;
                string color = rowView.Row.ItemArray[iColorFrom].ToString();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Each of these dialogs gets the place id, not the test object.
        /// </summary>
        private void BTN_DissipationTests_Click(object sender, RoutedEventArgs e)
        {
            

            DissipationTests_Form df = new DissipationTests_Form(TestPlaceId);
            df.ShowDialog();
        }

        private void BTN_VSTests_Click(object sender, RoutedEventArgs e)
        {
           

            
            VsTests_Form vss = new VsTests_Form(TestPlaceId);
            vss.ShowDialog();
        }

        private void BTN_TemperatureTests_Click(object sender, RoutedEventArgs e)
        {
            TempTests_Form df = new TempTests_Form(TestPlaceId);
            df.ShowDialog();
        }

        /// <summary>
        /// Chart columns are positions in BaseIntGrid's bound table and must match the select list
        /// chosen in updateGrids. For example, the column plotted as "Fr" is picked by equipment
        /// type so that it lines up with rf. icidx gives the Ic column.
        /// </summary>
        private void LoadReportST(string eqtype, int icidx, List<double> gw = null)
        {
            
            chartArea.Clear();
            // Positions 2 and 3 are qc and fs in every select list that updateGrids uses for this
            // report.
            Chart.LoadChart(
                chartArea,
                BaseIntGrid,
                2,
                1,
                Chart.getXLabel("qc"),
                App.Dict.GetValue("LBL_DEPTH", ""),
                Chart.getChartTitle("qc"),
                Settings.ReadC("SET_DE_QC_COLOR"),
                gw);
            Chart.LoadChart(
                chartArea,
                BaseIntGrid,
                3,
                1,
                Chart.getXLabel("fs"),
                App.Dict.GetValue("LBL_DEPTH", ""),
                Chart.getChartTitle("fs"),
                Settings.ReadC("SET_DE_FS_COLOR"),
                gw);
            // Example: for equipment type "3", rf is at 7; for "7", the extra vs column moves it
            // to 8; for "1" and "12", it is at 4.
            Chart.LoadChart(
                chartArea,
                BaseIntGrid,
                (eqtype == "1" || eqtype == "12") ? 4 : (eqtype == "7" ? 8 : 7),
                1,
                Chart.getXLabel("Fr"),
                App.Dict.GetValue("LBL_DEPTH", ""),
                Chart.getChartTitle("Fr"),
                Settings.ReadC("SET_DE_FR_COLOR"),
                gw);
            // Equipment type "11" gets only the qc, fs and Fr curves, with no Ic curve and no
            // lithology column.
            if (eqtype != "11")
            {
                if (eqtype == "3" || eqtype == "7")
                {
                    // bq is at 6 for type "3" and 7 for type "7", following the select lists in
                    // updateGrids.
                    Chart.LoadChart(
                    chartArea,
                    BaseIntGrid,
                    eqtype == "7" ? 7 : 6,
                    1,
                    Chart.getXLabel("Bq"),
                    App.Dict.GetValue("LBL_DEPTH", ""),
                    App.Dict.GetValue("LBL_BQINP", ""),
                    Settings.ReadC("SET_DE_BQ_COLOR"),
                    gw);
                    if (eqtype == "7")
                    {
                        // Vs is charted from grid_otherparam, not BaseIntGrid, so it depends on
                        // that grid being filled in updateGrids first.
                        Chart.LoadChart(
                            chartArea,
                            grid_otherparam,
                            2,
                            1,
                            Chart.getXLabel("Vs"),
                            App.Dict.GetValue("LBL_DEPTH", ""),
                            Chart.getChartTitle("Vs"),
                            Settings.ReadC("SET_VS_QC_COLOR"),
                            gw);
                    }
                }
            Chart.LoadChartSBTI(
                chartArea,
                BaseIntGrid,
                icidx,
                1,
                Chart.getXLabel("Ic"),
                App.Dict.GetValue("LBL_DEPTH", ""),
                Chart.getChartTitle("Ic"),
                Settings.ReadC("SET_DE_IC_COLOR"),
                gw
                );

            // Adds the lithology column from the v_lithology view of the current test.
            Chart.LoadChartLayers(
                chartArea,
                tst.id,
                "v_lithology",
                "LBL_LITHOLOGY", true, 0, gw, 4);

            
                 }
            // Must run after all curves are added so the layout covers every pane.
            chartArea.SetLayout();
        }
        private void LoadReportDT(string eqtype, List<double> gw = null)
        {
            chartArea.Clear();
            // Position 2 is n in both dynamic-test select lists.
            Chart.LoadChart(
                chartArea,
                BaseIntGrid,
                2,
                1,
                App.Dict.GetValue("PRM_N", ""),
                App.Dict.GetValue("LBL_DEPTH", ""),
                "",
                Settings.ReadC("SET_DE_N_COLOR"),
                gw);
            if (eqtype == "5")
            {
                Chart.LoadChart(
                    chartArea,
                    BaseIntGrid,
                    3,
                    1,
                    Chart.getXLabel("N60"),
                    App.Dict.GetValue("LBL_DEPTH", ""),
                    "",
                    Settings.ReadC("SET_DE_N60_COLOR"),
                    gw);
                // Position 6 is c in the equipment type "5" list.
                Chart.LoadChart(
                    chartArea,
                    BaseIntGrid,
                    6,
                    1,
                    App.Dict.GetValue("LBL_SPTC", ""),
                    App.Dict.GetValue("LBL_DEPTH", ""),
                    "",
                    Settings.ReadC("SET_DE_C_COLOR"),
                    gw);
            }
            if (eqtype == "6")
            {

                Chart.LoadChart(
                    chartArea,
                    BaseIntGrid,
                    6,
                    1,
                    Chart.getXLabel("Pd"),
                    App.Dict.GetValue("LBL_DEPTH", ""),
                    "",
                    Settings.ReadC("SET_DE_PD_COLOR"),
                    gw);
                Chart.LoadChart(
                    chartArea,
                    BaseIntGrid,
                    7,
                    1,
                    App.Dict.GetValue("LBL_NN", ""),
                    App.Dict.GetValue("LBL_DEPTH", ""),
                    "",
                    Settings.ReadC("SET_DE_NN_COLOR"),
                    gw);

            }

            Chart.LoadChartLayers(
                chartArea,
                tst.id,
                "v_lithology",
                "LBL_LITHOLOGY_DT", true, 0, gw, 2);
            chartArea.SetLayout();
        }
        private void LoadReportDRT(string eqtype, List<double> gw = null)
        {
            chartArea.Clear();
            if (eqtype == "9")
            {
                // These axis labels are fixed strings, not dictionary lookups, so they do not
                // change with the language.
                Chart.LoadChart(
                    chartArea,
                    BaseIntGrid,
                    2,
                    1,
                    "Осевая нагрузка, Н",
                    App.Dict.GetValue("LBL_DEPTH", ""),
                    "",
                    System.Drawing.Color.Black,
                    gw);
                Chart.LoadChart(
                    chartArea,
                    BaseIntGrid,
                    3,
                    1,
                    "Крутящий момент Нм",
                    App.Dict.GetValue("LBL_DEPTH", ""),
                    "",
                    System.Drawing.Color.Black,
                    gw);
                Chart.LoadChart(
                    chartArea,
                    BaseIntGrid,
                    4,
                    1,
                    "Частота оборотов, Гц",
                    App.Dict.GetValue("LBL_DEPTH", ""),
                    "",
                    System.Drawing.Color.Black,
                    gw);
                Chart.LoadChart(
                    chartArea,
                    BaseIntGrid,
                    5,
                    1,
                    "Скорость погружения, м/с",
                    App.Dict.GetValue("LBL_DEPTH", ""),
                    "",
                    System.Drawing.Color.Black,
                    gw);


                Chart.LoadChartLayers(
                    chartArea,
                    tst.id,
                    "v_lithology",
                    "LBL_LITHOLOGY_DT", true, 0, gw, 2);
            }
            // Runs even when the equipment type is not "9", which leaves the cleared chart empty.
            chartArea.SetLayout();
        }

        private void BTN_IMP_Click(object sender, RoutedEventArgs e)
        {
            // 0 asks imprt to refresh the grids after a successful import.
            imprt(TestPlaceId, 0);
        }

        /// <summary>
        /// Imports one file into the test of a place. Any j other than 0 skips the grid refresh.
        /// The local tst hides the field, so the imported test is the one fetched here.
        /// </summary>
        public void imprt(int TestPlaceId, int j)
        {
            Test tst = App.prj.GetTestByTestplace(TestPlaceId);
            TestPlace tp = App.prj.GetTestPlace(TestPlaceId);
            if (tp == null)
            {
                System.Windows.MessageBox.Show(App.Dict.GetValue("MSG_NO_TESTPLACE", ""));
                return;
            }
            if (tst != null)
            {
                Microsoft.Win32.OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog();

                string path = (string)Settings.Read("SET_IMPORTPATH");
                // An empty import path setting falls back to a fixed folder under the user's
                // documents folder.
                if (path == "") path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\GeotekField\Logs";
                openFileDialog1.InitialDirectory = path;
                if (openFileDialog1.ShowDialog() == true)
                {
                    // Nothing is imported if the dialog is cancelled.
                    tst.ImportData(openFileDialog1.FileName, tst, tp);

                    if (j == 0) updateGrids();
                }
            }
            else
            {
                // tp is known to be non-null here, since the null case returned earlier.
                System.Windows.MessageBox.Show(App.Dict.GetValue("MSG_NO_TEST1", "") + " " + tp.nm + " " + App.Dict.GetValue("MSG_NO_TEST2", ""));
                return;
            }
        }

        private void BTN_PRC_Click(object sender, RoutedEventArgs e)
        {
            // Fetches the test again instead of using the field, so processing works on the stored
            // test of TestPlaceId.
            Test tst = App.prj.GetTestByTestplace(TestPlaceId);
            TestPlace tp = App.prj.GetTestPlace(TestPlaceId);
            if (tp == null)
            {
                System.Windows.MessageBox.Show(App.Dict.GetValue("MSG_NO_TESTPLACE", ""));
                return;
            }
            if (tst != null)
            {
                SplashScreen ssTmp = new SplashScreen("Resources/SplashScreen.png");
                // Show(false) keeps the splash open until Close is called after processing.
                ssTmp.Show(false);

                // Processing, id refresh and saving run in this order before the correlations
                // dialog opens, so that dialog sees the saved results.
                tst.Process();

                tst.GetAllIds(false);
                tst.SaveChars(null);

                // Fades the splash out over 500 ms.
                ssTmp.Close(new TimeSpan(0, 0, 0, 0, 500));

                Correlations_Form cf = new Correlations_Form(TestPlaceId);
                cf.ShowDialog();
            }
            else
            {
                System.Windows.MessageBox.Show(App.Dict.GetValue("MSG_NO_TEST1", "") + " " + tp.nm + " " + App.Dict.GetValue("MSG_NO_TEST2", ""));
                return;
            }
        }


        private void BTN_CALC_Click(object sender, RoutedEventArgs e)
        {
            Test tst = App.prj.GetTestByTestplace(TestPlaceId);
            TestPlace tp = App.prj.GetTestPlace(TestPlaceId);
            // The test is checked before the place, so calculation runs whenever a test exists.
            // Types 1 and 2 compute extra values first; every type saves its parameters.
            if (tst != null)
            {
                if (tst.link_testtypes == 1)
                {
                    tst.CalcIcs();
                }
                if (tst.link_testtypes == 2)
                {
                    tst.CalcPds();
                }
                tst.SaveParams();
            }
            else if (tp == null)
            {
                System.Windows.MessageBox.Show(App.Dict.GetValue("MSG_NO_TESTPLACE", ""));
            }
            else
            {
                System.Windows.MessageBox.Show(App.Dict.GetValue("MSG_NO_TEST1", "") + " " + tp.nm + " " + App.Dict.GetValue("MSG_NO_TEST2", ""));
            }

        }


        private void BTN_STB_Click(object sender, RoutedEventArgs e)
        {
            Test tst = App.prj.GetTestByTestplace(TestPlaceId);
            TestPlace tp = App.prj.GetTestPlace(TestPlaceId);
            if (tp == null)
            {
                System.Windows.MessageBox.Show(App.Dict.GetValue("MSG_NO_TESTPLACE", ""));
                return;
            }
            // Equipment comes from the field tst, the test shown, while the diagram gets the test
            // fetched for TestPlaceId.
            Equipment equipment = Equipment.Select(this.tst.link_equipment.ToString(), true);


            if (tst != null)
            {
                SBTDiagram_Form sdf = new SBTDiagram_Form(tst, equipment.equiptype);
                sdf.ShowDialog();
            }
            else
            {
                System.Windows.MessageBox.Show(App.Dict.GetValue("MSG_NO_TEST1", "") + " " + tp.nm + " " + App.Dict.GetValue("MSG_NO_TEST2", ""));
                return;
            }
        }

        private void BTN_LITCOL_Click(object sender, RoutedEventArgs e)
        {
            
            TestPlace testplace = App.prj.GetTestPlace(TestPlaceId);
            // TestPlaceId is 0 until a test place is chosen; when no place is found, the
            // no-test-place message is shown instead.
            if (TestPlaceId != 0)
            {
                // PrepareForCPT runs before the view model becomes the form's DataContext, so the
                // bindings see the prepared data.
                LithologicColumn_ViewModel vmLC = new LithologicColumn_ViewModel(TestPlaceId);
                LithologicColumn_Form litf = new LithologicColumn_Form(TestPlaceId, typer);
                vmLC.PrepareForCPT();
                litf.DataContext = vmLC;
                litf.DescriptionCPT.Visibility = System.Windows.Visibility.Visible;
                litf.ShowDialog();
            }
            else
            {
                if (testplace == null)
                    System.Windows.MessageBox.Show(App.Dict.GetValue("MSG_NO_TESTPLACE", ""));
                else
                    System.Windows.MessageBox.Show(App.Dict.GetValue("MSG_NO_TEST1", "") + " " + testplace.nm + " " + App.Dict.GetValue("MSG_NO_TEST2", ""));
            }

        }

        private void BTN_SAVEGRAPH_CLICK(object sender, RoutedEventArgs e)
        {
            
            // Saves the chart image through the chart control's own dialog.
            chartArea.zgc.SaveAs();
                    }

        private void BTN_SETTINGS_CLICK(object sender, RoutedEventArgs e)
        {
            // If a test is loaded, the grids are refreshed after the dialog, since the charts read
            // their colors from settings.
            Preferences_Form sf = new Preferences_Form(29);
            sf.ShowDialog();
            if (tst != null) this.updateGrids();
        }

        private void BTN_XLS_Click(object sender, RoutedEventArgs e)
        {
            
            // Exports only BaseIntGrid, with the report path setting as the start folder.
            string path = (string)Settings.Read("SET_REPORTPATH");
                DBUtil.Helper.exportDatagrid(
                        new System.Windows.Controls.DataGrid[] { this.BaseIntGrid },
                        path,
                        App.Dict.GetValue("LBL_EXCELSAVE", ""),
                        App.Dict.GetValue("LBL_EXCELFILTER", ""));
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            
            // Re-renders the interpretation grid whenever the window is maximised, minimised or
            // restored.
            DBUtil.Helper.renderGrid(BaseIntGrid);
        }

        private void BTN_LAYER_Click(object sender, RoutedEventArgs e)
        {
            IGEData_ViewModel rfmodel = new IGEData_ViewModel(App.prj.GetTestPlace(TestPlaceId));
            IGEData_Form rf = new IGEData_Form();
            rf.DataContext = rfmodel;
            rf.ShowDialog();
        }

        private void mnuDefineCorr_Click(object sender, RoutedEventArgs e)
        {
            // The first field of every BaseIntGrid select list is id, so r1[0] is the layer id.
            // Nothing happens when no row is selected.
            DataRowView r1 = BaseIntGrid.SelectedValue as DataRowView;
            if (r1 != null)
            {
                Layer layer = tst.GetLayerById(Convert.ToInt32(r1[0]));
                // link_testplaces is nullable; .Value requires the test to be linked to a place.
                TPCalcMethods_Form tpmeth = new TPCalcMethods_Form(tst.link_testplaces.Value, layer.soiltypeclass);
                tpmeth.ShowDialog();
            }
        }

        private void BTN_VRTDATA_Click(object sender, RoutedEventArgs e)
        {
            TestPlace tp = App.prj.GetTestPlace(TestPlaceId);
            if (tp != null)
            {
                ImportVirtualData_Form ivd_form = new ImportVirtualData_Form(tp);
                ivd_form.ShowDialog();
                // Refreshes after the import dialog closes, so the imported data shows.
                updateGrids();
            }
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            SplashScreen ssTmp = new SplashScreen("Resources/SplashScreen.png");
            ssTmp.Show(false);

            info_help_Form info_form = new info_help_Form("InputData_Form", 1);
            // The splash closes with no fade before the help dialog opens, so it shows only while
            // the help form is built.
            ssTmp.Close(new TimeSpan(0, 0, 0, 0));
            info_form.ShowDialog();
            info_form = null;
        }
    }
}
