/*
 * Lets the user recolour soil types in a grid and save them; data is shown only when the form
 * opens with test type 2, and any other value leaves the grid empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace dorvatra.forms
{
    public partial class SBTColors_Form : Window
    {
        int testtype;

        public SBTColors_Form(int ptesttype)
        {
            InitializeComponent();
            if (ptesttype > 0)
            {
                this.testtype = ptesttype;
                FillDG();
            }
        }

        private void FillDG()
        {
            this.SBTColorsDG.DataContext = null;
            if (this.testtype == 2)
            {
                this.SBTColorsDG.DataContext = App.soiltypes.std;
            }
        }

        /// <summary>
        /// The button's Tag is the soil type id; the grid DataContext is cleared and reset so it
        /// rebinds to the same collection and shows the new colour.
        /// </summary>
        private void ChooseColor(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog cd = new System.Windows.Forms.ColorDialog();
            if (cd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Color clr = Color.FromArgb(cd.Color.A, cd.Color.R, cd.Color.G, cd.Color.B);
                int st_id = Int32.Parse(((Button)sender).Tag.ToString());
                App.soiltypes.SetSTColor(st_id, clr);
                this.SBTColorsDG.DataContext = null;
                if (this.testtype == 2)
                {
                    this.SBTColorsDG.DataContext = App.soiltypes.std;
                }
            }
        }

        private void BTN_CANC_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BTN_FORMSAVE_Click(object sender, RoutedEventArgs e)
        {
            // Only this button calls App.soiltypes.Save; cancelling closes without it.
            App.soiltypes.Save();
            this.Close();
        }

               
    }
}
