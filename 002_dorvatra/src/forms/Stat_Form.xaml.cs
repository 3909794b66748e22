/*
 * Window that shows descriptive statistics, a histogram with fitted normal and lognormal curves,
 * cumulative curves and a normal-approximation failure probability for one column of a DataTable
 * given by the caller. The constructor fills the combo boxes and, on a one-shot timer, calls Fill,
 * which sizes the histogram and then calls Charts; the shown slider, checkbox, combo and key
 * handlers all end in Charts again. Charts reads the chosen column, optionally drops interquartile
 * outliers, writes the statistics into text boxes and draws one pane chosen by the graph-type
 * combo. Several values pass between handlers only through text boxes: the slider readouts,
 * rounding digits, interval count and the shown mean and sigma are parsed back from their Text, so
 * the order in which boxes are written matters. Regression fitting, DataTable filtering and
 * distribution helpers sit in the same class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using System.Data;

using dorvatra.computing;

namespace dorvatra.forms
{
	/// <summary>
	/// Логика взаимодействия для Stat_Form.xaml
	/// </summary>
	public partial class Stat_Form : Window
	{
		/// <summary>
		/// When the standardized magnitude is at or below this value, CDF's central branch leaves
		/// ysq at 0, so the polynomial terms vanish and only x1·a[3]/b[3] is added to one half.
		/// </summary>
		private const double MACHINE_EPSILON = 1e-12;

        /// <summary>
        /// Numerator (a) and denominator (b) coefficients of the rational function CDF uses when
        /// the standardized |x| is at most thrsh; a[4] seeds the numerator, a[0..2] and b[0..2]
        /// enter in the loop, and a[3], b[3] are added last.
        /// </summary>
        private static readonly double[] a = { 
		2.2352520354606837, 161.02823106855587,
        1067.6894854603709, 18154.98125334356, 0.06568233791820745 },
		           b = { 47.202581904688245, 976.0985517377767, 10260.932208618979, 45507.78933502673 };

        /// <summary>
        /// Coefficients for CDF's middle branch (thrsh &lt; |x| ≤ root32): c[8] seeds the
        /// numerator, c[0..6] and d[0..6] enter in the seven-step loop, and c[7], d[7] are added
        /// last.
        /// </summary>
        private static readonly double[] c = {
		0.39894151208813466, 8.883149794388377,
        93.50665613217785, 597.2702763948002, 2494.5375852903726,
        6848.190450536283, 11602.65143764735, 9842.714838383978,
        1.0765576773720192e-08 },
         d = {  22.266688044328117, 235.387901782625,
        1519.3775994075547, 6485.558298266761, 18615.571640885097,
        34900.95272114598, 38912.00328609327, 19685.429676859992 };

        /// <summary>
        /// half, one and zero are named constants read only inside CDF.
        /// </summary>
        private static readonly double half = 0.5;

        /// <summary>
        /// Coefficients for CDF's outer branch (|x| &gt; root32), evaluated in powers of 1/x²: p[5]
        /// seeds the numerator, p[0..3] and q[0..3] enter in the loop, and p[4], q[4] close it.
        /// </summary>
        private static readonly double[] p = { 0.215898534057957, 0.12740116116024736,
        0.022235277870649807, 0.0014216191932278934, 2.9112874951168793e-05,
        0.023073441764940174 },
         q = { 1.284260096144911, 0.4682382124808651, 0.06598813786892856,
        0.0037823963320275824, 7.297515550839662e-05 };

        private static readonly double one = 1.0;

        /// <summary>
        /// Holds 1.6; CDF truncates the argument to a multiple of 1/1.6 before splitting the
        /// Gaussian exponent into two factors.
        /// </summary>
        private static readonly double sixten = 1.60;

        /// <summary>
        /// Leading term of CDF's outer branch, from which the rational correction is subtracted
        /// before dividing by |x|.
        /// </summary>
        private static readonly double sqrpi = 0.3989422804014327;

        /// <summary>
        /// Upper bound of the standardized magnitude for CDF's central branch.
        /// </summary>
        private static readonly double thrsh = 0.66291;

        /// <summary>
        /// Upper bound for CDF's middle branch; larger magnitudes use the p/q branch in powers of
        /// 1/x².
        /// </summary>
        private static readonly double root32 = 5.656854248;  /* sqrt(32) */

        private static readonly double zero = 0.0;

        private static readonly double OneOverRoot2Pi = 1.0 / Math.Sqrt( 2 * Math.PI );

        public dorvatra.models.Projects prj;
        /// <summary>
        /// Source table; Fill, Charts and Regression read its rows, and its DefaultView is bound to
        /// the grid.
        /// </summary>
        DataTable dt = new DataTable();
        /// <summary>
        /// Column number shown in val_column by Fill; -1 means the table's column count is shown
        /// instead.
        /// </summary>
        int colnum = -1;
        /// <summary>
        /// The value 1 adds the failure-probability and convergence entries to the graph-type list.
        /// </summary>
        int fill_type = 0;

        /// <summary>
        /// Replaced in Regress by the approximation matching the chosen index.
        /// </summary>
        Approximation m_approximation = new LinearApproximation();

        /// <summary>
        /// Created over zgc in the constructor, then created again at the start of every Charts
        /// call and handed to the drawing routines.
        /// </summary>
        dorvatra.common.ChartArea chartArea;

        string[] distr = { "Нормальное", "Логнормальное" };
        /// <summary>
        /// Texts for the data-transformation combo; indices 1 to 3 match the k values DataFilter
        /// acts on.
        /// </summary>
        string[] datal = { "Нет", "Центирование", "Z - Стандартизация", "Минмакс" };
        /// <summary>
        /// Graph types offered in the combo; the constructor appends two more when fill_type is 1.
        /// Charts and distribution_SelectionChanged compare these texts with typesgraph, so they
        /// must match exactly.
        /// </summary>
        List<string> types = new List<string>() { "Плотность вероятности", "Кумулятивная функция" };
        string[] typesgraph = { "Плотность вероятности", "Кумулятивная функция", "Вероятность отказа", "Сходимость результатов моделирования", "Автокорреляция", "Регрессия" };
        /// <summary>
        /// Trend names; the same index numbering picks an approximation in Regress.
        /// </summary>
        string[] regres = { "Нет", "Среднее", "Линейный", "Квадратичный", "Экспоненциальный" };
        /// <summary>
        /// Index 1 turns on interquartile filtering in Outlier.
        /// </summary>
        string[] outlier_list = { "Нет", "Межквартильный метод" };

        /// <summary>
        /// Marker positions collected by ch_sigma_Checked and drawn as grey vertical lines in the
        /// density view only.
        /// </summary>
        List<double> chart_vals = new List<double>();

		/// <summary>
		/// Binds the table, fills the combo boxes and defers the load. header is appended to the
		/// window title, and newcol_headers become both the grid headers and the value-column
		/// choices.
		/// </summary>
		public Stat_Form(DataTable _dt, List<string> newcol_headers, string header = "", int col_num = -1, int _fill_type = 0)
		{
			InitializeComponent();

            this.dt = _dt;
            this.colnum = col_num;
            this.fill_type = _fill_type;

            this.chartArea = new dorvatra.common.ChartArea(this.zgc);

            this.DataDG.ItemsSource = dt.DefaultView;
            DBUtil.Helper.LoadDataGrid(DataDG, dt.DefaultView, newcol_headers.ToArray());

            outlier.ItemsSource = outlier_list;
            outlier.SelectedIndex = 0;

            datalized.ItemsSource = datal;
            datalized.SelectedIndex = 0;

            this.Title = this.Title + " : " + header;

            trend.ItemsSource = regres;
            // Index 2 preselects the linear trend.
            trend.SelectedIndex = 2;

            distribution.ItemsSource = distr;
            distribution.SelectedIndex = 0;
            
            //плотность распределения и кумулятивная
            //вероятность отказа
            //сходимость
            if (_fill_type == 1)
            {
                // These two texts must equal typesgraph[2] and typesgraph[3] for Charts to reach
                // the failure and convergence branches.
                types.Add("Вероятность отказа");
                types.Add("Сходимость результатов моделирования");
            }

            typegraph.ItemsSource = types;
            typegraph.SelectedIndex = 0;

            // Create and start a DispatcherTimer
            DispatcherTimer timer = new DispatcherTimer();
            // One-shot timer: the tick handler stops it first, so the load runs once, 0.1 s after
            // the timer starts, outside the constructor.
            timer.Interval = TimeSpan.FromSeconds(0.1);
            timer.Start();
            // Subscribing after Start still works because the tick is raised on this dispatcher
            // thread, which cannot run it until the constructor has returned.
            timer.Tick += (sender0, args) =>
            {
                timer.Stop();

                // Do load
                if (dt.Columns.Count > 0 && dt.Rows.Count > 0)
                {
                    // Fill runs before val_column gets its items, so the Charts calls made inside
                    // Fill see no selected column and draw nothing yet.
                    Fill( );

                    this.val_column.ItemsSource = newcol_headers;

                    // The last header is preselected, matching Fill, which also reads the last
                    // table column.
                    if (newcol_headers.Count > 0)
                        val_column.SelectedIndex = newcol_headers.Count - 1;
                }
                else
                {
                    // An empty table (no columns or no rows) closes the window right after the
                    // message.
                    MessageBox.Show("Входная таблица не содержит данных", "Данные", MessageBoxButton.OK, MessageBoxImage.Question);
                    this.Close();
                }
            };
                
        }

        
        private void Fill()
        {
            //расчитываем количество интервалов
            double[] value = new double[dt.Rows.Count];

            // Only a double-typed last column is read; otherwise every value stays 0 and the step
            // becomes 0.
            if (dt.Columns[dt.Columns.Count - 1].DataType == typeof(double))
                for (int i = 0; i < dt.Rows.Count; i++)
                    value[i] = Convert.ToDouble(dt.Rows[i][dt.Columns.Count - 1]);

            // Interval count is 1 + 3.32·log10(n), rounded. For 100 rows that is 7.64, which
            // rounds to 8; a single row gives 1.
            int num = Convert.ToInt32(Math.Round(1d + 3.32 * Math.Log10(value.Length)));
            this.val_num.Text = num.ToString();

            double max = value.Max();
            double min = value.Min();
            // Example: values from 2 to 18 with 8 intervals give a step of 2. The step is only
            // displayed here; Charts recomputes it from the filtered data.
            double step = (max - min) / num;

            this.val_step.Text = Math.Round(step, 3).ToString();

            if (this.colnum == -1)
                this.val_column.Text = dt.Columns.Count.ToString();
            else
                this.val_column.Text = this.colnum.ToString();

            // All these boxes share one KeyDown filter, and the handlers are attached each time
            // Fill runs.
            TextBox[] tbs = new TextBox[] { val_step, val_var, val_cov, val_asym, val_avg, val_cnt, val_num, val_scalef, val_sigma, val_round, val_q };
            for (int i = 0; i < tbs.Length; i++)
                tbs[i].KeyDown += TextBox_KeyDown;
            
            // Charts, then Calc(0): the second call sets the slider readouts to zero sigmas and
            // redraws.
            Charts();

            Calc(0d);

        }

        /// <summary>
        /// Limits typing to top-row digits and Backspace, maps the comma, period and slash keys to
        /// an inserted '.', toggles a leading minus, and schedules a redraw.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            int caret_ind = tb.CaretIndex;

            // Every other key is marked handled, including numpad digits, arrows and Delete. The
            // punctuation and minus cases below therefore edit Text themselves.
            if (e.Key != Key.Back && e.Key != Key.D0 && e.Key != Key.D1 && e.Key != Key.D2 && e.Key != Key.D3 && e.Key != Key.D4 && e.Key != Key.D5 && e.Key != Key.D6 && e.Key != Key.D7
                && e.Key != Key.D8 && e.Key != Key.D9)
                e.Handled = true;

            // For text '12' with the caret at 1, pressing comma gives '1.2' and moves the caret to
            // 2. The key is already handled above, so no second character appears.
            if (e.Key == Key.OemComma || e.Key == Key.OemPeriod || e.Key == Key.Oem2)
            {
                tb.Text = tb.Text.Insert(caret_ind, ".");

                tb.CaretIndex = caret_ind + 1;
            }


            // Minus toggles the sign: '-5' becomes '5' (every '-' is removed), and '5' becomes
            // '-5'.
            if (e.Key == Key.OemMinus)
            {
                if (tb.Text.Contains("-"))
                {
                    string tmp0 = tb.Text.Replace("-", "");
                    tb.Text = tmp0;
                    e.Handled = true;
                }
                else
                {
                    // The sign always goes in front, whatever the caret position was.
                    tb.Text = "-" + tb.Text;
                    tb.CaretIndex = caret_ind + 1;
                }
            }

            // Create and start a DispatcherTimer
            DispatcherTimer timer = new DispatcherTimer();
            // Each keystroke creates a new one-shot timer that calls Charts 0.1 s later, after the
            // edit has reached Text. Several quick keystrokes queue several redraws.
            timer.Interval = TimeSpan.FromSeconds(0.1);
            timer.Start();
            timer.Tick += (sender0, args) =>
            {
                timer.Stop();

                Charts();
            };
            
        }

        /// <summary>
        /// Parameterless constructor: only initializes the XAML, leaving dt empty and skipping all
        /// loading.
        /// </summary>
        public Stat_Form()
        {
            this.InitializeComponent();
        }

        //region Работа с Графикой
        private void BTN_SAVEGRAPH_Click(object sender, RoutedEventArgs e)
        {
            // Rebinds the grid to the current table and redraws.
            this.DataDG.ItemsSource = dt.DefaultView;
            Charts();
        }

        /// <summary>
        /// Main redraw. It reads the chosen column with the chosen rounding, optionally filters
        /// outliers, writes every statistic to its box, then draws the view named by typegraph. Any
        /// exception is swallowed, leaving boxes and panes as far as they got.
        /// </summary>
        private void Charts()
        {
            try
            {
                // A new ChartArea over the same control is made on each call and cleared before
                // any pane is added.
                this.chartArea = new dorvatra.common.ChartArea(this.zgc);
                chartArea.Clear();
                
                //выбор данных
                List<double> chart_vals0 = new List<double>();
                
                //полные данные
                double[] yData = new double[dt.Rows.Count];
                //отсортированные
                double[] x0 = new double[dt.Rows.Count];
                //реализации
                double[] x = new double[dt.Rows.Count];

                // Rounding digits are clamped to 0..15, the range Math.Round accepts; an entry of
                // 20 is rewritten as 15 in the box.
                if (DBUtil.Helper.getInt(this.val_round.Text) > 15)
                    this.val_round.Text = (15).ToString();

                if (DBUtil.Helper.getInt(this.val_round.Text) < 0)
                    this.val_round.Text = (0).ToString();

                // Nothing is read or drawn until a value column is selected.
                if (val_column.SelectedIndex > -1)
                {
                    //Собираем данные

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        x[i] = i + 1;
                        // yData and x0 both take the selected column by position; yData is later
                        // filtered, while x0 keeps every row.
                        yData[i] = Math.Round(Convert.ToDouble(dt.Rows[i][val_column.SelectedIndex]), DBUtil.Helper.getInt(this.val_round.Text));
                        x0[i] = Math.Round(Convert.ToDouble(dt.Rows[i][val_column.SelectedIndex]), DBUtil.Helper.getInt(this.val_round.Text));
                        // x ends up holding column 0 values, replacing the 1-based index set at
                        // the top of the loop.
                        x[i] = Math.Round(Convert.ToDouble(dt.Rows[i][0]), DBUtil.Helper.getInt(this.val_round.Text));
                    }

                    //Подготовка данных для графиков
                    double out_count = 1d;
                    // out_count receives the fraction of values kept; with filtering off it stays
                    // 1.
                    yData = Outlier(yData, this.outlier.SelectedIndex, out out_count, DBUtil.Helper.getDbl(val_q.Text));

                    // Shows the removed share in percent: keeping 95 of 100 rows gives out_count
                    // 0.95, shown as 5.
                    val_outlier.Text = Math.Round((1d - out_count) * 100, 2).ToString();

                    // Quartiles are taken after filtering, so they describe the kept data.
                    val_q1.Text = Math.Round(Quartilie(yData, 1), 3).ToString();
                    val_q3.Text = Math.Round(Quartilie(yData, 3), 3).ToString();

                    // The interval count is read back from its text box, where the user may have
                    // edited it.
                    int intNum = DBUtil.Helper.getInt(this.val_num.Text);

                    // Mean and sigma of the filtered data feed every curve below; sigma uses the
                    // n−1 divisor.
                    double avg = Averrage(yData);
                    double sigma = Sigma(yData);

                    val_avg.Text = Math.Round(avg, 3).ToString();
                    val_sigma.Text = Math.Round(sigma, 3).ToString();
                    val_var.Text = Math.Round(Variance(yData), 3).ToString();
                    val_asym.Text = Math.Round(Asymmetry(yData), 3).ToString();
                    val_cov.Text = Math.Round(CfVariance(yData), 3).ToString();
                    val_max.Text = Math.Round(yData.Max(), 3).ToString();
                    val_min.Text = Math.Round(yData.Min(), 3).ToString();
                    val_cnt.Text = yData.Length.ToString();
                    val_mode.Text = Math.Round(Mode(yData), 3).ToString();
                    val_excess.Text = Math.Round(Excess(yData), 3).ToString();
                    val_median.Text = Math.Round(Median(yData), 3).ToString();


                    double max = yData.Max();
                    double min = yData.Min();
                    // Example: minimum 0, maximum 10 and 5 intervals give a step of 2.
                    double step = (max - min) / intNum;

                    this.val_step.Text = Math.Round(step, 3).ToString();
                    
                    //рисуем графики                    
                    if (typegraph.SelectedItem.ToString() == typesgraph[0])
                    {
                        // Density view: histogram with normal and lognormal curves, grey markers
                        // from chart_vals, and a red line at avg + slider·sigma.
                        LoadChartBar(chartArea, "Функция плотности вероятности", intNum, yData, this.chart_vals.ToArray( ) , avg, sigma, DBUtil.Helper.getDbl(this.slider_count.Text));
                        // Example: mean 10, slider 1.5 and sigma 2 show 13. The inputs are parsed
                        // back from the rounded text boxes, not taken from avg and sigma.
                        this.slider_val.Text = Math.Round(DBUtil.Helper.getDbl(this.val_avg.Text) + DBUtil.Helper.getDbl(this.slider_count.Text) * DBUtil.Helper.getDbl(this.val_sigma.Text), 3).ToString();
                    }


                    // Cumulative view: here too the slider counts sigmas from the mean.
                    if (typegraph.SelectedItem.ToString() == typesgraph[1])
                    {
                        DrawCumulative(chartArea, "Кумулятивная функция", intNum, yData, avg, sigma, DBUtil.Helper.getDbl(this.slider_count.Text));
                    }

                    // Failure view: the slider holds a threshold value, not a sigma count, and the
                    // bell curve is built from the unfiltered x0.
                    if (typegraph.SelectedItem.ToString() == typesgraph[2])
                    {
                        //расчитываем вероятность отказа                        
                        Variability(chartArea, x0);

                        // Example: mean 10, threshold 7 and sigma 1.5 give zz = 2; NORMSDIST(2) is
                        // about 0.0228, the area beyond 2.
                        double zz = (avg - DBUtil.Helper.getDbl(this.slider_count.Text)) / sigma;
                        double F = NORMSDIST(zz);

                        double nnn = DBUtil.Helper.getDbl(this.val_cnt.Text);
                        // With F = 0.0228 and n = 100 this is sqrt(0.9772 / 2.28) ≈ 0.655. It
                        // replaces the coefficient of variation in val_cov; F = 0 makes it
                        // infinite.
                        double s_dest = Math.Sqrt((1 - F) / (nnn * F));

                        // slider_val now shows the probability, overwriting the position Calc
                        // wrote.
                        this.slider_val.Text = Math.Round(F, 7).ToString();
                        this.val_cov.Text = Math.Round(s_dest, 3).ToString();
                        this.val_index_reliability.Text = Math.Round(zz, 3).ToString();

                    }

                    if (typegraph.SelectedItem.ToString() == typesgraph[3])
                    {
                        // Convergence view: the same probability is recomputed on growing prefixes
                        // of the filtered data, then the full-sample readouts are written as in
                        // the failure view.
                        Сonvergence(chartArea, yData);

                        double zz = (avg - DBUtil.Helper.getDbl(this.slider_count.Text)) / sigma;
                        double F = NORMSDIST(zz);

                        double nnn = DBUtil.Helper.getDbl(this.val_cnt.Text);
                        double s_dest = Math.Sqrt((1 - F) / (nnn * F));

                        this.slider_val.Text = Math.Round(F, 7).ToString();
                        this.val_cov.Text = Math.Round(s_dest, 3).ToString();
                        this.val_index_reliability.Text = Math.Round(zz, 3).ToString();
                    }

                    // Layout is applied once, after whichever pane was added.
                    chartArea.SetLayout();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Вероятность отказа
        /// </summary>
        /// <param name="G"></param>
        private void Variability(dorvatra.common.ChartArea chartArea, double[] G)
        {
            // Sample mean and standard deviation (n−1 divisor) of every value in G.
            double a = G.Average();

            double sum = 0d;
            for (int i = 0; i < G.Length; i++)
                sum += Math.Pow(G[i] - a, 2d);

            double s = Math.Sqrt(sum / (G.Length - 1));

            List<double> x0 = new List<double>();
            List<double> y0 = new List<double>();

            // Samples the curve from −4 to about +4 standard deviations in steps of 0.1, roughly
            // 80 points; for a = 10 and s = 2 the first point is at 2.
            for (double x = -4; x < 4; x += 0.1)
            {
                double t = a + x * s;
                x0.Add(t);
                y0.Add(NormDev(t, a, s));
            }

            // The slider threshold is the split point; LoadChartBell fills the part at or left of
            // it.
            LoadChartBell(chartArea, "Вероятность отказа", x0.ToArray(), y0.ToArray(), DBUtil.Helper.getDbl(this.slider_count.Text));
        }
        
        /// <summary>
        /// Сходимость результатов моделирования
        /// </summary>
        /// <param name="xx"></param>
        private void Сonvergence(dorvatra.common.ChartArea chartArea, double[] xx)
        {
            List<double> y = new List<double>();

            // Prefix lengths run from 2 to n−1. For i = 2 only the first two values enter, and
            // their standard deviation uses divisor 1. Each pass copies the whole array, so the
            // work grows with n².
            for (int i = 2; i < xx.Length; i++)
            {
                List<double> tmp = xx.ToList();

                tmp = tmp.GetRange(0, i);

                double a = tmp.Average();

                double sum = 0d;
                for (int k = 0; k < tmp.Count; k++)
                    sum += Math.Pow(tmp[k] - a, 2d);

                double s = Math.Sqrt(sum / (tmp.Count - 1));

                // The threshold here is taken from the slider, as in Charts.
                double zz = (a - DBUtil.Helper.getDbl(this.slider_count.Text)) / s;
                double F = NORMSDIST(zz);

                // One point per prefix, so y has n−2 entries.
                y.Add(F);
            }

            // Drawing failures here are swallowed without a message.
            try
            {
            ZedGraph.GraphPane gr_pane = new ZedGraph.GraphPane();

            ZedGraph.PointPairList ppl = new ZedGraph.PointPairList();

            // The x axis counts from 0, which corresponds to a prefix of two values.
            for (int x = 0; x < y.Count; x++)
                ppl.Add(x, y[x]);

            gr_pane.AddCurve("", ppl, System.Drawing.Color.Black, ZedGraph.SymbolType.None);

            gr_pane.Title.Text = "Сходимость результатов моделирования";
            gr_pane.XAxis.Title.Text = "Количество реализаций";
            gr_pane.YAxis.Title.Text = "Вероятность отказа";

            // The pane is added to the control's master pane directly, not through chartArea.
            zgc.MasterPane.Add(gr_pane);

            zgc.AxisChange();

            zgc.Invalidate();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Закон распределения вероятности для стандартизированного значения z 
        /// стандартного нормального распределения
        /// </summary>
        /// <param name="Zscore"></param>
        /// <returns></returns>
        private static double NORMSDIST(double Zscore)
        {
            // x is |Zscore|/√2, so the polynomial in t approximates the complementary error
            // function of x.
            double x = Math.Abs(Zscore) / Math.Sqrt(2.0);
            double t = 1.0 / (1.0 + 0.3275911 * x);
            double u1 = -(x * x);
            // pdf holds 0.5·erfc(x), the standard normal area beyond |Zscore|. At Zscore 0, t is
            // 1, the coefficients sum to about 1, and pdf is 0.5.
            double pdf = 0.5 * (((((1.061405429 * t - 1.453152027) * t) + 1.421413741) * t - 0.284496736) * t + 0.254829592) * t * Math.Exp(u1);

            // Negative inputs take the complement, so for either sign the result is the
            // probability of exceeding Zscore: −2 gives about 0.977, and 2 about 0.023.
            if (Zscore < 0)
                return 1 - pdf;

            return pdf;
        }

        /// <summary>
        /// Naive computation of fluctuation scale
        /// </summary>
        /// <param name="pearson"></param>
        /// <param name="lag"></param>
        /// <returns></returns>
        public static double NaiveFluctuationScale(double[] pearson, double[] lag)
        {
            // Scans coefficients in lag order and stops at the first negative one, returning the
            // midpoint between the previous lag (0 before the first) and that lag. Example:
            // pearson {1, 0.4, −0.1} with lag {0, 1, 2} gives 1.5. With no negative coefficient
            // the result is +∞. lag must be at least as long as the part of pearson scanned.
            double newx = 0;
            int ix = 0;
            foreach (double pi in pearson)
            {
             
                double p = pi;
                if (p < 0)
                {
                    double x = newx + ((double)lag[ix] - newx) / 2;
                    return x;
                }

                newx = lag[ix];
                ix++;
            }

            return double.PositiveInfinity;
        }

        /// <summary>
        /// Finds where the coefficients from Pearson first stop being positive. It passes the zero
        /// level, the two neighbouring coefficients and their offsets from the position of z's
        /// minimum to MathEx.Remap. Fewer than two coefficients give NaN; no such change gives 0.
        /// </summary>
        private double Sofz(double[] z, double[] fx)
        {
 
            int zi0 = Array.IndexOf(z, z.Min());

            List<double> Z = z.ToList();
            
            List<double> o = Pearson(z, fx);

            if (o.Count < 2)
                return double.NaN;

            for (int act = 1; act < o.Count; act++)
            {
                // The negated test also stops at NaN coefficients, since NaN > 0 is false.
                if (!(o[act] > 0))
                {
                    double pnow = o[act - 1];
                    double pnext = o[act];
                    // Offsets are measured from z at the index of its minimum, reading z at zi0 +
                    // act − 1 and zi0 + act.
                    double referencePoint = Z[zi0];
                    double x1 = Z[zi0 + act - 1] - referencePoint;
                    double x2 = Z[zi0 + act] - referencePoint;
                    return MathEx.Remap(0, pnow, pnext, x1, x2);
                }
            }

            return 0;

        }

        /// <summary>
        /// Square of the Pearson correlation, built from centred sums. Example: x {1,2,3} and y
        /// {2,4,6} give centred products summing to 4 and sqrt(2·8) = 4, so r = 1 and the result is
        /// 1. A constant series gives 0/0 = NaN, and yi must be at least as long as xi.
        /// </summary>
        public double Rsquared(double[] xi, double[] yi)
        {
            int m = xi.Length;

            double sx = xi.Sum() / m;
            double sy = yi.Sum() / m;

            double[] x_x = xi.Select((x, index) => x - sx).ToArray();
            double[] y_y = yi.Select((y, index) => y - sy).ToArray();

            double[] x_x_2 = x_x.Select((x, index) => Math.Pow(x, 2d)).ToArray();
            double[] y_y_2 = y_y.Select((y, index) => Math.Pow(y, 2d)).ToArray();

            double[] xy_mult = x_x.Select((_, index) => _ * y_y[index]).ToArray();

            double rr = xy_mult.Sum() / Math.Sqrt(x_x_2.Sum() * y_y_2.Sum());

            double res = Math.Pow(rr, 2d);

            return res;
        }

        /// <summary>
        /// The lag-0 value 1 always comes first. One coefficient follows for each lag from 1 up to,
        /// but not including, the distance from the index of z's minimum to that of its maximum. If
        /// the maximum sits at or before the position just after the minimum, only the 1 is
        /// returned.
        /// </summary>
        private List<double> Pearson(double[] z, double[] fx)
        {
            List<double> res = new List<double>();
            res.Clear();

            res.Add(1);
            //трим по
            //фаза нарастания
            int mini = Array.IndexOf(z, z.Min());
            int maxi = Array.IndexOf(z, z.Max());

            double[] FX = fx;
            for (int x = mini+1; x < maxi; x++)
            {
                int lag = x - mini;
                // The window bounds and lag are passed with fx to MathEx.PearsonAutocorrelation,
                // whose own rules set each value.
                double val = MathEx.PearsonAutocorrelation(FX, mini, maxi, lag);
                res.Add(val);
            }
            
            return res;
        }

        /// <summary>
        /// Index 1, the position of the lognormal entry in distr, maps x to ln x; any other index
        /// returns x unchanged.
        /// </summary>
        private double ToDistrbution(double x, int distr)
        {
            if (distr == 1)
                return Math.Log(x);

            return x;
        }

        /// <summary>
        /// Removes in place every column whose type is not listed, and returns the same table. The
        /// loop runs from the last column down, so a removal never shifts a column still to be
        /// checked.
        /// </summary>
        public DataTable FilterDataTable(DataTable _dt, List<Type> types)
        {
            for (int i = _dt.Columns.Count - 1; i >= 0; i--)
            {
                if (!TypeEquasTypes(_dt.Columns[i].DataType, types))
                    _dt.Columns.RemoveAt(i);
            }

            return _dt;
        }

        /// <summary>
        /// Same in-place removal, keeping only columns whose index is listed. Thanks to the
        /// backward loop, the indices refer to positions before any removal.
        /// </summary>
        public DataTable FilterDataTable(DataTable _dt, List<int>col_nums)
        {
            for (int i = _dt.Columns.Count - 1; i >= 0; i--)
            {
                if (!col_nums.Contains(i))
                    _dt.Columns.RemoveAt(i);
            }

            return _dt;
        }

        /// <summary>
        /// Builds a new table with read-only copies of the named columns, in source order. Every
        /// row is copied, with double cells rounded to round digits, and the source table is left
        /// untouched.
        /// </summary>
        public DataTable FilterDataTable(DataTable _dt, List<string> col_headers, int round = 2)
        {
            DataTable res = new DataTable();
            DataView dv = new DataView();
            dv.Table = new DataTable("Data");

            for (int i = 0; i < _dt.Columns.Count; i++)
            {
                if (col_headers.Contains(_dt.Columns[i].ColumnName))
                {
                    DataColumn cl = new DataColumn(_dt.Columns[i].ColumnName, _dt.Columns[i].DataType);
                    cl.ReadOnly = true;
                    dv.Table.Columns.Add(cl);
                }

            }

            for (int i = 0; i < _dt.Rows.Count; i++)
            {
                DataRow row = dv.Table.NewRow();
                // c is the position in the new table and advances only on kept columns.
                int c = 0;
                for (int k = 0; k < _dt.Columns.Count; k++)
                {
                    if (col_headers.Contains(_dt.Columns[k].ColumnName))
                    {
                        if (dv.Table.Columns[c].DataType == typeof(double))
                            row[c] = Math.Round(Convert.ToDouble(_dt.Rows[i][k]), round);
                        else
                            row[c] = _dt.Rows[i][k];

                        c++;
                    }
                }

                dv.Table.Rows.Add(row);
            }

            // ToTable returns a copy of the view's table, which becomes the result.
            res = dv.ToTable();

            return res;
        }

        /// <summary>
        /// Exact Type equality against each entry; a derived type or a Nullable&lt;T&gt; does not
        /// match its base or underlying type.
        /// </summary>
        private bool TypeEquasTypes(Type t, List<Type> types)
        {
            foreach (Type tt in types)
                if (tt == t)
                    return true;

            return false;
        }

        /// <summary>
        /// Turns a list into a table named after T, with one column per public instance property in
        /// the order reflection returns them, and one row per item.
        /// </summary>
        public DataTable ToDataTable<T>(List<T> items)
        {
            DataTable dataTable = new DataTable(typeof(T).Name);

            //Get all the properties
            System.Reflection.PropertyInfo[] Props = typeof(T).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            // Nullable property types are unwrapped because DataTable columns cannot be typed
            // Nullable<T>; an int? property becomes an int column.
            foreach (System.Reflection.PropertyInfo prop in Props)
            {
                //Defining type of data column gives proper data table 
                var type = GetCoreType(prop.PropertyType);
                //Setting column names as Property names
                dataTable.Columns.Add(prop.Name, type);
            }
            foreach (T item in items)
            {
                // Row values follow the same property order as the columns.
                var values = new object[Props.Length];
                for (int i = 0; i < Props.Length; i++)
                {
                    //inserting property values to datatable rows
                    values[i] = Props[i].GetValue(item, null);
                }
                dataTable.Rows.Add(values);
            }
            return dataTable;
        }

        /// <summary>
        /// Same exact-match test as TypeEquasTypes, exposed publicly.
        /// </summary>
        public bool EquasTypes(Type t, List<Type> lt)
        {
            foreach (Type tt in lt)
                if (t == tt)
                    return true;

            return false;
        }
        
        /// <summary>
        /// True for every reference type and for Nullable&lt;T&gt;; false for plain value types
        /// such as int.
        /// </summary>
        public static bool IsNullable(Type t)
        {
            return !t.IsValueType || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>));
        }

        /// <summary>
        /// Returns the underlying type for Nullable&lt;T&gt;, so int? gives int. Reference types,
        /// plain value types and null come back unchanged.
        /// </summary>
        public static Type GetCoreType(Type t)
        {
            if (t != null && IsNullable(t))
            {
                if (!t.IsValueType)
                    return t;
                
                return Nullable.GetUnderlyingType(t);
            }
            
            return t;
        }

        /// <summary>
        /// Преобразование отфильтрованых данных
        /// </summary>
        /// <param name="val"></param>
        /// <param name="k"></param>
        /// <returns></returns>
        private double[] DataFilter(double[] val, int k)
        {
            // k follows the datal order: 1 centres, 2 standardizes and 3 rescales to 0..1; any
            // other k returns a copy.
            if (k == 1)
                return Centered(val);
            else
                if (k == 2)
                    return Standardized(val);
                else
                    if (k == 3)
                        return Normalized(val);

            return val.ToArray();
        }

        
        /// <summary>
        /// Приводим к системе с центром в зачале координат
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private double[] Centered(double[] val)
        {
            // Works on a copy: {1, 2, 3} becomes {−1, 0, 1}. An empty array throws in Average.
            double[] res = val.ToArray();
            double avg = res.Average();

            res = res.Select(x => x - avg).ToArray();

            return res;
        }
        /// <summary>
        /// Преобразуем данные к системе с центром в мат ожидании
        /// и в единице масштаба
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private double[] Standardized(double[] val)
        {
            // Divides by the n−1 sigma: {1, 2, 3} has mean 2 and sigma 1, giving {−1, 0, 1}.
            // All-equal values give 0/0 = NaN.
            double[] res = val.ToArray();

            double avg = res.Average();
            double sigma = Sigma(res);

            res = res.Select(x => (x - avg) / sigma).ToArray();

            return res;
        }
        /// <summary>
        /// Min-max scaling of a copy: {2, 4, 6} becomes {0, 0.5, 1}. Equal values give NaN
        /// everywhere.
        /// </summary>
        private double[] Normalized(double[] val)
        {
            double[] res = val.ToArray();

            double min = res.Min();
            double max = res.Max();

            res = res.Select(x => (x - min) / (max - min)).ToArray();

            return res;
        }

        /// <summary>
        /// Фильтрация аномалий
        /// </summary>
        /// <param name="val"></param>
        /// <param name="k"></param>
        /// <returns></returns>
        private double[] Outlier(double[] val, int k, out double out_count, double kk = 1.5)
        {
            // The kept fraction defaults to 1 so callers see nothing removed when filtering is
            // off; only k = 1 filters.
            out_count = 1d;

            if (k == 1)
                return Quartilized(val, out out_count, kk);

            return val.ToArray();
        }

        private double[] Quartilized(double[] val, out double out_count, double kk = 1.5)
        {
            out_count = 0d;

            // Keeps values strictly inside the fences q1 − kk·IQR and q3 + kk·IQR. Example: q1 2,
            // q3 6 and kk 1.5 give IQR 4 and a kept range of (−4, 12); a value exactly on a fence
            // is dropped.
            double q1 = Quartilie(val, 1);
            double q3 = Quartilie(val, 3);

            double IQR = Math.Abs(q3 - q1);

            double[] res = val.Where(x => x > q1 - kk * IQR && x < q3 + kk * IQR).ToArray();
            // An empty input makes this 0/0 = NaN.
            out_count = (double)res.Length / (double)val.Length;

            return res;
        }

        /// <summary>
        /// Квартили
        /// </summary>
        /// <param name="val"></param>
        /// <param name="Q"></param>
        /// <returns></returns>
        private double Quartilie(double[] val, int Q)
        {
            // Quartiles are medians of the values strictly below (Q = 1) or strictly above (Q = 3)
            // the overall median; values equal to the median belong to neither half. For {1..7}
            // the median is 4, the lower half {1,2,3} gives 2 and the upper half {5,6,7} gives 6.
            // An empty half returns 0, as does any Q other than 1, 2 or 3.
            double median = Median(val);
            if (Q == 1)
            {
                double[] Part = val.Where(x => x < median).ToArray();
                if (Part.Length > 0)
                {
                    double res = Median(Part);
                    return res;
                }
                return 0;
            }
            else if (Q == 2)
                return median;
            else if (Q == 3)
            {
                double[] Part = val.Where(x => x > median).ToArray();
                if (Part.Length > 0)
                {

                    double res = Median(Part);
                    return res;
                }
                return 0;
            }
            return 0;
        }


        public double Median(double[] val)
        {
            // Sorts a copy, leaving the caller's order intact; an empty array returns NaN.
            double[] sortedNumbers = val.ToArray();
            Array.Sort(sortedNumbers);

            int size = sortedNumbers.Length;
            if (size == 0)
                return Double.NaN;

            // An even count averages the two middle values, so {1, 3, 5, 7} gives 4; an odd count
            // takes the middle one.
            if (size % 2 == 0)
            {
                double numberBefore = sortedNumbers[size / 2 - 1];
                double numberAfter = sortedNumbers[size / 2];

                return (numberBefore + numberAfter) / 2;
            }

            return sortedNumbers[size / 2];
        }

        /// <summary>
        /// Среднее
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private double Averrage(double[] val)
        {
            //среднее арифметическое
            double sum = val.Average();

            // Mean by explicit summation. An empty array has already thrown in the Average call
            // just above.
            double res = 0;
            for (int i = 0; i < val.Length; i++)
            {
                res += val[i];
            }

            res = res / val.Length;

            return res;
        }

        private double Mode(double[] val)
        {
            if (val == null || val.Length == 0)
                throw new ArgumentException("Array is empty.");

            // Groups exactly equal values (no tolerance), finds the largest group size and returns
            // the first key of that size. When all values are distinct every group ties, and the
            // first key enumerated wins.
            var groups = val.ToLookup(x => x);
            int numberOfModes = groups.Max(x => x.Count());
            var modes = groups.Where(x => x.Count() == numberOfModes)
                                .Select(x => x.Key);
            return modes.FirstOrDefault();
        }

        /// <summary>
        /// Дисперсия
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private double Variance(double[] val)
        {
            double avg = val.Average();

            double res = 0;
            for (int i = 0; i < val.Length; i++)
                res += Math.Pow(val[i] - avg, 2d);

            // Sample variance with divisor n−1: {1, 2, 3} gives 2/2 = 1, and a single value gives
            // 0/0 = NaN.
            res = res / (val.Length - 1);
            
            return res;
        }

        /// <summary>
        /// Сигма, Средняя квадратическа ошибка
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private double Sigma(double[] val) 
        {
            double avg = val.Average();
            double sum = 0;
            for (int i = 0; i < val.Length; i++)
                sum += Math.Pow(val[i] - avg, 2d);

            // Square root of the same n−1 variance, recomputed here rather than by calling
            // Variance.
            sum = Math.Sqrt(sum / (val.Length - 1));

            return sum;
        }

        
        /// <summary>
        /// Коэффициент вариации
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private double CfVariance(double[] val)
        {
            double s = Sigma(val);
            double avg = val.Average();

            // Percent: sigma 2 around a mean of 10 gives 20. A zero mean gives infinity or NaN.
            double V = (s / avg) * 100;

            return Math.Round(V, 3);
        }

        /// <summary>
        /// Асимметрия
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private double Asymmetry(double[] val)
        {
            double s = Sigma(val);
            double avg = val.Average();

            double m = 0;

            double sum = 0;
            for (int i = 0; i < val.Length; i++)
                sum += Math.Pow(val[i] - avg, 3);

            // The third central moment is divided by n and then by s³, where s is the n−1 sigma;
            // the result is rounded to 3 places.
            sum = sum / val.Length;

            m = sum / Math.Pow(s, 3);

            return Math.Round(m, 3);
        }
        /// <summary>
        /// Эксцесс
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private double Excess(double[] val)
        {
            double s = Sigma(val);
            double avg = val.Average();

            double e = 0;

            double sum = 0;
            for (int i = 0; i < val.Length; i++)
                sum += Math.Pow(val[i] - avg, 4d);

            sum = sum / val.Length;

            // The fourth central moment (divisor n) is divided by s⁴, then 3 is subtracted, so a
            // normal shape reads near 0.
            e = sum / Math.Pow(s, 4) - 3;

            return Math.Round(e, 3);
        }

        /// <summary>
        /// Ковариация
        /// </summary>
        /// <param name="val"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        private double Covariance(double[] val, double[] val2)
        {
            double avg1 = val.Average();
            double avg2 = val2.Average();

            double cov = 0;

            for (int i = 0; i < val.Length; i++)
                cov += (val[i] - avg1) * (val2[i] - avg2);

            // Sample covariance with divisor n−1; val2 must be at least as long as val. It is
            // rounded to 3 places before any caller uses it.
            cov = cov / (val.Length - 1);

            return Math.Round(cov, 3);

        }

        /// <summary>
        /// Наиболее точный метод для вычисления интеграла
        /// Возвращает интеграл от минус бесконечности до Х
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public double CDF(double x, double mean, double sigma)
        {
            
            int i;
            double x1, result = 0, result2 = 0, y, temp, del, xsq, ysq, xnum, xden;

            // Results below double.Epsilon, the smallest positive double, are set to 0 at the end.
            double min_r = double.Epsilon;

            // Standardizes first: x = 13 with mean 10 and sigma 2 gives y = 1.5, and everything
            // below works on y.
            y = (x - mean) / sigma;

            x = y;
            
            x1 = x;
            xsq = Math.Abs(x1);

            // Central branch: y times a rational function in y² gives Φ(y) − 0.5, so result = 0.5
            // + temp and result2 = 0.5 − temp.
            if (xsq <= thrsh)
            {
                ysq = zero;
                if (xsq > MACHINE_EPSILON)
                    ysq = x1 * x1;

                xnum = a[4] * ysq;
                xden = ysq;
                
                for (i = 0; i < 3; i++)
                {
                    xnum = (xnum + a[i]) * ysq;
                    xden = (xden + b[i]) * ysq;
                }

                result = x1 * (xnum + a[3]) / (xden + b[3]);
                temp = result;
                result = half + temp;
                result2 = half - temp;
            }

            /* call erfc */
            else
                if (xsq <= root32)
                {
                    // Middle branch: a rational function in |y| gives the tail area once the
                    // Gaussian factor below is applied.
                    xnum = c[8] * xsq;
                    xden = xsq;
                    
                    for (i = 0; i < 7; i++)
                    {
                        xnum = (xnum + c[i]) * xsq;
                        xden = (xden + d[i]) * xsq;
                    }
                    
                    result = (xnum + c[7]) / (xden + d[7]);
                    // exp(−y²/2) is formed as exp(−ysq²/2)·exp(−del/2). ysq is |y| cut down to a
                    // multiple of 1/1.6 and del = y² − ysq², so the two exponents add up to y²/2
                    // exactly.
                    ysq = Math.Floor (xsq * sixten) / sixten;
                    del = (xsq - ysq) * (xsq + ysq);
                    result = Math.Exp (- (ysq * ysq * half)) * Math.Exp (- (del * half)) * result;
                    result2 = one - result;
                    // result is so far the tail beyond |y|. For positive y it is swapped with its
                    // complement, so result ends as the lower-tail probability Φ(y).
                    if (x1 > zero) 
                    {
                        temp = result;
                        result = result2;
                        result2 = temp;
                    }
                }

                else 
                {
                    // Outer branch for |y| > root32: the expansion in 1/y² corrects sqrpi before
                    // the division by |y|, giving the tail beyond |y| once the Gaussian factor is
                    // applied.
                    result = zero;
                    ysq = one / (x1 * x1);
                    xnum = p[5] * ysq;
                    xden = ysq;
                    
                    for (i = 0; i < 4; i++)
                    {
                        xnum = (xnum + p[i]) * ysq;
                        xden = (xden + q[i]) * ysq;
                    }

                    result = ysq * (xnum + p[4]) / (xden + q[4]);
                    result = (sqrpi - result) / xsq;
                    // Here the split uses the signed y; ysq² + del still equals y², so the factor
                    // is the same.
                    ysq = Math.Floor(x1 * sixten) / sixten;
                    del = (x1 - ysq) * (x1 + ysq);
                    result = Math.Exp(-(ysq * ysq * half)) * Math.Exp(- (del * half)) * result;
                    result2 = one - result;
                    if (x1 > zero) 
                    {
                        temp = result;
                        result = result2;
                        result2 = temp;
                    }
                }

            if (result < min_r)
                result = 0;

            if (result2 < min_r)
                result2 = 0;

            // Only the lower-tail value Φ(y) is returned.
            return result;
        }

        /// <summary>
        /// Приближенный метод на основе формулы Тейлора для вычислениия Интеграла Гаусса
        /// Возвращает интеграл x входит в [ {±z} u {0;+inf} ]
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        private double Phi(double x)
        {
            // constants
            double a1 =  0.254829592;
            double a2 = -0.284496736;
            double a3 =  1.421413741;
            double a4 = -1.453152027;
            double a5 =  1.061405429;
            double p  =  0.3275911;

            // Save the sign of x
            int sign = 1;
            if (x < 0)
                sign = -1;

            // The approximation works on |x|/√2, and the sign is restored at the end through Φ(−x)
            // = 1 − Φ(x).
            x = Math.Abs(x) / Math.Sqrt(2.0);

            // A&S formula 7.1.26
            double t = 1.0 / (1.0 + p * x);
            // y approximates erf(|x|/√2); at x = 0, t is 1, the bracket sums to about 1 and y is
            // about 0.
            double y = 1.0 - (((((a5 * t + a4) * t) + a3) * t + a2) * t + a1) * t * Math.Exp(-x * x);

            // At x = 0 this is 0.5; large positive x approaches 1 and large negative x approaches
            // 0.
            return 0.5 * (1.0 + sign * y);
        }


        /// <summary>
        /// Коэффициент корреляции
        /// </summary>
        /// <param name="val"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        private double Correlation(double[] val, double[] val2)
        {
            double cov = Covariance(val, val2);
            double s1 = Sigma(val);
            double s2 = Sigma(val2);
            // Divides the already rounded covariance by both n−1 sigmas, then rounds again.
            // Proportional series give 1, and a constant series gives 0/0 = NaN.
            double corc = cov / (s1 * s2);

            return Math.Round(corc, 3);

        }

        /// <summary>
        /// Автокорреляция
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private double AutoCorrelation(double[] val, int k)
        {
            double sum = 0f;
            double sum2 = 0f;

            double xi = Averrage(val);

            // The numerator sums the n−k overlapping products for lag k, and the denominator is
            // the full sum of squares, so lag 0 gives 1. Example: {1, 2, 3} with k = 1 gives
            // (−1)(0) + (0)(1) = 0 over 2, which is 0. A lag of n or more leaves the numerator at
            // 0.
            for (int i = 0; i < val.Length - k; i++)
            {
                sum += (val[i] - xi) * (val[i + k] - xi);
            }

            for (int i = 0; i < val.Length; i++)
            {
                sum2 += Math.Pow(val[i] - xi, 2d);
            }

            return Math.Round(sum / sum2, 3);
        }

        /// <summary>
        /// Автоковариации
        /// </summary>
        /// <param name="val"></param>
        /// <param name="k"></param>
        /// <returns></returns>
        private double AutoCovariance(double[] val, int k)
        {
            double sum = 0f;
            double xi = Averrage(val);

            // Unscaled sum of lagged products about the mean, rounded to 3 places and not divided
            // by n.
            for (int i = 0; i < val.Length - k; i++)
                sum += (val[i] - xi) * (val[i + k] - xi);

            return Math.Round(sum, 3);
        }

        /// <summary>
        /// Draws normal and lognormal cumulative curves over mean ± 3 sigma, plus an optional red
        /// marker; vale equal to −100 means no marker.
        /// </summary>
        private void DrawCumulative(dorvatra.common.ChartArea chartArea, string Title, int intNum, double[] yData0, double avg, double sigma, double vale = -100d)
        {
            ZedGraph.GraphPane myPane = new ZedGraph.GraphPane();

            myPane.CurveList.Clear();

            myPane.Title.Text = Title;

            // Lognormal parameters come from ln of each data value; any value ≤ 0 turns them into
            // NaN or infinity, and the green curve's values follow.
            double l_sigma = Sigma(yData0.Select(x => Math.Log(x)).ToArray());
            double l_avg = yData0.Select(x => Math.Log(x)).ToArray().Average();

            List<double> XV = new List<double>();
            List<double> fx = new List<double>();

            // Two passes: i = 1 builds the lognormal curve and i = 0 the normal one. XV keeps the
            // last pass, so the x range set below follows the normal curve.
            for (int i = 1; i >= 0; i--)
            {

                ZedGraph.PointPairList list1 = new ZedGraph.PointPairList();

                XV = new List<double>();
                fx = new List<double>();

                // Steps of 0.05 sigma from −3 to just under 3, about 120 points.
                for (double x = -3d; x < 3; x += 0.05)
                {
                    if (i == 0)
                    {
                        double xx = avg + x * sigma;

                        double f = CDF(xx, avg, sigma);

                        fx.Add(f);
                        XV.Add(avg + x * sigma);
                    }
                    else
                    {

                        // Lognormal points exist only where avg + x·sigma is positive; their CDF
                        // is taken at the log of that position.
                        if (avg + x * sigma > 0)
                        {
                            double y0 = Math.Log(avg + x * sigma);

                            double _f = CDF(y0, l_avg, l_sigma);

                            fx.Add(_f);
                            XV.Add(avg + x * sigma);
                        }
                    }

                }

                for (int xi = 0; xi < XV.Count; xi++)
                {
                    list1.Add(XV[xi], fx[xi]);
                }

                if (i == 0)
                {
                    ZedGraph.LineItem curve1 = new ZedGraph.LineItem("Нормальное", list1, System.Drawing.Color.Black, ZedGraph.SymbolType.None, 2f);
                    myPane.CurveList.Add(curve1);
                }
                else
                {
                    ZedGraph.LineItem curve1 = new ZedGraph.LineItem("Логнормальное", list1, System.Drawing.Color.DarkGreen, ZedGraph.SymbolType.None, 2f);
                    myPane.CurveList.Add(curve1);
                }
            }

            if (vale != -100d)
            {
                ZedGraph.PointPairList _list1 = new ZedGraph.PointPairList();

                //определим тип графика
                double x = avg + vale * sigma;

                // The marker sits at avg + vale·sigma, e.g. 10 + 1.5·2 = 13. The ±9999 ends run
                // past the fixed −0.1..1.1 y range, so the line crosses the whole pane.
                _list1.Add(x, -9999);
                _list1.Add(x, 9999);

                myPane.AddCurve("", _list1, System.Drawing.Color.Red, ZedGraph.SymbolType.None);
            }

            myPane.XAxis.Scale.Min = XV.Min() - 0.1;
            myPane.XAxis.Scale.Max = XV.Max() + 0.1;

            myPane.YAxis.Scale.Min = -0.1;
            myPane.YAxis.Scale.Max = 1.1;

            zgc.MasterPane.Add(myPane);
                        
            zgc.AxisChange();
            
            zgc.Invalidate();
        }

        /// <summary>
        /// Plots y against x with y on the horizontal axis. fx is shifted so its mean equals the
        /// mean of y, putting both shapes on one scale.
        /// </summary>
        private void DrawGraph(double[] x, double[] y, double[] fx, string title)
        {
            ZedGraph.GraphPane myPane = new ZedGraph.GraphPane();
            
            myPane.CurveList.Clear();

            myPane.Title.Text = title;

            ZedGraph.PointPairList list1 = new ZedGraph.PointPairList();
            ZedGraph.PointPairList list2 = new ZedGraph.PointPairList();
            
            double avg = y.Average();

            double f_avg = fx.Average();

            for (int i = 0; i < x.Length; i++)
            {
                list1.Add(y[i], x[i]);
                // Example: if y averages 5 and fx averages 2, every fx value is raised by 3.
                list2.Add(fx[i] - f_avg + avg, x[i]);
            }

            ZedGraph.LineItem curve1 = myPane.AddCurve("y", list1, System.Drawing.Color.Black, ZedGraph.SymbolType.Diamond);
            ZedGraph.LineItem curve2 = myPane.AddCurve("f(x)", list2, System.Drawing.Color.Red, ZedGraph.SymbolType.None);

            curve1.Line.IsVisible = true;
            curve2.Line.IsVisible = true;

            myPane.XAxis.Scale.Min = y.Min() - 0.1;
            myPane.XAxis.Scale.Max = y.Max() + 0.1;
            
            myPane.YAxis.Scale.Min = x.Min() - 0.1;
            myPane.YAxis.Scale.Max = x.Max() + 0.1;

            zgc.MasterPane.Add(myPane);

            zgc.AxisChange();

            zgc.Invalidate();
        }
        /// <summary>
        /// Density view: histogram bars from GetDispGraph, normal and lognormal curves scaled to
        /// the tallest bar, grey lines at special_vals, and a red line at avg + val·sigma unless
        /// val is −100. Errors are logged under the title instead of being thrown.
        /// </summary>
        public void LoadChartBar(dorvatra.common.ChartArea chartArea, string Title, int intNum, double[] yData0, double[] special_vals, double avg, double sigma, double val = -100d)
        {
            try
            {
                double[] arrX = new double[0];
                double[] arrY = new double[0];

                double[] xData = new double[0];
                double[] yData = new double[0];

                double chisquare = 0;

                ZedGraph.GraphPane myPane = new ZedGraph.GraphPane();

                myPane.Title.Text = Title;

                // The lognormal pass runs first and the normal pass second. The histogram arrays
                // are the same in both passes, and after the loop xData/yData hold the normal
                // curve.
                for (int distr = 1; distr >= 0; distr--)
                {
                    GetDispGraph(intNum, yData0, sigma, avg, out arrX, out arrY, out xData, out yData, out chisquare, distr);

                    ZedGraph.PointPairList ppl = new ZedGraph.PointPairList();

                    for (int i = 0; i < xData.Length; i++)
                        ppl.Add(xData[i], yData[i]);

                    if (distr == 0)
                    {

                        ZedGraph.LineItem line = new ZedGraph.LineItem("Нормальное", ppl, System.Drawing.Color.Black, ZedGraph.SymbolType.None, 2f);
                        myPane.CurveList.Add(line);
                    }
                    else
                    {
                        ZedGraph.LineItem line = new ZedGraph.LineItem("Логнормальное", ppl, System.Drawing.Color.DarkGreen, ZedGraph.SymbolType.None, 2f);
                        myPane.CurveList.Add(line);
                    }
                }

                double max = arrX.Max();
                double min = arrX.Min();

                // Highest bar count, used below for 5% headroom above the top.
                double max_val = arrY.Max() - 0;

                // Each marker is a vertical segment from −9999 to 9999; the y range set below
                // leaves only its visible part on screen.
                for (int i = 0; i < special_vals.Length; i++)
                {
                    //определим тип графика
                    ZedGraph.PointPairList list1 = new ZedGraph.PointPairList();

                    double x = special_vals[i];

                    list1.Add(x, -9999);
                    list1.Add(x, 9999);

                    myPane.AddCurve("", list1, System.Drawing.Color.Gray, ZedGraph.SymbolType.None);
                }

                if (val != -100d)
                {
                    ZedGraph.PointPairList list1 = new ZedGraph.PointPairList();

                    double x = avg + val * sigma;

                    list1.Add(x, -9999);
                    list1.Add(x, 9999);

                    myPane.AddCurve("", list1, System.Drawing.Color.Red, ZedGraph.SymbolType.None);
                }
                
                //добавляем данные на график
                ZedGraph.PointPairList list = new ZedGraph.PointPairList();

                for (int i = 0; i < arrX.Length; i++)
                {
                    list.Add(arrX[i], arrY[i]);
                }

                // intNum + 1 edges give intNum bars.
                AddBarAsCurve(myPane, list, System.Drawing.Color.LightBlue, "");
                
                // The x range is fixed to the mean ± 3 sigma, so bars and curve parts beyond it
                // are out of view.
                myPane.XAxis.Scale.Min = avg - 3d * sigma - 0.1;
                myPane.XAxis.Scale.Max = avg + 3d * sigma + 0.1;

                myPane.YAxis.Scale.Min = -1;

                // Example: a tallest bar of 12 with a curve peaking at 12 gives a top of 12.6.
                if (arrY.Max() > yData.Max())
                    myPane.YAxis.Scale.Max = arrY.Max() + max_val * 0.05;
                else
                    myPane.YAxis.Scale.Max = yData.Max() + max_val * 0.05;

                zgc.MasterPane.Add(myPane);

                zgc.AxisChange();

                zgc.Invalidate();
            }
            catch
            {
                DBUtil.SYSTEM_Logging.ErrorLog("Ошибка построения графика " + Title);
            }
        }
        
        /// <summary>
        /// Построение бара матрицы
        /// </summary>
        /// <param name="points"></param>
        /// <param name="color"></param>
        private void AddBarAsCurve(ZedGraph.GraphPane pane, ZedGraph.PointPairList points, System.Drawing.Color color, string title)
        {
            // Each pair of consecutive points makes one filled rectangle from x[i] to x[i+1] at
            // height y[i]. The last point only closes the previous bar, so n points give n − 1
            // bars, and fewer than 2 points draw nothing.
            for (int i = 0; i < points.Count - 1; i++)
            {
                ZedGraph.PointPairList p = new ZedGraph.PointPairList();
                p.Add(points[i].X, 0);
                p.Add(points[i].X, points[i].Y);
                p.Add(points[i + 1].X, points[i].Y);
                p.Add(points[i + 1].X, 0);

                ZedGraph.LineItem l = pane.AddCurve(title, p, System.Drawing.Color.Black);

                l.Line.Width = 1;
                l.Symbol.IsVisible = false;
                l.Line.Fill = new ZedGraph.Fill(color);
            }
        }

        public void LoadChartBell(dorvatra.common.ChartArea chartArea, string Title, double[] xData, double[] yData, double value)
        {
            ZedGraph.GraphPane myPane = new ZedGraph.GraphPane();

            ZedGraph.PointPairList list = new ZedGraph.PointPairList();
            ZedGraph.PointPairList list2 = new ZedGraph.PointPairList();
            ZedGraph.PointPairList val_ppl = new ZedGraph.PointPairList();

            // Points at or left of value also go into the red-filled curve; every point goes into
            // the outline.
            for (int i = 0; i < xData.Length; i++)
            {
                if (xData[i] <= value)
                    list.Add(xData[i], yData[i]);

                list2.Add(xData[i], yData[i]);
            }

            // Vertical black line at value, from 0 to 0.1 above the peak.
            val_ppl.Add(value, 0);
            val_ppl.Add(value, yData.Max() + 0.1);

            myPane.AddCurve("", val_ppl, System.Drawing.Color.Black, ZedGraph.SymbolType.None);
            myPane.AddCurve("", list2, System.Drawing.Color.Black, ZedGraph.SymbolType.None);

            ZedGraph.LineItem curve = myPane.AddCurve("", list, System.Drawing.Color.Black, ZedGraph.SymbolType.None);
            curve.Line.Fill = new ZedGraph.Fill(System.Drawing.Color.Red);

            myPane.Title.Text = Title;

            myPane.XAxis.Scale.Min = xData.Min() - 0.1;
            myPane.XAxis.Scale.Max = xData.Max() + 0.1;

            myPane.YAxis.Scale.Min = yData.Min() - 0.1;
            myPane.YAxis.Scale.Max = yData.Max() + 0.1;

            zgc.MasterPane.Add(myPane);

            zgc.AxisChange();

            zgc.Invalidate();
        }
        
        /// <summary>
        /// Plots autocorrelation (k = 1) or autocovariance (any other k) for every lag from 0 to
        /// n−1. Each lag is computed twice, once for the curve and once for the axis range.
        /// </summary>
        private void DrawGraph( List<double> x0, int k, string title2)
        {
            ZedGraph.GraphPane myPane = new ZedGraph.GraphPane();

            myPane.CurveList.Clear();

            List<System.Drawing.Color> Col = new List<System.Drawing.Color>() { System.Drawing.Color.Black, System.Drawing.Color.Red, System.Drawing.Color.Green, System.Drawing.Color.Blue, System.Drawing.Color.Yellow, System.Drawing.Color.LightBlue, System.Drawing.Color.Purple, System.Drawing.Color.Gray };
            
            ZedGraph.PointPairList list1 = new ZedGraph.PointPairList();

            List<double> xpoints = new List<double>();
            List<double> ypoints = new List<double>();

            for (int i = 0; i < x0.Count; i++)
            {
                xpoints.Add(i);

                if (k == 1)
                {
                    list1.Add(i, AutoCorrelation(x0.ToArray(), i));
                    ypoints.Add(AutoCorrelation(x0.ToArray(), i));
                }
                else
                {
                    list1.Add(i, AutoCovariance(x0.ToArray(), i));
                    ypoints.Add(AutoCovariance(x0.ToArray(), i));
                }
            }

            if (k == 1)
            {
                myPane.AddCurve("", list1, Col[0], ZedGraph.SymbolType.None);
                myPane.YAxis.Title.Text = "Автокорреляция";
            }
            else
            {
                myPane.AddCurve("", list1, Col[1], ZedGraph.SymbolType.None);
                myPane.YAxis.Title.Text = "Автоковариация";
            }

            //добавляем центральную ломанную
            ZedGraph.PointPairList list_center = new ZedGraph.PointPairList();

            myPane.AddCurve("", list_center, System.Drawing.Color.Red);

            myPane.XAxis.Title.Text = "Лаг";
            myPane.Title.Text = title2;
            
            // Axes span the lags and values, each padded by 0.1; an empty x0 makes Min throw.
            myPane.XAxis.Scale.Min = xpoints.Min() - 0.1;
            myPane.XAxis.Scale.Max = xpoints.Max() + 0.1;

            myPane.YAxis.Scale.Min = ypoints.Min() - 0.1;
            myPane.YAxis.Scale.Max = ypoints.Max() + 0.1;

            zgc.MasterPane.Add(myPane);

            zgc.AxisChange();

            zgc.Invalidate();
        }

        private double[] Regress(double[] x, double[] y, int k)
        {
            List<Approximation> regress = new List<Approximation>()
			{
				new YEqualsZeroApproximation(),
                new AverageApproximation(),
				new LinearApproximation(),
				new QuadraticApproximation(),
				new ExponentialApproximation()
			};

            // k follows the regres order (1 mean, 2 linear, 3 quadratic, 4 exponential); 0 and any
            // out-of-range k use the zero approximation.
            if (k > 0 && k < regress.Count)
                m_approximation = regress[k];
            else
                m_approximation = new YEqualsZeroApproximation();

            IEnumerable<double> xi = x.Select(xx => xx);
            IEnumerable<double> yi = y.Select(xx => xx);

            // Compute receives y first and x second. The returned function is then evaluated at
            // each y[i], so y must be at least as long as x.
            DoubleToDoubleFunction fun = m_approximation.Compute(yi, xi);

            double[] yy = new double[x.Length];

            for (int i = 0; i < x.Length; i++)
                yy[i] = fun(y[i]);

            return yy;
        }

        /// <summary>
        /// Fits a trend to the last column against row numbers 1..n, writes the fitted formula into
        /// expression and returns the fitted values.
        /// </summary>
        private double[] Regression()
        {
            int regressOrder = 1;

            int ind = trend.SelectedIndex; // metodType

            double[] clc = new double[regressOrder + 1];

            double[] xi = new double[dt.Rows.Count];
            double[] yi = new double[dt.Rows.Count];

            double[] y9 = new double[dt.Rows.Count];
            double[] eq = new double[dt.Rows.Count];
            
            // A last column that is not double leaves yi all zero.
            if (dt.Columns[dt.Columns.Count - 1].DataType == typeof(double))
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    xi[i] = i + 1;
                    yi[i] = Convert.ToDouble(dt.Rows[i][dt.Columns.Count - 1]);
                }
            }

            // The same index is passed on to EQ2ARR and EQ2STR, which use this numbering for their
            // formulas.
            switch (ind)
            {
                //линейный
                case 0: 
                    clc = Linear(xi, yi);
                    y9 = EQ2ARR(xi, clc, regressOrder, ind);
                    break;

                //экспонента
                case 1: 
                    clc = Exponetial(xi, yi);
                    y9 = EQ2ARR(xi, clc, regressOrder, ind);
                    // After fitting, yi becomes ln y, so the residuals in eq compare ln y with y9,
                    // which stays on the original scale.
                    yi = yi.Select((y, index) => Math.Log(y)).ToArray();
                    break;

                //логарифм
                case 2: 
                    clc = Logarithmic(xi, yi);
                    y9 = EQ2ARR(xi, clc, regressOrder, ind);
                    xi = xi.Select((x, index) => Math.Log(x)).ToArray();
                    break;

                //степенн ф-я
                case 3: 
                    clc = Power(xi, yi);
                    y9 = EQ2ARR(xi, clc, regressOrder, ind);
                    xi = xi.Select((x, index) => Math.Log(x)).ToArray();
                    yi = yi.Select((y, index) => Math.Log(y)).ToArray();
                    break;
                
                //полиномиальный
                case 4: 
                    clc = Polynomial(xi, yi, regressOrder);
                    y9 = EQ2ARR(xi, clc, regressOrder, ind);
                    break;
            }

            for (int i = 0; i < yi.Length; i++)
                eq[i] = yi[i] - y9[i];

            expression.Text = EQ2STR(clc, regressOrder, ind);
            
            return y9;
        }

        /// <summary>
        /// Evaluates the fitted formula for index k at every x. Indices 0–3 use two coefficients, 4
        /// is a polynomial, and 5–8 return x itself.
        /// </summary>
        private double[] EQ2ARR(double[] xi, double[] vals, int order, int k, string equation = "")
        {

            double[] ret = new double[xi.Length];
            ret = ret.Select((x, index) => x = 0).ToArray();

            // All four closed forms are evaluated whatever k is, so vals needs at least two
            // entries even in the polynomial case. The ln form gives NaN or −∞ for x ≤ 0.
            List<double[]> rets = new List<double[]>{
                xi.Select((x, index) => vals[1] * x + vals[0]).ToArray(),
                xi.Select((x, index) => vals[0] * Math.Exp(x * vals[1])).ToArray(),
                xi.Select((x, index) => vals[0] * Math.Log(x) + vals[1]).ToArray(),
                xi.Select((x, index) => vals[0] * Math.Pow(x, vals[1])).ToArray(),
                xi,xi,xi,xi,xi};

            switch (k)
            {
                //полином
                case 4:
                    // Polynomial with vals in rising power order: vals {1, 2}, order 1 and x = 3
                    // give 1 + 2·3 = 7.
                    for (int i = 0; i < xi.Length; i++)
                        for (int j = 0; j < order + 1; j++)
                            ret[i] += vals[j] * Math.Pow(xi[i], j);
                    break;
                default: ret = rets[k];
                    break;
            }

            return ret;
        }

        private string EQ2STR(double[] vals, int order, int k, string equation = "")
        {   

            string ret = "";

            // Coefficients are rounded to 4 places before formatting.
            vals = vals.Select(val => Math.Round(val, 4)).ToArray();

            string[] vals2 = vals.Select(x => x.ToString()).ToArray();

            // Each template picks coefficients by position; the linear one prints the slope ({1})
            // first.
            string[] rets = new string[] {
                String.Format("({1}) * x + ({0})",vals2),
                String.Format("({0}) * exp(x * ({1}))",vals2),
                String.Format("({0}) * ln(x) + ({1})",vals2),
                String.Format("({0}) * x ^ ({1})",vals2),
                "","","","",equation};

            switch (k)
            {
                //полином
                case 4:

                    // Reversed so the highest power comes first: vals {1, 2} with order 1 give (2)
                    // * x^1 + (1) * x^0.
                    Array.Reverse(vals2);

                    for (int i = 0; i < order + 1; i++)
                    {
                        ret += String.Format("({0}) * x^{1}", vals2[i], (order - i));

                        if (i != order)
                            ret += " + ";
                    }
                    break;
                default: ret = rets[k];
                    break;
            }

            return ret;
        }
        /*
         * Линейная регрессия - наиболее подходящая с статистической среды,  хорошо описывающая процессы,
         * в которых с увеличением независимой случайной величины происходит уменьшение или увеличение зависимой случайной величины.
         */


        /// <param name="xi">x</param>
        /// <param name="yi">y</param>
        /// <returns>[0]-свободный член,[1]-коэффициент при x</returns>
        public static double[] Linear(double[] xi, double[] yi)
        {
            // xi is wrapped as one row and transposed to an n×1 column, the shape Regression
            // expects; the result is [intercept, slope].
            double[][] xx = new double[][] { xi };
            double[][] xx2 = dorvatra.common.MathMatrix.MatrixTranspose(xx);

            double[] matryoshka2 = Regression(xx2, yi);

            return matryoshka2;
        }


        /// <param name="xi">x</param>
        /// <param name="yi">y</param>
        /// <returns>[0]-a,[1]-b</returns>
        public static double[] Exponetial(double[] xi, double[] yi)
        {
            // Fits ln y = ln a + b·x, so y must be positive. For y = 2·e^(3x) the fit gives
            // intercept ln 2 and slope 3, and exponentiating below returns [2, 3].
            yi = yi.Select((y, index) => Math.Log(y)).ToArray();

            double[][] xx = new double[][] { xi };
            double[][] xx2 = dorvatra.common.MathMatrix.MatrixTranspose(xx);

            //matryoshka -> [0]-free_coef, [1]-coef_of_x
            double[] matryoshka2 = Regression(xx2, yi);

            matryoshka2[0] = Math.Exp(matryoshka2[0]);

            return matryoshka2;
        }


        /// <param name="xi">x</param>
        /// <param name="yi">y</param>
        /// <returns>a[0]-right-down->left-up-> right coef[a+b(x)]</returns>
        public static double[] Logarithmic(double[] xi, double[] yi)
        {
            // Fits y = c0 + c1·ln x, then reverses to [c1, c0] so EQ2ARR can read vals[0]·ln x +
            // vals[1]; x must be positive.
            xi = xi.Select((x, index) => Math.Log(x)).ToArray();

            double[][] xx = new double[][] { xi };
            double[][] xx2 = dorvatra.common.MathMatrix.MatrixTranspose(xx);

            //matryoshka -> [0]-free_coef, [1]-coef_of_x
            double[] matryoshka2 = Regression(xx2, yi);

            Array.Reverse(matryoshka2);


            return matryoshka2;
        }


        /// <param name="xi">x</param>
        /// <param name="yi">y</param>
        /// <returns>[0]-a,[1]-b</returns>
        public static double[] Power(double[] xi, double[] yi)
        {
            // Fits ln y = ln a + b·ln x on positive data; exponentiating the intercept gives [a,
            // b] for a·x^b.
            xi = xi.Select((x, index) => Math.Log(x)).ToArray();

            yi = yi.Select((y, index) => Math.Log(y)).ToArray();

            double[][] xx = new double[][] { xi };
            double[][] xx2 = dorvatra.common.MathMatrix.MatrixTranspose(xx);

            //matryoshka -> [0]-free_coef, [1]-coef_of_x
            double[] matryoshka2 = Regression(xx2, yi);

            matryoshka2[0] = Math.Exp(matryoshka2[0]);

            return matryoshka2;
        }


        /// <param name="xi">x</param>
        /// <param name="yi">y</param>
        /// <param name="order">n</param>
        /// 
        /// <returns></returns>
        public static double[] Polynomial(double[] xi, double[] yi, int order)
        {
            double[][] xx = new double[][] { xi };
            double[][] xx2 = dorvatra.common.MathMatrix.MatrixTranspose(xx);

            // The result holds coefficients in rising power: index j belongs to x^j.
            double[] matryoshka = Regression(xx2, yi, order);

            return matryoshka;
        }

        public static double[] Regression(double[][] xi, double[] yi, int order = 1, int type=0)
        {
            // Design matrix with n rows and order + 1 columns. Column 0 is all ones; column j is
            // x^j when type is 0, or the (j−1)-th regressor of row i when type is 2.
            double[][] MatriFlex = dorvatra.common.MathMatrix.MatrixCreate(yi.Length, order + 1);
            double[][] yi4x4 = dorvatra.common.MathMatrix.MatrixCreate(yi.Length, 1);


            for (int i = 0; i < MatriFlex.Length; i++)
                for (int j = 0; j < MatriFlex[0].Length; j++)
                    switch (j)
                    {
                        case 0:
                            MatriFlex[i][j] = 1;
                            // The response column is filled in the same pass, on the j = 0 step.
                            yi4x4[i][j] = yi[i];
                            break;
                        default:
                            if (type == 0)
                                MatriFlex[i][j] = Math.Pow(xi[i][0], j);

                            if (type == 2)
                                MatriFlex[i][j] = xi[i][j - 1];

                            break;
                    }

            //end -> MaTRiFlEx


            double[][] mtrFlxTranspd = dorvatra.common.MathMatrix.MatrixTranspose(MatriFlex);

            // Least squares by the normal equations: the calls form Xᵀ, XᵀX, its inverse, Xᵀy and
            // finally (XᵀX)⁻¹Xᵀy. Example: x {1,2,3} and y {2,4,6} give XᵀX = [[3,6],[6,14]] and
            // Xᵀy = [12,28], so the intercept is 0 and the slope 2.
            double[][] xTxMtr = dorvatra.common.MathMatrix.MatrixProduct(mtrFlxTranspd, MatriFlex);

            double[][] xTxMtrInv = dorvatra.common.MathMatrix.MatrixInverse(xTxMtr);

            double[][] xTeMtr = dorvatra.common.MathMatrix.MatrixProduct(mtrFlxTranspd, yi4x4);

            double[][] matryoshka = dorvatra.common.MathMatrix.MatrixProduct(xTxMtrInv, xTeMtr);

            // The (order + 1)×1 result is transposed so its single row comes back as a flat array.
            double[] reg = dorvatra.common.MathMatrix.MatrixTranspose(matryoshka)[0];

            return reg;
        }


        /// <summary>
        /// Builds the histogram (xData edges, yData counts) and a fitted curve (xData2, yData2) for
        /// the normal (distr 0) or lognormal (distr 1) model, plus a chi-square statistic. Errors
        /// are swallowed, leaving whatever outputs were already assigned.
        /// </summary>
        public void GetDispGraph(int intNum, double[] yData0, double sigma, double avg, out double[] xData, out double[] yData, out double[] xData2, out double[] yData2, out double chisquare, int distr)
        {
            //парсим
            xData = new double[1];
            yData = new double[1];

            xData2 = new double[1];
            yData2 = new double[1];

            chisquare = 0;
            try
            {
                int n = yData0.Length;

                double[] mas = new double[n];

                for (int i = 0; i < n; i++)
                {
                    mas[i] = yData0[i];
                }
                // Find max and min.

                double max = mas.Max();
                double min = mas.Min();

                // Build a histogram.
                double deltXi = (max - min) / intNum;

                xData = new double[intNum + 1];
                yData = new double[intNum + 1];

                yData2 = new double[intNum + 1];

                // Bins before the last are half-open, [edge, edge + width). The last bin is
                // closed, [max − width, max], and index intNum repeats its count so the final edge
                // exists for drawing. Example: min 0, max 8 and intNum 4 give bins [0,2), [2,4),
                // [4,6) and [6,8].
                for (int i = 0; i < intNum + 1; i++)
                {
                    // Edges are rounded to 3 places for display; the counting uses unrounded
                    // bounds.
                    xData[i] = Math.Round(min + i * deltXi, 3);

                    int cl = 0;
                    for (int j = 0; j < n; j++)
                    {
                        if (i < intNum - 1)
                        {
                            if (mas[j] >= min + i * deltXi)
                            {
                                if (mas[j] < min + (i + 1) * deltXi)
                                    cl++;
                            }
                        }
                        else
                        {
                            if (mas[j] >= max - deltXi)
                            {
                                if (mas[j] <= max)
                                    cl++;
                            }
                        }
                    }
                    yData[i] = cl;
                }

                double[] statdata = new double[intNum + 1];


                //коррекция при несимметричности
                double[] statdata2 = new double[intNum + 1];

                for (int j = 0; j < yData.Length; j++)
                    statdata[j] = yData[j] * xData[j];

                double sumstatdata = statdata.Sum();
                double mean = sumstatdata / n;

                for (int j = 0; j < yData.Length; j++)
                    statdata2[j] = (xData[j] - mean) / sigma;

                //расчитываем хи квадрат

                double[] l_yData0 = yData0.Select(x => Math.Log(x)).ToArray();

                double l_avg = l_yData0.Average();

                double sum = 0d;
                for (int i = 0; i < l_yData0.Length; i++)
                {
                    sum += Math.Pow(l_yData0[i] - l_avg, 2d);
                }

                // Log-scale sigma with the n−1 divisor; non-positive data make these parameters
                // NaN or infinite.
                double l_sigma = Math.Sqrt(sum / (l_yData0.Length - 1));

                List<double> xpoints = new List<double>();

                // Curve abscissae run from −7 to +7 sigma in steps of 0.1, about 141 points.
                for (double i = -7d; i <= 7; i += 0.1)
                    xpoints.Add(sigma * i + avg);

                yData2 = new double[xpoints.Count];
                xData2 = new double[xpoints.Count];

                for (int i = 0; i < xpoints.Count; i++)
                {
                    if (distr == 0)
                    {
                        double y2 = 0;
                        double x = xpoints[i];

                        y2 = NormDev(x, avg, sigma);

                        yData2[i] = y2;
                    }
                    else if (xpoints[i] <= 0)
                    {
                        // The lognormal density is 0 where x is not positive, so ln is never taken
                        // of such values.
                        yData2[i] = 0;
                    }
                    else
                    {
                        yData2[i] = LogNormDev(xpoints[i], l_avg, l_sigma);
                    }
                }

                double[] Q2 = new double[yData.Length];
                for (int c = 0; c < yData.Length; c++)
                {
                    if (distr == 0)
                    {
                        double Q = NormDev(xData[c], avg, sigma);
                        // Expected share per bin is the width divided by sigma, times the density
                        // at the left edge, with n cancelling out. The lognormal case uses the
                        // log-scale sigma.
                        Q2[c] = ((n * deltXi) / sigma * Q) / n;
                    }
                    else
                    {
                        double Q = LogNormDev(xData[c], l_avg, l_sigma);
                        Q2[c] = ((n * deltXi) / l_sigma * Q) / n;
                    }
                }

                chisquare = ChiSqStat(yData, Q2);

                // The curve is first scaled to sum to 1, then stretched so its peak equals the
                // tallest bar; a peak count of 12 makes the curve top out at 12.
                double data2sum = yData2.Sum();

                for (int i = 0; i < yData2.Length; i++)
                    yData2[i] = yData2[i] / data2sum;

                double maxx = yData2.Max();
                double umnyal = 1d / maxx;

                double z = yData.Max();

                for (int i = 0; i < yData2.Length; i++)
                    yData2[i] = yData2[i] * umnyal * z;

                xData2 = xpoints.ToArray();
            }
            catch
            {
            }
        }


        public double ChiSqStat(double[] observed, double[] expected)
        {
            double res = 0d;
            // Sums (observed − expected)²/expected over the observed length. Observed 5 against
            // expected 4 adds 0.25; an expected 0 makes the sum infinite or NaN.
            for (int i = 0; i < observed.Length; i++)
                res += ((observed[i] - expected[i]) * (observed[i] - expected[i])) / expected[i];

            return res;
        }

        //нормальное рапределние
        private double NormDev(double x, double avg, double sigma)
        {
            // Gaussian exponent exp(−(x − avg)²/(2σ²)) times 1/√(2π·sigma); Math.Pow(e, ·) acts
            // like Math.Exp here. At x = avg the exponent is 0.
            return 1 / Math.Sqrt(2 * Math.PI * sigma) * Math.Pow(Math.Exp(1), -(Math.Pow(x - avg, 2) / (2 * Math.Pow(sigma, 2))));
        }

        //логнормальное распределение
        private double LogNormDev(double x, double avg, double sigma)
        {
            // Lognormal density for x > 0, with avg and sigma on the log scale. At x = 1 with avg
            // 0 the exponent vanishes, leaving 1/(sigma·√(2π)).
            double logn = (1 / (x * sigma * Math.Sqrt(2 * Math.PI))) * Math.Exp(-(Math.Pow(Math.Log(x) - avg, 2) / (2 * Math.Pow(sigma, 2))));
            return logn;
        }

        private void distribution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a change of graph type reconfigures the slider; any other sender goes straight
            // to the redraw.
            if (sender == this.typegraph)
            {
                grslid0.Visibility = Visibility.Visible;
                grslid1.Visibility = Visibility.Visible;
                grslid2.Visibility = Visibility.Visible;

                grid_reliability.Visibility = Visibility.Collapsed;

                slid.Height = new GridLength(30, GridUnitType.Pixel);
                slid0.Height = new GridLength(30, GridUnitType.Pixel);

                // Density and cumulative views: the slider counts sigmas from the mean, from −3 to
                // 3 in steps of 0.1.
                if (typegraph.SelectedItem.ToString() == typesgraph[0] || typegraph.SelectedItem.ToString() == typesgraph[1])
                {
                    slider_count_txt.Content = App.Dict.GetValue("STAT_SLDERSIGMA").ToString();
                    slider_val_txt.Content = App.Dict.GetValue("STAT_SLIDERSIGMAVAL").ToString();

                    this.slider.Value = 0;
                    this.slider.Minimum = -3;
                    this.slider.Maximum = 3;
                    this.slider.TickFrequency = 0.1d;

                }
                else if (typegraph.SelectedItem.ToString() == typesgraph[2] || typegraph.SelectedItem.ToString() == typesgraph[3])
                {
                    slider_count_txt.Content = App.Dict.GetValue("STAT_SELECTVAL").ToString();
                    slider_val_txt.Content = App.Dict.GetValue("LBL_PROBDESTR0").ToString();

                    // Changing slider.Value here can raise Slider_ValueChanged and so an extra
                    // Charts before the final one.
                    this.slider.Value = 1;

                    // Threshold views: the slider spans mean ± 3 sigma, except that its lower end
                    // is never above 1. Example: mean 10 and sigma 2 give min_v 4, so the slider
                    // runs from 1 to 16.
                    double min_v = DBUtil.Helper.getDbl(val_avg.Text) - 3 * DBUtil.Helper.getDbl(val_sigma.Text);
                    if (min_v > 1)
                        this.slider.Minimum = 1;
                    else
                        this.slider.Minimum = min_v;

                    this.slider.Maximum = DBUtil.Helper.getDbl(val_avg.Text) + 3 * DBUtil.Helper.getDbl(val_sigma.Text);
                    this.slider.TickFrequency = 0.05d;
                    grid_reliability.Visibility = Visibility.Visible;

                }
                else
                {
                    // Views without a slider collapse its rows to 1 pixel.
                    grslid0.Visibility = Visibility.Collapsed;
                    grslid1.Visibility = Visibility.Collapsed;
                    grslid2.Visibility = Visibility.Collapsed;

                    slid.Height = new GridLength(1, GridUnitType.Pixel);
                    slid0.Height = new GridLength(1, GridUnitType.Pixel);
                }
            }

            this.Charts();
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Every slider move recalculates the readouts and redraws.
            Calc(slider.Value);
        }

        private void Calc(double val)
        {
            // Example: slider 1.46, mean 10 and sigma 2 show 1.5 in slider_count and 12.92 in
            // slider_val, which uses the unrounded slider value.
            this.slider_count.Text = Math.Round(val, 1).ToString();
            this.slider_val.Text = Math.Round(DBUtil.Helper.getDbl(this.val_avg.Text) + val * DBUtil.Helper.getDbl(this.val_sigma.Text), 3).ToString();

            // In the threshold views Charts then overwrites slider_val with the failure
            // probability.
            this.Charts();
        }

        private void ch_sigma_Checked(object sender, RoutedEventArgs e)
        {
            // The marker list is rebuilt from scratch on each checkbox change. It reads the
            // statistics from their text boxes, so it reflects the last Charts run.
            chart_vals = new List<double>();

            if (ch_avg.IsChecked == true)
                this.chart_vals.Add(DBUtil.Helper.getDbl(this.val_avg.Text));

            if (ch_mode.IsChecked == true)
                this.chart_vals.Add(DBUtil.Helper.getDbl(this.val_mode.Text));
                       
            
            // Seven lines, from mean − 3 sigma to mean + 3 sigma.
            if (ch_sigma.IsChecked == true)
                for (int i = -3; i <= 3; i++)
                    this.chart_vals.Add(DBUtil.Helper.getDbl(this.val_avg.Text) + i * DBUtil.Helper.getDbl(this.val_sigma.Text));

            if (ch_max.IsChecked == true)
                this.chart_vals.Add(DBUtil.Helper.getDbl(this.val_max.Text));

            if (ch_min.IsChecked == true)
                this.chart_vals.Add(DBUtil.Helper.getDbl(this.val_min.Text));

            // Interquartile range taken from the displayed quartiles.
            double diff = Math.Abs(DBUtil.Helper.getDbl(this.val_q3.Text) - DBUtil.Helper.getDbl(this.val_q1.Text));

            if (true == this.ch_q1.IsChecked)
            {
                this.chart_vals.Add(DBUtil.Helper.getDbl(this.val_q1.Text));
                // Q1 adds both the quartile and its fence: q1 2, q3 6 and multiplier 1.5 give
                // lines at 2 and −4; Q3 likewise gives 6 and 12.
                this.chart_vals.Add(DBUtil.Helper.getDbl(this.val_q1.Text) - DBUtil.Helper.getDbl(this.val_q.Text) * diff);
            }

            if (true == this.ch_q3.IsChecked)
            {
                this.chart_vals.Add(DBUtil.Helper.getDbl(this.val_q3.Text));
                this.chart_vals.Add(DBUtil.Helper.getDbl(this.val_q3.Text) + DBUtil.Helper.getDbl(this.val_q.Text) * diff);
            }

            if (true == this.ch_median.IsChecked)
                this.chart_vals.Add(DBUtil.Helper.getDbl(this.val_median.Text));
            
            // The markers appear only in the density view.
            this.Charts();
        }
    }
}
