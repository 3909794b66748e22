/*
 * Plots each soil layer of a test as a coloured dot on one or two chart canvases, and lets the
 * user save the first chart as a PNG. The constructor picks the layout from the test type string.
 * For each layer it then picks a colour from the soil type and asks the two point builders for
 * positioned ellipses, which it adds to the canvases. Both builders map chart values to canvas
 * pixels on fixed scales and share one vertical log scale.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using dorvatra.models;
using System.IO;
using Microsoft.Win32;
using dorvatra.common;

#endregion


namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для SBTDiagram_form.xaml
    /// </summary>
    public partial class SBTDiagram_Form : Window
    {
        private Test test;


        /// <summary>
        /// Maps log10 of fr and log10 of qt to canvas pixels and centres a 10-pixel dot there. For
        /// example, fr 1 and qt 100 give x 316 and y 174, so Left is 311 and Top is 169. When fr is
        /// outside 0.1–10 or qt is outside 1–1000, it returns an ellipse with no size or brush,
        /// which is still added to the canvas but shows nothing.
        /// </summary>
        Ellipse putellipseCPT(double fr, double qt,Color c)
        {
            Ellipse el = new Ellipse();
            if ((qt >= 1) & (qt <= 1000)) { 

            if ((fr >= 0.1) & (fr <= 10))
            {
                double x = Math.Log10(fr) * 227d + 316d;
                double y = 500 - Math.Log10(qt) * 163;
                el.Width = 10;
                el.Height = 10;

                el.SetValue(Canvas.TopProperty, y - el.Height / 2.0);
                el.SetValue(Canvas.LeftProperty, x - el.Width / 2.0);
                el.SetValue(Panel.ZIndexProperty, 1002);
                el.Stroke = new SolidColorBrush(c);
                el.Fill= new SolidColorBrush(c);
            }
            }

            return el;

        }

        Ellipse putellipseCPTU(double bq, double qt, Color c)
        {
            Ellipse el = new Ellipse();
            if ((qt >= 1) & (qt <= 1000))
            {
                if ((bq >= -0.2) & (bq <= 1.4))
                {
                    // Bq is placed linearly across x, so bq 0 lands at 127 and bq 1 lands at 412,
                    // while y uses the same log scale as the other chart.
                    double x = bq * 285 + 127;
                    double y = 500 - Math.Log10(qt) * 163;
                    el.Width = 10;
                    el.Height = 10;

                    el.SetValue(Canvas.TopProperty, y - el.Height / 2.0);
                    el.SetValue(Canvas.LeftProperty, x - el.Width / 2.0);
                    el.SetValue(Panel.ZIndexProperty, 1002);
                    el.Stroke = new SolidColorBrush(c);
                    el.Fill = new SolidColorBrush(c);
                }
            }

            return el;

        }
        public SBTDiagram_Form(Test t,string tsttype)
        {
            test = t;

            this.InitializeComponent();

            // Test types "3" and "7" widen the window and show both charts; any other type shows
            // only the first chart at the narrower width.
            if ((tsttype=="3")|(tsttype=="7")) {
                this.Width = 1100;
                CPTDiag.Visibility = Visibility.Visible;
                CPTUDiag.Visibility = Visibility.Visible;
            } else
            {
                CPTDiag.Visibility = Visibility.Visible;
                CPTUDiag.Visibility = Visibility.Hidden;
                this.Width = 570;
            }

            Color sc;

                foreach (Layer l in t.layers)
                {
                // Red is the fallback for soil types outside 1–7, and each matching check below
                // overrides it.
                sc = Color.FromArgb(255, 255, 0, 0);
                if (l.soiltype==1)
                {
                    sc = Color.FromArgb(255, 218, 37, 28);
                }
                if (l.soiltype == 2)
                {
                    sc = Color.FromArgb(255, 183, 104, 62);
                }
                if (l.soiltype == 3)
                {
                    sc = Color.FromArgb(255, 73, 87, 120);
                }
                if (l.soiltype == 4)
                {
                    sc = Color.FromArgb(255, 68, 146, 133);
                }
                if (l.soiltype == 5)
                {
                    sc = Color.FromArgb(255, 124, 197, 161);
                }
                if (l.soiltype == 6)
                {
                    sc = Color.FromArgb(255, 192, 162, 100);
                }
                if (l.soiltype == 7)
                {
                    sc = Color.FromArgb(255, 239, 155, 73);
                }

                if ((tsttype == "3") | (tsttype == "7"))
                {

                    CanvCPTDiag.Children.Add(putellipseCPT(l.GetParamVal("Fr"), l.GetParamVal("Qtn"),sc));
                    // qt is divided by 1000 before plotting, so a qt of 50000 becomes 50 and lands
                    // at about y 223.
                    CanvCPTUDiag.Children.Add(putellipseCPTU(l.GetParamVal("Bq"), l.GetParamVal("qt")/1000, sc));
                }
                else
                {
                    CanvCPTDiag.Children.Add(putellipseCPT(l.GetParamVal("Fr"), l.GetParamVal("Qtn"),sc));
                }
                }
           
           
        }

        /// <summary>
        /// This constructor draws no points because it has no test to read layers from.
        /// </summary>
        public SBTDiagram_Form()
        {
            this.InitializeComponent();


        }

        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BTN_SAVE_Click(object sender, RoutedEventArgs e)
        {
            string folder = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\JalrovanField\\Reports";

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "PNG images (*.png)|*.png";
            { 
            // An empty saved report path falls back to the folder created above.
            string rp = (string)Settings.Read("SET_REPORTPATH");

            if (rp=="")
            { saveFileDialog.InitialDirectory = folder; }
            else
            { saveFileDialog.InitialDirectory = rp; }

            
            saveFileDialog.FileName = App.prj.nm + "_" + App.prj.ordernum + "_SBT.png";
            if (saveFileDialog.ShowDialog() == true)
                GeoUtils.CreateSaveBitmap(CanvCPTDiag, saveFileDialog.FileName);
            }
        }

        private void BTN_HELP_Click(object sender, RoutedEventArgs e)
        {
            App.OpenHelp("#_Toc506739929", 0);
        }
    }
}
