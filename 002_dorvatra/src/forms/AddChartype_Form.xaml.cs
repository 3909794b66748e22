/*
 * Shows a Chartype in a WPF window for editing and records through isAdded whether the user saved
 * it or cancelled.
 */
using dorvatra.models;
using System.Windows;
using System.Windows.Controls;

namespace dorvatra.forms
{/// <summary>
    /// Логика взаимодействия для AddChartype_Form.xaml
    /// </summary>
    public partial class AddChartype_Form : Window    {
        public Chartype ct { get; set; }
        public bool isAdded { get; set; }
        public AddChartype_Form(Chartype pct)    {
            InitializeComponent();
            ct = pct;
            // The passed-in Chartype is the DataContext, so the window's bindings edit that same
            // object, which Save then stores.
            DataContext = ct;
        }
        private void BTN_CANC_Click(object sender, RoutedEventArgs e)        {
            isAdded = false;
            Close();
        }
        private void BTN_SAVE_Click(object sender, RoutedEventArgs e)        {
            isAdded = true;
            ct.Save();
            Close();
        }
    }
}
