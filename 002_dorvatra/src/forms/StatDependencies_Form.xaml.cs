/*
 * Plots a predictor column against a criterion column as red points and overlays each fitted
 * linear dependency as a line. The predictor values are copied and sorted, and each dependency is
 * evaluated at them. All series then go to Chart.LoadChartStat in one call before the layout is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using dorvatra.models;
using dorvatra.common;
using DBUtil;
using Color = System.Drawing.Color;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для StatDependencies_Form.xaml
    /// </summary>
    public partial class StatDependencies_Form : Window
    {
        private StatVarPredict vp;
        private ChartArea chartArea;
        public StatDependencies_Form(StatVarPredict pvp)
        {
            this.InitializeComponent();
            chartArea = new ChartArea(this.zgc);
            this.vp = pvp;
            this.PrepareData();
        }
        private void PrepareData()
        {
            // Ten line colors; the 11th dependency reuses Blue because the index is taken modulo
            // 10.
            var Legend1_ForChart1 = new Color[] { Color.Blue, Color.BlueViolet, Color.DarkGreen, Color.DarkOrange, Color.DarkRed, Color.DarkViolet, Color.DarkMagenta, Color.DarkGoldenrod, Color.DarkCyan, Color.DarkBlue };
            List<StatGraphData> data = new List<StatGraphData>();

            data.Add(new StatGraphData(vp.predictCol, vp.critCol, Color.Red, vp.varCrit.col.colLtr, "dot", vp.col.colLtr, vp.varCrit.col.colLtr));


            // The sorted copy makes each line run in ascending x order, while vp.predictCol stays
            // unsorted for the point series.
            double[] xCol = new double[vp.predictCol.Length];
            Array.Copy(vp.predictCol, xCol, vp.predictCol.Length);
            Array.Sort(xCol);
            int cntDep = 0;
            foreach (StatLinearDependency sld in vp.dependencies)
            {
                double[] yCol = new double[vp.critCol.Length];
                // The loop is bounded by critCol.Length but indexes xCol, so both columns are
                // expected to have equal length.
                for (int i = 0; i < vp.critCol.Length; i++)
                {
                    yCol[i] = sld.Calculate(xCol[i]);
                }

                // The legend text is the dependency type's dictionary name followed by ", R2 = "
                // and its r2 value.
                data.Add(new StatGraphData(xCol, yCol, Legend1_ForChart1[cntDep % 10], ((object)App.Dict.GetValue(sld.depType.mnemo, "", false)).ToString() + ", R2 = " + sld.r2, "line", vp.col.colLtr, vp.varCrit.col.colLtr));
                cntDep++;
            }
           
            
            chartArea.Clear();
            Chart.LoadChartStat(chartArea,((object)App.Dict.GetValue("MSG_STATGRAPH", "", false)).ToString(), data, false);

            chartArea.SetLayout();
        }
        #region UI Events

        private void BTN_SAVEGRAPH_CLICK(object sender, RoutedEventArgs e)
        {
            chartArea.zgc.SaveAs();
        }
        #endregion
    }
}
