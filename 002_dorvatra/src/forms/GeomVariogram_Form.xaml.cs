/*
 * Shows a fitted variogram model against the empirical variogram built from the sample entries,
 * with fit statistics for each plotted model. The constructor stores the inputs and calls
 * PrepareData, which builds a Kriging object, takes the empirical lag/variance points from it and
 * draws them once in red. It then draws a 50-point curve for the selected model, or for every
 * model in App.approxyVariogramList when AllVariograms is set, and writes each model's ME, MSE and
 * MSDR to lblStatInfo. GetVariogramParams reads the same empirical arrays, so it only returns
 * non-zero values after PrepareData has filled them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using dorvatra.common;
using dorvatra.models;

namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for GeomVariogram_Form.xaml
    /// </summary>
    public partial class GeomVariogram_Form : Window
    {
        private ApproxyVariogramType inpvt = null;
        private VarSoilType currvst = null;

        private ChartArea chartArea;
        private List<ApproxyEntry> entries;
        private bool AllVariograms;
        private double VariogramInterval, DataStepZ;
        private GeoModelSettings ModelSettings;

        /// <summary>
        /// Number of depth groups passed to Kriging. With a positive DataStepZ it is the z span
        /// divided by the step, rounded up: z from 2 to 9.5 with step 2 gives 7.5 / 2 = 3.75, so 4.
        /// A step of -1 gives 0, and any other value gives 1. A positive step needs entries to be
        /// non-null and non-empty.
        /// </summary>
        public int GetGroupNum()
        {
            int groupNum = 1;
            if (DataStepZ > 0)
            {
                double lenth = entries.Max(x => x.z) - entries.Min(x => x.z);
                groupNum = Convert.ToInt32(Math.Ceiling(lenth / DataStepZ));
            }
            if (DataStepZ == -1)
                groupNum = 0;
            return groupNum;
        }
         
        public GeomVariogram_Form(ApproxyVariogramType pvt, List<ApproxyEntry> pEntries = null, 
                                  bool pAllVariograms = false, double pvariogramInterval = 1, double pdataStepZ = 0,
                                  GeoModelSettings pSettings = null, VarSoilType pvarsoiltype = null)
        {
            InitializeComponent();

            chartArea = new ChartArea(zgc);

            inpvt = pvt;
            currvst = pvarsoiltype;

            // A soil type, when given, overrides pvt with its own variogram type.
            if (currvst != null)
            {
                inpvt = currvst.variogramType;
            }

            DataStepZ = pdataStepZ;
            entries = pEntries;
            AllVariograms = pAllVariograms;

            // A soil type whose MaxIc and MinIc are both -1 is run without model settings.
            if (currvst != null && currvst.MaxIc == -1 && currvst.MinIc == -1)
                ModelSettings = null;
            else
                ModelSettings = pSettings;

            VariogramInterval = pvariogramInterval;

            PrepareData();
        }

        /// <summary>
        /// Estimates come straight from the empirical points: nugget is the smallest variance, sill
        /// is the largest, and range is the largest lag. All three stay 0 when there is no model,
        /// no entries or no points.
        /// </summary>
        public void GetVariogramParams(out double pNugget, out double pSill, out double pRange)
        {
            pNugget = 0;
            pSill = 0;
            pRange = 0;

            if (inpvt != null && entries != null)
            {
                if (yrealCol.Length > 0 && xrealCol.Length > 0)
                {
                    pNugget = yrealCol.Min();
                    pSill = yrealCol.Max();
                    pRange = xrealCol.Max();
                }
            }
        }

        /// <summary>
        /// Empirical lags and variances from Kriging.GetGraphData, and the largest lag, which sets
        /// the horizontal extent of the model curves.
        /// </summary>
        double[] xrealCol, yrealCol;
        double maxH;

        private void PrepareData()
        {
            if (inpvt != null && entries != null)
            {
                Kriging kr = new Kriging(entries, inpvt, GetGroupNum(), ModelSettings);
                kr.Init(true);

                kr.GetGraphData(VariogramInterval, out xrealCol, out yrealCol, out maxH, currvst);

                // The largest empirical lag replaces the maxH value returned by GetGraphData.
                if (xrealCol.Length > 0)
                    maxH = xrealCol.Max();

                // Makes sure the red empirical series is added to the chart only once, even when
                // several models are drawn.
                bool wasPrehost = false;

                List<StatGraphData> Ga = new List<StatGraphData>();

                List<Color> colors = new List<Color> { Color.Blue, Color.BlueViolet, Color.DarkGreen, Color.DarkOrange, Color.DarkRed,
                                                      Color.DarkViolet, Color.DarkMagenta, Color.DarkGoldenrod, Color.DarkCyan, Color.DarkBlue };

                int ic = 0;
                lblStatInfo.Content = "";

                foreach (var variogram in App.approxyVariogramList)
                {
                    if (variogram.Code == inpvt.Code || AllVariograms)
                    {

                        int n = 50;

                        // Copies the selected model's parameters into the shared list entry, so
                        // that every drawn model uses the same a, C0, C1, k and m. This changes
                        // the items in App.approxyVariogramList itself.
                        variogram.a = inpvt.a;
                        variogram.C0 = inpvt.C0;
                        variogram.C1 = inpvt.C1;
                        variogram.k = inpvt.k;
                        variogram.m = inpvt.m;

                        double[] tx = new double[n];
                        double[] ty = new double[n];

                        double rh = 0;
                        // Runs 5% past the farthest lag. For example, maxH = 100 gives step 2.1,
                        // so the last of the 50 points is at 49 × 2.1 = 102.9. With no lags, the
                        // curve covers twice the model's a instead.
                        double step = 1.05 * maxH / n;

                        if (maxH == 0)
                            step = 2 * variogram.a / n;
                        
                        for (int i = 0; i < n; i++)
                        {
                            tx[i] = rh;
                            ty[i] = variogram.GetVal(rh);

                            rh += step;
                        }

                        string errdiff = "";

                        if (xrealCol != null && yrealCol != null)
                            if (xrealCol.Length > 0 && yrealCol.Length > 0)
                            {
                                // ME is the mean residual (empirical minus model). MSE is the mean
                                // squared residual. MSDR is the mean of the squared residual
                                // divided by the squared deviation from the mean variance. Points
                                // that equal the mean are left out of MSDR only, so that the
                                // division is never by zero.
                                double et = yrealCol.Average();
                                double sumSR = 0;
                                int nSR = 0;
                                double sumE = 0;
                                double sum = 0;
                                int n0 = 0;

                                for (int i = 0; i < xrealCol.Length; i++)
                                {
                                    if (Math.Pow(yrealCol[i] - et, 2) != 0.0)
                                    {
                                        sumSR += Math.Pow(yrealCol[i] - variogram.GetVal(xrealCol[i]), 2) / Math.Pow(yrealCol[i] - et, 2);
                                        nSR++;
                                    }
                                    sumE += yrealCol[i] - variogram.GetVal(xrealCol[i]);
                                    sum += Math.Pow(yrealCol[i] - variogram.GetVal(xrealCol[i]), 2);
                                    n0++;
                                }

                                double S_R = 0, normME = 0, RMSE = 0;

                                if (nSR != 0)
                                    S_R = (sumSR / nSR).RoundToMeaning(2);
                               
                                if (n0 != 0)
                                {
                                    normME = (sumE / n0).RoundToMeaning(2);
                                    RMSE = (sum / n0).RoundToMeaning(2);
                                }
                                
                                errdiff = ", ME = " + normME + ", MSE = " + RMSE + ", MSDR = " + S_R + ";";

                                if (!wasPrehost)
                                {
                                    Ga.Add(new StatGraphData(xrealCol, yrealCol, Color.Red, App.Dict.GetValue("GEOM_VAR_REAL", "").ToString(), "Dot", App.Dict.GetValue("GEOM_VAR_H").ToString(), App.Dict.GetValue("GEOM_VAR_VARIANCE").ToString()));
                                    wasPrehost = true;
                                }
                            }

                         
                        // Model curves cycle through the ten colours. The eleventh model reuses
                        // Blue.
                        Ga.Add(new StatGraphData(tx, ty, colors[(ic++) % 10], variogram.Nm, "line", 
                                                 App.Dict.GetValue("GEOM_VAR_H").ToString(), App.Dict.GetValue("GEOM_VAR_VARIANCE").ToString()));

                        // One line per model goes into the label, made of the model name followed
                        // by its statistics.
                        if (lblStatInfo.Content == "")
                            lblStatInfo.Content = variogram.Nm + errdiff;
                        else
                            lblStatInfo.Content += "\n" + variogram.Nm + errdiff;
                    }
                }
                chartArea.Clear();

                Chart.LoadChartStat(chartArea, inpvt.Nm + App.Dict.GetValue("MSG_VARIOGRAM").ToString(), Ga);

                chartArea.SetLayout();
            }
        }

        /// <summary>
        /// Saves the chart through the chart control's own save dialog.
        /// </summary>
        private void BTN_SAVEGRAPH_CLICK(object sender, RoutedEventArgs e)
        {
            chartArea.zgc.SaveAs();
        }
    }
}
