/*
 * Displays the laboratory soil properties of drill test places for one test place, one building or
 * the whole project, and feeds them to the calculation in FreezeFoundHeave. Choosing a tree node
 * runs Preparegrd once, or once per DRILL test place with the tables merged by
 * FreezeFoundBear_Form.SumTables. The result is kept in dt, averaged into the grid by AveTables,
 * and plotted against depth by ZGPaint_Graph using the check list that listflag rebuilds. The
 * fields dt, err, ObjectId and TPId carry this state between handlers, so data must be loaded,
 * with err cleared first, before mnuCalc reads them. mnuCalc gathers the foundation inputs, runs
 * the calculation and shows its results and per-layer output table.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Threading;

using DBUtil;
using dorvatra.models;
using dorvatra.common;
using FirebirdSql.Data.FirebirdClient;
using System.Data;

using ZedGraph;
using Microsoft.Win32;

namespace dorvatra.forms
{
    public partial class FreezeFoundHeave_Form : Window
    {
        public ObservableCollection<LitColRow> LithList0 { get; private set; }
        public Projects prj;
        DataView dv = new DataView();
        public DataTable dt, dt0;
        /// <summary>
        /// Headers for the layer grid, in the same order as the columns Preparegrd builds. Entries
        /// from index 2 on also label the check list, whose ids match dt column indexes in
        /// ZGPaint_Graph.
        /// </summary>
        string[] colmname = { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                     App.Dict.GetValue("LBL_SOILTYPE", "", false).ToString(),
                                     App.Dict.GetValue("RTH_GAMMA", "", false).ToString(),
                                     App.Dict.GetValue("MFC_IL", "", false).ToString(),
                                     App.Dict.GetValue("MFC_ITOT", "", false).ToString(),
                                     App.Dict.GetValue("MFC_WTOT", "", false).ToString(),
                                     App.Dict.GetValue("MFC_WP", "", false).ToString(),
                                     App.Dict.GetValue("MFC_WM", "", false).ToString(),
                                     App.Dict.GetValue("MFC_IP", "", false).ToString(),
                                     App.Dict.GetValue("MFC_SR", "", false).ToString(),
                                     App.Dict.GetValue("MFC_DSAL", "", false).ToString() };
        /// <summary>
        /// Replaced by a new instance on every repaint, after the old one is cleared.
        /// </summary>
        dorvatra.common.ChartArea chartArea;
        
        /// <summary>
        /// Selected building id, or 0 when there is none. It is set from the tree selection and
        /// picks the building branch of AllUdtsGrd.
        /// </summary>
        private int ObjectId = 0;
        /// <summary>
        /// Selected test place id. A value of 0 means a building or the root is selected; actions
        /// that need a single test place then show a message instead.
        /// </summary>
        private int TPId = 0;
        private Building bld;
        /// <summary>
        /// Holds the names of lab fields missing from loaded test places, separated by "; ".
        /// mnuCalc refuses to run while it is non-empty.
        /// </summary>
        String err = "";

        /// <summary>
        /// When no building id is passed, the first building of App.prj is used and its id is kept,
        /// so the tree opens with that building selected. With no buildings, bld stays null and
        /// ObjectId stays 0. Building lookups go through App.prj, while prj keeps the project
        /// passed in, which the project-wide branches query.
        /// </summary>
        public FreezeFoundHeave_Form(Projects pprj, int pObjectId = 0)
		{
            prj = pprj;
            InitializeComponent();

            ObjectId = pObjectId;

            if (ObjectId > 0)
            {
                bld = App.prj.GetBuilding(ObjectId);
            }
            else if (App.prj.Buildings.Count > 0)
            {
                bld = App.prj.Buildings[0];
                ObjectId = bld.id;
            }
            chartArea = new dorvatra.common.ChartArea(this.zgc);
            tablout.Visibility = Visibility.Collapsed;
            cbmclc.SelectedIndex = 0;
            cbcfndtype.SelectedIndex = 0;
            
            FillTP();
            AddTextBox();
            listflag();
        }

        /// <summary>
        /// Rebuilds the tree as project root, then buildings, then test places. Tags take the form
        /// "bld:id" and "tp:id", with "0" for the root, and TrvTestPlaces_SelectedItemChanged
        /// parses them back.
        /// </summary>
        private void FillTP()
        {
            TrvTestPlaces.Items.Clear();
            TreeViewItem trvItem = new TreeViewItem();
            TreeViewItem trvItemBld = null;
            TreeViewItem trvItemTp = null;
            App.Dict.GetValue("", "", false);

            trvItem.Header = App.prj.nm;
            trvItem.Tag = "0";
            trvItem.IsExpanded = true;

            ResultData rdTest = App.db.OpenSQLP("select b.id as idBld, tp.id as idTp, b.nm as nmBld, tp.nm || ' - ' || et.nm as nmTp from buildings b " +
                     " left join testplaces tp on tp.link_buildings = b.id left join tests t2 on t2.link_testplaces = tp.id left join equipment eq on t2.link_equipment = eq.id" +
                     " left join equiptypes et on eq.link_equiptypes = et.id" +
                     " where b.link_projects =  @p1 order by b.id",
                   new Object[] { App.prj.id },
                       false, true);
            // Rows arrive ordered by building id, so each building's rows are consecutive. A new
            // building node is opened only when idBld changes.
            int currentBldId = -1;

            foreach (DataRow r in rdTest.Data.Rows)
            {
                if (currentBldId != int.Parse(r["idBld"].ToString()))
                {
                    trvItemBld = new TreeViewItem();
                    trvItemBld.Header = r["nmBld"].ToString();
                    trvItemBld.Tag = "bld:" + r["idBld"].ToString();

                    trvItem.Items.Add(trvItemBld);
                }
                // Reselects and expands the building matching ObjectId, and below that the test
                // place matching TPId, so a rebuild keeps the current choice.
                if (int.Parse(r["idBld"].ToString()) == ObjectId)
                {
                    trvItemBld.IsSelected = true;
                    trvItemBld.IsExpanded = true;
                }

                // The left joins give a building with no test places one row with an empty idTp.
                // That building gets a node without children.
                if (r["idTp"].ToString() != "")
                {
                    trvItemTp = new TreeViewItem();
                    // Each test place label is its name, then " - ", then the equipment type name.
                    trvItemTp.Header = r["nmTp"].ToString();
                    trvItemTp.Tag = "tp:" + r["idTp"].ToString();
                    trvItemBld.Items.Add(trvItemTp);
                    if (TPId == int.Parse(r["idTp"].ToString()))
                    {
                        trvItemTp.IsSelected = true;
                    }
                }
                currentBldId = int.Parse(r["idBld"].ToString());
            }
            TrvTestPlaces.Items.Add(trvItem);
            trvItem.ExpandSubtree();
        }
        
        /// <summary>
        /// Loads data for the chosen node. A test place loads only its own layers. A building
        /// merges every DRILL test place it has. The root merges the DRILL test places of every
        /// building of prj. Each path clears err first, then averages into the grid, resets the
        /// check list and repaints.
        /// </summary>
        private void TrvTestPlaces_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
           
            // Created here only so its SumTables helper can merge the per-place tables.
            FreezeFoundBear_Form FFB_vm = new FreezeFoundBear_Form(prj, ObjectId);
            if (e.NewValue as TreeViewItem != null)
            {
                int currentObjectId = ObjectId;
                String item = ((TreeViewItem)e.NewValue).Tag.ToString();
                String parent;
                if (item.Split(':')[0] == "tp")
                {
                    // A test place node sits under its building node, whose tag supplies the
                    // building id.
                    parent = ((TreeViewItem)((TreeViewItem)e.NewValue).Parent).Tag.ToString();
                }
                else
                {
                    parent = "";
                }

                if (item.Split(':')[0] == "tp")
                {
                    ObjectId = int.Parse(parent.Split(':')[1]);
                    TPId = int.Parse(item.Split(':')[1]);
                    err = "";
                    Preparegrd(TPId);
                    AveTables(dt);
                    listflag();
                    ZGPaint_Graph();
                }
                else
                if (item.Split(':')[0] == "bld")
                {
                    ObjectId = int.Parse(item.Split(':')[1]);
                    TPId = 0;
                    List<DataTable> tlist = new List<DataTable>();
                    err = "";

                    ResultData drn = App.db.OpenSQLP("select eqtypecode, id from v_testplaces where link_buildings = @p1",
                        new string[] { ObjectId.ToString() },
                 false, true);

                    foreach (DataRow r in drn.Data.Rows)
                    {
                        if (r["eqtypecode"].ToString() == "DRILL")
                        {
                            // Preparegrd overwrites dt on every call, so each table is added to
                            // the list as soon as it is built. For example, two DRILL places with
                            // 3 and 4 layers give two tables for SumTables to merge.
                            Preparegrd((int)r["id"]);
                            tlist.Add(dt);
                        }
                    }
                    dt = FFB_vm.SumTables(tlist);
                    AveTables(dt);
                    listflag();
                    ZGPaint_Graph();

                }
                else
                {
                    // The root selection keeps ObjectId as it was and clears only TPId.
                    TPId = 0;
                    List<DataTable> tlist = new List<DataTable>();
                    err = "";

                    ResultData drnprj = App.db.OpenSQLP("select id from buildings where LINK_PROJECTS = @p1",
                   new string[] { prj.id.ToString() },
            false, true);

                    foreach (DataRow rr in drnprj.Data.Rows)
                    {
                        ResultData drn = App.db.OpenSQLP("select eqtypecode, id from v_testplaces where link_buildings = @p1",
                       new string[] { rr["id"].ToString() },
                false, true);

                        foreach (DataRow r in drn.Data.Rows)
                        {
                            if (r["eqtypecode"].ToString() == "DRILL")
                            {
                                Preparegrd((int)r["id"]);
                                tlist.Add(dt);                                 
                            }
                        }
                    }
                    dt = FFB_vm.SumTables(tlist);
                    AveTables(dt);
                    listflag();
                    ZGPaint_Graph();
                }
                // bld is looked up again only when the building has actually changed.
                if (ObjectId > 0 && currentObjectId != ObjectId)
                {
                    bld = App.prj.GetBuilding(ObjectId); 
                }               
            }
        }

        /// <summary>
        /// Passes the averaging to FreezeFoundBear_Form.AveTables and shows the result in the
        /// lithcol grid under the colmname headers. A null input, or any exception, gives null, and
        /// the exception is swallowed.
        /// </summary>
        private DataTable AveTables(DataTable dtb) //Расчет осредненных значений
        {
            if (dtb != null)
            {
                try
                {
                    FreezeFoundBear_Form FFB_vm = new FreezeFoundBear_Form(prj, ObjectId);
                    dtb = FFB_vm.AveTables(dtb);
                    Helper.LoadDataGrid(lithcol,
                  dtb.DefaultView,
                  colmname,
                  true,
                  null);
                    return dtb;
                }
                catch
                {
                    return null;
                }

            }
            else return null;

        }

        /// <summary>
        /// Works the same way as AveTables, but passes hh on to FreezeFoundBear_Form.LayTables. Any
        /// failure gives null.
        /// </summary>
        private DataTable LayTables(DataTable dtb, double hh)
        {
            try
            {
                FreezeFoundBear_Form FFB_vm = new FreezeFoundBear_Form(prj, ObjectId);
                dtb = FFB_vm.LayTables(dtb, hh);
                Helper.LoadDataGrid(lithcol,
              dtb.DefaultView,
              colmname,
              true,
              null);
                return dtb;
            }
            catch
            {
                return null;
            }


        }

        /// <summary>
        /// Builds dt for one test place, with one row per layer of the test those layers belong to.
        /// Each row holds depth and soil type, then the lab values that Layer.PrepareData returns
        /// under the dbField keys. If no test is found, the table has columns but no rows.
        /// </summary>
        private void Preparegrd(int tpId) //Подготовка таблицы (входные данные, столбики)
        {
            // err is cleared by the callers, so the missing names of several test places add up.
            // Parallel to rusField. Empty entries mark the depth and soil columns, which are
            // filled directly rather than from the layer data.
            string[] dbField = { "", "", "labP", "labIL", "labItot", "labWtot", "labWp", "labWm", "labIp", "labSr", "labDsal" };
            string[] rusField = { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                     App.Dict.GetValue("LBL_SOILTYPE", "", false).ToString(),
                                     "Pdth","IL","Itot","Wtot","Wp","Wm","Ip","Sr","Dsal" };
            TestPlace tp = App.prj.GetTestPlace(tpId);
            Test t = App.prj.GetTestByTestplace(tpId); //Теst - к которой привязаны слои
            DataView dv = new DataView();
            DataColumn dc = new DataColumn();
            dv.Table = new DataTable("Data");

            for (int i = 0; i < rusField.Length; i++)
            {
                // Index 1 is the soil type and the last index is Dsal; both are stored as text.
                // Every other column is a double.
                if (i == 1 || i == rusField.Length - 1)
                {
                    dc = new DataColumn(rusField[i], typeof(string));
                    dc.ReadOnly = true;
                }
                else
                {
                    dc = new DataColumn(rusField[i], typeof(double));
                    dc.ReadOnly = true;
                }
                dv.Table.Columns.Add(dc);
            }


            for (int i = 0; t != null && i < t.layers.Count; i++)
            {
                Dictionary<string, double> dd = t.layers[i].PrepareData("", 0);
                Layer l = t.layers[i];
                DataRow dr1 = dv.Table.NewRow();
                dr1[0] = l.depth;
                dr1[1] = l.soiltype_s;
                for (int k = 2; k < rusField.Length; k++)
                {
                    if (dbField[k] != "")
                    {
                        if (dd.ContainsKey(dbField[k]))
                        {
                            dr1[k] = dd[dbField[k]].ToString();
                        }
                        else
                        {
                            // Only the first layer reports missing keys, so each absent field is
                            // listed once per test place. For example, a place lacking Sr and Dsal
                            // turns an empty err into "Sr; Dsal". The missing cells themselves
                            // stay empty.
                            if (i == 0)
                            {
                                if (err != "")
                                {
                                    err += "; ";
                                }
                                err += rusField[k];
                            }
                        }
                    }
                }
                dv.Table.Rows.Add(dr1);
            }

            // ToTable copies the view's rows into a new table, so dt does not depend on the local
            // view.
            dt = dv.ToTable();

            Helper.LoadDataGrid(lithcol,
          dt.DefaultView,
          colmname,
          true,
          null);

        }

        /// <summary>
        /// Reloads data from the stored ids rather than from the tree selection. With both ids set
        /// it loads one test place. With only ObjectId set it loads every DRILL place of that
        /// building. Otherwise it loads every building of prj. It is called after the samples
        /// dialog so that edited values reach the grid and chart.
        /// </summary>
        private void AllUdtsGrd()
        {
            FreezeFoundBear_Form FFB_vm = new FreezeFoundBear_Form(prj, ObjectId);
            if (TPId != 0 && ObjectId != 0)
            {
                err = "";
                Preparegrd(TPId);
                AveTables(dt);
                listflag();
                ZGPaint_Graph();
            }
            else if (TPId == 0 && ObjectId != 0)
            {
                List<DataTable> tlist = new List<DataTable>();
                err = "";

                ResultData drn = App.db.OpenSQLP("select eqtypecode, id from v_testplaces where link_buildings = @p1",
                    new string[] { ObjectId.ToString() },
             false, true);

                foreach (DataRow r in drn.Data.Rows)
                {
                    if (r["eqtypecode"].ToString() == "DRILL")
                    {
                        Preparegrd((int)r["id"]);
                        tlist.Add(dt);
                    }
                }

                dt = FFB_vm.SumTables(tlist);
                AveTables(dt);
                listflag();
                ZGPaint_Graph();
            }
            else
            {
                List<DataTable> tlist = new List<DataTable>();
                err = "";

                ResultData drnprj = App.db.OpenSQLP("select id from buildings where LINK_PROJECTS = @p1",
               new string[] { prj.id.ToString() },
        false, true);

                foreach (DataRow rr in drnprj.Data.Rows)
                {
                    ResultData drn = App.db.OpenSQLP("select eqtypecode, id from v_testplaces where link_buildings = @p1",
                   new string[] { rr["id"].ToString() },
            false, true);

                    foreach (DataRow r in drn.Data.Rows)
                    {
                        if (r["eqtypecode"].ToString() == "DRILL")
                        {
                            Preparegrd((int)r["id"]);
                            tlist.Add(dt);
                        }
                    }
                }

                dt = FFB_vm.SumTables(tlist);
                AveTables(dt);
                listflag();
                ZGPaint_Graph();
            }

        }

        /// <summary>
        /// Resets every curve to shown and redraws.
        /// </summary>
        private void BTN_RESET_Click(object sender, RoutedEventArgs e)
        {
            listflag();
            ZGPaint_Graph();
        }

        private void BTN_LITCOL_Click(object sender, RoutedEventArgs e)
        {
            if (TPId > 0)
            {
                LithologicColumn_Form litcol = new LithologicColumn_Form(TPId, 1);
                litcol.ShowDialog();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP", "", false).ToString());
            }
        }

        private void mnuObjectParams_Click(object sender, RoutedEventArgs e)
        {
            if (ObjectId > 0)
            {
                Buildings_Form ic = new Buildings_Form(ObjectId, true);
                ic.ShowDialog();
            }
        }

        private void mnuTestPlaceParams_Click(object sender, RoutedEventArgs e)
        {
            if (TPId > 0)
            {
                TestPlaces_Form tp = new TestPlaces_Form(TPId, false);
                tp.ShowDialog();
                // Rebuilds the tree so changed names appear; FillTP reselects the node matching
                // TPId.
                FillTP();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP", "", false).ToString());
            }
        }

        private void mnuSamples_Click(object sender, RoutedEventArgs e)
        {
            if (TPId > 0)
            {
                Samples_Form ss = new Samples_Form(TPId, 1);
                ss.ShowDialog();
                // dt is null until something has been loaded, and then there is nothing to
                // refresh.
                if (dt != null)
                {
                    AllUdtsGrd();
                }

            }
            else
            {
                System.Windows.Forms.MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP", "", false).ToString());
            }
        }

        private void mnuHelp_Click(object sender, RoutedEventArgs e)
        {
            // The splash stays up while the help form is built. It is closed before the modal
            // dialog opens.
            System.Windows.SplashScreen ss = new System.Windows.SplashScreen("Resources/SplashScreen.png");
            ss.Show(false);
            info_help_Form ID = new info_help_Form("FreezeFoundHeave_Form", 1);
            ss.Close(TimeSpan.Zero);
            ID.ShowDialog();
            ID = null;
        }

        /// <summary>
        /// Refills the construction type choices for the chosen foundation shape. Index 0 uses
        /// length and width inputs and the first two fndtypes entries. Any other index uses a
        /// diameter, hides the width rows and offers entries 2 to 6. The null check skips the work
        /// while these controls are not yet created.
        /// </summary>
        private void cbcfndtype_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lwdth != null && cbconstructtype != null)
            {
            cbconstructtype.Items.Clear();
            string[] fndtypes = { "MFC_TYPE_FND0", "MFC_TYPE_FND1", "MFC_TYPE_FND2", "MFC_TYPE_FND3", "MFC_TYPE_FND4",
            "MFC_TYPE_FND5", "MFC_TYPE_FND6"};
            if (cbcfndtype.SelectedIndex == 0)
            {
                llng.Content = "Длина, м";
                llng0.Content = "Длина нижней ступени, м";
                grdwdth.Visibility = Visibility.Visible;
                grdwdth0.Visibility = Visibility.Visible;
                for (int i = 0; i < 2; i++)
                {
                    cbconstructtype.Items.Add(App.Dict.GetValue(fndtypes[i], "", false).ToString());
                }
            }
            else
            {
                llng.Content = "Диаметр, м";
                llng0.Content = "Диаметр нижней ступени, м"; ;
                grdwdth.Visibility = Visibility.Collapsed;
                grdwdth0.Visibility = Visibility.Collapsed;
                for (int i = 2; i < fndtypes.Length; i++)
                {
                    cbconstructtype.Items.Add(App.Dict.GetValue(fndtypes[i], "", false).ToString());
                }
            } 
                // Picks the first entry so a valid construction type stays selected after the list
                // is replaced.
                cbconstructtype.SelectedIndex = 0;

            
                 }
        }

        /// <summary>
        /// Index 0 shows the pointcalc panel and hides grdfndf; any other index swaps the two.
        /// </summary>
        private void cbconstructtyp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (pointcalc != null)
            {
                if (cbconstructtyp.SelectedIndex == 0)
                {
                    pointcalc.Visibility = Visibility.Visible;
                    grdfndf.Visibility = Visibility.Collapsed;
                }
                else
                {
                    pointcalc.Visibility = Visibility.Collapsed;
                    grdfndf.Visibility = Visibility.Visible;
                } 
            }
        }

        private void mnuCalc_Click(object sender, RoutedEventArgs e)
        {
            // The message lists the missing lab fields collected in err, for example "Sr; Dsal".
            if (err != "" || dt == null)
            {
                System.Windows.Forms.MessageBox.Show("Нет лабораторных данных: " + err);
                return;
            }

            System.Windows.SplashScreen ss = new System.Windows.SplashScreen("Resources/SplashScreen.png");
            try
            {
            ss.Show(false);
            // p[3] and p[4] are not filled here, so they stay 0, the array's default.
            double[] p = new double[12];
            p[0] = Helper.getDbl(z.Text);
            p[1] = Helper.getDbl(wdth.Text);
            p[2] = Helper.getDbl(t0.Text);
             p[5] = Helper.getDbl(tthm.Text);
            p[6] = Helper.getDbl(z0.Text);
            p[7] = Helper.getDbl(wdth0.Text);
            p[8] = Helper.getDbl(dth.Text);
            p[9] = Helper.getDbl(f.Text);
            p[10] = Helper.getDbl(lng.Text);
            p[11] = Helper.getDbl(lng0.Text);
           FreezeFoundHeave FFH = new FreezeFoundHeave(p, dt, cbmclc.SelectedIndex, cbcfndtype.SelectedIndex, cbconstructtype.SelectedIndex, cbconstructtyp.SelectedIndex, cbpc.SelectedIndex, cbcform.SelectedIndex, cbconstructt.SelectedIndex, cbcalс.SelectedIndex, cbyaf.SelectedIndex);
           FFH.Calc();
            // zfr and zfr0 are rounded to whole numbers for display; zfr1 is shown unrounded.
            zfr.Text = (Math.Round(FFH.zfr, 0)).ToString();
            zfr0.Text = (Math.Round(FFH.zfr0, 0)).ToString();
            zfr1.Text = (FFH.zfr1).ToString();

           dt0 = FFH.dto;
            // Headers for the output table: the localized depth label, then the output columns by
            // their short codes.
            string[] dbField = { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                     "lf","cf","rz","amze","k","tmze","rafi","u","afh","thi"};
            Helper.LoadDataGrid(litcol,
          dt0.DefaultView,
          dbField,
          true,
          null);
            ss.Close(TimeSpan.Zero);
            }
            catch
            {
                ss.Close(TimeSpan.Zero);
                System.Windows.Forms.MessageBox.Show("Некоторые поля таблицы 'Входные данные' не заполнены");
            }
            // Runs on both paths, so the check list is always reset to all checked before the
            // redraw.
            listflag();
            ZGPaint_Graph();
        }

        /// <summary>
        /// Accepts either '.' or ',' as the decimal mark by turning both into the current culture's
        /// separator. Empty or unparsable text gives 0. For example, "2,5" under a culture that
        /// uses "." becomes "2.5" and returns 2.5. Text with a grouping mark, such as "1,234.5",
        /// ends up with two decimal marks and returns 0.
        /// </summary>
        public static double getDbl(string Value)
        {
            try
            {
                if (Value == "")
                    return 0;
                else
                    return double.Parse(Value.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator).Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Marks every key except Backspace and the main-row digits as handled, so the box does not
        /// type it. Comma, period and the Oem2 key instead insert "." at the caret. Minus toggles
        /// the sign: it removes all hyphens if any are present, otherwise it adds one in front. For
        /// example, "12" with the caret at 2 becomes "-12" with the caret at 3.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            int pos = tb.CaretIndex;

            if (e.Key != Key.Back && e.Key != Key.D0 && e.Key != Key.D1 && e.Key != Key.D2 && e.Key != Key.D3 && e.Key != Key.D4 && e.Key != Key.D5 && e.Key != Key.D6 && e.Key != Key.D7 && e.Key != Key.D8 && e.Key != Key.D9)
                e.Handled = true;

            // Нажатие клавиши "запятая"
            if (e.Key == Key.OemComma || e.Key == Key.OemPeriod || e.Key == Key.Oem2)
            {
                tb.Text = tb.Text.Insert(pos, ".");
                tb.CaretIndex = pos + 1;
            }
            if (e.Key == Key.OemMinus)
            {
                if (tb.Text.Contains("-"))
                {
                    //удаление дефиса из строки
                    string str = tb.Text.Replace("-", "");
                    tb.Text = str;
                    e.Handled = true;
                    return;
                }
                //добавление дефиса в строку
                tb.Text = "-" + tb.Text;
                tb.CaretIndex = pos + 1;

            }
        }

        /// <summary>
        /// Attaches the key filter to nine of the text boxes that mnuCalc reads.
        /// </summary>
        private void AddTextBox()
        {
            TextBox[] tb = { tthm, dth, t0, z, z0, wdth, wdth0, lng0, lng };
            for (int i = 0; i < tb.Length; i++)
            {
                tb[i].KeyDown += new KeyEventHandler(this.TextBox_KeyDown);
            }
        }

        #region ZedGraph

        /// <summary>
        /// Redraws the chart from dt. Each checked entry becomes one curve, with that column's
        /// values on x and depth (column 0) on y, followed by the lithology column for the test of
        /// TPId. The id 0 entry sets s to 2 and each later entry advances it, so entry ids line up
        /// with dt column indexes. Failures are swallowed, so a bad value drops a curve or the
        /// whole chart.
        /// </summary>
        private void ZGPaint_Graph()
        {
            if (dt != null)
            {
                try
                {
                    chartArea.Clear();
                    chartArea = new dorvatra.common.ChartArea(this.zgc);
                    double[] xValue;
                    double[] yValue;
                    xValue = new double[dt.Rows.Count];
                    yValue = new double[dt.Rows.Count];
                    dorvatra.models.Test currentTest = App.prj.GetTestByTestplace(TPId);
                    int s = 0;
                    foreach (CheckList i in (lst.ItemsSource as List<CheckList>))
                    {
                        if (i.id != 0)
                        {
                            if (i.IsChecked == true)
                            {
                                int n = 0;
                                // Points are read up to the first value that fails to convert,
                                // such as an empty cell, and n counts them. For example, depths 1,
                                // 2 and 3 with a blank third value plot two points. Take(n) keeps
                                // values left from an earlier curve in the shared arrays out of
                                // this one.
                                for (int k = 0; k < dt.Rows.Count; k++)
                                {
                                    try
                                    {
                                        xValue[k] = Convert.ToDouble(dt.Rows[k].ItemArray[s]);
                                        yValue[k] = Convert.ToDouble(dt.Rows[k].ItemArray[0]);
                                        n = k + 1;
                                    }
                                    catch
                                    {
                                        break;
                                    }
                                }
                                dorvatra.common.Chart.LoadChartLab(chartArea, xValue.Take(n).ToArray(), yValue.Take(n).ToArray(), dt.Columns[s].ColumnName, App.Dict.GetValue("LBL_DEPTH", "", false).ToString(), dt.Columns[s].ColumnName, System.Drawing.Color.Black, false);
                            }
                            s++;
                        }
                        else
                        {
                            s = 2;
                        }
                    }
                    try
                    {
                        // The lithology column is drawn only when a test is found for TPId, and
                        // its own errors are ignored.
                        if (currentTest != null)
                            try
                            {
                                dorvatra.common.Chart.LoadChartPile(chartArea, currentTest.id, Helper.getDbl(this.z.Text), 1, "v_lithology", "LBL_LITHOLOGY", true, 0);
                            }
                            catch
                            { }
                    }
                    catch
                    {
                    }
                    chartArea.SetLayout();
                }
                catch
                {
                }
            }
        }
        private void zedGraph_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        { }
        #endregion ZedGraph
        /// <summary>
        /// Rebuilds the check list with every entry checked: the select-all entry (id 0) first,
        /// then one entry per colmname index from 2. CheckBoxChanged relies on select-all coming
        /// first.
        /// </summary>
        private void listflag()
        {
            // Активные свойства
            List<CheckList> list = new List<CheckList>();
            lst.ItemsSource = list;
            list.Clear();
            list.Add(new CheckList { id = 0, Name = App.Dict.GetValue("LBL_CALCALL", "", false).ToString(), IsChecked = true, IsEnabled = true });
            for (int i = 2; i < colmname.Length; i++)
            {
                list.Add(new CheckList { id = i, Name = colmname[i], IsChecked = true, IsEnabled = true });
            }
        }

        private void CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            //определяем, какой флаг был выбран: выбрать все или другой
            CheckBox modifiedCheckBox = (CheckBox)sender;
            CheckList cloneSL = new CheckList();
            // The sender is recognised by its caption, so the select-all label must differ from
            // every column header.
            if (modifiedCheckBox.Content.ToString() == App.Dict.GetValue("LBL_CALCALL", "", false).ToString())
            {
                //устанавливаем все флаги в такой же как и GetValue("LBL_CALCALL", "", false).ToString(), если выбран "выделить всё"
                foreach (CheckList i in (lst.ItemsSource as List<CheckList>))
                {
                    // Every other entry copies the state of select-all, which is found first in
                    // the list.
                    if (i.id == 0)
                        cloneSL = i;
                    else
                        i.IsChecked = cloneSL.IsChecked;
                }
                lst.Items.Refresh();
            }
            else
            {
                //определяем нужно ли ставить галочку "Выбрать всё" 
                int good = 0;
                // good counts the entries whose state differs from select-all. If all nine of them
                // differ, select-all flips. For example, select-all unchecked with all nine others
                // checked gives good = 9 = 10 − 1, so it becomes checked. In any other case it is
                // cleared.
                foreach (CheckList i in (lst.ItemsSource as List<CheckList>))
                {
                    if (i.id == 0)
                        cloneSL = i;
                    if (i.IsChecked != cloneSL.IsChecked && i.id != 0)
                        good++;
                }
                if (good == lst.Items.Count - 1)
                    cloneSL.IsChecked = !(cloneSL.IsChecked);
                else
                    cloneSL.IsChecked = false;
                //Выбрать всё имеет галочку только тогда, когда все остальные флаги выделены
                lst.Items.Refresh();
            }
            // Redraws so the chart follows the new check states.
            ZGPaint_Graph();
        }
    }
}
