/*
 * Dialog that shows or collapses its screw and drill input groups according to the two constructor
 * flags, limits typing in its input boxes to digits and dots, and reports OK or Cancel through its
 * dialog result.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for СП24_Form.xaml
    /// </summary>
    public partial class СП24_Form : Window
    {
        public СП24_Form(bool screwFields, bool drillFields)
        {
            InitializeComponent();

            // Runs after InitializeComponent so it scales the height already set by the XAML, e.g.
            // 400 becomes 600.
            Height *= 1.5;

            // Collapsed, unlike Hidden, also frees the layout space of the group.
            var ss = screwFields ? Visibility.Visible : Visibility.Collapsed;
            foreach (var r in ScrewElements()) { r.Visibility = ss; }

            var sd = drillFields ? Visibility.Visible : Visibility.Collapsed;
            foreach (var r in DrillElements()) { r.Visibility = sd; }

        }
        private void SP24InputBoxStyle_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Only the newly typed text is tested, so a digit or '.' passes and anything else is
            // blocked by marking the event handled.
            var isValid = new Regex( @"^[0-9]*\.?[0-9]*$").IsMatch(e.Text);
            e.Handled = !isValid;
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private IEnumerable<FrameworkElement> ScrewElements()
        {
            return new FrameworkElement[] { lblScrewD, ScrewDiameter, lblLoad, LoadType };
        }
        private IEnumerable<FrameworkElement> DrillElements()
        {
            return new FrameworkElement[] { lblConcrete, ConcreteType};
        }
    }
}
