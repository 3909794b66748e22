/*
 * Shows either a bar chart from three data arrays or a set of statistical series, depending on
 * which constructor is used, with the given text as both window and chart title.
 */
using System.Collections.Generic;
using System.Windows;
using dorvatra.common;

namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for StatDispDiagram_Form.xaml
    /// </summary>
    public partial class StatDispDiagram_Form : Window
    {
        private ChartArea chartArea;

        public StatDispDiagram_Form(double[] xData, double[] yData, double[] yData2, string ttl)
        {
            InitializeComponent();

            Title = ttl;

            chartArea = new ChartArea(zgc);
            chartArea.Clear();

            Chart.LoadChartBar(chartArea, ttl, xData, yData, yData2);
        }

        /// <summary>
        /// Draws the ready-made series, then applies the chart layout. The bar constructor skips
        /// the layout step.
        /// </summary>
        public StatDispDiagram_Form(List<StatGraphData> graphData, string ttl)
        {
            InitializeComponent();

            Title = ttl;

            chartArea = new ChartArea(zgc); 
            
            chartArea.Clear();

            Chart.LoadChartStat(chartArea, ttl, graphData);

            chartArea.SetLayout();
        }
    }
}
