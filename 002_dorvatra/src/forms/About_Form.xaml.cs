/*
 * Shows application version and licence details, and lets the user open the registration dialog
 * from the About window.
 */
using System.Windows;


namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for About_Form.xaml
    /// </summary>
    public partial class About_Form : Window
    {
        public About_Form()
        {
            InitializeComponent();

            // The version group box and the licence panel bind to separate application-wide
            // objects, so each can be rebound on its own.
            GbData.DataContext = App.AppVer;
            LicInfo.DataContext = App.LicInfo;


        }

        private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until registration closes, so the rebinding below sees any licence
            // data it changed.
            Register_Form rf = new Register_Form();
            rf.ShowDialog();

            // Clearing the DataContext before assigning the same object again makes WPF re-read
            // every binding; the main window is refreshed the same way so it shows the new licence
            // state.
            LicInfo.DataContext = null;
            LicInfo.DataContext = App.LicInfo;
            App.mainWnd.DataContext=null;
            App.mainWnd.DataContext = App.LicInfo;
            
        }
    }
}
