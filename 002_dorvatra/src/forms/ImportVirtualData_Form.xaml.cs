/*
 * Builds an ImportVirtualData for the given test place, binds the window to it, and on Import
 * shows a splash image while the import runs on the UI thread, then closes the dialog; Cancel
 * closes it without importing.
 */
using dorvatra.models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для ImportVirtualData_Form.xaml
    /// </summary>
    public partial class ImportVirtualData_Form : Window
    {
        private ImportVirtualData ImpData { get; set; } = null;
      
        public ImportVirtualData_Form(TestPlace ptp)
        {
            InitializeComponent();
            TestPlace tp = ptp;
            ImpData = new ImportVirtualData(tp, 4, 0.05, null);
            // Setting the DataContext lets the XAML bindings read and edit this same import object
            // before DoImport runs.
            this.DataContext = ImpData;
        }

        private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BTN_IMPORT_Click(object sender, RoutedEventArgs e)
        {
            if (ImpData != null)
            {
                SplashScreen splScreen = new SplashScreen("Resources/SplashScreen.png");
                // Passing false keeps the splash visible until it is closed explicitly after the
                // import, instead of closing it automatically.
                splScreen.Show(false);

                ImpData.DoImport();

                // The splash fades out over 500 milliseconds, while the dialog closes right away.
                splScreen.Close(TimeSpan.FromMilliseconds(500));
                this.Close();
            }
        }
    }
}
