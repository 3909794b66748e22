/*
 * Drives a WPF window that plots a Gaussian random-field model of a soil property. A GaussianField
 * object holds the inputs, and the window turns its computed values into ZedGraph curves, bars,
 * text objects, list rows and text boxes. Sliders, radio buttons, text boxes, the property combo
 * box and the test-place checkboxes write into the model's inputs. Each visual element is wrapped
 * in an Output whose lambdas refill a long-lived buffer from values read through a gate. On every
 * WPF render pass BeforeRender rebuilds the invalid outputs of the main chart and of the selected
 * tab only, then redraws the affected charts. Buttons export matrices to text files, open 3D
 * viewers, and copy chart images and tables into shared report data after forcing every tab to
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZedGraph;
using dorvatra.common;
using dorvatra.computing;
using dorvatra.framework;
using dorvatra.models;
using System.Text;
using System.IO;
using System.Windows.Forms.Integration;
using DBUtil;
using static dorvatra.framework.InlineEnumerable;

namespace dorvatra.forms
{
    public partial class GaussianField_Form : Window
    {
        /// <summary>
        /// Largest density value placed on the distribution charts. BeforeRender resets it to
        /// negative infinity when the residuals histogram is invalid, and the density-line and
        /// histogram builders raise it again with Math.Max.
        /// </summary>
        double m_greatestDistributionY;
        /// <summary>
        /// Bar width computed by HistogramRange, which is 12 divided by the bar count. BeforeRender
        /// copies it into the distribution chart's X minor step, so minor tics are spaced one bar
        /// apart.
        /// </summary>
        double m_distributionTicStep;
        /// <summary>
        /// Set by the depth sliders, and by BeforeRender itself when any main-chart output was
        /// rebuilt. It is cleared once the main chart has been invalidated in that render pass.
        /// </summary>
        bool m_shouldInvalidateMainZgc;
        /// <summary>
        /// Cleared whenever TrendLine is rebuilt, so the equation text box is refreshed on the next
        /// render while the Trend tab is shown.
        /// </summary>
        bool m_isTrendTextValid;

        /// <summary>
        /// Each Output wraps one long-lived chart object or control (its buffer) and the lambdas
        /// that refill it. InitOutputs creates them all, and BeforeRender decides which get rebuilt
        /// and when.
        /// </summary>
        Output<LineItem[]> InactiveCloud;
        Output<List<LineItem>> ActiveCloud;
        Output<LineItem> TrendLine;
        Output<LineItem> MeanLine;
        Output<StatisticsBundle> Stats;
        Output<Range> HistogramRange;
        Output<BarItem> ResidualsHistogram;
        Output<LineItem> DistributionDensityLine;
        Output<BarItem> FieldZHistogram;
        Output<DistributionTexts> RedDistributionTexts;
        Output<DistributionTexts> GreenDistributionTexts;
        Output<DistributionTexts> OrangeDistributionTexts;
        Output<BarItem> RandomVectorHistogram;
        Output<LineItem> EmpiricalAutocorrelationCurve;
        Output<LineItem> SofAsymptote;
        Output<LineItem> AutocorrelationCurve;
        Output<TextObj> SofText;
        Output<LineItem> FieldZLine;
        Output<List<BoxObj>> Field2DBoxes;
        Output<TextBox> RandomVectorAsText;
        Output<StatisticsAsShownInListView[]> ErrorMetricsTable;
        Output<LineItem> BartlettCurve;
        Output<LineItem> BartlettCurve_Green;
        Output<EmptyType> ValuesTableFiller;

        /// <summary>
        /// Model that owns every input and computed value. m_threshold1 and m_threshold2 are the
        /// two dashed horizontal depth lines on the main chart that the sliders move.
        /// </summary>
        GaussianField m_gauss;
        LineItem m_threshold1;
        LineItem m_threshold2;

        public GaussianField_Form()
        {
            InitializeComponent();

            // The tree callbacks read the m_gauss field when they run, not when they are created.
            // Checking or unchecking a test place toggles that place's selection in the model.
            m_gauss = new GaussianField(DbToWpfAdapter.FillTreeViewWithCptTestPlaces_CheckBox(tree, id => m_gauss.SetSelection(id, true), id => m_gauss.SetSelection(id, false)));

            // The threshold lines start at depth 0 and at the model's deepest Z, so the whole
            // depth range is selected at first.
            m_threshold1 = CreateHorizontalLine(0);
            zgcMain.GraphPane.CurveList.Add(m_threshold1);

            m_threshold2 = CreateHorizontalLine(m_gauss.DeepestZ);
            zgcMain.GraphPane.CurveList.Add(m_threshold2);

            InitMainZgc();
            InitDistributionZgc();
            InitAutocorrelationZgc();
            Init2DZgc();
            InitRandVecZgc();
            InitBartlettZgc();

            slider1.ValueChanged += slider1_ValueChanged;
            slider2.ValueChanged += slider2_ValueChanged;
            sliderSeed.ValueChanged += (o, e) =>
            {
                var x = Convert.ToInt32(sliderSeed.Value);
                m_gauss.RandomGeneratorSeed.Set(x);
            };
            sliderPerfection.ValueChanged += (o, e) =>
            {
                var x = sliderPerfection.Value;
                m_gauss.PerfectionFactor.Set(x);
            };
            sliderBarsCount.ValueChanged += (o, e) =>
            {
                var x = Convert.ToInt32(sliderBarsCount.Value);
                // The bar-count slider chooses a multiple of 12. For example, slider value 2 gives
                // 24 bars, which HistogramRange turns into a 0.5-wide stride over -6..6.
                m_gauss.HistogramBarsCount.Set(12 * x);
            };

            // InitOutputs must run before FillPropertyComboBox. Setting the combo box's
            // SelectedIndex raises CmbSoilProperty_SelectionChanged, which reads and invalidates
            // the Stats output.
            InitRadioButtons();
            InitTextBoxes();
            InitOutputs();
            // CompositionTarget.Rendering is a static event, so unsubscribing on Closed stops it
            // from calling BeforeRender on this window after it closes.
            CompositionTarget.Rendering += BeforeRender;
            Closed += (o, e) => CompositionTarget.Rendering -= BeforeRender;
            FillPropertyComboBox();
            WindowState = WindowState.Maximized;
            RenderPlan();
            tabCtl.SelectedItem = tabPlan;
        }

        void InitOutputs()
        {
            // One gray point-only curve per test place, created once. The first lambda rewrites
            // each curve's points as (value, depth) pairs from row place of the pivot matrix. The
            // second lambda only toggles each curve's visibility from that place's selection.
            InactiveCloud = Output<LineItem[]>.CachedInSameBuffer(AddInactiveCloudCurvesArray(), (gate, buffer) =>
            {
                // An empty buffer means there are no test places and therefore no curves to fill.
                if (buffer.Length == 0)
                    return;

                var values = gate.Get<double[,]>(m_gauss.PivotValues);
                var depths = gate.Get<double[]>(m_gauss.Depths);
                for (int place = 0; place < m_gauss.AllTestPlaces.Length; ++place)
                {
                    var pts = (PointPairList)buffer[place].Points;
                    pts.Clear();
                    for (int row = 0; row < depths.Length; ++row)
                    {
                        pts.Add(values[place, row], depths[row]);
                    }
                }
            },
            (gate, buffer) =>
            {
                for (int place = 0; place < m_gauss.AllTestPlaces.Length; ++place)
                {
                    buffer[place].IsVisible = m_gauss.IsTestPlaceSelected<LineItem[]>(place, gate);
                }
            });

            // Red point-only lines, one per depth row, each holding one point per test place.
            // Unlike the other outputs, this buffer is rebuilt from scratch, so the old lines are
            // removed from the pane first.
            ActiveCloud = Output<List<LineItem>>.CachedInSameBuffer(new List<LineItem>(), (gate, buffer) =>
            {
                foreach (var oldLine in buffer)
                    zgcMain.GraphPane.CurveList.Remove(oldLine);
                buffer.Clear();

                var values = gate.Get<double[,]>(m_gauss.PivotValues);
                var depths = gate.Get<double[]>(m_gauss.Depths);
                for (int row = 0; row < depths.Length; ++row)
                {
                    var pts = new PointPairList();
                    for (int place = 0; place < m_gauss.AllTestPlaces.Length; ++place)
                    {
                        pts.Add(values[place, row], depths[row]);
                    }

                    var line = new LineItem(null, pts, System.Drawing.Color.Red, SymbolType.Square);
                    buffer.Add(line);
                    line.Line.IsVisible = false;
                    line.Symbol.Size = 2;
                    line.Symbol.Fill = new Fill(System.Drawing.Color.Red);
                    // Each new row line is inserted at the front of the curve list, ahead of the
                    // gray per-place curves added at construction.
                    zgcMain.GraphPane.CurveList.Insert(0, line);
                }
            },
            (gate, buffer) =>
            {
                // Second stage: for every place that is not selected, its point in each row line
                // gets NaN instead of the depth. This way every row line keeps a fixed point count
                // indexed by place.
                var depths = gate.Get<double[]>(m_gauss.Depths);
                for (int place = 0; place < m_gauss.AllTestPlaces.Length; ++place)
                {
                    var selected = m_gauss.IsTestPlaceSelected<List<LineItem>>(place, gate);
                    for (int row = 0; row < depths.Length; ++row)
                    {
                        SetY(buffer[row], place, selected ? depths[row] : double.NaN);
                    }
                }
            },
            (gate, buffer) =>
            {
                // Third stage: only rows from MinDepthIndex to MaxDepthIndex inclusive stay
                // visible. For example, indices 2..5 out of 10 rows show rows 2 to 5 and hide rows
                // 0, 1 and 6 to 9.
                var depthsCount = m_gauss.GetDepthsCount<List<LineItem>>(gate);
                var minIndex = gate.Get<int>(m_gauss.MinDepthIndex);
                var maxIndex = gate.Get<int>(m_gauss.MaxDepthIndex);
                for (int row = 0; row < minIndex; ++row)
                    buffer[row].IsVisible = false;
                for (int row = minIndex; row <= maxIndex; ++row)
                    buffer[row].IsVisible = true;
                for (int row = maxIndex + 1; row < depthsCount; ++row)
                    buffer[row].IsVisible = false;
            });

            // Generated field profile as (value, z) pairs. FieldZ and ZsForField are read as
            // parallel lists indexed by the same i.
            FieldZLine = Output<LineItem>.CachedInSameBuffer(AddFieldZLine(), (gate, buffer) =>
            {
                var pts = (PointPairList)buffer.Points;
                pts.Clear();
                var values = gate.Get<List<double>>(m_gauss.FieldZ);
                var zs = gate.Get<List<double>>(m_gauss.ZsForField);
                for (int i = 0; i < zs.Count; ++i)
                {
                    pts.Add(values[i], zs[i]);
                }
            });

            // Only rows inside the selected depth window are drawn, while the mean line below
            // spans every row. Clearing the flag makes BeforeRender refresh the equation text.
            TrendLine = Output<LineItem>.CachedInSameBuffer(AddTrendLine(), (gate, buffer) =>
            {
                var pts = (PointPairList)buffer.Points;
                pts.Clear();
                var trend = gate.Get<double[]>(m_gauss.TrendValues);
                var depths = gate.Get<double[]>(m_gauss.Depths);
                var minIndex = gate.Get<int>(m_gauss.MinDepthIndex);
                var maxIndex = gate.Get<int>(m_gauss.MaxDepthIndex);
                for (int i = minIndex; i <= maxIndex; ++i)
                {
                    pts.Add(trend[i], depths[i]);
                }
                m_isTrendTextValid = false;
            });

            MeanLine = Output<LineItem>.CachedInSameBuffer(AddMeanLine(), (gate, buffer) =>
            {
                var pts = (PointPairList)buffer.Points;
                pts.Clear();
                var means = gate.Get<double[]>(m_gauss.MeanValues);
                var depths = gate.Get<double[]>(m_gauss.Depths);
                for (int i = 0; i < depths.Length; ++i)
                {
                    pts.Add(means[i], depths[i]);
                }
            });

            // Cv is the coefficient of variation in percent: mean 10 and stdev 2 give 20. A NaN
            // result is shown as "-" by SetValue.
            Stats = Output<StatisticsBundle>.CachedInSameBuffer(AddStatsBundle(), (gate, buffer) =>
            {
                var mean = gate.Get<double>(m_gauss.Mean);
                var stdev = gate.Get<double>(m_gauss.Stdev);
                buffer.Mean.SetValue(mean);
                buffer.Stdev.SetValue(stdev);
                buffer.Cv.SetValue(100.0 * stdev / mean);
                buffer.RSqr.SetValue(gate.Get<double>(m_gauss.RSqr));
                buffer.SofX.SetValue(gate.Get<double>(m_gauss.SofX));
                buffer.SofY.SetValue(gate.Get<double>(m_gauss.SofY));
                buffer.SofZ.SetValue(gate.Get<double>(m_gauss.SofZ));
            });

            // The histogram range is fixed at -6..6 normalized residuals, and the stride divides
            // it into HistogramBarsCount bars (24 bars give 12/24 = 0.5). With no residuals, only
            // the stride is reset to 1, and From and To keep their previous values.
            HistogramRange = Output<Range>.CachedInSameBuffer(new Range(), (gate, buffer) =>
            {
                var residuals = gate.Get<List<double>>(m_gauss.NormalizedResidualsFlatSorted);
                if (residuals.Count == 0)
                {
                    buffer.Stride = 1;
                    return;
                }

                const double rangeFrom = -6;
                const double rangeTo = 6;
                var barsCount = gate.Get<int>(m_gauss.HistogramBarsCount);
                var stride = (rangeTo - rangeFrom) / barsCount;
                // Side result read by BeforeRender as the distribution chart's X minor step.
                m_distributionTicStep = stride;
                buffer.From = rangeFrom;
                buffer.To = rangeTo;
                buffer.Stride = stride;
            });

            // Six interval labels for the normalized residuals. Each label shows the percentage of
            // values in its half-open interval: below -2, between consecutive integers from -2 to
            // 2, and 2 or above.
            RedDistributionTexts = Output<DistributionTexts>.CachedInSameBuffer(AddRedDistributionTexts(), (gate, buffer) =>
            {
                var sorted = gate.Get<List<double>>(m_gauss.NormalizedResidualsFlatSorted);
                ModifyDistributionText(buffer.NegInf_To_Neg2, sorted, double.NegativeInfinity, -2);
                ModifyDistributionText(buffer.Neg2_To_Neg1, sorted, -2, -1);
                ModifyDistributionText(buffer.Neg1_To_Zero, sorted, -1, 0);
                ModifyDistributionText(buffer.Zero_To_Pos1, sorted, 0, 1);
                ModifyDistributionText(buffer.Pos1_To_Pos2, sorted, 1, 2);
                ModifyDistributionText(buffer.Pos2_To_PosInf, sorted, 2, double.PositiveInfinity);
            });

            // The same six interval labels for the residuals after generation, drawn in green
            // below the red ones.
            GreenDistributionTexts = Output<DistributionTexts>.CachedInSameBuffer(AddGreenDistributionTexts(), (gate, buffer) =>
            {
                var sorted = gate.Get<List<double>>(m_gauss.ResidualsFlatSorted_AfterGeneration);
                ModifyDistributionText(buffer.NegInf_To_Neg2, sorted, double.NegativeInfinity, -2);
                ModifyDistributionText(buffer.Neg2_To_Neg1, sorted, -2, -1);
                ModifyDistributionText(buffer.Neg1_To_Zero, sorted, -1, 0);
                ModifyDistributionText(buffer.Zero_To_Pos1, sorted, 0, 1);
                ModifyDistributionText(buffer.Pos1_To_Pos2, sorted, 1, 2);
                ModifyDistributionText(buffer.Pos2_To_PosInf, sorted, 2, double.PositiveInfinity);
            });

            // Orange labels computed from the sorted random vector and drawn on the random-vector
            // chart.
            OrangeDistributionTexts = Output<DistributionTexts>.CachedInSameBuffer(AddOrangeDistributionTexts(), (gate, buffer) =>
            {
                var sorted = gate.Get<List<double>>(m_gauss.RandomVector_Sorted);
                ModifyDistributionText(buffer.NegInf_To_Neg2, sorted, double.NegativeInfinity, -2);
                ModifyDistributionText(buffer.Neg2_To_Neg1, sorted, -2, -1);
                ModifyDistributionText(buffer.Neg1_To_Zero, sorted, -1, 0);
                ModifyDistributionText(buffer.Zero_To_Pos1, sorted, 0, 1);
                ModifyDistributionText(buffer.Pos1_To_Pos2, sorted, 1, 2);
                ModifyDistributionText(buffer.Pos2_To_PosInf, sorted, 2, double.PositiveInfinity);
            });

            // Standard normal density sampled on a fixed grid that does not depend on model
            // inputs, so the gate is not read. The same line object is drawn on both the
            // distribution and random-vector charts.
            DistributionDensityLine = Output<LineItem>.CachedInSameBuffer(AddDistributionLine(), (gateUnused, buffer) =>
            {
                var pts = (PointPairList)buffer.Points;
                pts.Clear();

                const double xFrom = -6;
                const double xTo = 6;
                const double step = 0.0625;
                // 0.0625 is exact in binary, so x reaches 6 exactly and the loop stops there. That
                // gives 192 samples from -6 to 5.9375, and the endpoint 6 is added below, for 193
                // points in all.
                for (var x = xFrom; x < xTo; x += step)
                {
                    var y = MathEx.NormalDistributionDensity(x, 0, 1);
                    pts.Add(x, y);
                    m_greatestDistributionY = Math.Max(m_greatestDistributionY, y);
                }

                var yLast = MathEx.NormalDistributionDensity(xTo, 0, 1);
                pts.Add(xTo, yLast);
                m_greatestDistributionY = Math.Max(m_greatestDistributionY, yLast);
            });

            // Bar heights are density estimates. count divided by the total is the bin's share,
            // and scale = barsCount/12 equals 1/stride, so the plotted value is the share divided
            // by the bar width and can be compared with the normal curve. For example, with 24
            // bars of width 0.5, a bin holding 10 of 100 residuals gets 0.1 * 2 = 0.2.
            ResidualsHistogram = Output<BarItem>.CachedInSameBuffer(AddResidualsHistogram(), (gate, buffer) =>
            {
                var pts = (PointPairList)buffer.Points;
                pts.Clear();
                var sorted = gate.Get<List<double>>(m_gauss.NormalizedResidualsFlatSorted);
                if (sorted.Count == 0)
                    return;

                // Reads HistogramRange through the gate, so this histogram depends on that output
                // as well as on the model values.
                var range = gate.Get<Range>(HistogramRange);
                var barsCount = gate.Get<int>(m_gauss.HistogramBarsCount);
                var scale = barsCount / 12.0;
                var halfStride = range.Stride * 0.5;
                var binFrom = range.From;
                var binTo = range.From + range.Stride;
                // Bins are half-open [binFrom, binTo). Values below -6, or at or above 6, fall
                // into no bar.
                for (int i = 0; i < barsCount; ++i)
                {
                    // The count comes back as a double, so count / sorted.Count is a
                    // floating-point share rather than integer division.
                    var count = CountNumbersInRange_SourceIsSorted(sorted, binFrom, binTo);
                    var y = count / sorted.Count * scale;
                    pts.Add(binFrom + halfStride, y);
                    binFrom += range.Stride;
                    binTo += range.Stride;
                    m_greatestDistributionY = Math.Max(m_greatestDistributionY, y);
                }
            });

            // Same binning as the residuals histogram, applied to the residuals after generation
            // and drawn in green on the same chart.
            FieldZHistogram = Output<BarItem>.CachedInSameBuffer(AddFieldZHistogram(), (gate, buffer) =>
            {
                var pts = (PointPairList)buffer.Points;
                pts.Clear();
                var sorted = gate.Get<List<double>>(m_gauss.ResidualsFlatSorted_AfterGeneration);
                if (sorted.Count == 0)
                    return;

                var range = gate.Get<Range>(HistogramRange);
                var barsCount = gate.Get<int>(m_gauss.HistogramBarsCount);
                var scale = barsCount / 12.0;
                var halfStride = range.Stride * 0.5;
                var binFrom = range.From;
                var binTo = range.From + range.Stride;
                for (int i = 0; i < barsCount; ++i)
                {
                    var count = CountNumbersInRange_SourceIsSorted(sorted, binFrom, binTo);
                    var y = count / sorted.Count * scale;
                    pts.Add(binFrom + halfStride, y);
                    binFrom += range.Stride;
                    binTo += range.Stride;
                    m_greatestDistributionY = Math.Max(m_greatestDistributionY, y);
                }
            });

            // Uses 12 fixed unit-wide bins over -6..6 with scale 1, so each bar's height is simply
            // its share of the random vector. This histogram does not follow HistogramBarsCount.
            RandomVectorHistogram = Output<BarItem>.CachedInSameBuffer(AddRandomVectorHistogram(), (gate, buffer) =>
            {
                var pts = (PointPairList)buffer.Points;
                pts.Clear();
                var sorted = gate.Get<List<double>>(m_gauss.RandomVector_Sorted);
                if (sorted.Count == 0)
                    return;

                const double rangeFrom = -6;
                const int barsCount = 12;
                const double scale = 1;
                const double stride = 1;
                const double halfStride = stride * 0.5;
                var binFrom = rangeFrom;
                var binTo = rangeFrom + stride;
                for (int i = 0; i < barsCount; ++i)
                {
                    var count = CountNumbersInRange_SourceIsSorted(sorted, binFrom, binTo);
                    var y = count / sorted.Count * scale;
                    pts.Add(binFrom + halfStride, y);
                    binFrom += stride;
                    binTo += stride;
                }
            });

            // Vertical dashed line: both points get X = SofZ, while their Y values stay at -2 and
            // 2 as set by AddSofAsymptote.
            SofAsymptote = Output<LineItem>.CachedInSameBuffer(AddSofAsymptote(), (gate, buffer) =>
            {
                var sof = gate.Get<double>(m_gauss.SofZ);
                SetX(buffer, 0, sof);
                SetX(buffer, 1, sof);
            });

            // Lags are measured from the depth at MinDepthIndex: the k-th autocorrelation value is
            // placed at depths[minIndex + k] - depths[minIndex]. For example, depths 0.5, 1.0, 1.5
            // with minIndex 1 give lags 0 and 0.5. The list may hold no more values than there are
            // depths from minIndex onward.
            EmpiricalAutocorrelationCurve = Output<LineItem>.CachedInSameBuffer(AddEmpiricalPearsonSequence(), (gate, buffer) =>
            {
                var minIndex = gate.Get<int>(m_gauss.MinDepthIndex);
                var depths = gate.Get<double[]>(m_gauss.Depths);
                var autocorrelation = gate.Get<List<double>>(m_gauss.EmpiricalAutocorrelation);
                var z0 = depths[minIndex];
                var pts = (PointPairList)buffer.Points;
                pts.Clear();
                var index = minIndex;
                foreach (var r in autocorrelation)
                {
                    var lag = depths[index] - z0;
                    ++index;
                    pts.Add(lag, r);
                }
            });

            // Keeps the 200 lag X values created by AddSnxLine and recomputes only Y as
            // function(lag, SofZ). Changing the correlation function or SofZ therefore reshapes
            // the curve without reallocating its points.
            AutocorrelationCurve = Output<LineItem>.CachedInSameBuffer(AddSnxLine(), (gate, buffer) =>
            {
                var sof = gate.Get<double>(m_gauss.SofZ);
                var pts = buffer.Points;
                var function = gate.Get<CorrelationFunctions.CorrelationFunction1D>(m_gauss.AutocorrelationFunction);
                for (int i = 0; i < pts.Count; ++i)
                {
                    var lag = pts[i].X;
                    SetY(buffer, i, function(lag, sof));
                }
            });

            // Label placed at x = SofZ, at the height 0.8 set in AddSofText, showing two decimals
            // and the metre unit.
            SofText = Output<TextObj>.CachedInSameBuffer(AddSofText(), (gate, buffer) =>
            {
                var sof = gate.Get<double>(m_gauss.SofZ);
                buffer.Text = sof.ToString("F2") + " м";
                buffer.Location.X = sof;
            });

            // Red Bartlett profile on the same lag axis as the empirical autocorrelation, with
            // lags counted from the depth at MinDepthIndex.
            BartlettCurve = Output<LineItem>.CachedInSameBuffer(AddBartlettCurve(System.Drawing.Color.Red), (gate, buffer) =>
            {
                var minIndex = gate.Get<int>(m_gauss.MinDepthIndex);
                var depths = gate.Get<double[]>(m_gauss.Depths);
                var profile = gate.Get<List<double>>(m_gauss.BartlettProfile);
                var z0 = depths[minIndex];
                var pts = (PointPairList)buffer.Points;
                pts.Clear();
                var index = minIndex;
                foreach (var value in profile)
                {
                    var lag = depths[index] - z0;
                    ++index;
                    pts.Add(lag, value);
                }
            });

            // The green profile for the generated field measures lags from the first entry of
            // ZsForField, so its lags start at zero there.
            BartlettCurve_Green = Output<LineItem>.CachedInSameBuffer(AddBartlettCurve(System.Drawing.Color.Green), (gate, buffer) =>
            {
                var zs = gate.Get<List<double>>(m_gauss.ZsForField);
                var profile = gate.Get<List<double>>(m_gauss.BartlettProfileField);
                var z0 = zs[0];
                var pts = (PointPairList)buffer.Points;
                pts.Clear();
                var index = 0;
                foreach (var value in profile)
                {
                    var lag = zs[index] - z0;
                    ++index;
                    pts.Add(lag, value);
                }
            });

            // Pool of colored cells on the 2D chart. Boxes are added when the grid grows and
            // hidden, not removed, when it shrinks, so the pane's object list only grows.
            Field2DBoxes = Output<List<BoxObj>>.CachedInSameBuffer(new List<BoxObj>(), (gate, buffer) =>
            {
                var x0 = gate.Get<double>(m_gauss.XGridStart);
                var y0 = gate.Get<double>(m_gauss.YGridStart);
                var step = gate.Get<double>(m_gauss.HorizontalGridStride);
                var field = gate.Get<WrapperAroundArrayThatInterpretsItAsMatrix>(m_gauss.Field2D);
                var cellsCount = field.RowsCount * field.ColsCount;

                // Grows the pool up to cellsCount. New boxes start with NaN geometry until the
                // loop below positions them.
                for (int i = buffer.Count; i < cellsCount; ++i)
                {
                    var newBox = new BoxObj(double.NaN, double.NaN, double.NaN, double.NaN);
                    newBox.ZOrder = ZOrder.C_BehindChartBorder;
                    zgc2D.GraphPane.GraphObjList.Add(newBox);
                    buffer.Add(newBox);
                }

                for (int i = cellsCount; i < buffer.Count; ++i)
                {
                    buffer[i].IsVisible = false;
                }

                // Cells are laid out row-major in the pool, with the row index mapping to X and
                // the column to Y. A ZedGraph box's Location is its top-left corner extending
                // downward, so Y is the cell's upper edge y0 + step*(col+1). For example, y0 0,
                // step 2 and col 1 span Y 2..4, with Location.Y = 4.
                var boxIndex = 0;
                for (int row = 0; row < field.RowsCount; ++row)
                {
                    for (int col = 0; col < field.ColsCount; ++col)
                    {
                        var box = buffer[boxIndex];
                        ++boxIndex;
                        box.Location.X = x0 + step * row;
                        box.Location.Y = y0 + step * col + step;
                        box.Location.Width = step;
                        box.Location.Height = step;
                        // Border and fill use the same color, so neighboring cells show no outline
                        // between them.
                        var color = ValueToColor(field[row, col]);
                        box.Border.Color = color;
                        box.Fill = new Fill(color);
                        box.IsVisible = true;
                    }
                }
            });

            // The buffer is the txtRandom text box itself. Values are written one per line with
            // two decimals, and an empty vector clears the box.
            RandomVectorAsText = Output<TextBox>.CachedInSameBuffer(txtRandom, (gate, buffer) =>
            {
                var vector = gate.Get<List<double>>(m_gauss.RandomVector);
                if (vector.Count == 0)
                {
                    buffer.Text = "";
                    return;
                }

                var sb = new StringBuilder();
                sb.Append(vector[0].ToString("0.00"));
                for (int i = 1; i < vector.Count; ++i)
                {
                    sb.Append('\n');
                    sb.Append(vector[i].ToString("0.00"));
                }
                buffer.Text = sb.ToString();
            });

            // The rows were created by AddErrorMetricsTable in AllDefinedFunctions order, so
            // buffer index i and function i refer to the same row.
            ErrorMetricsTable = Output<StatisticsAsShownInListView[]>.CachedInSameBuffer(AddErrorMetricsTable(), (gate, buffer) =>
            {
                var errors = gate.Get<Dictionary<ErrorMetrics.ErrorMetricsFunction, double>>(m_gauss.ErrorMetricsZ);
                for (int i = 0; i < ErrorMetrics.AllDefinedFunctions.Count; ++i)
                {
                    var function = ErrorMetrics.AllDefinedFunctions[i];
                    buffer[i].SetValue(errors[function]);
                }
            });

            // This output has no meaningful buffer value; its lambda exists only to rewrite
            // txtTable, with measured values limited to the slider window.
            ValuesTableFiller = Output<EmptyType>.CachedInSameBuffer(default(EmptyType), (gate, ignoreMe) =>
            {
                var minIndex = gate.Get<int>(m_gauss.MinDepthIndex);
                var maxIndex = gate.Get<int>(m_gauss.MaxDepthIndex);
                var depths = gate.Get<double[]>(m_gauss.Depths);
                var zs = gate.Get<List<double>>(m_gauss.ZsForField);
                var means = gate.Get<double[]>(m_gauss.MeanValues);
                var fieldValues = gate.Get<List<double>>(m_gauss.FieldZ);
                FillTable(txtTable, depths, means, minIndex, maxIndex, zs, fieldValues, m_propertyUnitName);
            });
        }

        /// <summary>
        /// Runs before each WPF frame. The main chart's outputs are checked on every frame,
        /// whatever tab is selected. Everything else is refreshed only for the selected tab, so
        /// other tabs stay stale until shown or until ForceRenderAllPages visits them.
        /// </summary>
        void BeforeRender(object sender, EventArgs e)
        {
            // Combines the PrecacheIfInvalidated results for the five main-chart outputs. OR-ing
            // into the field keeps any pending request from the depth sliders.
            m_shouldInvalidateMainZgc |= InlineEnumerable.Any_NonShortCircuit<IOutput>(InactiveCloud, ActiveCloud, TrendLine, MeanLine, FieldZLine, PrecacheIfInvalidated);
            if (m_shouldInvalidateMainZgc)
            {
                // The Y range is reset to 0..DeepestZ each time. With the reversed Y axis from
                // InitMainZgc, depth grows downward.
                zgcMain.GraphPane.YAxis.Scale.Min = 0;
                zgcMain.GraphPane.YAxis.Scale.Max = m_gauss.DeepestZ;
                zgcMain.Invalidate();
            }
            m_shouldInvalidateMainZgc = false;

            // Case numbers follow the tab order. Tabs with no case here need no per-frame work.
            switch (tabCtl.SelectedIndex)
            {
                case 0: // Тренд
                    {
                        if (PrecacheIfInvalidated(Stats))
                        {
                            InvalidateListViewItems(lvStats);
                        }

                        // The trend text comes from a static string on GaussianField rather than
                        // from an output, so the m_isTrendTextValid flag controls when it is
                        // refreshed. Replacing "+ -" with "- " turns "a + -b" into "a - b".
                        if (!m_isTrendTextValid)
                        {
                            var t = GaussianField.s_TrendEquation_Hack;
                            if (t.Contains("не\u00a0число"))
                                t = "undefined";
                            else
                                t = t.Replace("+ -", "- ");
                            txtTrendOut.Text = t;
                            m_isTrendTextValid = true;
                        }
                    }
                    break;
                case 1: // Распределение
                    {
                        // Reset before rebuilding, so the running maximum collected by the
                        // histogram lambdas reflects only the new bars.
                        if (!ResidualsHistogram.IsValid)
                            m_greatestDistributionY = Double.NegativeInfinity;

                        bool needGraphUpdate = InlineEnumerable.Any_NonShortCircuit<IOutput>(ResidualsHistogram, DistributionDensityLine, FieldZHistogram, RedDistributionTexts, GreenDistributionTexts, PrecacheIfInvalidated);

                        if (needGraphUpdate)
                        {
                            // The minor step follows the bar width from HistogramRange, and
                            // AxisChange recalculates the axis layout before the repaint.
                            zgcDistribution.GraphPane.XAxis.Scale.MinorStep = m_distributionTicStep;
                            zgcDistribution.AxisChange();
                            zgcDistribution.Invalidate();
                        }
                    }
                    break;
                case 2: // Корреляции
                    {
                        bool needGraphUpdate = InlineEnumerable.Any_NonShortCircuit<IOutput>(EmpiricalAutocorrelationCurve, SofAsymptote, AutocorrelationCurve, SofText, PrecacheIfInvalidated);

                        if (needGraphUpdate)
                        {
                            zgcAutocorrelation.Invalidate();
                        }
                    }
                    break;
                case 5: // 2д раскраска
                    {
                        // The axis layout below is recomputed only when the cells were rebuilt.
                        if (!PrecacheIfInvalidated(Field2DBoxes))
                            break;
                        var xcell0 = m_gauss.XGridStart.ProvideToAnonymousRequester();
                        var ycell0 = m_gauss.YGridStart.ProvideToAnonymousRequester();
                        var xcount = m_gauss.HorizontalGridStridesCountX.ProvideToAnonymousRequester(); //X
                        var ycount = m_gauss.HorizontalGridStridesCountY.ProvideToAnonymousRequester(); //Y
                        var step = m_gauss.HorizontalGridStride.ProvideToAnonymousRequester();

                        // Grid extents: the last cell edge is start + count*step, and half a step
                        // of padding is added on each side. The Y range is centered on the grid's
                        // middle and sized by MakeSquared, so cells appear square.
                        var xlast = xcount * step + xcell0;
                        var ylast = ycount * step + ycell0;
                        var padding = 0.5 * step;
                        var ymid = MathEx.Lerp(ycell0, ylast, 0.5);

                        var p = zgc2D.GraphPane;

                        MakeSquared(p, xcell0 - padding, xlast + padding, ymid);

                        p.XAxis.Scale.MajorStep = step;
                        p.YAxis.Scale.MajorStep = step;
                        p.XAxis.Scale.MinorStep = padding;
                        p.YAxis.Scale.MinorStep = padding;
                        // BaseTic aligns major tics with the cell edges starting at the grid
                        // origin. The half-step minor step puts minor tics at cell centers as well
                        // as at edges.
                        p.XAxis.Scale.BaseTic = xcell0;
                        p.YAxis.Scale.BaseTic = ycell0;

                        zgc2D.AxisChange();
                        zgc2D.Invalidate();
                    }
                    break;
                case 6: // Таблица
                    {
                        // The return value is ignored because the table text box needs no chart
                        // redraw.
                        PrecacheIfInvalidated(ValuesTableFiller);
                    }
                    break;
                case 7: // Вар. №2
                    {
                        // DistributionDensityLine is listed here too because the same curve is
                        // drawn on this chart.
                        bool needGraphUpdate = InlineEnumerable.Any_NonShortCircuit<IOutput>(DistributionDensityLine, RandomVectorHistogram, OrangeDistributionTexts, RandomVectorAsText, PrecacheIfInvalidated);

                        if (needGraphUpdate)
                        {
                            zgcRandomVector.AxisChange();
                            zgcRandomVector.Invalidate();
                        }
                    }
                    break;
                case 8: // Сравнение методов
                    {
                        if (!PrecacheIfInvalidated(ErrorMetricsTable))
                            break;

                        // Uses the same row-reassignment refresh as the statistics list.
                        InvalidateListViewItems(lvErrorMetrics);
                    }
                    break;
                case 10: // Критерий Бартлетта
                    {
                        bool needGraphUpdate = InlineEnumerable.Any_NonShortCircuit<IOutput>(BartlettCurve, BartlettCurve_Green, PrecacheIfInvalidated);
                        if (needGraphUpdate)
                        {
                            zgcBartlett.Invalidate();
                        }
                    }
                    break;
            }
        }



        // Утилитарные

        static bool PrecacheIfInvalidated(IOutput output)
        {
            // Rebuilds an output only when it is invalid, and reports whether it did. Callers use
            // the result to decide whether a chart needs AxisChange or Invalidate.
            if (!output.IsValid)
            {
                output.ForcePrecaching();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The text starts as null; ModifyDistributionText fills it in once the matching output is
        /// computed. The border is hidden so only the colored text shows. The green and orange
        /// variants below differ only in font color.
        /// </summary>
        static TextObj AddRedTextObj(double x, double y, GraphPane pane)
        {
            var obj = new TextObj(null, x, y);
            pane.GraphObjList.Add(obj);
            obj.FontSpec.FontColor = System.Drawing.Color.Crimson;
            obj.FontSpec.Border.IsVisible = false;
            return obj;
        }

        static TextObj AddGreenTextObj(double x, double y, GraphPane pane)
        {
            var obj = new TextObj(null, x, y);
            pane.GraphObjList.Add(obj);
            obj.FontSpec.FontColor = System.Drawing.Color.Green;
            obj.FontSpec.Border.IsVisible = false;
            return obj;
        }

        static TextObj AddOrangeTextObj(double x, double y, GraphPane pane)
        {
            var obj = new TextObj(null, x, y);
            pane.GraphObjList.Add(obj);
            obj.FontSpec.FontColor = System.Drawing.Color.DarkOrange;
            obj.FontSpec.Border.IsVisible = false;
            return obj;
        }

        /// <summary>
        /// Black label with fixed text, used for the reference percentages on the distribution
        /// charts.
        /// </summary>
        static TextObj AddBlackTextObj(string text, double x, double y, GraphPane pane)
        {
            var obj = new TextObj(text, x, y);
            pane.GraphObjList.Add(obj);
            obj.FontSpec.Border.IsVisible = false;
            return obj;
        }

        /// <summary>
        /// SetX and SetY replace the PointPair at the given index with a new one that keeps the
        /// other coordinate. Points must be a PointPairList, or the cast throws.
        /// </summary>
        static void SetX(LineItem line, int index, double x)
        {
            var p = (PointPairList)line.Points;
            var t = p[index];
            p[index] = new PointPair(x, t.Y);
        }

        static void SetY(LineItem line, int index, double y)
        {
            var p = (PointPairList)line.Points;
            var t = p[index];
            p[index] = new PointPair(t.X, y);
        }
        
        /// <summary>
        /// Default black square-symbol curve with an empty point list, which each Add helper then
        /// restyles.
        /// </summary>
        static LineItem CreateDefaultCurve()
        {
            return new LineItem(null, new PointPairList(), System.Drawing.Color.Black, SymbolType.Square);
        }

        /// <summary>
        /// Two-point dashed line (15 on, 10 off) spanning X -100..100 at a constant y.
        /// RescaleMainZgcToFitSamples later moves its ends outside the visible X range.
        /// </summary>
        static LineItem CreateHorizontalLine(double y)
        {
            var line = new LineItem(null, new double[] { -100, 100 }, new double[] { y, y }, System.Drawing.Color.Black, SymbolType.None);
            line.Symbol.IsVisible = false;
            line.Line.Style = System.Drawing.Drawing2D.DashStyle.Custom;
            line.Line.DashOn = 15;
            line.Line.DashOff = 10;
            return line;
        }


        /// <summary>
        /// Unit of the selected soil property. It is updated on combo-box selection and used in the
        /// table header, the statistics dimensions and the report.
        /// </summary>
        string m_propertyUnitName = "МПа";

        static void InvalidateListViewItems(ListView lv)
        {
            // Самый уебанский способ перерисовывать lvStats, без этого при Stats.ForcePrecaching() ListView выходит никакущий
            // Работает только при вызове из BeforeRender/OnRender, при вызове из Loaded просто не перерисовывается
            for (int i = 0; i < lv.Items.Count; ++i)
            {
                var x = lv.Items[i];
                lv.Items[i] = null;
                lv.Items[i] = x;
            }
        }

        /// <summary>
        /// Row object bound to a ListView. Value reads "-" until SetValue is called, and Dimension
        /// stays writable so a unit change can be applied to existing rows.
        /// </summary>
        class StatisticsAsShownInListView
        {
            public string Name { get; private set; }
            public string Value { get; private set; }
            public string Dimension { get; set; }

            const string notAvailableString = "-";

            public StatisticsAsShownInListView(string name, string dimension)
            {
                Name = name;
                Value = notAvailableString;
                Dimension = dimension;
            }

            public void SetValue(double x)
            {
                Value = Format(x);
            }

            /// <summary>
            /// NaN is shown as "-"; any other value is shown with two decimals.
            /// </summary>
            string Format(double x)
            {
                if (double.IsNaN(x))
                {
                    return notAvailableString;
                }
                else
                {
                    return x.ToString("F2");
                }
            }
        }

        /// <summary>
        /// Statistics rows for the Trend tab, created and added to lvStats by AddStatsBundle in the
        /// order declared here.
        /// </summary>
        class StatisticsBundle
        {
            public StatisticsAsShownInListView Mean;
            public StatisticsAsShownInListView Stdev;
            public StatisticsAsShownInListView Cv;
            public StatisticsAsShownInListView RSqr;

            public StatisticsAsShownInListView SofX;
            public StatisticsAsShownInListView SofY;
            public StatisticsAsShownInListView SofZ;
        }

        /// <summary>
        /// Histogram bin layout produced by HistogramRange: bins start at From and are Stride wide,
        /// and To marks the upper end.
        /// </summary>
        class Range
        {
            public double From;
            public double To;
            public double Stride;
        }

        /// <summary>
        /// Counts values in the half-open interval [minValue, maxValue) by scanning from the start.
        /// Values below minValue are skipped, and the first value at or above maxValue ends the
        /// scan, which gives the right count only for ascending input. For example, {-1.5, -0.2,
        /// 0.3, 1.0} with [0, 1) counts 0.3 and stops at 1.0, giving 1. An empty list gives 0.
        /// </summary>
        static double CountNumbersInRange_SourceIsSorted(IReadOnlyList<double> source, double minValue, double maxValue)
        {
            var i = 0;
            var result = 0.0;
            while (i < source.Count)
            {
                var x = source[i++];

                if (x < minValue)
                {
                    continue;
                }

                if (x >= maxValue)
                {
                    break;
                }

                result++;
            }

            return result;
        }

        /// <summary>
        /// Sets X to [xMin, xMax] and derives a Y range with the same data units per pixel from the
        /// current chart rectangle, centered on yMid. For example, a 400 by 200 pixel chart with X
        /// 0..10 gives dy = 5 and Y 2.5..7.5 when yMid is 5. The rectangle is the one from the
        /// pane's last layout.
        /// </summary>
        private static void MakeSquared(GraphPane p, double xMin, double xMax, double yMid)
        {
            var chartRect = p.Chart.Rect;
            float aspectRatio = chartRect.Height / chartRect.Width;

            p.XAxis.Scale.Min = xMin;
            p.XAxis.Scale.Max = xMax;

            var dx = xMax - xMin;
            var dy = dx * aspectRatio;
            var yMin = yMid - 0.5 * dy;

            p.YAxis.Scale.Min = yMin;
            p.YAxis.Scale.Max = dy + yMin;
        }

        /// <summary>
        /// Maps a cell value to a color, with negative values shown blue. For non-negative x the
        /// second branch runs, with t1 = x / 30 after clamping: 0 is pure green, 15 gives red and
        /// green at half strength, and 30 or more is pure red. The same function is passed to the
        /// 3D forms for coloring.
        /// </summary>
        static System.Drawing.Color ValueToColor(double x)
        {
            if (x < 0)
            {
                return System.Drawing.Color.Blue;
            }
            const double increment = 30.0;

            x = MathEx.Clamp(x, -30.0, 30.0);

            double red;
            double green;
            double blue;
            if (x - -30.0 < increment)
            {
                var t0 = (x - -30.0) / increment;
                red = 0;
                blue = 1 - t0;
                green = t0;
            }
            else
            {
                var t1 = (x - increment - -30.0) / increment;
                red = t1;
                green = 1 - t1;
                blue = 0;
            }

            const double maxNormalized = 1;
            var scale = 1 / maxNormalized;

            var byteRed = NormalValueToByte(red * scale);
            var byteGreen = NormalValueToByte(green * scale);
            var byteBlue = NormalValueToByte(blue * scale);

            return System.Drawing.Color.FromArgb(byteRed, byteGreen, byteBlue);
        }

        /// <summary>
        /// Converts a 0..1 component to 0..255. Convert.ToByte rounds to the nearest integer, with
        /// halves going to even, and throws for results outside the byte range.
        /// </summary>
        static int NormalValueToByte(double x)
        {
            if (double.IsNaN(x)) // Ужасный хак для отображения клеток с NaN значениями
            {
                return 0;
            }

            return Convert.ToByte(x * 255);
        }
    
        /// <summary>
        /// Writes a three-column fixed-width table. Each row is a depth from either the measured
        /// subset (indices min..max) or the generated list, sorted ascending. Beside it are the
        /// measured and generated values at that depth, or "-" where that source has no such depth.
        /// </summary>
        static void FillTable(System.Windows.Controls.TextBox box, IReadOnlyList<double> measuredZs, IReadOnlyList<double> measuredVals, int measuredMinZIndex, int measuredMaxZIndex, IReadOnlyList<double> generatedZs, IReadOnlyList<double> generatedVals, string units)
        {
            // Take(1 + max - min) keeps indices min..max inclusive; for example, min 2 and max 5
            // keep four depths.
            var subset = measuredZs.Skip(measuredMinZIndex).Take(1 + measuredMaxZIndex - measuredMinZIndex);
            var union = subset.Union(generatedZs).Distinct().OrderBy(x => x).ToArray();

            var sb = new StringBuilder();
            AppendAdjustedText(sb, "Глубина, м", 24);
            AppendAdjustedText(sb, $"Измерено, {units}", 24);
            AppendAdjustedText(sb, $"Сгенеририровано, {units}", 24);
            sb.AppendLine();

            // Two cursors walk the measured and generated lists in step with the sorted union. A
            // cursor advances only when its next depth equals the current union depth, so both
            // lists must be ascending for every value to land in its row. For example, measured
            // 1.0, 1.5, 2.0 and generated 1.0, 2.0 give rows 1.0 (both), 1.5 (measured only) and
            // 2.0 (both).
            var measuredRowsWritten = measuredMinZIndex;
            var generatedRowsWritten = 0;

            foreach (var tupledZ in union)
            {
                var z = (double)tupledZ;
                // Depths are compared by their 64-bit patterns, which means exact equality of the
                // stored values with no tolerance.
                var t = BitConverter.DoubleToInt64Bits(z);
                var measuredVal = double.NaN;
                var generatedVal = double.NaN;

                if (measuredRowsWritten <= measuredMaxZIndex)
                {
                    if (BitConverter.DoubleToInt64Bits(measuredZs[measuredRowsWritten]) == t)
                    {
                        measuredVal = measuredVals[measuredRowsWritten];
                        ++measuredRowsWritten;
                    }
                }

                if (generatedRowsWritten < generatedZs.Count)
                {
                    if (BitConverter.DoubleToInt64Bits(generatedZs[generatedRowsWritten]) == t)
                    {
                        generatedVal = generatedVals[generatedRowsWritten];
                        ++generatedRowsWritten;
                    }
                }

                AppendAdjustedDouble(sb, z, 24);
                AppendAdjustedDouble(sb, measuredVal, 24);
                AppendAdjustedDouble(sb, generatedVal, 24);
                sb.AppendLine();
            }

            var text = sb.ToString();
            box.Text = text;
        }

        /// <summary>
        /// Right-aligns text in a column of the given width by prefixing spaces. Text longer than
        /// the width is appended in full and shifts the later columns.
        /// </summary>
        static void AppendAdjustedText(StringBuilder sb, string text, int chars)
        {
            var alignRight = Math.Max(0, chars - text.Length);
            sb.Append(' ', alignRight);
            sb.Append(text);
        }

        /// <summary>
        /// NaN is written as "-"; other values get up to four decimals without trailing zeros, so
        /// 2.5 stays "2.5".
        /// </summary>
        static void AppendAdjustedDouble(StringBuilder sb, double x, int chars)
        {
            var text = double.IsNaN(x) ? "-" : x.ToString("0.####");
            AppendAdjustedText(sb, text, chars);
        }



        // Компоненты окна

        void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }


        // Обработчики нажатий
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // The splash screen covers the help window's construction and is closed just before
            // the modal dialog opens.
            string imagepath = "Resources/SplashScreen.png";
            SplashScreen sp = new SplashScreen(imagepath);
            sp.Show(false);
            var hf = new info_help_Form("GaussianField_Form", 1);
            sp.Close(TimeSpan.Zero);
            hf.ShowDialog();
            hf = null;
        }

        /// <summary>
        /// Draws the project plan on cnvPlan with every test place, object and section checked. Any
        /// exception leaves the plan as it is without reaching the caller.
        /// </summary>
        void RenderPlan()
        {
            try
            {
                var gmvm = new GeoModel_ViewModel(cnvPlan, null);
                foreach (var TestPlaceInfo in gmvm.TestPlaces)
                    TestPlaceInfo.Checked = true;
                foreach (var BuildingInfo in gmvm.Objects)
                    BuildingInfo.Checked = true;
                foreach (var SectionInfo in gmvm.Sections)
                    SectionInfo.Checked = true;
                gmvm.DrawPlan(null, 0, 0);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lists parameter types followed by characteristic types, storing each source object in
        /// the item's Tag. The item whose nm is "qc" becomes the default. The handler is attached
        /// before SelectedIndex is set, so the default selection configures the model.
        /// </summary>
        void FillPropertyComboBox()
        {
            var defaultIndex = -1;
            var allProperties = App.ParamtypeList.geomItems.Concat<IGeoModelSrcData>(App.ChartypeList.geomItems);
            foreach (var property in allProperties)
            {
                var item = new ComboBoxItem();
                int index = cmbSoilProperty.Items.Add(item);
                item.Content = property.Name;
                item.Tag = property;
                if (property.nm == "qc")
                    defaultIndex = index;
            }

            cmbSoilProperty.SelectionChanged += CmbSoilProperty_SelectionChanged;
            cmbSoilProperty.SelectedIndex = defaultIndex;
        }

        /// <summary>
        /// Pushes the chosen property into the model. Parameter types, and the source with id 55
        /// under the mnemonic "Ic", are selected by mnemonic; others are selected by characteristic
        /// id. It then updates the unit on the X axis and in the statistics rows and rescales the
        /// main chart.
        /// </summary>
        private void CmbSoilProperty_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string imagepath = "Resources/SplashScreen.png";
            SplashScreen sp = new SplashScreen(imagepath);
            sp.Show(false); // Мы знаем что лагать мы будем потом, открыли и закрыли - все довольны и мы не должны ждать
            var selected = (ComboBoxItem)cmbSoilProperty.SelectedItem;
            var f = (IGeoModelSrcData)selected.Tag;

            m_propertyUnitName = f.unitsName;

            if (f is Paramtype || f.id == 55) // Да, ужас
            {
                m_gauss.FieldParameterMnemonics.Set(f.id == 55 ? "Ic" : f.nm);
                m_gauss.FieldPropertyIsParameter.Set(true);
            }
            else
            {
                m_gauss.FieldCharId.Set(f.id);
                m_gauss.FieldPropertyIsParameter.Set(false);
            }

            zgcMain.GraphPane.XAxis.Title.Text = f.Name + ", " + f.unitsName;

            // The units are written into the existing rows of the Stats buffer, and the output is
            // invalidated so BeforeRender refreshes the list.
            var x = Stats.ProvideToAnonymousRequester();
            x.Mean.Dimension = f.unitsName;
            x.Stdev.Dimension = f.unitsName;
            Stats.Invalidate();

            RescaleMainZgcToFitSamples();

            sp.Close(TimeSpan.Zero);
        }

        /// <summary>
        /// Fits the main chart's X range to the non-NaN values of the pivot matrix, reaching past
        /// min and max through the Lerp parameters -0.1 and 1.1. When min equals max, the range is
        /// widened by 5 on each side instead.
        /// </summary>
        void RescaleMainZgcToFitSamples()
        {
            var m = m_gauss.PivotValues.ProvideToAnonymousRequester();
            double min, max;
            FindMinMax_IgnoreNans(m, out min, out max);
            var x0 = MathEx.Lerp(min, max, -0.1);
            var xn = MathEx.Lerp(min, max, 1.1);
            if (x0 == xn)
            {
                x0 -= 5;
                xn += 5;
            }

            zgcMain.GraphPane.XAxis.Scale.Min = x0;
            zgcMain.GraphPane.XAxis.Scale.Max = xn;
            zgcMain.AxisChange(); // Не меняет Max и Min, но оставляет выбранный диапазон

            // The threshold lines reach 100 units past the axis range on both sides, so their ends
            // stay outside the visible area.
            var x0_1 = x0 - 100;
            var xn_1 = xn + 100;
            SetX(m_threshold1, 0, x0_1);
            SetX(m_threshold1, 1, xn_1);
            SetX(m_threshold2, 0, x0_1);
            SetX(m_threshold2, 1, xn_1);
            zgcMain.Invalidate();
        }

        /// <summary>
        /// Scans every cell and ignores NaN. If all cells are NaN or the matrix is empty, min stays
        /// positive infinity and max negative infinity.
        /// </summary>
        static void FindMinMax_IgnoreNans(double[,] matrix, out double min, out double max)
        {
            min = Double.PositiveInfinity;
            max = Double.NegativeInfinity;
            int rows = matrix.GetLength(0);
            int cols = matrix.GetLength(1);
            for (int row = 0; row < rows; ++row)
            {
                for (int col = 0; col < cols; ++col)
                {
                    var x = matrix[row, col];
                    if (!double.IsNaN(x))
                    {
                        if (x < min)
                            min = x;
                        if (x > max)
                            max = x;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the theoretical autocorrelation curve with 200 lags starting at 0 in steps of
        /// DeepestZ/200, so the last lag is 199/200 of DeepestZ. Y starts as NaN, and
        /// AutocorrelationCurve later fills it for these fixed X values. For example, DeepestZ 20
        /// gives lags 0, 0.1, ..., 19.9.
        /// </summary>
        LineItem AddSnxLine()
        {
            var line = CreateDefaultCurve();
            zgcAutocorrelation.GraphPane.CurveList.Add(line);
            var ggg = m_gauss.DeepestZ / 200;
            var pts = (PointPairList)line.Points;
            for (int i = 0; i < 200; ++i)
            {
                var z = i * ggg;
                pts.Add(z, Double.NaN);
            }
            line.Color = System.Drawing.Color.Red;
            line.Line.IsAntiAlias = true;
            line.Line.Width = 2f;
            line.Symbol.IsVisible = false;
            return line;
        }

        /// <summary>
        /// Empty label at height 0.8 on the autocorrelation chart; SofText sets its text and X
        /// position.
        /// </summary>
        TextObj AddSofText()
        {
            var obj = new TextObj();
            obj.Location.Y = 0.8;
            zgcAutocorrelation.GraphPane.GraphObjList.Add(obj);
            return obj;
        }

        LineItem AddBartlettCurve(System.Drawing.Color color)
        {
            var line = CreateDefaultCurve();
            zgcBartlett.GraphPane.CurveList.Add(line);
            line.Color = color;
            line.Line.IsAntiAlias = true;
            line.Line.Width = 2f;
            line.Symbol.IsVisible = false;
            return line;
        }

        LineItem AddFieldZLine()
        {
            var line = CreateDefaultCurve();
            zgcMain.GraphPane.CurveList.Add(line);
            line.Color = System.Drawing.Color.Green;
            line.Symbol.Type = SymbolType.Diamond;
            line.Symbol.Size = 2;
            line.Line.IsAntiAlias = true;
            return line;
        }

        /// <summary>
        /// One curve per test place, indexed like AllTestPlaces and the first index of PivotValues,
        /// and added to the main pane at construction.
        /// </summary>
        LineItem[] AddInactiveCloudCurvesArray()
        {
            var a = new LineItem[m_gauss.AllTestPlaces.Length];
            for (var i = 0; i < a.Length; ++i)
            {
                var line = CreateDefaultCurve();
                a[i] = line;

                line.Color = System.Drawing.Color.Gray;
                line.Symbol.Fill = new Fill(line.Color);
                line.Symbol.Type = SymbolType.Square;
                line.Symbol.Size = 2;
                line.Symbol.IsVisible = true;
                line.Line.IsVisible = false;

                zgcMain.GraphPane.CurveList.Add(line);
            }

            return a;
        }

        LineItem AddTrendLine()
        {
            var line = new LineItem(null, new PointPairList(), System.Drawing.Color.Black, SymbolType.None);
            line.Line.IsAntiAlias = true;
            line.Line.Width = 3;

            zgcMain.GraphPane.CurveList.Add(line);
            return line;
        }

        LineItem AddMeanLine()
        {
            var line = CreateDefaultCurve();
            line.Color = System.Drawing.Color.LightGray;
            line.Symbol.Fill = new Fill(line.Color);
            line.Symbol.IsVisible = false;

            line.Line.IsVisible = true;
            line.Line.IsAntiAlias = true;
            line.Line.Width = 5;

            zgcMain.GraphPane.CurveList.Add(line);
            return line;
        }

        /// <summary>
        /// Creates the density curve plus a wider gray companion built on the same Points object,
        /// and adds both to the distribution and random-vector panes. Only the black line is
        /// returned as the output buffer.
        /// </summary>
        LineItem AddDistributionLine()
        {
            var line = CreateDefaultCurve();
            line.Symbol.IsVisible = false;
            line.Color = System.Drawing.Color.Black;
            line.Line.IsAntiAlias = true;
            line.Line.IsSmooth = true;
            line.Line.Width = 2f;
            var shadow = new LineItem(null, line.Points, System.Drawing.Color.Gray, SymbolType.None);
            shadow.Line.IsAntiAlias = true;
            shadow.Line.IsSmooth = true;
            shadow.Line.Width = 4;

            zgcDistribution.GraphPane.CurveList.Add(line);
            zgcDistribution.GraphPane.CurveList.Add(shadow);

            zgcRandomVector.GraphPane.CurveList.Add(line);
            zgcRandomVector.GraphPane.CurveList.Add(shadow);

            return line;
        }

        LineItem AddEmpiricalPearsonSequence()
        {
            var line = CreateDefaultCurve();
            line.Symbol.IsVisible = true;
            line.Symbol.Type = SymbolType.Square;
            line.Symbol.Size = 5;
            line.Line.IsVisible = false;
            zgcAutocorrelation.GraphPane.CurveList.Add(line);
            return line;
        }

        /// <summary>
        /// Dashed vertical line whose X values are NaN until SofAsymptote sets both to SofZ. Its Y
        /// span of -2..2 covers the chart's -1..1 range.
        /// </summary>
        LineItem AddSofAsymptote()
        {
            var line = new LineItem(null, new double[] { Double.NaN, Double.NaN }, new double[] { -2, 2 }, System.Drawing.Color.Black, SymbolType.None);
            line.Line.Style = System.Drawing.Drawing2D.DashStyle.Custom;
            line.Line.DashOn = 5;
            line.Line.DashOff = 10;
            line.Line.IsAntiAlias = true;
            line.Symbol.IsVisible = false;
            zgcAutocorrelation.GraphPane.CurveList.Add(line);
            return line;
        }

        /// <summary>
        /// Rows are added to lvStats in display order. The mean and stdev rows start with the
        /// current property unit.
        /// </summary>
        StatisticsBundle AddStatsBundle()
        {
            var result = new StatisticsBundle();
            result.Mean = new StatisticsAsShownInListView("Среднее значение", m_propertyUnitName);
            lvStats.Items.Add(result.Mean);
            result.Stdev = new StatisticsAsShownInListView("Среднекв. отклонение", m_propertyUnitName);
            lvStats.Items.Add(result.Stdev);
            result.Cv = new StatisticsAsShownInListView("К-ф вариации", "%");
            lvStats.Items.Add(result.Cv);
            result.RSqr = new StatisticsAsShownInListView("R^2 тренда", "");
            lvStats.Items.Add(result.RSqr);
            result.SofX = new StatisticsAsShownInListView("θx", "м");
            lvStats.Items.Add(result.SofX);
            result.SofY = new StatisticsAsShownInListView("θy", "м");
            lvStats.Items.Add(result.SofY);
            result.SofZ = new StatisticsAsShownInListView("θz", "м");
            lvStats.Items.Add(result.SofZ);
            return result;
        }

        /// <summary>
        /// One row per defined error metric, in AllDefinedFunctions order, named through
        /// FindNameOfDefinedFunction.
        /// </summary>
        StatisticsAsShownInListView[] AddErrorMetricsTable()
        {
            var result = new StatisticsAsShownInListView[ErrorMetrics.AllDefinedFunctions.Count];

            for (int i = 0; i < result.Length; ++i)
            {
                var name = ErrorMetrics.FindNameOfDefinedFunction(ErrorMetrics.AllDefinedFunctions[i]);
                var newStatistics = new StatisticsAsShownInListView(name, "");
                lvErrorMetrics.Items.Add(newStatistics);
                result[i] = newStatistics;
            }

            return result;
        }

        /// <summary>
        /// Each histogram is a BarItem with an empty point list that its output fills; the residual
        /// and generated histograms share the distribution pane.
        /// </summary>
        BarItem AddResidualsHistogram()
        {
            var histo = zgcDistribution.GraphPane.AddBar(null, new PointPairList(), System.Drawing.Color.Red);
            return histo;
        }

        BarItem AddFieldZHistogram()
        {
            var histo = zgcDistribution.GraphPane.AddBar(null, new PointPairList(), System.Drawing.Color.Green);
            return histo;
        }

        BarItem AddRandomVectorHistogram()
        {
            var histo = zgcRandomVector.GraphPane.AddBar(null, new PointPairList(), System.Drawing.Color.Orange);
            return histo;
        }

        /// <summary>
        /// Six labels placed at the centers of the intervals: below -2, -2..-1, -1..0, 0..1, 1..2
        /// and above 2. ModifyDistributionText fills them in.
        /// </summary>
        struct DistributionTexts
        {
            public TextObj NegInf_To_Neg2;
            public TextObj Neg2_To_Neg1;
            public TextObj Neg1_To_Zero;
            public TextObj Zero_To_Pos1;
            public TextObj Pos1_To_Pos2;
            public TextObj Pos2_To_PosInf;
        }

        /// <summary>
        /// Red labels sit at y 0.75, above the green ones at 0.65 and below the black reference
        /// labels at 0.85 added in InitDistributionZgc.
        /// </summary>
        DistributionTexts AddRedDistributionTexts()
        {
            DistributionTexts result;
            const double y = 0.75;
            var pane = zgcDistribution.GraphPane;

            result.NegInf_To_Neg2 = AddRedTextObj(-2.5, y, pane);
            result.Neg2_To_Neg1 = AddRedTextObj(-1.5, y, pane);
            result.Neg1_To_Zero = AddRedTextObj(-0.5, y, pane);
            result.Zero_To_Pos1 = AddRedTextObj(0.5, y, pane);
            result.Pos1_To_Pos2 = AddRedTextObj(1.5, y, pane);
            result.Pos2_To_PosInf = AddRedTextObj(2.5, y, pane);
            return result;
        }

        DistributionTexts AddGreenDistributionTexts()
        {
            DistributionTexts result = new DistributionTexts();
            const double y = 0.65;
            var pane = zgcDistribution.GraphPane;

            result.NegInf_To_Neg2 = AddGreenTextObj(-2.5, y, pane);
            result.Neg2_To_Neg1 = AddGreenTextObj(-1.5, y, pane);
            result.Neg1_To_Zero = AddGreenTextObj(-0.5, y, pane);
            result.Zero_To_Pos1 = AddGreenTextObj(0.5, y, pane);
            result.Pos1_To_Pos2 = AddGreenTextObj(1.5, y, pane);
            result.Pos2_To_PosInf = AddGreenTextObj(2.5, y, pane);
            return result;
        }

        DistributionTexts AddOrangeDistributionTexts()
        {
            DistributionTexts result;
            const double y = 0.75;
            var pane = zgcRandomVector.GraphPane;

            result.NegInf_To_Neg2 = AddOrangeTextObj(-2.5, y, pane);
            result.Neg2_To_Neg1 = AddOrangeTextObj(-1.5, y, pane);
            result.Neg1_To_Zero = AddOrangeTextObj(-0.5, y, pane);
            result.Zero_To_Pos1 = AddOrangeTextObj(0.5, y, pane);
            result.Pos1_To_Pos2 = AddOrangeTextObj(1.5, y, pane);
            result.Pos2_To_PosInf = AddOrangeTextObj(2.5, y, pane);
            return result;
        }

        /// <summary>
        /// The reversed Y axis puts depth 0 at the top. X starts at 0..30 until
        /// RescaleMainZgcToFitSamples fits it to the data.
        /// </summary>
        void InitMainZgc()
        {
            zgcMain.GraphPane.Title.Text = null;
            zgcMain.GraphPane.YAxis.Title.Text = "Глубина, м";
            zgcMain.GraphPane.XAxis.Title.Text = "Параметр";
            zgcMain.GraphPane.YAxis.Scale.IsReverse = true;

            zgcMain.GraphPane.XAxis.Scale.Min = 0;
            zgcMain.GraphPane.XAxis.Scale.Max = 30;
            zgcMain.AxisChange();
        }

        /// <summary>
        /// Fixed axes: X runs -3..3 with a unit major grid, and Y runs 0..1 for density. The black
        /// labels give the reference percentage of a standard normal distribution in each unit
        /// interval, for comparison with the colored measured percentages.
        /// </summary>
        void InitDistributionZgc()
        {
            var pane = zgcDistribution.GraphPane;

            pane.Title.Text = null;
            pane.YAxis.Title.Text = "Плотность вероятности";
            pane.XAxis.Title.Text = "Нормализованный остаток";
            pane.BarSettings.MinClusterGap = 2.5f;
            pane.YAxis.Scale.MajorStep = 0.1;
            pane.YAxis.Scale.MinorStep = 0.05;
            pane.XAxis.MajorGrid.IsVisible = true;
            pane.XAxis.Scale.MajorStep = 1;
            pane.XAxis.Scale.Min = -3;
            pane.XAxis.Scale.Max = 3;
            pane.YAxis.Scale.Min = 0;
            pane.YAxis.Scale.Max = 1;
            AddBlackTextObj("2.5%", -2.5, 0.85, pane);
            AddBlackTextObj("13.5%", -1.5, 0.85, pane);
            AddBlackTextObj("34.0%", -0.5, 0.85, pane);
            AddBlackTextObj("34.0%", 0.5, 0.85, pane);
            AddBlackTextObj("13.5%", 1.5, 0.85, pane);
            AddBlackTextObj("2.5%", 2.5, 0.85, pane);
        }

        /// <summary>
        /// Same layout as the distribution chart, but with no X title and no gap between bar
        /// clusters.
        /// </summary>
        void InitRandVecZgc()
        {
            var pane = zgcRandomVector.GraphPane;

            pane.Title.Text = null;
            pane.YAxis.Title.Text = "Плотность вероятности";
            pane.XAxis.Title.Text = null;
            pane.BarSettings.MinClusterGap = 0;
            pane.YAxis.Scale.MajorStep = 0.1;
            pane.YAxis.Scale.MinorStep = 0.05;
            pane.XAxis.MajorGrid.IsVisible = true;
            pane.XAxis.Scale.MajorStep = 1;
            pane.XAxis.Scale.Min = -3;
            pane.XAxis.Scale.Max = 3;
            pane.YAxis.Scale.Min = 0;
            pane.YAxis.Scale.Max = 1;
            AddBlackTextObj("2.5%", -2.5, 0.85, pane);
            AddBlackTextObj("13.5%", -1.5, 0.85, pane);
            AddBlackTextObj("34.0%", -0.5, 0.85, pane);
            AddBlackTextObj("34.0%", 0.5, 0.85, pane);
            AddBlackTextObj("13.5%", 1.5, 0.85, pane);
            AddBlackTextObj("2.5%", 2.5, 0.85, pane);
        }

        /// <summary>
        /// Each radio button writes its option into a model input when checked. The approximation
        /// objects are created once here and reused on every check.
        /// </summary>
        void InitRadioButtons()
        {
            radioTrendNone.Checked += SetTrendFunctionDelegate(new YEqualsZeroApproximation());
            radioTrendMean.Checked += SetTrendFunctionDelegate(new AverageApproximation());
            radioTrendLine.Checked += SetTrendFunctionDelegate(new LinearApproximation());
            radioTrendQuad.Checked += SetTrendFunctionDelegate(new QuadraticApproximation());
            radioTrendExp.Checked += SetTrendFunctionDelegate(new ExponentialApproximation());

            radioResidualsCloud.Checked += (o, e) => m_gauss.SelectedResidualsSource.Set(GaussianField.ResidualsSource.Cloud);
            radioResidualsMean.Checked += (o, e) => m_gauss.SelectedResidualsSource.Set(GaussianField.ResidualsSource.MeanLine);

            radioSnx.Checked += SetAutocorrelationFunctionDelegate(CorrelationFunctions.Snx);
            radioSmk.Checked += SetAutocorrelationFunctionDelegate(CorrelationFunctions.Smk);
            radioSqx.Checked += SetAutocorrelationFunctionDelegate(CorrelationFunctions.Sqx);
            radioCsx.Checked += SetAutocorrelationFunctionDelegate(CorrelationFunctions.Csx);
            radioBin.Checked += SetAutocorrelationFunctionDelegate(CorrelationFunctions.Bin);
        }

        /// <summary>
        /// Grid origin and desired end are free-form numbers, while the horizontal grid stride
        /// accepts only positive values.
        /// </summary>
        void InitTextBoxes()
        {
            MakeDoubleInputListenToTextBox(txtX0, m_gauss.XGridStart);
            MakeDoubleInputListenToTextBox(txtY0, m_gauss.YGridStart);
            MakeDoubleInputListenToTextBox(txtXn, m_gauss.DesiredXGridEnd);
            MakeDoubleInputListenToTextBox(txtYn, m_gauss.DesiredYGridEnd);

            MakeDoubleInputListenToTextBox(txtDelta2D, m_gauss.HorizontalGridStride, true);
        }

        /// <summary>
        /// Text that does not parse with the current culture is ignored, and the input keeps its
        /// previous value. With onlyPositive set, zero and negative numbers are ignored too.
        /// </summary>
        static void MakeDoubleInputListenToTextBox(TextBox source, Input<double> destination, bool onlyPositive = false)
        {
            source.TextChanged += (o, e) =>
            {
                double x;
                if (Double.TryParse(source.Text, out x))
                {
                    if (x > 0 || !onlyPositive)
                        destination.Set(x);
                }
            };
        }

        /// <summary>
        /// The lag axis runs 0..DeepestZ and the correlation axis -1..1.
        /// </summary>
        private void InitAutocorrelationZgc()
        {
            zgcAutocorrelation.GraphPane.Title.Text = null;
            zgcAutocorrelation.GraphPane.YAxis.Title.Text = "Автокорреляция";
            zgcAutocorrelation.GraphPane.XAxis.Title.Text = "Лаг, м";
            zgcAutocorrelation.GraphPane.XAxis.Scale.Min = 0;
            zgcAutocorrelation.GraphPane.XAxis.Scale.Max = m_gauss.DeepestZ;
            zgcAutocorrelation.GraphPane.YAxis.Scale.Min = -1;
            zgcAutocorrelation.GraphPane.YAxis.Scale.Max = 1;
        }

        /// <summary>
        /// Y is fixed at 0..31, with a dashed reference line at 20 made by CreateHorizontalLine.
        /// </summary>
        private void InitBartlettZgc()
        {
            var zgc = zgcBartlett;

            zgc.GraphPane.Title.Text = null;
            zgc.GraphPane.YAxis.Title.Text = "Критерий Бартлетта";
            zgc.GraphPane.XAxis.Title.Text = "Лаг, м";
            zgc.GraphPane.XAxis.Scale.Min = 0;
            zgc.GraphPane.XAxis.Scale.Max = m_gauss.DeepestZ;
            zgc.GraphPane.YAxis.Scale.Min = 0;
            zgc.GraphPane.YAxis.Scale.Max = 31;


            var mayBeNormalLine = CreateHorizontalLine(20);
            zgc.GraphPane.CurveList.Add(mayBeNormalLine);

            zgc.AxisChange();
        }

        /// <summary>
        /// Starts with a square 0..10 view centered at 5. BeforeRender replaces it with the grid
        /// extents once cells are built.
        /// </summary>
        private void Init2DZgc()
        {
            var pane = zgc2D.GraphPane;

            pane.Title.Text = null;
            pane.YAxis.Title.Text = "Y, м";
            pane.XAxis.Title.Text = "X, м";
            pane.XAxis.MajorGrid.IsVisible = true;
            pane.YAxis.MajorGrid.IsVisible = true;
            pane.XAxis.MinorGrid.IsVisible = true;
            pane.YAxis.MinorGrid.IsVisible = true;
            pane.XAxis.Scale.MajorStep = 1;
            pane.YAxis.Scale.MajorStep = 1;
            pane.XAxis.Scale.MinorStep = 0.5;
            pane.YAxis.Scale.MinorStep = 0.5;
            pane.XAxis.MajorGrid.IsZeroLine = false;
            pane.YAxis.MajorGrid.IsZeroLine = false;

            MakeSquared(pane, 0, 10, 5);
            zgc2D.AxisChange();
        }

        /// <summary>
        /// Returns a handler that sets the captured object into the model, so the same instance is
        /// set on every check.
        /// </summary>
        RoutedEventHandler SetTrendFunctionDelegate(Approximation approximation)
        {
            return (o, e) => m_gauss.Approximation.Set(approximation);
        }

        RoutedEventHandler SetAutocorrelationFunctionDelegate(CorrelationFunctions.CorrelationFunction1D approximation)
        {
            return (o, e) => m_gauss.AutocorrelationFunction.Set(approximation);
        }

        /// <summary>
        /// Converts the mouse pointer's screen Y into a depth. The plot area's top and bottom in
        /// screen pixels (host position plus the ZedGraph chart rectangle) are remapped to 0 and
        /// DeepestZ, so the threshold follows the pointer over the chart.
        /// </summary>
        double RemapSliderValue(Slider slider)
        {
            var zMax = m_gauss.DeepestZ;
            var sliderValue = slider.Value;

            var cursorPos = System.Windows.Forms.Cursor.Position.Y;

            var h = hostZgcMain.PointToScreen(new Point()).Y;
            var zgcTop = h + zgcMain.GraphPane.Chart.Rect.Top;
            var zgcBottom = h + zgcMain.GraphPane.Chart.Rect.Top + zgcMain.GraphPane.Chart.Rect.Height;
            return MathEx.Remap(cursorPos, zgcTop, zgcBottom, 0, zMax);
        }

        /// <summary>
        /// Each slider moves its own threshold and passes the other threshold's current depth, so
        /// the model always receives both ends of the window.
        /// </summary>
        void slider1_ValueChanged(object sender, RoutedEventArgs e)
        {
            SliderValueChanged(slider1, m_threshold1, ((PointPairBase)m_threshold2.Points[0]).Y);
        }

        void slider2_ValueChanged(object sender, RoutedEventArgs e)
        {
            SliderValueChanged(slider2, m_threshold2, ((PointPairBase)m_threshold1.Points[0]).Y);
        }

        /// <summary>
        /// Moves both points of the line to the new depth and hands the pair to SetMinMaxDepths in
        /// whatever order they are. It then flags the main chart for redraw in the next
        /// BeforeRender.
        /// </summary>
        private void SliderValueChanged(Slider a, LineItem threshold, double y2)
        {
            var y1 = RemapSliderValue(a);
            SetY(threshold, 0, y1);
            SetY(threshold, 1, y1);
            m_gauss.SetMinMaxDepths(y1, y2);
            m_shouldInvalidateMainZgc = true;
        }

        /// <summary>
        /// Shows the percentage of residuals in [from, to). With an empty list the share is 0/0 =
        /// NaN, and "-" is shown. For example, 34 of 100 values between 0 and 1 give "34.0%".
        /// </summary>
        void ModifyDistributionText(TextObj item, IReadOnlyList<double> residualsSorted, double from, double to)
        {
            var probability = CountNumbersInRange_SourceIsSorted(residualsSorted, from, to);

            var k = residualsSorted.Count;
            var percent = 100.0 * probability / k;

            var zeroToPoss1Text = double.IsNaN(percent) ? "-" : percent.ToString("0.0") + "%";
            item.Text = zeroToPoss1Text;
        }

        /// <summary>
        /// Generates the 3D field while the splash screen is up. It then passes the field, the grid
        /// stride and origin, and the 2D color mapping to the viewer.
        /// </summary>
        void Simple3D_Click(object sender, RoutedEventArgs e)
        {
            string imagepath = "Resources/SplashScreen.png";
            SplashScreen sp = new SplashScreen(imagepath);
            sp.Show(false);
            var iChoice = new Gaussian3D_Form(
             m_gauss.Generate3D(),
             m_gauss.HorizontalGridStride.ProvideToAnonymousRequester(),
             m_gauss.XGridStart.ProvideToAnonymousRequester(),
             m_gauss.YGridStart.ProvideToAnonymousRequester(),
                 ValueToColor);
            sp.Close(TimeSpan.Zero);
            iChoice.ShowDialog();
        }

        void Advanced3D_Click(object sender, RoutedEventArgs e)
        {
            // The static flag is set only for the lifetime of this dialog. The finally block
            // restores it on normal close, early return or exception.
            GeoModelEdit_Form.CreateWithApproximationSelectionDisallowed = true;
            try
            {
                var zgmf = new GeoModel_Form();
                var mvm = new GeoModel_ViewModel(zgmf.CanvObj, null);
                zgmf.DataContext = mvm;

                zgmf.SwitchToRandomFieldMode(m_gauss);
                mvm.SrcData = (IGeoModelSrcData)((ComboBoxItem)cmbSoilProperty.SelectedItem).Tag;
                // Without model boundaries in the project, the dialog is not shown.
                if (mvm.SelectedModel == null)
                {
                    MessageBox.Show("Сначала укажите границы модели в проекте.");
                    return;
                }
                zgmf.ShowDialog();

                // Redraws the plan after the dialog closes.
                RenderPlan();
            }
            catch (Exception e2)
            {
                Diagnostics.InitiateReportProcedure_RecoverableError(e2, "Инструмент визуализации завершил свою работу из-за внутренней ошибки");
            }
            finally
            {
                GeoModelEdit_Form.CreateWithApproximationSelectionDisallowed = false;
            }
        }

        void Testing3D_Click(object sender, RoutedEventArgs e)
        {
            string imagepath = "Resources/SplashScreen.png";
            SplashScreen sp = new SplashScreen(imagepath);
            sp.Show(false);
            var iChoice = new Gaussian3DAdvanced_Form(
 m_gauss.Generate3D(),
  m_gauss.HorizontalGridStride.ProvideToAnonymousRequester(),
  m_gauss.XGridStart.ProvideToAnonymousRequester(),
  m_gauss.YGridStart.ProvideToAnonymousRequester(),
      ValueToColor);
            sp.Close(TimeSpan.Zero);
            iChoice.ShowDialog();
        }

        private void CovToFile(object sender, RoutedEventArgs e)
        {
            var a = m_gauss.CovarianceMatrix.ProvideToAnonymousRequester();
            SaveMatrixToFile(a);
        }

        private void CholToFile(object sender, RoutedEventArgs e)
        {
            var a = m_gauss.CholeskyMatrix.ProvideToAnonymousRequester();
            SaveMatrixToFile(a);
        }

        /// <summary>
        /// Uses whatever 3D matrix is currently cached, without computing one. A missing or empty
        /// cache shows a message instead of a save dialog.
        /// </summary>
        private void Mtx3DToFile(Output<WrapperAroundArrayThatInterpretsItAsMatrix> mtx)
        {
            var a = mtx.ExtractCurrentCache();
            if (a != null && a.Buffer != null && a.RowsCount > 0 && a.ColsCount > 0)
            {
                SaveMatrixToFile(a);
            }
            else
            {
                System.Windows.MessageBox.Show("Сначала запустите 3D генерацию с помощью инструмента \"Визуализация геологической и геотехнической моделей\"");
            }
        }

        private void CovToFile3D(object sender, RoutedEventArgs e)
        {
            var a = m_gauss.CovarianceMatrix3D;
            Mtx3DToFile(a);
        }

        private void CholToFile3D(object sender, RoutedEventArgs e)
        {
            var a = m_gauss.CholeskyMatrix3D;
            Mtx3DToFile(a);
        }

        /// <summary>
        /// Asks for a file name, formats the matrix with GaussianField.MatrixToText and writes it.
        /// Cancelling does nothing, an IOException is dropped, and the writer is closed in every
        /// case.
        /// </summary>
        void SaveMatrixToFile(WrapperAroundArrayThatInterpretsItAsMatrix mtx)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "Текстовые файлы (*.txt)|*.txt|Все файлы (*.*)|*.*";
            if (dlg.ShowDialog() != true)
                return;

            var text = GaussianField.MatrixToText(mtx);
            var file = dlg.FileName;

            StreamWriter writer = null;
            try
            {
                writer = new StreamWriter(file);
                writer.Write(text);
            }
            catch (IOException)
            {
            }
            finally
            {
                writer?.Close();
            }
        }

        private void ReportButton_Click(object sender, RoutedEventArgs e) // не совсем оно, т.к. в отчет попадает не то, что на кнопку нажато, а то что модель нагенерила последней. Иными словами, кнопка вызывается, когда все уже сгенерировано
        {
            // Refreshes every tab first, so the charts and texts copied below reflect the current
            // model and not only the tabs that were viewed.
            ForceRenderAllPages();

            // Reuses the image list after the first report and clears it, so only the latest
            // generation's charts are kept.
            if (App.GaussianFieldReportData.Initialized)
            {
                App.GaussianFieldReportData.Images.Clear();
            }
            else
            {
                App.GaussianFieldReportData.Images = new List<System.Drawing.Image>();
            }
            App.GaussianFieldReportData.SoilPropertyName = (string)((ComboBoxItem)cmbSoilProperty.SelectedItem).Content;
            App.GaussianFieldReportData.SoilPropertyUnitName = m_propertyUnitName;

            // Five charts in a fixed order; the 2D chart is not included.
            InlineEnumerable.ForEach(zgcMain, zgcDistribution, zgcRandomVector, zgcAutocorrelation, zgcBartlett, zgc =>
            {
                var image = ChartToImage(zgc);
                App.GaussianFieldReportData.Images.Add(image);
            });
            App.GaussianFieldReportData.ValuesText = txtTable.Text;
            App.GaussianFieldReportData.CptNamesText = String.Join("\n", CheckedBoxesNames());
            App.GaussianFieldReportData.StatsText = String.Join("\n", StatsText());
            App.GaussianFieldReportData.MinZ = m_gauss.MinZ.ProvideToAnonymousRequester();
            App.GaussianFieldReportData.MaxZ = m_gauss.MaxZ.ProvideToAnonymousRequester();

            MessageBox.Show("Текущая генерация включена в отчет.\nЧтобы построить отчет:\n1. Переключитесь на вкладку \"Отчеты\" в главном меню программы.\n2. Нажмите на кнопку \"Графический отчет\".", "Отчет", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            // Initialized is set only after all report fields have been filled.
            App.GaussianFieldReportData.Initialized = true;
        }

        // Без этого все открывается по год (по сути фриз на пару минут), добавление большего количества графиков
        // только усложняет проблему, т. к. для отчета
        void ForceRenderAllPages() // forces rendering инициализацию property у всех вкладок
        {
            // Selects each tab in turn and calls BeforeRender, whose switch then precaches that
            // tab's outputs. The original tab is restored afterwards.
            var ownControl = tabCtl.SelectedItem;

            foreach (var tab in tabCtl.Items)
            {
                tabCtl.SelectedItem = tab;
                BeforeRender(null, null); // Эта ф-я фунциднальна, но параметрами не пользуется
            }

            tabCtl.SelectedItem = ownControl;
        }

        static System.Drawing.Image ChartToImage(ZedGraphControl zgc)
        {
            // Renders at a fixed 616 by 943 size so report images are uniform, then restores the
            // control's size.
            int w = zgc.Width, h = zgc.Height;
            zgc.Width = 616;
            zgc.Height = 943;

            var result = zgc.GetImage();

            zgc.Width = w;
            zgc.Height = h;
            return result;
        }

        /// <summary>
        /// A header plus one line per statistics row and error-metric row, with columns
        /// right-aligned to 30, 16 and 16 characters.
        /// </summary>
        IEnumerable<string> StatsText()
        {
            yield return "Свойство".PadLeft(30) + "Значение".PadLeft(16) + "Размерность".PadLeft(16);
            foreach (var item in lvStats.Items.Cast<StatisticsAsShownInListView>().Select(x => x.Name.PadLeft(30) + x.Value.PadLeft(16) + x.Dimension.PadLeft(16)))
            {
                yield return item;
            }

            foreach (var item in lvErrorMetrics.Items.Cast<StatisticsAsShownInListView>().Select(x => x.Name.PadLeft(30) + x.Value.PadLeft(16) + x.Dimension.PadLeft(16)))
            {
                yield return item;
            }
        }

        /// <summary>
        /// Walks the test-place tree two levels below the first root item. Each leaf header is a
        /// CheckBox, and only boxes checked true (not null or false) yield their text.
        /// </summary>
        IEnumerable<string> CheckedBoxesNames()
        {
            var root = (TreeViewItem)tree.Items[0];
            foreach (TreeViewItem item in root.Items)
            {
                foreach (TreeViewItem subItem in item.Items)
                {
                    var checkBox = (CheckBox)subItem.Header;
                    var value = checkBox.IsChecked;
                    if (!(value != null && value.Value))
                        continue;

                    var name = (string)checkBox.Content;
                    yield return name;
                }
            }
        }

    }
}
