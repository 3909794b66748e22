/*
 * Shows the progress of a StabilitySlope run by polling it every 10 ms. The DispatcherTimer is
 * started in the constructor and stopped when the window closes. Each tick reads the run's current
 * and maximum counts and its elapsed timer, then updates the bar, the count text, the elapsed
 * time, an estimated remaining time and a percentage. The button sets ok before closing, so the
 * caller can tell a button close from other closes.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using dorvatra.models;

namespace dorvatra.forms
{

    public partial class GeometrizationProgress_Form
    {
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        StabilitySlope calc = new StabilitySlope();
        public bool ok = false;
        public GeometrizationProgress_Form(StabilitySlope _calc)
        {
            InitializeComponent();
            calc = _calc;
            test();
            // Runs once the native window source exists, which is the earliest point where changes
            // to the window's buttons can apply.
            this.SourceInitialized += (x, y) =>
            {
                this.HideMinimizeAndMaximizeButtons();
            };
        }

        private void test()
        {
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            dispatcherTimer.Start();
            this.Closed += (s, args) => dispatcherTimer.Stop();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            bar.Maximum = calc.CalcMaxCount;
            bar.Value = calc.CalcCurrCount;
            bar.Minimum = 0;
            maxcount.Content = calc.CalcCurrCount.ToString() + " / " + calc.CalcMaxCount.ToString();

            var ot = calc.timer.Elapsed;
            string elapsedTime = String.Format("{0:00}:{1:00}:{2:00}:{3:00}",
            ot.Hours, ot.Minutes, ot.Seconds, ot.Milliseconds / 10) + Environment.NewLine;
            time_p.Content = elapsedTime;


            double elapsed = ot.TotalMilliseconds;
            // Remaining time assumes a constant rate: elapsed / current * max - elapsed. For
            // example, 2000 ms at 10 of 50 gives 8000 ms, shown as 00:00:08:00.
            double rem = ((elapsed / (calc.CalcCurrCount) * calc.CalcMaxCount) - elapsed);
            double ms = (rem) % 1000;
            double sc = (rem / 1000) % 60;
            double mn = (rem / (1000 * 60)) % 60;
            double hh = (rem / (1000 * 60 * 60)) % 60;
            string estTime = String.Format("{0:00}:{1:00}:{2:00}:{3:00}",
            hh, mn, sc, ms /10) + Environment.NewLine;
            time_f.Content = estTime;

            bartext.Text = Math.Round((Convert.ToDouble(calc.CalcCurrCount) / Convert.ToDouble(calc.CalcMaxCount) * 100), 2).ToString() + "%";
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ok = true;
            this.Close();
        }
    }
}
