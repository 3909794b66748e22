/*
 * Shows a project's buildings in a tree and, for the chosen building, a bed-coefficient image on a
 * canvas with a grid of its colour scale. Picking a tree node loads the Building into bld, binds
 * its BedCoefColors as the window DataContext and redraws through upd_isogram. That redraw also
 * stores the pwidth and scale the canvas click handler needs to turn a pixel back into metres.
 * Colour edits and resets change the building's colours and rebind the grid, refresh redraws with
 * the ShepardCB value and then saves the colours, and the canvas can be written out as a PNG.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using dorvatra.common;
using dorvatra.models;

namespace dorvatra.forms
{
    public partial class BedCoefficient_Form : Window
    {
        /// <summary>
        /// Building currently shown; null until one is chosen, and in that case the drawing,
        /// refresh, reset and click handlers do nothing with it.
        /// </summary>
        dorvatra.models.Building bld = null;        
        /// <summary>
        /// Pixel width the image is drawn at; upd_isogram sets it to 500 before each use, so the
        /// 250 here only lasts until the first redraw.
        /// </summary>
        double pwidth = 250;
        /// <summary>
        /// Canvas pixels per image pixel, set by upd_isogram; the click handler divides by it, so
        /// it must come from the latest redraw.
        /// </summary>
        double scale;

        /// <summary>
        /// pObjectId is a building id; 0 opens the window with only the tree filled and nothing
        /// bound or drawn.
        /// </summary>
        public BedCoefficient_Form(int pObjectId = 0)
        {
            InitializeComponent();
            FillTV(pObjectId);
            if (pObjectId > 0)
            {
                this.bld = App.prj.GetBuilding(pObjectId);
                FillDG();
                // Drawing waits for Loaded because the scale comes from BedCoefCanv.ActualWidth,
                // which is 0 before layout and would give (0 - 100) / 500 = -0.2.
                this.Loaded += (s, e) => upd_isogram(2);
            }
        }

        /// <summary>
        /// Rebuilds the tree as one root with the project name and Tag "0", plus one child per
        /// building of the current project ordered by id; the child whose id equals pObjectId is
        /// marked selected.
        /// </summary>
        private void FillTV(int pObjectId = 0)
        {
            this.TrvObjects.Items.Clear();
            TreeViewItem tv_root = new TreeViewItem();
            TreeViewItem tv_item = null;

            tv_root.Header = App.prj.nm;
            tv_root.Tag = "0";
            tv_root.IsExpanded = true;

            DBUtil.ResultData Res = App.db.OpenSQLP("select b.id as idBld, b.nm as nmBld from buildings b where b.link_projects =  @p1 order by b.id", new string[] { App.prj.id.ToString() }, false, true);
            foreach (System.Data.DataRow row in Res.Data.Rows)
            {
                tv_item = new TreeViewItem();
                tv_item.Header = row["nmBld"].ToString();
                // The "bld:" prefix is what TrvObjects_SelectedItemChanged splits on to tell
                // building nodes from the root.
                tv_item.Tag = "bld:" + row["idBld"].ToString();
                tv_root.Items.Add(tv_item);
                if (Int32.Parse(row["idBld"].ToString()) == pObjectId)
                {
                    tv_item.IsSelected = true;
                }
            }
            this.TrvObjects.Items.Add(tv_root);
        }

        private void FillDG()
        {
            if (this.bld != null)
            {
                // This sets the window DataContext, which ColorsDG inherits through
                // ItemsSource="{Binding}"; ChooseColor and Reset refresh this same window
                // DataContext.
                this.DataContext = bld.BedCoefColors;
            }
        }

        /// <summary>
        /// Only Tags starting with "bld" change the building; selecting the root leaves bld as it
        /// was but still rebinds and redraws. The building is reloaded only when the id differs, so
        /// reselecting the same one keeps the loaded object and its colour edits.
        /// </summary>
        private void TrvObjects_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if ((TreeViewItem)e.NewValue != null)
            {
                int newBldId = 0;
                int curBldId = 0;
                if (bld != null)
                {
                    curBldId = bld.id;
                }
                string pk = ((TreeViewItem)e.NewValue).Tag.ToString();
                if (pk.Split(':')[0] == "tp")
                {
                    string itemId = ((TreeViewItem)((TreeViewItem)e.NewValue).Parent).Tag.ToString();
                }
                if (pk.Split(':')[0] == "bld")
                {
                    newBldId = Int32.Parse(pk.Split(':')[1]);
                }
                if (newBldId > 0 && curBldId != newBldId)
                {
                    this.bld = App.prj.GetBuilding(newBldId);
                }
                FillDG();
                // Redraws with n = 2, not with the ShepardCB value.
                upd_isogram(2);
            }
        }

        /// <summary>
        /// The clicked button's Tag holds the id of the colour entry to change.
        /// </summary>
        private void ChooseColor(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog cd = new System.Windows.Forms.ColorDialog();
            if (cd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Color clr = Color.FromArgb(cd.Color.A, cd.Color.R, cd.Color.G, cd.Color.B);
                int coef_base_id = Int32.Parse(((Button)sender).Tag.ToString());
                bld.SetBedCoefColor(coef_base_id, clr);
                // Clearing DataContext first forces the grid to rebind; assigning the same
                // BedCoefColors object again would not count as a change.
                this.DataContext = null;
                this.DataContext = bld.BedCoefColors;
            }
        }

        /// <summary>
        /// Builds the image 500 pixels wide, places it at (10, 10) and scales it to the canvas
        /// width less 100; for a canvas 600 wide the scale is (600 - 100) / 500 = 1. After each
        /// redraw the canvas holds just the new image.
        /// </summary>
        private void upd_isogram(int n = 2)
        {
            if (bld != null)
            {
                BedCoefCanv.ClipToBounds = true;
                this.pwidth = 500;
                System.Drawing.Bitmap pImg;
                Image img = bld.GetBedCoefImg(n, this.pwidth, out pImg);
                img.SetValue(Canvas.TopProperty, 10d);
                img.SetValue(Canvas.LeftProperty, 10d);
                img.SetValue(Panel.ZIndexProperty, 0);
                TransformGroup tfg = new TransformGroup();
                this.scale = (BedCoefCanv.ActualWidth - 100) / this.pwidth;
                ScaleTransform st = new ScaleTransform(this.scale, this.scale);
                tfg.Children.Add(st);
                img.RenderTransform = tfg;

                BedCoefCanv.Children.Clear();
                BedCoefCanv.Children.Add(img);
            }
        }

        /// <summary>
        /// Redraws first, then persists the building's colours.
        /// </summary>
        private void BTN_REFRESH_Click(object sender, RoutedEventArgs e)
        {
            upd_isogram(Int32.Parse(this.ShepardCB.SelectedValue.ToString()));
            if (bld!=null) bld.SaveBCColors();
        }

        /// <summary>
        /// Turns the click point into building coordinates with the pwidth and scale of the last
        /// redraw: x drops a 30-pixel margin, undoes the scale and maps pwidth pixels onto
        /// bld.length, and y is measured up from the image bottom, whose height is pwidth / length
        /// * width * scale. With pwidth 500, scale 1, length 50, width 20, a click at (280, 130)
        /// gives x = 250 / 500 * 50 = 25 and y = (200 - 130 + 30) / 500 * 50 = 10.
        /// </summary>
        private void BedCoefCanv_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (bld!=null)
            {
                double x, y;
                Point cp = e.GetPosition(BedCoefCanv);
                x = (cp.X - 30) / this.scale / this.pwidth * bld.length;
                y = (this.pwidth / (double)bld.length * bld.width * this.scale - e.GetPosition(BedCoefCanv).Y + 30) / this.scale / this.pwidth * bld.length;
                
                if (this.bld.polygon.PointInPolygon(x, y))
                {
                    // The coefficient from GetKShepard is divided by 10000 for display and the
                    // settlement is avgload * 1000000 / K * 100; both use the ShepardCB value and
                    // 0.001, and the unit labels come from the dictionary.
                    MessageBox.Show("X = " + Math.Round(x, 2) + " " + App.Dict.GetValue("UNT_M") + "\n" + 
                                    "Y = " + Math.Round(y, 2) + " " + App.Dict.GetValue("UNT_M") + "\n" +
                                    App.Dict.GetValue("LBL_BEDCOEF") + " = " + Math.Round(bld.GetKShepard(x, y, Int32.Parse(this.ShepardCB.SelectedValue.ToString()), 0.001) / 10000, 3) + " " + App.Dict.GetValue("UNT_TM3") + "\n" +
                                    App.Dict.GetValue("LBL_SETTLEMENT") + " = " + Math.Round(bld.avgload * 1000000 / bld.GetKShepard(x, y, Int32.Parse(this.ShepardCB.SelectedValue.ToString()), 0.001) * 100, 2) + " " + App.Dict.GetValue("UNT_SM"));
                }
            }
        }

        /// <summary>
        /// Resets the colours, rebinds the grid the same null-then-set way and redraws with the
        /// ShepardCB value; unlike refresh it does not save.
        /// </summary>
        private void BTN_RESET_Click(object sender, RoutedEventArgs e)
        {
            if (bld!=null) 
            {
                bld.ResetBedCoefColors();
                this.DataContext = null;
                this.DataContext = bld.BedCoefColors;
                upd_isogram(Int32.Parse(ShepardCB.SelectedValue.ToString()));
            }

        }

        /// <summary>
        /// The default folder under the user's Personal folder is created if missing but offered
        /// only when SET_REPORTPATH is an empty string; the suggested name is project name, order
        /// number and "_BC.png", and the whole canvas is what gets written.
        /// </summary>
        private void BTN_SAVEGRAPH_Click(object sender, RoutedEventArgs e)
        {
            string folderName = Environment.GetFolderPath(Environment.SpecialFolder.Personal) 
                                     + "\\JalrovanField\\Reports";
            if (!System.IO.Directory.Exists(folderName))
            {
                System.IO.Directory.CreateDirectory(folderName);
            }

            Microsoft.Win32.SaveFileDialog f = new Microsoft.Win32.SaveFileDialog();
            f.Filter = "PNG images (*.png)|*.png";
            string reppath = (string)Settings.Read("SET_REPORTPATH");
            if (reppath == "")
            {
                f.InitialDirectory = folderName;
            }
            else
            {
                f.InitialDirectory = reppath;
            }
            f.FileName = App.prj.nm + "_" + App.prj.ordernum + "_BC.png";
            if (f.ShowDialog() == true)
            {
                GeoUtils.CreateSaveBitmap(BedCoefCanv, f.FileName);
            }

        }
    }
}
