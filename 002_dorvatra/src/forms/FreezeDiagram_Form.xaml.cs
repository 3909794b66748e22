/*
 * Plots one red dot for a pair of values, qcs and qcv, on the window's canvas, and lets the user
 * save that canvas as a PNG image or open a help page. The constructor builds the dot through
 * putellipseCPT before adding it. Saving picks its starting folder from the SET_REPORTPATH
 * setting, or else from a Reports folder under the user's documents folder, and builds the file
 * name from the current project's fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using dorvatra.common;

namespace dorvatra.forms
{
    /// <summary>
    /// FreezeDiagram_Form.xaml
    /// </summary>
    public partial class FreezeDiagram_Form : Window
    {
        public FreezeDiagram_Form(double qcs, double qcv)
        {
            InitializeComponent();

            CanvCPTDiag.Children.Add(putellipseCPT(qcs, qcv, Color.FromArgb(0xFF, 0xDA, 0x25, 0x1C)));

        }

        private Ellipse putellipseCPT(double qcs, double qcv, Color c)
        {
            Ellipse ell = new Ellipse();
            // Inputs outside this range still return an ellipse, but with no size, position or
            // brush set, so adding it to the canvas draws nothing.
            if ((qcv / qcs) <= 10.0 && (qcv / qcs) > 0.0 && qcv > 0.0 && qcv < 40.0)
            {
                // For example, qcv = 20 and qcs = 4 give a ratio of 5, so x = 5 * 45 + 50 = 275
                // and y = 475 - 20 * 11 = 255.
                double x = ((qcv / qcs) * 45.0) + 50.0;
                double y = 475.0 - (qcv * 11.0);

                ell.Width = 10;
                ell.Height = 10;
                // Subtracting half the width and height puts the dot's centre, not its corner, at
                // (x, y).
                ell.SetValue(Canvas.TopProperty, (double)(y - (ell.Height / 2.0)));
                ell.SetValue(Canvas.LeftProperty, (double)(x - (ell.Width / 2.0)));
                ell.SetValue(Panel.ZIndexProperty, 1002);
                ell.Stroke = new SolidColorBrush(c);
                ell.Fill = new SolidColorBrush(c);
            }
            return ell;
        }

        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BTN_SAVE_Click(object sender, RoutedEventArgs e)
        {
            string repFileName = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\JalrovanField" + "\\" + "Reports";
            if (!System.IO.Directory.Exists(repFileName))
            {
                System.IO.Directory.CreateDirectory(repFileName);
            }

            Microsoft.Win32.SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog1.Filter = "PNG images (*.png)|*.png";
         
            string reppath = (string)models.Settings.Read("SET_REPORTPATH");
            // An empty setting falls back to the default Reports folder, which is created above if
            // it does not exist.
            if (reppath == "")
            {
                saveFileDialog1.InitialDirectory = repFileName;
            }
            else
            {
                saveFileDialog1.InitialDirectory = reppath; 
            }
            saveFileDialog1.FileName = App.prj.nm + "_" + App.prj.ordernum + "_SBT.png";
            if (saveFileDialog1.ShowDialog() == true)
            {
                GeoUtils.CreateSaveBitmap(CanvCPTDiag, saveFileDialog1.FileName);
            }
        }

        private void BTN_HELP_Click(object sender, RoutedEventArgs e)
        {
            App.OpenHelp("#_Toc506739929", 0);
        }
    }
}
