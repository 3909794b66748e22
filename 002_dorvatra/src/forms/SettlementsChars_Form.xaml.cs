/*
 * Builds a per-layer table of characteristics for one test place, shows it in the grid and plots
 * each characteristic against depth. The constructor finds the test and test place from the id,
 * then calls PrepareData. PrepareData builds one row per layer of the test and loads the grid. It
 * then calls LoadReport, which draws the charts from that grid. The skip flag decides whether
 * values are computed with the test place's calculation methods or read from each layer's prepared
 * data.
 */
using dorvatra.common;
using dorvatra.models;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DBUtil;
using System.Data;
using ZedGraph;
using Chart = dorvatra.common.Chart;
using System.Xml.Serialization;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для SettlementsChars_Form.xaml
    /// </summary>
    public partial class SettlementsChars_Form : Window
    {
        /// <summary>
        /// Test whose layers supply the rows; looked up from TestPlaceId in the constructor.
        /// </summary>
        private Test tst;
        private int TestPlaceId { get; set; }
        private ChartArea chartArea;
        /// <summary>
        /// These four are reassigned for every layer in PrepareData, so afterwards they hold only
        /// the last layer's methods.
        /// </summary>
        private CalcMethods Ecm;
        private CalcMethods Phicm;
        private CalcMethods ccm;
        private CalcMethods vcm;
        /// <summary>
        /// When true, E, phi, c and v are read from prepared layer data instead of being computed.
        /// </summary>
        private bool SkipCalc;
        private TestPlace tp;

        public SettlementsChars_Form(int pTestPlaceId, Boolean pSkipCalc, String ttl)
        {
            InitializeComponent();
            Title = ttl;
            TestPlaceId = pTestPlaceId;
            // The chart area must exist before PrepareData runs, because LoadReport clears and
            // fills it.
            chartArea = new ChartArea(zgc);
            // Both lookups must come before PrepareData, which reads tst.layers and tp.
            tst = App.prj.GetTestByTestplace(TestPlaceId);
            tp = App.prj.GetTestPlace(TestPlaceId);
            SkipCalc=pSkipCalc;
            PrepareData();
        }

        private void PrepareData()
        {
            // Column order matters: LoadReport picks columns by index (Depth 0, Gamma 1, E 2, Phi
            // 3, c 4, v 5), and the header array given to LoadDataGrid follows the same order.
            DataView dv = new DataView();
            dv.Table = new DataTable("Data");
            dv.Table.Columns.Add("Depth"    ,typeof(double));
            dv.Table.Columns.Add("Gamma"    ,typeof(double));
            dv.Table.Columns.Add("E"        ,typeof(double));
            dv.Table.Columns.Add("Phi"      ,typeof(double));
            dv.Table.Columns.Add("c"        ,typeof(double));
            dv.Table.Columns.Add("v"        ,typeof(double)); 


            // One row per layer, in list order; a test with no layers gives a table with no rows.
            foreach (Layer lay in tst.layers)
            {
                // Any key missing from the prepared data leaves its value at 0.
                Dictionary<string, double> prepData = lay.PrepareData("");
                double depth = lay.depth;
                double s_e = 0;
                double s_phi = 0;
                double s_c = 0;
                double s_v = 0;
                double s_ga = 0;

                // Gamma is always taken from prepared data, whichever branch runs below.
                if (prepData.ContainsKey("Gamma")) s_ga = prepData["Gamma"];

                if (!SkipCalc)
                {
                    // Each method is chosen by the layer's soil type class, so layers of different
                    // classes can be processed differently.
                    Ecm = tp.GetTPCM(lay.soiltypeclass, (int)CalcNames.emph);
                    Phicm = tp.GetTPCM(lay.soiltypeclass, (int)CalcNames.teta);
                    ccm = tp.GetTPCM(lay.soiltypeclass, (int)CalcNames.cia);
                    vcm = tp.GetTPCM(lay.soiltypeclass, (int)CalcNames.tsa);
                    s_e = lay.ProcessByMethod(Ecm);
                    s_phi = lay.ProcessByMethod(Phicm);
                    s_c = lay.ProcessByMethod(ccm);
                    // Only v is rounded, to two decimals, e.g. 0.3456 becomes 0.35.
                    s_v = Math.Round(lay.ProcessByMethod(vcm),2);
                }
                else
                {
                    if (prepData.ContainsKey("phi")) s_phi = prepData["phi"];
                    if (prepData.ContainsKey("c")) s_c = prepData["c"];
                    if (prepData.ContainsKey("E")) s_e = prepData["E"];
                    if (prepData.ContainsKey("v")) s_v = prepData["v"];
                }

                // Values are in the same order as the columns declared above.
                dv.Table.Rows.Add(new object[] {depth, s_ga, s_e,s_phi,s_c,s_v });
                SYSTEM_Logging.ErrorLog(depth + "|" + s_ga);
            }


        // Headers come from the language dictionary and must stay aligned with the column order.
        Helper.LoadDataGrid(grid, dv, new string[] { App.Dict.GetValue("LBL_DEPTH").ToString(),
                                                     App.Dict.GetValue("LBL_CHR_GAMMA").ToString(), 
                                                     App.Dict.GetValue("LBL_CHR_E").ToString() , 
                                                     App.Dict.GetValue("LBL_CHR_PHI").ToString(), 
                                                     App.Dict.GetValue("LBL_CHR_C").ToString(),
                                                     App.Dict.GetValue("LBL_CHR_V").ToString()});

        Helper.setColumnWidth(grid, 100);
        LoadReport();

        }

        /// <summary>
        /// Clears the chart area, adds one chart for each grid column 1 to 5 with depth as the
        /// vertical axis label and the test's groundwater levels passed to each, then lays out all
        /// charts once they are added.
        /// </summary>
        private void LoadReport()
        {
            chartArea.Clear();
            Chart.LoadChart(chartArea, grid, 1, 0, Chart.getXLabel("Gamma"), App.Dict.GetValue("LBL_DEPTH").ToString(), Chart.getChartTitle("Gamma"), Settings.ReadC("SET_GAMMACOLOR"), tst.GetGwLevels());
            Chart.LoadChart(chartArea, grid, 2, 0, App.Dict.GetValue("LBL_E_X").ToString(), App.Dict.GetValue("LBL_DEPTH").ToString(), App.Dict.GetValue("LBL_E").ToString() , Settings.ReadC("SET_ECOLOR"), tst.GetGwLevels());
            Chart.LoadChart(chartArea, grid, 3, 0, App.Dict.GetValue("LBL_PHI_X").ToString(), App.Dict.GetValue("LBL_DEPTH").ToString(), App.Dict.GetValue("LBL_PHI").ToString(), Settings.ReadC("SET_PHICOLOR"), tst.GetGwLevels());
            Chart.LoadChart(chartArea, grid, 4, 0, App.Dict.GetValue("LBL_C_X").ToString(), App.Dict.GetValue("LBL_DEPTH").ToString(), App.Dict.GetValue("LBL_C").ToString(), Settings.ReadC("SET_CCOLOR"), tst.GetGwLevels());
            Chart.LoadChart(chartArea, grid, 5, 0, App.Dict.GetValue("LBL_V_X").ToString(), App.Dict.GetValue("LBL_DEPTH").ToString(), App.Dict.GetValue("LBL_V").ToString()  , Settings.ReadC("SET_CCOLOR"), tst.GetGwLevels());
            chartArea.SetLayout();
        }

        /// <summary>
        /// Exports the grid's current contents, starting in the report folder from settings.
        /// </summary>
        private void BTN_XLS_Click(object sender, RoutedEventArgs e)
        {
            string ExpFolder = (String)Settings.Read("SET_REPORTPATH");
            Helper.exportDatagrid(new DataGrid[] { grid }, ExpFolder, App.Dict.GetValue("LBL_EXCELSAVE").ToString(), App.Dict.GetValue("LBL_EXCELFILTER").ToString());
        }

        /// <summary>
        /// Opens the ZedGraph control's save dialog for the chart image.
        /// </summary>
        private void BTN_SAVEGRAPH_CLICK(object sender, RoutedEventArgs e)
        {
            chartArea.zgc.SaveAs();
        }
    }
}
