/*
 * Code-behind for the IGE editing window. Its only handler opens the help form modally, with a
 * splash image shown while the help form is built.
 */
using dorvatra.models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для IGEData_Form.xaml
    /// </summary>
    public partial class IGEData_Form : Window
    {
        public IGEData_Form()
        {
            InitializeComponent();
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // The splash is shown without auto-close and closed immediately once the help form's
            // constructor returns, so it covers only the time taken to build the form.
            SplashScreen splashScreen = new SplashScreen("Resources/SplashScreen.png");
            splashScreen.Show(false);
            info_help_Form f = new info_help_Form("ПОСТРОЕНИЕ ЦИФРОВЫХ МОДЕЛЕЙ", 1);
            splashScreen.Close(TimeSpan.Zero);
            f.ShowDialog();
            f = null;
        }
    }
}
