using System.Windows;
using DBUtil;

namespace dorvatra.forms
{
    /// <summary>
    /// Small dialog asking for the thickness of a soil layer; DialogResult is true after OK with
    /// a positive value.
    /// </summary>
    public partial class InputLayerThickness_Form : Window
    {
        /// <summary>
        /// The thickness entered, in metres, as text.
        /// </summary>
        public string Thickness { get; private set; }

        public InputLayerThickness_Form(double pthickness)
        {
            InitializeComponent();
            Title = App.Dict.GetValue("LBL_THICKNESS", "Мощность слоя, м");
            LBL_THICKNESS.Text = App.Dict.GetValue("LBL_THICKNESS", "Мощность слоя, м");
            // A zero thickness (a new layer) starts with an empty box.
            Thickness = pthickness > 0 ? Helper.DblToSt(pthickness, 2) : "";
            TB_THICKNESS.Text = Thickness;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TB_THICKNESS.Focus();
            TB_THICKNESS.SelectAll();
        }

        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            double h = Helper.getDbl(TB_THICKNESS.Text);
            if (h <= 0)
            {
                MessageBox.Show(App.Dict.GetValue("MSG_BADFLT", "Неверное значение"));
                TB_THICKNESS.Focus();
                return;
            }
            Thickness = Helper.DblToSt(h, 2);
            DialogResult = true;
        }
    }
}
