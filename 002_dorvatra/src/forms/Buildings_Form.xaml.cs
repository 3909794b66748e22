/*
 * Edits the current project's buildings in one window: a tree lists the project's buildings, and
 * selecting one fills the fields, the outline grid, the test-place grid and a scaled plan drawing.
 * The combo boxes are filled once, with parallel id lists that map each item index to a database
 * id. The current building is kept in id and bld, which Save, Delete and the outline-line dialogs
 * read. Edits go back through the Building object and the tree is rebuilt after a create or
 * delete, so selection drives loading.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using dorvatra.common;
using dorvatra.models;
using DBUtil;

namespace dorvatra.forms
{
    public partial class Buildings_Form : Window
    {
        /// <summary>
        /// Database id of the building shown; 0 means none is selected and the form is blank.
        /// </summary>
        private int id;
        /// <summary>
        /// Building object for id, taken from App.prj.Buildings in LoadData or created in SaveData;
        /// Save, Delete and the outline-line dialogs all act on it.
        /// </summary>
        private Building bld;
        /// <summary>
        /// Passed as-is to Building.Save when an existing building is saved.
        /// </summary>
        private bool DontUpdateSize = false;
        /// <summary>
        /// Parallel to cmb_buildingstypes.Items: the entry at index i is the database id of combo
        /// item i, with 0 for the leading empty item.
        /// </summary>
        private List<int> lidBuildingstypes = new List<int>();
        private List<int> lidFoundationtypes = new List<int>();


        public Buildings_Form()
        {
            InitializeComponent();
            InitCbs();
            FillTreeView();
        }

        public Buildings_Form(int pid, bool pDontUpdateSize=false)
        {
            InitializeComponent();
            DontUpdateSize = pDontUpdateSize;
            // id is set before FillTreeView so that the tree node with this building id is marked
            // as selected.
            id = pid;
            InitCbs();
            FillTreeView();
        }

        /// <summary>
        /// Заполнение списка типов объектов
        /// </summary>
        private void InitCbs()
        {
            cmb_buildingstypes.Items.Clear();
            // The empty first item is paired with id 0 below, so "no type" maps to 0 and indexes
            // stay aligned.
            cmb_buildingstypes.Items.Add("");
            lidBuildingstypes.Clear();
            lidBuildingstypes.Add(0);
            // Only types for the current interface language (App.idLng) are listed.
            ResultData rd = App.db.OpenSQLP("select id, mnemo from v_buildingtypes where lng = @p1", new string[] { App.idLng.ToString() });
            foreach (DataRow dr in rd.Data.Rows)
            {
                cmb_buildingstypes.Items.Add(dr["mnemo"].ToString());
                lidBuildingstypes.Add(int.Parse(dr["id"].ToString()));
            }

            //Заполнение списка типов фундаментов
            cmb_foundationtypes.Items.Clear();
            cmb_foundationtypes.Items.Add("");
            lidFoundationtypes.Clear();
            lidFoundationtypes.Add(0);
            rd = App.db.OpenSQLP("select id, nm from v_foundationtypes where lng = @p1", new string[] { App.idLng.ToString() });
            foreach (DataRow dr in rd.Data.Rows)
            {
                cmb_foundationtypes.Items.Add(dr["nm"].ToString());
                lidFoundationtypes.Add(int.Parse(dr["id"].ToString()));
            }
        }

        /// <summary>
        /// Заполнение панели навигации
        /// </summary>
        private void FillTreeView()
        {
            //prj
            TrvBldngs.Items.Clear();
            TreeViewItem tviPrj = new TreeViewItem();
            tviPrj.Header = App.prj.nm;
            // Tag "0" on the project root means selecting it loads the blank form through
            // LoadData(0).
            tviPrj.Tag = "0";
            ResultData rd = App.db.OpenSQLP("select id, nm from buildings where link_projects = @p1", new string[] { App.prj.id.ToString() });
            foreach (DataRow dr in rd.Data.Rows)
            {
                TreeViewItem tviFl = new TreeViewItem();
                tviFl.Header = dr["nm"].ToString();
                tviFl.Tag = dr["id"].ToString();
                tviPrj.Items.Add(tviFl);
                // The node whose id matches the form's id is selected, so the form keeps showing
                // the same building after the tree is rebuilt.
                if (int.Parse(dr["id"].ToString()) == id)
                {
                    tviFl.IsSelected = true;
                }
            }
            TrvBldngs.Items.Add(tviPrj);
            tviPrj.ExpandSubtree();
        }

        //*********************************************************************************************************//
        private bool SaveData(int pid)
        {
            //Корректность введенных данных
            if (DBUtil.Helper.getDbl(tb_avgload.Text)<0)
            {

                // Saving stops before bld is touched, so the form stays open with the user's
                // input.
                MessageBox.Show(App.Dict.GetValue("MSG_INCORRECTLOAD").ToString());
                return false;
            }
            if (pid == 0)
            {
                // With pid 0 a new Building replaces bld and is added to the project list before
                // its fields are set; the id field is not changed here.
                bld = new Building(ObjTypes.Building);
                App.prj.Buildings.Add(bld);
            }
            bld.nm = TB_NAME.Text;
            bld.width = DBUtil.Helper.getDbl(tb_width.Text);
            bld.length = DBUtil.Helper.getDbl(tb_length.Text);
            bld.height = DBUtil.Helper.getDbl(tb_height.Text);
            // The selected combo index is turned back into a database id through the parallel id
            // list.
            bld.link_buildingtypes = DBUtil.Helper.getCBoxValue(cmb_buildingstypes, lidBuildingstypes);
            bld.foundationtype = DBUtil.Helper.getCBoxValueInt(cmb_foundationtypes, lidFoundationtypes);
            bld.embedment = DBUtil.Helper.getDbl(tb_embedment.Text);
            bld.avgload = DBUtil.Helper.getDbl(tb_avgload.Text);
            bld.uncertainty = DBUtil.Helper.getDbl(tb_uncertainty.Text);
            bld.link_projects = App.idPrj;
            if (pid!=0)
            {
                bld.id = pid;
                // An existing record is updated in place; DontUpdateSize comes from the
                // constructor.
                bld.Save(DontUpdateSize);
            }
            else 
            {
                bld.Create();
                // The tree is rebuilt so the new building shows up as a node.
                FillTreeView();
            }
            return true;
        }

        private void DelData(int pid)
        {
            if (pid!=0)
            {
                // The object leaves the in-memory project list as well as the database, and id and
                // bld are reset so no later action uses the deleted building.
                App.prj.Buildings.Remove(bld);
                bld.Delete(pid);
                id = 0;
                bld = null;
            }
        }
        
        /// <summary>
        /// Рисование плана
        /// </summary>
        /// <param name="id"></param>
        private void BuildPlan(int id)
        {
            // The plan is drawn from a copy of the building's lines, so the on-screen coordinates
            // and PlanLine shapes set below belong to the copy.
            Building b = new Building(ObjTypes.Building);
            b.X = bld.X;
            b.Y = bld.Y;
            b.Lines = new List<BuildingPlan>();
            foreach (BuildingPlan bl in bld.Lines)
            {
                b.Lines.Add(new BuildingPlan(bl.x1, bl.y1, bl.x2, bl.y2, bl.linenum, bl.link_buildings, true));
            }
            b.GetAngle();
            CanvObj.Children.Clear();
            //центрирование
            double maxx = -1000000;
            double minx = 1000000;
            double maxy = -1000000;
            double miny = 1000000;
            foreach (BuildingPlan pl in b.Lines)
            {
                if (pl.x1l < minx) minx = pl.x1l;
                if (pl.y1l < miny) miny = pl.y1l;
                if (pl.x1l > maxx) maxx = pl.x1l;
                if (pl.y1l > maxy) maxy = pl.y1l;
            }

            // Zoom is model units per canvas unit, chosen so the larger extent spans 160 units,
            // e.g. a 80 by 40 box gives zoom 0.5.
            double zoom = (maxx - minx) / 160;
            if (zoom < (maxy - miny) / 160)
            {
                zoom = (maxy - miny) / 160;
            }
            // Leaves a 5-unit left margin and centres the drawing vertically in a 170-unit height;
            // for the 80 by 40 example y00 = maxy + 22.5, so maxy maps to 45 and miny to 125.
            double x00 = minx - 5 * zoom;
            double y00 = maxy + (170.0 * zoom - (maxy - miny)) / 2;
            // A zero or negative zoom (no lines, or all start points the same) would make the
            // divisions meaningless, so nothing is drawn.
            if (zoom > 0)
            {
                foreach (BuildingPlan pl in b.Lines)
                {
                    pl.PlanLine.X1 = (pl.x1l - x00) / zoom;
                    pl.PlanLine.X2 = (pl.x2l - x00) / zoom;
                    // Y is negated because canvas Y grows downward while plan Y grows upward.
                    pl.PlanLine.Y1 = (-pl.y1l + y00) / zoom;
                    pl.PlanLine.Y2 = (-pl.y2l + y00) / zoom;

                    TextBlock tb = new TextBlock();
                    tb.SetValue(Canvas.TopProperty, pl.PlanLine.Y1 + 2.0);
                    tb.SetValue(Canvas.LeftProperty, pl.PlanLine.X1 + 2.0);
                    // The line-number label is offset 2 units from the line start and raised above
                    // the lines by its Z index.
                    tb.SetValue(Panel.ZIndexProperty, 1003);
                    tb.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Yellow);

                    CanvObj.Children.Add(pl.PlanLine);
                    CanvObj.Children.Add(tb);
                    tb.Text = pl.linenum.ToString();
                }
            }

        }

        private void LoadData(int pid)
        {
            if (pid != 0)
            {
                bld = App.prj.GetBuilding(pid);
                TB_NAME.Text = bld.nm;
                tb_width.Text = DBUtil.Helper.DblToSt(bld.width);
                tb_length.Text = DBUtil.Helper.DblToSt(bld.length);
                tb_height.Text = DBUtil.Helper.DblToSt(bld.height);
                cmb_buildingstypes.SelectedIndex = DBUtil.Helper.getCBoxIndex(lidBuildingstypes, bld.link_buildingtypes).Value;
                cmb_foundationtypes.SelectedIndex = DBUtil.Helper.getCBoxIndex(lidFoundationtypes, bld.foundationtype).Value;
                tb_embedment.Text = bld.embedment.ToString();
                tb_avgload.Text = DBUtil.Helper.DblToSt(bld.avgload);
                tb_uncertainty.Text = DBUtil.Helper.DblToSt(bld.uncertainty);
                // The query returns five columns, and the unnamed column added next becomes column
                // 5, which holds the angle at each vertex.
                DataView data = App.db.OpenSQLP("select id, linenum, x1, y1, linelen from v_buildings_plan where link_buildings = @p1 order by linenum", new string[] { pid.ToString() }).Data.DefaultView;
                data.Table.Columns.Add();
                List<System.Windows.Point> points = new List<System.Windows.Point>();
                foreach (DataRowView dr in data)
                {
                    points.Add(new System.Windows.Point(DBUtil.Helper.getDbl(dr[2].ToString()), DBUtil.Helper.getDbl(dr[3].ToString())));
                }
                // The outline is treated as closed: the last vertex goes in front and the first at
                // the end, so every row has a previous and next neighbour, e.g. A,B,C becomes
                // C,A,B,C,A.
                if (points.Count > 0)
                {
                    var tmp = points.First();
                    var tmp1 = points.Last();
                    points.Insert(0, tmp1);
                    points.Add(tmp);

                }

                // Row k uses points[k-1], points[k], points[k+1]; for A,B,C the triples are
                // (C,A,B), (A,B,C), (B,C,A), so the middle point is always that row's own vertex.
                int curr = 1;
                foreach (DataRowView dr in data)
                {
                    var p1 = points[curr - 1];
                    var p2 = points[curr];
                    var p3 = points[curr + 1];
                    // The angle is rounded to a whole number before it is shown and later passed
                    // to the line editor.
                    dr[5] = Math.Round(GeoUtils.GetLinesAngle(p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y));
                    curr++;
                }
                //загрузка в грид

                DBUtil.Helper.LoadDataGrid(list, data, new string[] { "ID",App.Dict.GetValue("LBL_VERTNUM").ToString(), "X", "Y",App.Dict.GetValue("LBL_LINELEN").ToString(),App.Dict.GetValue("LBL_LINEANGLE").ToString() });

                //контрольные точки

                data = new DataView();
                // The test-place table is built in memory from bld.TestPlaces, with coordinates
                // rounded to two decimals for display.
                data.Table = new DataTable("tplist");
                data.Table.Columns.Add(App.Dict.GetValue("LBL_TPNUM").ToString());
                data.Table.Columns.Add("X");
                data.Table.Columns.Add("Y");
                data.Table.Columns.Add(App.Dict.GetValue("LBL_Z").ToString());
                foreach (TestPlace t in bld.TestPlaces)
                {
                    DataRowView ds = data.AddNew();
                    ds.Row.ItemArray = new object[]
                    {
                        t.nm,
                        Math.Round(t.x, 2),
                        Math.Round(t.y, 2),
                        Math.Round(t.z, 2)
                    };

                }
                DBUtil.Helper.LoadDataGrid(tplist, data);

                grid_panel.Visibility = Visibility.Visible;

                BTN_DEL.Visibility = Visibility.Visible;
                BTN_SAV.Visibility = Visibility.Visible;
                // For an existing building Delete and Save are offered and New is hidden.
                BTN_NEW.Visibility = Visibility.Hidden;

                BuildPlan(bld.id);
            }
            else 
            {
                // Blank state for entering a new building: fields cleared, combos set to the empty
                // item, and the grids, Delete and Save hidden.
                TB_NAME.Text = "";
                tb_width.Text = "";
                tb_length.Text = "";
                tb_height.Text = "";
                cmb_buildingstypes.SelectedIndex = 0;
                cmb_foundationtypes.SelectedIndex = 0;
                tb_embedment.Text = "";
                tb_avgload.Text = "";
                tb_uncertainty.Text = "";
                grid_panel.Visibility = Visibility.Collapsed;
                BTN_DEL.Visibility = Visibility.Hidden;
                BTN_SAV.Visibility = Visibility.Hidden;
            }
        }
       
        //*****************************************************************************************//

        private void TrvBldngs_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // NewValue is null when the selection is cleared, e.g. when FillTreeView empties the
            // tree; the form is then blanked.
            if ((TreeViewItem)e.NewValue != null)
            {
                string pid = ((TreeViewItem)e.NewValue).Tag.ToString();
                id = int.Parse(pid);
                LoadData(id);
            }
            else
            {
                LoadData(0);
            }

        }
        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            // OK saves only an existing building; if validation fails the window stays open.
            if (id != 0)
            {
                if (!SaveData(id))
                {
                    return;
                }
            }

            // The main window's plan is redrawn before closing so it shows the saved changes.
            App.mainWnd.PlanCanvas.update_plan(null);
            Close();
        }
        private void BTN_SAV_Click(object sender, RoutedEventArgs e)
        {
            // The result is ignored: on a validation failure the message has already been shown.
            // With id 0 this would create a new building instead.
            SaveData(id);
            
        }
        private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BTN_DEL_Click(object sender, RoutedEventArgs e)
        {
            // The same dictionary text serves as both message and caption; anything other than Yes
            // does nothing.
            MessageBoxResult mbr= MessageBox.Show(App.Dict.GetValue("MSG_DEL").ToString(), App.Dict.GetValue("MSG_DEL").ToString(), MessageBoxButton.YesNo);
            switch (mbr)
            {
                case MessageBoxResult.Yes:
                    {
                        if (id != 0)
                        {
                            DelData(id);
                            FillTreeView();
                            CanvObj.Children.Clear();
                        }

                        break;
                    }
            }
        }


        private void BTN_ADD_Click(object sender, RoutedEventArgs e)
        {
            // Creates a new building from the current field values and rebuilds the tree; id is
            // not changed.
            SaveData(0);

        }


        private void mnuAdd_Click(object sender, RoutedEventArgs e)
        {
            // No line (null) and "0" in place of an angle open the dialog for a new outline line
            // on bld; on a true DialogResult the form is reloaded so grid, angles and plan show
            // the change.
            BuildingsPlan_Form frm = new BuildingsPlan_Form(null, bld, "0");
            frm.ShowDialog();
            if (frm.DialogResult != null)
                if ((bool)frm.DialogResult)
                    LoadData(id);
        }

        private void mnuEdit_Click(object sender, RoutedEventArgs e)
        {
            EditPlan();
        }

        private void mnuDelete_Click(object sender, RoutedEventArgs e)
        {
           
            DataRowView dv = list.SelectedValue as DataRowView;
            if (dv != null)
            {
                BuildingPlan bp = new BuildingPlan();
                // Column 0 of the outline grid is the plan-line id, which is deleted directly,
                // then everything is reloaded.
                bp.Delete(int.Parse(dv[0].ToString()));
                LoadData(id);
            }
        }

        private void EditPlan()
        {
            DataRowView dv = list.SelectedValue as DataRowView;
            if (dv != null)
            {
                // The selected line is looked up in bld by its id and opened with its computed
                // angle from column 5.
                BuildingsPlan_Form frm = new BuildingsPlan_Form(bld.GetLine(int.Parse(dv[0].ToString())), bld, dv[5].ToString());
                frm.ShowDialog();
                if (frm.DialogResult != null)
                    if ((bool)frm.DialogResult)
                        LoadData(id);
            }
        }

        private void list_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            EditPlan();
        }

        private void cmb_buildingstypes_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

        private void BTN_HELP_Click(object sender, RoutedEventArgs e)
        {
            App.OpenHelp("#_Toc506739918"); //Таблица "Объекты «Здания, сооружения и коммуникации»"
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.SplashScreen SplashScreen1 = new System.Windows.SplashScreen("Resources/SplashScreen.png");
            // The splash screen is shown without auto-close while the info window is created, and
            // closed at once before that window opens modally.
            SplashScreen1.Show(false);

            var Info = new info_help_Form("Buildings_Form", 1);
            SplashScreen1.Close(TimeSpan.Zero);
            Info.ShowDialog();
            Info = null;
        }
    }
}
