/*
 * A WPF window that lists a project's buildings and test places in a tree, fills soil inputs from
 * the chosen test place's layers, and runs a depth calculation model on the typed values. Picking
 * a tree node sets ObjectId and TPId, and picking a test place also pulls lab values into the text
 * boxes. The calculation button needs a nonzero TPId. It builds a parameter array whose layout
 * depends on cbcalctype, runs the model twice with a flag of 0 and then 1, and shows rounded
 * results in either the N* or C* boxes. The region and city combos chain so that choosing a city
 * fills Mt.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace dorvatra.forms
{
    public partial class FreezeMinFoundDepth_Form : Window
    {
        /// <summary>
        /// Id of the selected building, or 0 if none; it comes from the constructor and later from
        /// the tree selection, and building dialogs are opened only when it is positive.
        /// </summary>
        private int ObjectId;
        /// <summary>
        /// Id of the selected test place, 0 until a test place node is clicked; calculation,
        /// samples, lithologic column and test place dialogs all require it to be positive.
        /// </summary>
        private int TPId;
        /// <summary>
        /// Building model reloaded from the project whenever the tree selection moves to a
        /// different positive ObjectId.
        /// </summary>
        private dorvatra.models.Building bld;
        public int k;
        public double[] q1;
        public double[] q2;
        public double[,] lth;
        public double[,,] lf;
        public DataTable dt1;

        /// <summary>
        /// The order of calls matters here. FillTP may select the building node, which fires the
        /// selection handler and loads bld. dtt must fill cbobl before frst_select sets index 0,
        /// because that selection is what fills cbgor and then Mt. AddTextBox attaches the key
        /// filter last.
        /// </summary>
        public FreezeMinFoundDepth_Form(int pObjectId = 0)
        {
            InitializeComponent();
            ObjectId = pObjectId;
            cbcalctype.SelectedIndex = 0;
            FillTP();
            dtt();
            frst_select();
            AddTextBox();
        }

        /// <summary>
        /// Opens the dropdown as soon as the user has typed something, so that matching items
        /// appear while typing.
        /// </summary>
        private void cboblgor_KeyDown(object sender, KeyEventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            if (combo.Text.Length > 0)
            {
                combo.IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// Selecting index 0 in cbobl fires its handler, which refills cbgor and selects its first
        /// city; setting cbgor again afterwards makes sure a city is selected.
        /// </summary>
        private void frst_select()
        {
            cbobl.SelectedIndex = 0;
            cbgor.SelectedIndex = 0;
        }

        private void dtt()
        {
            string[] regions = App.TableMinDepthRegionData.GetRegions();
            for (int i = 0; i < regions.Length; i++)
            {
                cbobl.Items.Add(regions[i]);
            }
        }

        private void FillTP()
        {
            TrvTestPlaces.Items.Clear();
            TreeViewItem root = new TreeViewItem();
            TreeViewItem bldItem = null;
            TreeViewItem tpItem = null;
            root.Header = App.prj.nm;
            root.Tag = "0";
            root.IsExpanded = true;

            // Because of the left joins there is one row per building, test place and test
            // combination, ordered only by building id. A building without test places gives a row
            // with an empty idTp, and a test place with several tests gives several rows, each
            // with its own equipment type in the header.
            DBUtil.ResultData rd = App.db.OpenSQLP("select b.id as idBld, tp.id as idTp, b.nm as nmBld, tp.nm || ' - ' || et.nm as nmTp from buildings b left join testplaces tp on tp.link_buildings = b.id left join tests t2 on t2.link_testplaces = tp.id left join equipment eq on t2.link_equipment = eq.id left join equiptypes et on eq.link_equiptypes = et.id where b.link_projects =  @p1 order by b.id", new object[] { App.prj.id }, false, true);

            // Rows arrive grouped by building id, so a new building node is started only when the
            // id differs from the previous row's id.
            int prevBldId = -1;
            foreach (DataRow row in rd.Data.Rows)
            {
                if (prevBldId != int.Parse(row["idBld"].ToString()))
                {
                    bldItem = new TreeViewItem();
                    bldItem.Header = row["nmBld"].ToString();
                    bldItem.Tag = "bld:" + row["idBld"].ToString();
                    root.Items.Add(bldItem);
                }
                // Preselects and expands the building passed to the constructor; this fires
                // TrvTestPlaces_SelectedItemChanged.
                if (int.Parse(row["idBld"].ToString()) == ObjectId)
                {
                    bldItem.IsSelected = true;
                    bldItem.IsExpanded = true;
                }
                // A DBNull idTp turns into an empty string, so buildings with no test places get
                // no child node.
                if (row["idTp"].ToString() != "")
                {
                    tpItem = new TreeViewItem();
                    tpItem.Header = row["nmTp"].ToString();
                    tpItem.Tag = "tp:" + row["idTp"].ToString();
                    bldItem.Items.Add(tpItem);
                    // On a rebuild, such as after the test place dialog closes, this reselects the
                    // test place that was current before.
                    if (TPId == int.Parse(row["idTp"].ToString()))
                    {
                        tpItem.IsSelected = true;
                    }
                }
                prevBldId = int.Parse(row["idBld"].ToString());
            }
            TrvTestPlaces.Items.Add(root);
            root.ExpandSubtree();
        }

        /// <summary>
        /// Node tags are "bld:id", "tp:id", or "0" for the project root. Selecting the root matches
        /// neither prefix, so the ids stay unchanged.
        /// </summary>
        private void TrvTestPlaces_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem selected = e.NewValue as TreeViewItem;
            if (selected != null)
            {
                int oldObjectId = ObjectId;
                string tag = selected.Tag.ToString();
                string parentTag;
                // For a test place the building id is read from the parent node's tag, e.g. parent
                // "bld:7" and node "tp:12" give ObjectId 7 and TPId 12.
                if (tag.Split(':')[0] == "tp")
                {
                    parentTag = ((TreeViewItem)selected.Parent).Tag.ToString();
                }
                else
                {
                    parentTag = "";
                }

                if (tag.Split(':')[0] == "tp")
                {
                    ObjectId = int.Parse(parentTag.Split(':')[1]);
                    TPId = int.Parse(tag.Split(':')[1]);
                    // Runs after TPId is set, because load_1_layer reads the test for TPId.
                    load_1_layer();
                }
                if (tag.Split(':')[0] == "bld")
                {
                    ObjectId = int.Parse(tag.Split(':')[1]);
                    TPId = 0;
                }
                // Reloads the building only when the id really changed, so clicking between test
                // places of the same building does not fetch it again.
                if (ObjectId > 0 && oldObjectId != ObjectId)
                {
                    bld = App.prj.GetBuilding(ObjectId);
                }
            }
        }

        /// <summary>
        /// Does nothing except show a message unless a test place is chosen. A splash screen stays
        /// open while the model runs and is closed before returning.
        /// </summary>
        private void mnuCalc_Click(object sender, RoutedEventArgs e)
        {
            if (TPId > 0)
            {
                SplashScreen splash = new SplashScreen("Resources/SplashScreen.png");
                splash.Show(false);

                // Index 0 is the branch that uses Calc2 and writes to the N* boxes; any other
                // index uses Calc and writes to the C* boxes.
                if (cbcalctype.SelectedIndex == 0)
                {
                    // The model reads values by position, so the order here must match what it
                    // expects. In this 14-value layout index 2 is Tf, while in the 16-value layout
                    // below index 2 is Mt.
                    double[] normParams = new double[14];
                    normParams[0] = DBUtil.Helper.getDbl(Tfm.Text);
                    normParams[1] = DBUtil.Helper.getDbl(tfm.Text);
                    normParams[2] = DBUtil.Helper.getDbl(Tf.Text);
                    normParams[3] = DBUtil.Helper.getDbl(tf.Text);
                    normParams[4] = DBUtil.Helper.getDbl(df.Text);
                    normParams[5] = DBUtil.Helper.getDbl(Mt.Text);
                    normParams[6] = DBUtil.Helper.getDbl(dw.Text);
                    normParams[7] = DBUtil.Helper.getDbl(af.Text);
                    normParams[8] = DBUtil.Helper.getDbl(Tthm.Text);
                    normParams[9] = DBUtil.Helper.getDbl(tthm.Text);
                    normParams[10] = DBUtil.Helper.getDbl(Tth.Text);
                    normParams[11] = DBUtil.Helper.getDbl(tth.Text);
                    normParams[12] = DBUtil.Helper.getDbl(dth.Text);
                    normParams[13] = DBUtil.Helper.getDbl(dsal.Text);

                    // The first of the two adjacent integer flags is 0 here and 1 in the next run;
                    // the second is 0 in this branch and 1 in the other. This run supplies Dth and
                    // Dthmin.
                    dorvatra.models.FreezeMinFoundDepth normCalc = new dorvatra.models.FreezeMinFoundDepth(normParams, cbconstructtype.SelectedIndex, cbfoundationtype.SelectedIndex, cbbuildingtype.SelectedIndex, cbfoundationsoiltype.SelectedIndex, cbtinside.SelectedIndex, cbclimatregion.SelectedIndex, 0, 0, cbcalс.SelectedIndex, cbsoil.SelectedIndex, dt1, Convert.ToBoolean(chBox1.IsChecked));
                    normCalc.Calc2();
                    NDth.Text = Math.Round(normCalc.Dth, 2).ToString();
                    NDthmin.Text = Math.Round(normCalc.Dthmin, 2).ToString();

                    // A fresh instance with the first flag set to 1 supplies Df and Dfmin; results
                    // are rounded to two decimals.
                    normCalc = new dorvatra.models.FreezeMinFoundDepth(normParams, cbconstructtype.SelectedIndex, cbfoundationtype.SelectedIndex, cbbuildingtype.SelectedIndex, cbfoundationsoiltype.SelectedIndex, cbtinside.SelectedIndex, cbclimatregion.SelectedIndex, 1, 0, cbcalс.SelectedIndex, cbsoil.SelectedIndex, dt1, Convert.ToBoolean(chBox1.IsChecked));
                    normCalc.Calc2();
                    NDf.Text = Math.Round(normCalc.Df, 2).ToString();
                    NDfmin.Text = Math.Round(normCalc.Dfmin, 2).ToString();
                }
                else
                {
                    // The 16-value layout drops Tf, tf, df, Tth and tth and adds T0 and the soil
                    // lab values P, Ip, Wp, itot, wtot and wm, most of which load_1_layer fills
                    // in.
                    double[] calcParams = new double[16];
                    calcParams[0] = DBUtil.Helper.getDbl(Tfm.Text);
                    calcParams[1] = DBUtil.Helper.getDbl(tfm.Text);
                    calcParams[2] = DBUtil.Helper.getDbl(Mt.Text);
                    calcParams[3] = DBUtil.Helper.getDbl(dw.Text);
                    calcParams[4] = DBUtil.Helper.getDbl(af.Text);
                    calcParams[5] = DBUtil.Helper.getDbl(Tthm.Text);
                    calcParams[6] = DBUtil.Helper.getDbl(tthm.Text);
                    calcParams[7] = DBUtil.Helper.getDbl(dth.Text);
                    calcParams[8] = DBUtil.Helper.getDbl(P.Text);
                    calcParams[9] = DBUtil.Helper.getDbl(Ip.Text);
                    calcParams[10] = DBUtil.Helper.getDbl(Wp.Text);
                    calcParams[11] = DBUtil.Helper.getDbl(itot.Text);
                    calcParams[12] = DBUtil.Helper.getDbl(wtot.Text);
                    calcParams[13] = DBUtil.Helper.getDbl(wm.Text);
                    calcParams[14] = DBUtil.Helper.getDbl(T0.Text);
                    calcParams[15] = DBUtil.Helper.getDbl(dsal.Text);

                    // Same pattern as the branch above: flag 0 gives Dth and Dthmin, and a second
                    // instance with flag 1 gives Df and Dfmin.
                    dorvatra.models.FreezeMinFoundDepth calc = new dorvatra.models.FreezeMinFoundDepth(calcParams, cbconstructtype.SelectedIndex, cbfoundationtype.SelectedIndex, cbbuildingtype.SelectedIndex, cbfoundationsoiltype.SelectedIndex, cbtinside.SelectedIndex, cbclimatregion.SelectedIndex, 0, 1, cbcalс.SelectedIndex, cbsoil.SelectedIndex, dt1, Convert.ToBoolean(chBox1.IsChecked));
                    calc.Calc();
                    CDth.Text = Math.Round(calc.Dth, 2).ToString();
                    CDthmin.Text = Math.Round(calc.Dthmin, 2).ToString();

                    calc = new dorvatra.models.FreezeMinFoundDepth(calcParams, cbconstructtype.SelectedIndex, cbfoundationtype.SelectedIndex, cbbuildingtype.SelectedIndex, cbfoundationsoiltype.SelectedIndex, cbtinside.SelectedIndex, cbclimatregion.SelectedIndex, 1, 1, cbcalс.SelectedIndex, cbsoil.SelectedIndex, dt1, Convert.ToBoolean(chBox1.IsChecked));
                    calc.Calc();
                    CDf.Text = Math.Round(calc.Df, 2).ToString();
                    CDfmin.Text = Math.Round(calc.Dfmin, 2).ToString();
                }

                splash.Close(TimeSpan.Zero);
                return;
            }
            // Reached only when TPId is 0, because the branch above returns.
            MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP", "", false).ToString());
        }

        private void BTN_LITCOL_Click(object sender, RoutedEventArgs e)
        {
            if (TPId > 0)
            {
                LithologicColumn_Form form = new LithologicColumn_Form(TPId, 1);
                form.ShowDialog();
                return;
            }
            MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP", "", false).ToString());
        }

        private void mnuObjectParams_Click(object sender, RoutedEventArgs e)
        {
            if (ObjectId > 0)
            {
                Buildings_Form form = new Buildings_Form(ObjectId, true);
                form.ShowDialog();
            }
        }

        /// <summary>
        /// After the test place dialog closes the tree is rebuilt so that changed names appear, and
        /// FillTP reselects the current TPId.
        /// </summary>
        private void mnuTestPlaceParams_Click(object sender, RoutedEventArgs e)
        {
            if (TPId > 0)
            {
                TestPlaces_Form form = new TestPlaces_Form(TPId, false);
                form.ShowDialog();
                FillTP();
                return;
            }
            MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP", "", false).ToString());
        }

        private void mnuSamples_Click(object sender, RoutedEventArgs e)
        {
            if (TPId > 0)
            {
                Samples_Form form = new Samples_Form(TPId, 1);
                form.ShowDialog();
                return;
            }
            MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP", "", false).ToString());
        }

        /// <summary>
        /// The splash covers the time spent building the help window and is closed before the modal
        /// dialog opens, so it does not stay on top of it.
        /// </summary>
        private void mnuHelp_Click(object sender, RoutedEventArgs e)
        {
            SplashScreen splash = new SplashScreen("Resources/SplashScreen.png");
            splash.Show(false);
            info_help_Form help = new info_help_Form("FreezeMinFoundDepth_Form", 1);
            splash.Close(TimeSpan.Zero);
            help.ShowDialog();
        }

        private void cbconstructtype_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The named grids can still be null if the event fires while InitializeComponent is
            // loading the XAML, so the handler does nothing then.
            if (grdbuildingtype != null && grdtinside2 != null && grdtinside1 != null)
            {
                // Only construction type 0 shows the building type and inside temperature inputs;
                // any other index hides them.
                if (cbconstructtype.SelectedIndex == 0)
                {
                    grdbuildingtype.Visibility = Visibility.Visible;
                    grdtinside2.Visibility = Visibility.Visible;
                    grdtinside1.Visibility = Visibility.Visible;
                    return;
                }
                grdbuildingtype.Visibility = Visibility.Collapsed;
                grdtinside2.Visibility = Visibility.Collapsed;
                grdtinside1.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Switches the input and result sets to match the two parameter layouts used in
        /// mnuCalc_Click. Index 0 shows the Tf, tf, df, Tth, tth and climate region inputs and the
        /// N* results at a row height of 420; other indices show T0 and the C* results at 390.
        /// </summary>
        private void cbcalctype_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GridLengthConverter converter = new GridLengthConverter();
            if (cbcalctype.SelectedIndex == 0)
            {
                xhgh.Height = (GridLength)converter.ConvertFromString("420");
                grdTf.Visibility = Visibility.Visible;
                grdtf.Visibility = Visibility.Visible;
                grddf.Visibility = Visibility.Visible;
                grdTth.Visibility = Visibility.Visible;
                grdtth.Visibility = Visibility.Visible;
                grdT0.Visibility = Visibility.Collapsed;
                grdclimatregion.Visibility = Visibility.Visible;
                grdNDf.Visibility = Visibility.Visible;
                grdNDfmin.Visibility = Visibility.Visible;
                grdNDth.Visibility = Visibility.Visible;
                grdNDthmin.Visibility = Visibility.Visible;
                grdCDf.Visibility = Visibility.Collapsed;
                grdCDfmin.Visibility = Visibility.Collapsed;
                grdCDth.Visibility = Visibility.Collapsed;
                grdCDthmin.Visibility = Visibility.Collapsed;
                return;
            }
            grdTf.Visibility = Visibility.Collapsed;
            grdtf.Visibility = Visibility.Collapsed;
            grddf.Visibility = Visibility.Collapsed;
            grdTth.Visibility = Visibility.Collapsed;
            grdtth.Visibility = Visibility.Collapsed;
            grdT0.Visibility = Visibility.Visible;
            grdclimatregion.Visibility = Visibility.Collapsed;
            grdNDf.Visibility = Visibility.Collapsed;
            grdNDfmin.Visibility = Visibility.Collapsed;
            grdNDth.Visibility = Visibility.Collapsed;
            grdNDthmin.Visibility = Visibility.Collapsed;
            grdCDf.Visibility = Visibility.Visible;
            grdCDfmin.Visibility = Visibility.Visible;
            grdCDth.Visibility = Visibility.Visible;
            grdCDthmin.Visibility = Visibility.Visible;
            xhgh.Height = (GridLength)converter.ConvertFromString("390");
        }

        /// <summary>
        /// Clearing cbgor can fire cbgor_SelectionChanged with index -1, which that handler
        /// ignores. Picking a region fills its cities and selects the first one, which then sets
        /// Mt.
        /// </summary>
        private void cbobl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cbgor.Items.Clear();
            if (cbobl.SelectedIndex != -1)
            {
                string[] cities = App.TableMinDepthRegionData.GetCity(cbobl.SelectedValue.ToString());
                for (int i = 0; i < cities.Length; i++)
                {
                    cbgor.Items.Add(cities[i]);
                }
                cbgor.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Walks the layers of the test place's test in order and copies values from the first
        /// layer that follows a layer with positive depth. Example: depths 2.0 then 4.5 give the
        /// second layer's values. If every earlier depth is 0, or there is only one layer, no text
        /// box changes.
        /// </summary>
        private void load_1_layer()
        {
            double prevDepth = 0d;
            double depth = 0d;
            double labP = 0d;
            double labItot = 0d;
            double labWtot = 0d;
            double labWm = 0d;
            double labWp = 0d;
            double labIp = 0d;
            double labDsal = 0d;

            dorvatra.models.Test test = App.prj.GetTestByTestplace(TPId);
            App.prj.GetTestPlace(TPId);
            Dictionary<string, double> data;
            // The lab variables are not reset per layer, so a key missing in the copied layer
            // keeps the value from an earlier layer, or 0.
            foreach (dorvatra.models.Layer l in test.layers)
            {
                data = l.PrepareData("", 0d);
                depth = l.depth;
                if (data.ContainsKey("labP"))
                {
                    labP = data["labP"];
                }
                if (data.ContainsKey("labItot"))
                {
                    labItot = data["labItot"];
                }
                if (data.ContainsKey("labWtot"))
                {
                    labWtot = data["labWtot"];
                }
                if (data.ContainsKey("labWm"))
                {
                    labWm = data["labWm"];
                }
                if (data.ContainsKey("labWp"))
                {
                    labWp = data["labWp"];
                }
                if (data.ContainsKey("labIp"))
                {
                    labIp = data["labIp"];
                }
                if (data.ContainsKey("labDsal"))
                {
                    labDsal = data["labDsal"];
                }
                // prevDepth still holds the previous layer's depth at this point; it is updated
                // only after the check.
                if (prevDepth > 0d)
                {
                    cbsoil.SelectedIndex = setStrg(l.soiltype_s.ToString());
                    P.Text = labP.ToString();
                    Wp.Text = labWp.ToString();
                    wm.Text = labWm.ToString();
                    wtot.Text = labWtot.ToString();
                    Ip.Text = labIp.ToString();
                    itot.Text = labItot.ToString();
                    dsal.Text = labDsal.ToString();
                    break;
                }
                prevDepth = depth;
            }
        }

        /// <summary>
        /// Returns the position of the soil name in this fixed list, which is used directly as
        /// cbsoil.SelectedIndex, so the array order decides the selected item.
        /// </summary>
        private int setStrg(string s)
        {
            string[] soils = new string[] { "Песок", "Супесь", "Глина", "Суглинок" };
            for (int i = 0; i < soils.Length; i++)
            {
                if (s == soils[i])
                {
                    return i;
                }
            }
            // An unknown name falls back to 0, the same result as the first entry.
            return 0;
        }

        /// <summary>
        /// Ignores the -1 index that happens while cbgor is being cleared and refilled; otherwise
        /// it shows the city's value in Mt.
        /// </summary>
        private void cbgor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbgor.SelectedIndex != -1)
            {
                Mt.Text = App.TableMinDepthRegionData.GetMt(cbgor.SelectedValue.ToString());
            }
        }

        private void chBox1_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Accepts only top-row digits, minus and Backspace; every other key, numpad digits and
        /// arrows included, is marked handled.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.OemMinus && e.Key != Key.Back && e.Key != Key.D0 && e.Key != Key.D1 && e.Key != Key.D2 && e.Key != Key.D3 && e.Key != Key.D4 && e.Key != Key.D5 && e.Key != Key.D6 && e.Key != Key.D7 && e.Key != Key.D8 && e.Key != Key.D9)
            {
                e.Handled = true;
            }
            // Comma, period and the Oem2 key were already blocked above, so a comma is inserted by
            // hand at the caret. Example: "12" with the caret at the end becomes "12," with the
            // caret after the comma.
            if (e.Key == Key.OemComma || e.Key == Key.OemPeriod || e.Key == Key.Oem2)
            {
                TextBox box = sender as TextBox;
                int caret = box.CaretIndex;
                box.Text = box.Text.Insert(caret, ",");
                box.CaretIndex = caret + 1;
            }
        }

        /// <summary>
        /// Attaches the same key filter to every numeric input box, including the ones hidden by
        /// the current calculation type.
        /// </summary>
        private void AddTextBox()
        {
            TextBox[] boxes = new TextBox[] { Tfm, tfm, Tf, tf, df, Mt, dw, af, dsal, Tthm, tthm, Tth, tth, T0, dth, P, Ip, Wp, wm, wtot, itot };
            for (int i = 0; i < boxes.Length; i++)
            {
                boxes[i].KeyDown += new KeyEventHandler(TextBox_KeyDown);
            }
        }
    }
}
