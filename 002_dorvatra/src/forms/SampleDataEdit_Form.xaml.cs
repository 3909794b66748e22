/*
 * Edits one SampleData value in a modal dialog, with the unit and value labels bound to the parent
 * Sample. The depth and value text boxes share a key filter that accepts only top-row digits and
 * Backspace. Comma, period and Oem2 insert a "." at the caret instead of their own character, and
 * the minus key toggles a leading sign. The caller checks isok after ShowDialog returns to decide
 * whether to keep the edits.
 */
using System.Data.SqlTypes;
using System.Linq;
using dorvatra.models;
namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for SampleDataEdit_Form.xaml
    /// </summary>
    public partial class SampleDataEdit_Form : System.Windows.Window
    {
        public SampleData d { get; set; }
        public bool isok { get; set; }
        public SampleDataEdit_Form(SampleData pd, Sample s)
        {
            InitializeComponent();

            d = pd;
            this.DataContext = d;

            LBL_UNT.DataContext = s;
            LBL_VAL.DataContext = s;

            isok = false;

            AddTextBox();
        }

        private void BTN_SAVE_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            this.isok = true;
            Close();
        }

        private void BTN_CANCEL_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
        private void TextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The caret position is read before any edit, because the inserts below change the
            // text and then set the caret relative to this saved index.
            var textBox = sender as System.Windows.Controls.TextBox;
            var caretIndex = textBox.CaretIndex;
            // Any key other than Backspace and D0 to D9 is marked handled so it is not typed;
            // numeric keypad digits fall into this group too.
            if (e.Key != System.Windows.Input.Key.Back
                && e.Key != System.Windows.Input.Key.D0
                && e.Key != System.Windows.Input.Key.D1
                && e.Key != System.Windows.Input.Key.D2
                && e.Key != System.Windows.Input.Key.D3
                && e.Key != System.Windows.Input.Key.D4
                && e.Key != System.Windows.Input.Key.D5
                && e.Key != System.Windows.Input.Key.D6
                && e.Key != System.Windows.Input.Key.D7
                && e.Key != System.Windows.Input.Key.D8
                && e.Key != System.Windows.Input.Key.D9)
            {
                e.Handled = true;

            }

            // These keys were already marked handled above, so only the "." inserted here reaches
            // the text; for example, "12" with the caret at 2 becomes "12." with the caret at 3.
            if (e.Key == System.Windows.Input.Key.OemComma
                || e.Key == System.Windows.Input.Key.OemPeriod
                || e.Key == System.Windows.Input.Key.Oem2)
            {
                textBox.Text = textBox.Text.Insert(caretIndex, ".");
                textBox.CaretIndex = caretIndex + 1;
            }

            // Add sign in case of OemMinus key
            if (e.Key == System.Windows.Input.Key.OemMinus)
            {
                // If a minus sign is already present, every "-" is removed; for example, "-3.5"
                // becomes "3.5".
                if (textBox.Text.Contains("-"))
                {
                    var str = textBox.Text.Replace("-", "");
                    textBox.Text = str;
                    e.Handled = true;
                    return;
                }

                // Otherwise the sign is put at the front and the caret moves right one place to
                // stay on the same digit; for example, "12" with the caret at 2 becomes "-12" with
                // the caret at 3.
                textBox.Text = "-" + textBox.Text;
                textBox.CaretIndex = caretIndex + 1;
            }
        }
        /// <summary>
        /// Attaches TextBox_KeyDown to the depth and value boxes, so both follow the same input
        /// rules.
        /// </summary>
        void AddTextBox()
        {
            System.Windows.Controls.TextBox[] tbs = { this.DEPTH, VAL };

            foreach (System.Windows.Controls.TextBox tb in tbs)
            {
                tb.KeyDown += new System.Windows.Input.KeyEventHandler(this.TextBox_KeyDown);
            }
        }
    }
}
