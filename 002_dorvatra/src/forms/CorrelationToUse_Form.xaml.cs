/*
 * Builds, from the database, a nested view of the calculation methods available for one test type.
 * Outer tabs are equation types, inner tabs are soil type classes, group boxes are chart types,
 * and check boxes are methods. Checking or unchecking a box writes that method's default flag at
 * once, and a click also shows the method's group, name and description in the info panel. Methods
 * with an extra parameter get a text box, which is kept in tbs and written back when the form's
 * closing button is pressed. The group boxes are kept in gbs so their widths follow the window
 * when it is resized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Data;
using DBUtil;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для CorrelationToUse_Form.xaml
    /// </summary>
    public partial class CorrelationToUse_Form : Window
    {
        /// <summary>
        /// Filled by AddTabItems with every chart-type group box, so Window_SizeChanged can resize
        /// them.
        /// </summary>
        List<GroupBox> gbs = new List<GroupBox>();
        /// <summary>
        /// Test type id from the constructor, defaulting to 0; it filters the equation types in
        /// AddTabItems.
        /// </summary>
        int testtype;
        /// <summary>
        /// Group and method name shown by ShowInfo; callers set both before calling it.
        /// </summary>
        string InfoGroup,InfoItem;
        string InfoDescr;
        /// <summary>
        /// Extra-parameter text boxes; each Tag holds its method id, and Button_Click reads them
        /// back.
        /// </summary>
        private List<TextBox> tbs;

        public CorrelationToUse_Form(int id = 0)
        {
            InitializeComponent();
            this.testtype = id;
            // The test type must be set before this call, because the first query filters on it.
            AddTabItems();
        }
        /// <summary>
        /// Show item info
        /// </summary>
        /// <param name="id"></param>
        void ShowInfo(string id = "")
        {
            // The panel shows the group on the first line and the localized method label with its
            // name on the second. The description, if one is found, goes on the third.
            string str = InfoGroup + "\n" + App.Dict.GetValue("LBL_CALCMETH", "", false) + ": " + InfoItem;
            this.InfoDescr = "";
            if (id != "")
            {
                // The description is the dictionary entry in the current language whose mnemo
                // matches the method's; a null or empty result leaves it out, and an empty id
                // skips the query.
                object o = App.db.GetOneIdP("select fullname from dictionary where mnemo = (select mnemo from calcmethods where id = @p1) and link_languages = @p2", new object[] { id, App.idLng });
                if (o != null)
                    if (o.ToString() != "")
                        this.InfoDescr = o.ToString();
            }
            if (this.InfoDescr != "")
                str += "\n" + this.InfoDescr;

            this.infotb.Content = str;
        }

        //------------ SIZE CHANGED WE RECALC GBS WIDTH------------

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            foreach (GroupBox gb in gbs)
            {
                // Same 90% ratio as at build time, so an 800-wide window gives 720-wide boxes; the
                // check boxes inside keep the widths set when they were built.
                double w = this.Width * .9;
                gb.Width = w;
            }
        }

        //----------или выбираем --------------------
        //не забыв сделать редактируемыми доп. поля
        //типа количество итераций--------------------

        public void AddTabItems()
        {
            // Ensures that only the first default method met while building fills the info panel.
            bool isdef = false;
            tc.Items.Clear();
            ResultData rdRocksType = App.db.OpenSQLP("select id, mnemo from v_calcmetheqtypes where link_testtypes = @p1", new object[] { this.testtype });
            tbs = new List<TextBox>();
            foreach (DataRow oRW in rdRocksType.Data.Rows)
            {
                TabItem tiRockType = new TabItem();
                tiRockType.Header = App.Dict.GetValue(oRW["mnemo"].ToString(), "", false);
                TabControl tcIn = new TabControl();
                int idcalcmetheqtypes = Convert.ToInt32(oRW["id"]);
                ResultData rdRockClassType = App.db.OpenSQLP("select id, mnemo from v_calcmethstc where eqtype = @p1", new object[] { idcalcmetheqtypes});
                foreach (DataRow oRW1 in rdRockClassType.Data.Rows)
                {
                    TabItem tci = new TabItem();
                    tci.Header = App.Dict.GetValue(oRW1["mnemo"].ToString(), "", false);
                    int id_soiltypeclass = Convert.ToInt32(oRW1["id"]);
                    ScrollViewer sv = new ScrollViewer();
                    sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    sv.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    sv.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                    WrapPanel wp0 = new WrapPanel();
                    wp0.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    wp0.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                    wp0.Orientation = Orientation.Vertical;
                    ResultData rdChartTypes = App.db.OpenSQLP("select distinct id, mnemo from v_chartypes where eqtype = @p1 and soiltypeclass = @p2 order by ord", new object[] { idcalcmetheqtypes, id_soiltypeclass });
                    // Width from the window size at build time: 800 gives 720 per group box.
                    double w = this.Width * .9;
                    foreach (DataRow rdChartTypes_ in rdChartTypes.Data.Rows)
                    {
                        int idchartype = Convert.ToInt32(rdChartTypes_["id"]);
                        GroupBox gb = new GroupBox();
                        gb.Margin = new Thickness(5);
                        gb.Header = App.Dict.GetValue(rdChartTypes_["mnemo"].ToString(), "", false);
                        gb.FontWeight = FontWeights.Bold;
                        gb.Tag = rdChartTypes_["id"].ToString();
                        gb.Width = w;
                        WrapPanel wpddd = new WrapPanel();
                        ResultData rd = App.db.OpenSQLP("select id, mnemo, isdefault, addprmnm, addprmval from v_calcmethods where eqtype = @p1 and soiltypeclass = @p2 and chartype = @p3 order by ord", new object[] { idcalcmetheqtypes, id_soiltypeclass, idchartype });
                        foreach (DataRow oRW2 in rd.Data.Rows)
                        {
                            CheckBox btn = new CheckBox();
                            btn.FontWeight = FontWeights.Normal;
                            btn.Content = App.Dict.GetValue(oRW2["mnemo"].ToString(), "", false);
                            btn.Tag = oRW2["id"].ToString();
                            // A method with an extra parameter gets 60% of the box width (432 of
                            // 720) to leave room for the label and text box; otherwise it gets 95%
                            // (684).
                            if (oRW2["addprmnm"].ToString() != "")
                                btn.Width = gb.Width * .6;
                            else
                                btn.Width = gb.Width * .95;
                            btn.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                            if (oRW2["isdefault"].ToString() == "1")
                            {
                                // IsChecked is set before the handlers are attached, so the
                                // initial state does not fire btn_Checked and rewrite the
                                // database.
                                btn.IsChecked = true;
                                if (!isdef)
                                {
                                    isdef = true;
                                    // At build time the group shown is the inner tab header,
                                    // whereas btn_click takes the selected outer tab header.
                                    InfoGroup = tci.Header.ToString();
                                    InfoItem = btn.Content.ToString();
                                    ShowInfo(oRW2["id"].ToString());
                                }
                            }
                            else
                            {
                                btn.IsChecked = false;
                            }
                            btn.Checked += new RoutedEventHandler(btn_Checked);
                            btn.Unchecked += new RoutedEventHandler(btn_UnChecked);
                            // Click fires only on user interaction, in addition to Checked or
                            // Unchecked, so a click both stores the flag and updates the info
                            // panel.
                            btn.Click += new RoutedEventHandler(btn_click);
                            btn.Margin = new Thickness(2);
                            wpddd.Children.Add(btn);

                            if (oRW2["addprmnm"].ToString() != "")
                            {
                                Label outlbl = new Label();
                                outlbl.Content = oRW2["addprmnm"].ToString() + " =";
                                outlbl.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                                outlbl.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                outlbl.FontWeight = FontWeights.Normal;
                                wpddd.Children.Add(outlbl);

                                TextBox outtbx = new TextBox();
                                outtbx.Text = oRW2["addprmval"].ToString();
                                // Carries the same method id as its check box, so Button_Click
                                // updates the right calcmethods row.
                                outtbx.Tag = oRW2["id"].ToString();
                                outtbx.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                                outtbx.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                outtbx.FontWeight = FontWeights.Normal;
                                outtbx.Width = 40;
                                tbs.Add(outtbx);
                                wpddd.Children.Add(outtbx);
                            }
                        }
                        gb.Content = wpddd;
                        wp0.Children.Add(gb);
                        this.gbs.Add(gb);
                    }
                    sv.Content = wp0;
                    tci.Content = sv;
                    tcIn.Items.Add(tci);
                }
                tiRockType.Content = tcIn;
                tc.Items.Add(tiRockType);
            }
            
        }

        /// <summary>
        /// устанавливаем настройку как используемую как умол.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            // Runs on every check, including one made by a click, so the default flag is saved
            // immediately rather than on closing.
            App.db.ExecSQLP("update calcmethods set isdefault = 1 where id = @p1", new object[] { cb.Tag.ToString() }, true, true);
        }
        /// <summary>
        /// устанавливаем настройку как не используемую как умол.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_UnChecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            App.db.ExecSQLP("update calcmethods set isdefault = 0 where id = @p1", new object[] { cb.Tag.ToString() }, true, true);
        }
        private void btn_click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            // The group shown is the header of the selected outer tab, which cast to TabItem
            // because tc only holds the tabs built in AddTabItems.
            InfoGroup = ((TabItem)this.tc.Items[this.tc.SelectedIndex]).Header.ToString();
            InfoItem = cb.Content.ToString();
            ShowInfo(cb.Tag.ToString());
        }

        private void Save()
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Every parameter box is written back whether or not it changed; the check box states
            // need no saving here because each toggle was already stored.
            foreach(TextBox tb in tbs)
            {
                // The text is parsed with Helper.getDbl before being stored as addprmval for the
                // method in the box's Tag.
                double val = Helper.getDbl(tb.Text);
                App.db.ExecSQLP("update calcmethods set addprmval = @p1 where id = @p2", new object[] { val, tb.Tag.ToString() }, true, true);
            }
            Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            App.OpenHelp("#_Toc506739923");
        }

        private void Setup_Correlations(object sender, RoutedEventArgs e)
        {
            // Opens the user correlation settings modally; the tabs here are not rebuilt after it
            // closes.
            UserCorrelations_Form UserCorrelations_Form = new UserCorrelations_Form();
            UserCorrelations_Form.ShowDialog();
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // The splash screen stays up while the help form is constructed: Show(false) keeps it
            // from closing on its own, and Close(TimeSpan.Zero) removes it without a fade before
            // the help dialog opens.
            SplashScreen splshs = new SplashScreen("Resources/SplashScreen.png");
            splshs.Show(false);
            info_help_Form inf = new info_help_Form("CorrelationToUse_Form", 1);
            splshs.Close(TimeSpan.Zero);
            inf.ShowDialog();
            inf = null;
        }
    }
}
