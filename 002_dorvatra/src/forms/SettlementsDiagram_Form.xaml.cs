/*
 * Draws, for a building, one stress diagram per test place marked for settlement. For each such
 * test place it builds a table of depth, szg and szp from the layers' prepared SigmaZG and SigmaZP
 * values. It then loads that table into the single grid and adds a diagram drawn from it. Because
 * the same grid is reloaded for each test place, after the loop it holds only the last one's
 * table, which is what the Excel export saves.
 */
using dorvatra.common;
using dorvatra.models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using DBUtil;
using System.Data;
using System.Drawing;
using ZedGraph;
using Chart = dorvatra.common.Chart;
using System.Xml.Serialization;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для SettlementsDiagram_Form.xaml
    /// </summary>
    public partial class SettlementsDiagram_Form : Window
    {
        private Building bld;
        private ChartArea chartArea;

        public SettlementsDiagram_Form(Building pbld)
        {
            InitializeComponent();
            chartArea = new ChartArea(zgc);
            bld = pbld;
            PrepareData();
        }

        private void PrepareData()
        {
            chartArea.Clear();
            double MaxHc = bld.GetMaxHc();
            // The host is widened by 250 for each diagram, e.g. three test places give 750.
            wfh.Width = bld.TestPlaces.Where(x => x.isForSettlement).Count() * 250;

            foreach (TestPlace tp in bld.TestPlaces.Where(x => x.isForSettlement))
            {
                DataView dv = new DataView();
                dv.Table = new DataTable("Data");
                dv.Table.Columns.Add("Depth", typeof(double));
                dv.Table.Columns.Add("szg", typeof(Double));
                dv.Table.Columns.Add("szp", typeof(Double));

                Test tst = App.prj.GetTestByTestplace(tp.id);
                // Starting row sits at minus the embedment, with szg 0 and no szp.
                dv.Table.Rows.Add(new object[] { -tp.embedment, 0, null });
                // Depth only starts accumulating after the first layer with both stresses nonzero,
                // so that layer is placed at 0, e.g. thicknesses 2, 3, 4 with the first layer
                // valid give rows at 0, 3 and 7.
                Boolean OkFirst = false;
                double Hi = 0;
                foreach (Layer lay in tst.layers)
                {
                    Dictionary<string, double> prepData = lay.PrepareData("");
                    // The check runs before adding the layer's thickness, so the last row may go
                    // past 1.1 × MaxHc, e.g. limit 11, Hi 9, thickness 3 gives a row at 12 before
                    // the next layer stops the loop.
                    if (Hi >= MaxHc * 1.1) break;
                    if (OkFirst) Hi += lay.thickness;
                    double PZP = 0;
                    double SZG = 0;
                    if (prepData.ContainsKey("SigmaZG")) SZG = prepData["SigmaZG"];
                    if (prepData.ContainsKey("SigmaZP")) PZP = prepData["SigmaZP"];
                    // Layers with either stress zero add no row, though their thickness still
                    // counts once accumulation has started.
                    if ((SZG != 0) && (PZP != 0))
                    {
                        OkFirst = true;
                        // SZG is negated so it plots left of zero and SZP to the right; both are
                        // divided by 1000.
                        dv.Table.Rows.Add(new object[] { Hi, -SZG / 1000, PZP / 1000 });
                    }

                }
                
                Helper.LoadDataGrid(grid, dv, new string[] { App.Dict.GetValue("LBL_DEPTH").ToString(), App.Dict.GetValue("LBL_SZG").ToString(), App.Dict.GetValue("LBL_SZP").ToString() });
                Helper.setColumnWidth(grid, 100);
                LoadReport(gw: tst.GetGwLevels(), fl: tp.embedment, h: tp.Hc, hp: tp.Hct, nm: tp.nm, maxh: MaxHc, height: bld.height, p: bld.avgload * 1000);
            }
            chartArea.SetLayout();
        }

        private void LoadReport( List<double> gw = null,  double fl = 0, double h = 0, double hp = 0, string nm = "",  double maxh = 0, double height = 0, double p = 0)
        {
            // Draws grid columns 1 and 2 against column 0, szg in blue and szp in red, together
            // with groundwater levels and the test place's depth values.
            Chart.LoadChartDiagram(chartArea, grid, 1, 2, 0, App.Dict.GetValue("UNT_KPA").ToString(), App.Dict.GetValue("LBL_DEPTH").ToString(), nm, gw,fl,h,hp,height,new System.Drawing.Color[] { System.Drawing.Color.Blue, System.Drawing.Color.Red },new bool[]{true,true},  maxh, p);
        }

        private void BTN_XLS_Click(object sender, RoutedEventArgs e)
        {
            string ExpFolder = (String)Settings.Read("SET_REPORTPATH");
            Helper.exportDatagrid(new DataGrid[] { grid }, ExpFolder, App.Dict.GetValue("LBL_EXCELSAVE").ToString(), App.Dict.GetValue("LBL_EXCELFILTER").ToString());
        }

        private void BTN_SAVEGRAPH_CLICK(object sender, RoutedEventArgs e)
        {
            chartArea.zgc.SaveAs();
        }
    }
}
