/*
 * A dialog whose OK and Cancel buttons set DialogResult to true or false and close it, so a caller
 * using ShowDialog can tell which was pressed; two other handlers open help.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for LoadMapParam_Form.xaml
    /// </summary>
    public partial class LoadMapParam : Window
    {
        public LoadMapParam()
        {
            InitializeComponent();
        }

        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void BTN_HELP_Click(object sender, RoutedEventArgs e)
        {
            App.OpenHelp("#_Toc506739916", 0);
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            var f = new SplashScreen("Resources/SplashScreen.png");
            // Passing false keeps the splash up until it is closed explicitly, which covers the
            // time the help form takes to construct; a zero TimeSpan then removes it without a
            // fade.
            f.Show(false);
            info_help_Form info = new info_help_Form("LoadMapParam_Form", 1);
            f.Close(new TimeSpan());
            info.ShowDialog();
            info = null;
        }
    }
}
