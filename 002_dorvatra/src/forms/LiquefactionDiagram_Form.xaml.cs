/*
 * Shows liquefaction results for one test place as a data grid, depth charts and a soil-type
 * legend. The constructor stores the place and looks up its test through the project. PrepareData
 * then binds the place's output table to the grid, and LoadReport draws the charts from that grid.
 * Each optional chart appears only when its column index in the liquefaction data is set. The
 * legend rows come from a database query on the test's type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

using dorvatra.models;
using dorvatra.common;
using DBUtil;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для LiquefactionDiagram_Form.xaml
    /// </summary>
    public partial class LiquefactionDiagram_Form : Window
    {
        /// <summary>
        /// Test place whose liquefaction data (LF) feeds the grid and every chart.
        /// </summary>
        private TestPlace tp;
        /// <summary>
        /// Test that belongs to the test place; it supplies the id for layer drawing, the
        /// groundwater levels and the test depth.
        /// </summary>
        private Test test;
        private ChartArea chartArea;

        public LiquefactionDiagram_Form(TestPlace ptp, string ttl)
        {
            this.InitializeComponent();
            this.Title = ttl;
            // Needs InitializeComponent first, because zgc exists only after the XAML is loaded.
            chartArea = new ChartArea(this.zgc);

            this.tp = ptp;
            // Must be set before PrepareData, because LoadReport reads test.id and the test's
            // groundwater levels.
            this.test = App.prj.GetTestByTestplace(this.tp.id);

            this.PrepareData();
        }

        private void PrepareData()
        {
            DataView dw = new DataView();
            dw.Table = tp.LF.outDataDT;
            // The grid is filled before LoadReport runs, because the chart calls take this.grid
            // and their column numbers refer to its data.
            DBUtil.Helper.LoadDataGrid(this.grid, dw);

            this.LoadReport();
        }

        private void LoadReport()
        {
            List<double> bounds = new List<double>();
            chartArea.Clear();
            float vs = 3;

            // Отрисовка геолоджик слоев!
            Chart.LoadChartLayers(chartArea, test.id, "v_lithology", "", false, vs, test.GetGwLevels());

            // Each nullable column index below adds its chart only when it has a value, so missing
            // quantities just mean fewer charts. Note that the qc1n and N160cs charts both use the
            // q1n60Lbl axis title.
            if(tp.LF.qc1nNum != null)
                Chart.LoadChart(chartArea, this.grid, tp.LF.qc1nNum.Value, 1, tp.LF.q1n60Lbl, ((object)App.Dict.GetValue("LBL_DEPTH", "", false)).ToString(), "", System.Drawing.Color.Black, test.GetGwLevels(), vs);
            if (tp.LF.N160csNum != null)
                Chart.LoadChart(chartArea, this.grid, tp.LF.N160csNum.Value, 1, tp.LF.q1n60Lbl, ((object)App.Dict.GetValue("LBL_DEPTH", "", false)).ToString(), "", System.Drawing.Color.Black, test.GetGwLevels(), vs);
            if (tp.LF.VsNum != null)
                Chart.LoadChart(chartArea, this.grid, tp.LF.VsNum.Value, 1, ((object)App.Dict.GetValue("LBL_LFVS", "", false)).ToString(), ((object)App.Dict.GetValue("LBL_DEPTH", "", false)).ToString(), "", System.Drawing.Color.Black, test.GetGwLevels(), vs);
            if (tp.LF.PdNum != null)
                Chart.LoadChart(chartArea, this.grid, tp.LF.PdNum.Value, 1, ((object)App.Dict.GetValue("LBL_PD", "", false)).ToString(), ((object)App.Dict.GetValue("LBL_DEPTH", "", false)).ToString(), "", System.Drawing.Color.Black, test.GetGwLevels(), vs);
            // Unlike the other charts, this one is built from the test id and tp.LF.liqData, not
            // from the grid.
            if (tp.LF.PSandLiqNum != null)
                Chart.LoadChartPSandLiq(chartArea, test.id, "v_lithology", "", false, vs, tp.LF.liqData, test.GetGwLevels());
            if (tp.LF.FCNum != null)
                Chart.LoadChart(chartArea, this.grid, tp.LF.FCNum.Value, 1, ((object)App.Dict.GetValue("LBL_FC", "", false)).ToString(), ((object)App.Dict.GetValue("LBL_DEPTH", "", false)).ToString(), "", System.Drawing.Color.Brown, test.GetGwLevels(), vs);
            if (tp.LF.IcNum != null)
                Chart.LoadChart(chartArea, this.grid, tp.LF.IcNum.Value, 1, ((object)App.Dict.GetValue("LBL_IC", "", false)).ToString(), ((object)App.Dict.GetValue("LBL_DEPTH", "", false)).ToString(), "", System.Drawing.Color.BlueViolet, test.GetGwLevels(), vs);
            if (tp.LF.IdNum != null)
                Chart.LoadChart(chartArea, this.grid, tp.LF.IdNum.Value, 1, ((object)App.Dict.GetValue("LBL_ID", "", false)).ToString(), ((object)App.Dict.GetValue("LBL_DEPTH", "", false)).ToString(), "", System.Drawing.Color.DarkCyan, test.GetGwLevels(), vs, 0.0, true);
            // CSR and CRR share one chart with a two-entry legend, so both indices must be set; if
            // either is missing, neither curve is drawn.
            if (tp.LF.crrNum != null && tp.LF.csrNum != null)
            {
                string[] Legend1_ForChart1 = { ((object)App.Dict.GetValue("LGD_CSR", "", false)).ToString(), ((object)App.Dict.GetValue("LGD_CRR", "", false)).ToString() };
                Chart.LoadChartDiagram(chartArea, this.grid, tp.LF.csrNum.Value, tp.LF.crrNum.Value, 1, ((object)App.Dict.GetValue("LBL_CRR_CSR", "", false)).ToString(), ((object)App.Dict.GetValue("LBL_DEPTH", "", false)).ToString(), "", bounds, 0, 0, 0, 0, new System.Drawing.Color[] { System.Drawing.Color.Blue, System.Drawing.Color.Red }, new bool[] { true, true }, test.GetTestDepth(), 0, Legend1_ForChart1, true, true, test.GetGwLevels());

            }
            if (tp.LF.fssNum != null)
                Chart.LoadChart(chartArea, this.grid, tp.LF.fssNum.Value, 1, ((object)App.Dict.GetValue("LBL_LFFS", "", false)).ToString(), ((object)App.Dict.GetValue("LBL_DEPTH", "", false)).ToString(), "", System.Drawing.Color.DarkRed, test.GetGwLevels(), vs, 1, true);

            chartArea.SetLayout();

            //отрисовка легенды по UCS
            LegendCanvas.Children.Clear();
            // step is the legend row height and step2 the column width, both in canvas units; y is
            // the top of the title line.
            double x = 2; double y = 2; double step = 17; double step2 = 300;

            // Row 0 holds the title, so entries start at row 1 and wrap to a new column after row
            // 3.
            int row = 1, col = 0; //(3 rows)

            TextBlock tb;
            tb = new TextBlock();
            tb.SetValue(Canvas.TopProperty, y);
            tb.SetValue(Canvas.LeftProperty, x);
            tb.SetValue(Canvas.ZIndexProperty, 1002);
            tb.Text = ((object)App.Dict.GetValue("RPT_SBTLEGEND", "", false)).ToString();
            LegendCanvas.Children.Add(tb);

            // Rows come ordered by num, and each shortname is prefixed with that number and ". ",
            // then the dictionary name in the current language.
            ResultData rd = App.db.OpenSQLP("select st.color, st.num || '. ' || d.shortname shortname from soiltypes st join dictionary d on st.mnemo = d.mnemo where st.link_testtypes = @p1" +
                                        "       and d.link_languages = @p2 order by st.num", new object[] { this.test.link_testtypes, App.idLng }, false, true);
            foreach (DataRow dr in rd.Data.Rows)
            {
                tb = new TextBlock();
                tb.SetValue(Canvas.TopProperty, y + (step * row) - 1);
                tb.SetValue(Canvas.LeftProperty, x + step2 * col + 15);
                tb.SetValue(Canvas.ZIndexProperty, 1002);
                tb.Text = dr["shortname"].ToString();
                LegendCanvas.Children.Add(tb);


                Rectangle r = new Rectangle();
                r.Width = 12;
                r.Height = 12;

                // For example, the fourth entry has row 1 and col 1, so its square sits at top 2 +
                // 17 = 19 and left 2 + 300 = 302, with its text at top 18 and left 317.
                r.SetValue(Canvas.TopProperty, y + (step * row));
                r.SetValue(Canvas.LeftProperty, x + step2 * col);
                r.SetValue(Canvas.ZIndexProperty, 1002);

                r.RadiusX = 0;
                r.RadiusY = 0;
                r.Stroke = System.Windows.Media.Brushes.Black;


                // The color is stored as four '|'-separated byte values, read as alpha, red, green
                // and blue in that order. Fewer than four parts, or a value outside 0–255, throws
                // from the index or from byte.Parse.
                string rs = dr["color"].ToString();
                r.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(
                    byte.Parse(rs.Split(new char[] { '|' })[0]),
                    byte.Parse(rs.Split(new char[] { '|' })[1]),
                    byte.Parse(rs.Split(new char[] { '|' })[2]),
                    byte.Parse(rs.Split(new char[] { '|' })[3])));

                LegendCanvas.Children.Add(r);

                // After three entries, row returns to 1 and col moves right, giving a legend three
                // rows tall that grows sideways.
                row++;
                if (row > 3)
                {
                    row = 1;
                    col++;
                }
            }

        }

        #region UI Events

        private void BTN_XLS_Click(object sender, RoutedEventArgs e)
        {
            string reportPath = (string)Settings.Read("SET_REPORTPATH");
            DBUtil.Helper.exportDatagrid(new DataGrid[] { this.grid }, reportPath, ((object)App.Dict.GetValue("LBL_EXCELSAVE", "", false)).ToString(),
                                                              ((object)App.Dict.GetValue("LBL_EXCELFILTER", "", false)).ToString());
        }
        private void BTN_SAVEGRAPH_CLICK(object sender, RoutedEventArgs e)
        {
            chartArea.zgc.SaveAs();
        }
        #endregion
    }
}
