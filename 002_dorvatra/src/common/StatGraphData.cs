using System.Drawing;

namespace dorvatra.common
{
    /// <summary>
    /// One series of a statistics chart (Chart.LoadChartStat, LoadChartNormative): the points,
    /// their colour, the legend text, the way they are drawn and the axis captions.
    /// </summary>
    public class StatGraphData
    {
        /// <summary>
        /// X coordinates of the points
        /// </summary>
        public double[] xData { get; set; }
        /// <summary>
        /// Y coordinates of the points
        /// </summary>
        public double[] yData { get; set; }
        /// <summary>
        /// Colour of the line or the points
        /// </summary>
        public Color color { get; set; }
        /// <summary>
        /// Legend text; an empty text keeps the series out of the legend
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// "line" draws a line through the points, "dot" (any case) draws the points only
        /// </summary>
        public string graphType { get; set; }
        /// <summary>
        /// Caption of the X axis
        /// </summary>
        public string xTitle { get; set; }
        /// <summary>
        /// Caption of the Y axis
        /// </summary>
        public string yTitle { get; set; }

        /// <summary>
        /// True when the series is drawn as separate points
        /// </summary>
        public bool isDot
        {
            get { return graphType != null && graphType.ToLowerInvariant() == "dot"; }
        }

        public StatGraphData(double[] pxData, double[] pyData, Color pcolor, string pname, string pgraphType, string pxTitle, string pyTitle)
        {
            xData = pxData;
            yData = pyData;
            color = pcolor;
            name = pname;
            graphType = pgraphType;
            xTitle = pxTitle;
            yTitle = pyTitle;
        }
    }
}
