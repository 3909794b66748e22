/*
 * Draws one of three charts in a window, and the constructor that is called decides which one:
 * load against displacement from a list of results, LDI against depth, or one node's temperature
 * over time. Each constructor sets up the chart area around zgc and stores the values that its
 * DrawGraph overload needs. It then calls that overload, which clears the area, builds parallel
 * x/y arrays, passes them to a Chart loader and finishes with SetLayout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms.Integration;
using DBUtil;

using dorvatra.common;
using dorvatra.models;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для FeaGraph_Form.xaml
    /// </summary>
    public partial class FeaGraph_Form : Window
    {
        /// <summary>
        /// Final displacement of the curve; set only by the ResultInfo constructor.
        /// </summary>
        double qMax;
        /// <summary>
        /// Time step per FeaData entry; set only by the FeaData constructor.
        /// </summary>
        double qStep;
        /// <summary>
        /// Node whose temperature is plotted, matched against NodeInfo.num.
        /// </summary>
        int? NodeNum;
        ChartArea chartArea;

        public FeaGraph_Form(List<ResultInfo> ListResult, double pqMax)
        {
            InitializeComponent();
            chartArea = new ChartArea(zgc);            
            qMax = pqMax;
            DrawGraph(ListResult);

        }
        public FeaGraph_Form(List<double> ListLDI, List<double> ListDepth)
        {
            InitializeComponent();
            chartArea = new ChartArea(zgc);
            DrawGraph(ListLDI, ListDepth);
        }
        public FeaGraph_Form(List<FeaData> fd, double pqStep, int? pNodeNum)
        {
            InitializeComponent();
            chartArea = new ChartArea(zgc);
            qStep = pqStep;
            NodeNum = pNodeNum;
            DrawGraph(fd);
        }

        /// <summary>
        /// Builds the load–displacement curve starting at the origin, with each result rounded to 3
        /// decimals. If the last unrounded Dis is not qMax, the curve gets one more point at qMax
        /// with the last load, drawn flat. Example: with 3 results, last Dis 0.05 and qMax 0.1, the
        /// arrays hold 5 points: (0,0), the three results, then (0.1, last load). The list must
        /// hold at least one result.
        /// </summary>
        private void DrawGraph(List<ResultInfo> ListResult)
        {
            chartArea.Clear();
            double[] x, y;
            if (ListResult[ListResult.Count-1].Dis != qMax)
            {
                x = new double[ListResult.Count + 2];
                y = new double[ListResult.Count + 2];
            }
            else
            {
                x = new double[ListResult.Count + 1];
                y = new double[ListResult.Count + 1];
            }
            x[0] = 0;
            y[0] = 0;
            for (int i = 0; i < ListResult.Count; i++)
            {
                x[i + 1] = Math.Round(ListResult[i].Dis, 3);
                y[i + 1] = Math.Round(ListResult[i].Load2, 3);
            }
            if (ListResult[ListResult.Count - 1].Dis != qMax)
            {
                x[ListResult.Count + 1] = qMax;
                y[ListResult.Count + 1] = Math.Round(ListResult[ListResult.Count - 1].Load2, 3);
            }

            Chart.LoadDisplacementChart(chartArea, x, y,
                "Перемещение фундамента, м", "Давление под подошвой фундамента, кПа");
            chartArea.SetLayout();

        }
        /// <summary>
        /// Plots each LDI value as its distance below the largest one. For example, LDI {2,5,3}
        /// gives x {3,0,2}. If the two lists differ in length, x and y stay null when they reach
        /// the loader.
        /// </summary>
        private void DrawGraph(List<double> ListLDI, List<double> ListDepth)
        {
            chartArea.Clear();
            double[] x = null;
            double[] y = null;

            if (ListLDI.Count == ListDepth.Count)
            {
                double max = ListLDI.Max();
                x = new double[ListDepth.Count];
                y = new double[ListDepth.Count];
                for (int i = 0; i < ListDepth.Count; i++)
                {
                    x[i] = max - ListLDI[i];
                    y[i] = ListDepth[i];
                }

            }
            Chart.LoadLDIChart(chartArea, x, y, "LDI", "Глубина, м");
            chartArea.SetLayout();

        }
        /// <summary>
        /// The x values are multiples of qStep. With qStep 0.5, entries give 0.5, 1.0, 1.5 and so
        /// on. Every entry's NodeList must contain NodeNum, and that node must have a "temp" value,
        /// because both lookups are dereferenced directly.
        /// </summary>
        private void DrawGraph(List<FeaData> fd)
        {
            chartArea.Clear();
            double[] x, y;
            x = new double[fd.Count];
            y = new double[fd.Count];
            for (int i = 0; i < fd.Count; i++)
            {
                List<NodeInfo> ListNodes = fd[i].NodeList;
                NodeInfo ni = ListNodes.FirstOrDefault<NodeInfo>(n => n.num == NodeNum);
                x[i] = (i + 1) * qStep;
                y[i] = ni.values.FirstOrDefault<ValueInfo>(v => v.Mnemo == "temp").Value;

            }
            Chart.LoadFreezeChart(chartArea, x, y, "Время, сут.", "Температура, С");
            chartArea.SetLayout();
        }
        /// <summary>
        /// Requires the window's DataContext to be a FeaTable_ViewModel, since it is cast without a
        /// check.
        /// </summary>
        private void BTN_XLS_Click(object sender, RoutedEventArgs e)
        {
            ((FeaTable_ViewModel)this.DataContext).ExpExcel();
        }
        private void BTN_SAVEGRAPH_CLICK(object sender, RoutedEventArgs e)
        {
            chartArea.zgc.SaveAs();
        }
    }
    /// <summary>
    /// Holds a name, an id and a checked flag for one surface entry.
    /// </summary>
    public class SurfaceInfo
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public bool Checked { get; set; }
    }
}
