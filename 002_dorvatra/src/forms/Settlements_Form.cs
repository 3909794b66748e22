/*
 * A WPF window for a building's settlement calculation. It loads the foundation types and a tree
 * of the project's buildings and test places, and draws the building plan on CanvObj. It then runs
 * bld.CalcSettlements and fills the result grids from the settlements table and v_reportmain. The
 * fields ObjectId, TPId and bld hold the current selection, and every handler reads or changes
 * them. Order matters in two places: FillCB has to fill lidFoundationtypes before any foundation
 * type index is looked up, and BuildPlan has to set bld.Rect before mnuCalc reads it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DBUtil;
using dorvatra.common;
using dorvatra.models;

namespace dorvatra.forms
{
    public partial class Settlements_Form : Window
    {
        /// <summary>
        /// Zero means no building is chosen; the menu handlers act only when this is greater than
        /// 0.
        /// </summary>
        private int ObjectId;                 // id выбранного объекта
        /// <summary>
        /// Zero means a building node is selected, not a test place; the test place menus check for
        /// a value greater than 0.
        /// </summary>
        private int TPId;                     // id выбранного ИП
        private int testtype = 1;             // метод расчета
        /// <summary>
        /// The building that is shown now, shared by the drawing, the grids and the calculation. It
        /// stays null when the project has no buildings.
        /// </summary>
        private Building bld;                 // объект
        // id типов фундаментов
        private List<int> lidFoundationtypes = new List<int>();
        // заполняем параметры расчетов
        public Settlements_Form(int pObjectId = 0)
        {
            // The method list comes from the application settings, bound through both ItemsSource
            // and DataContext.
            InitializeComponent();
            // сначала методика расчета 
            MethCB2.ItemsSource = App.CSSettings.CalcSettlements; 
            MethCB2.DataContext = App.CSSettings;             
            ObjectId = pObjectId; // запомним объект      
            FillCB();             // объекты на закладку параметров
            // показываем начальные 
            if (ObjectId > 0)
            {
                // A caller that passes an id opens that building. With no id, the first building
                // of the project is used, and ObjectId is taken from it so the tree and the grids
                // point at the same building.
                bld = App.prj.GetBuilding(ObjectId);
                // параметры объекта для расчетов
                widthTB.Text = Math.Round(bld.width,2).ToString();
                lengthTB.Text = Math.Round(bld.length,2).ToString();
                avgloadTB.Text = Math.Round(bld.avgload,3).ToString();
                BuildPlan(ObjectId, true);
            }
            else if (App.prj.Buildings.Count > 0)
            {
                bld = App.prj.Buildings[0];
                widthTB.Text = Math.Round(bld.width, 2).ToString();
                lengthTB.Text = Math.Round(bld.length, 2).ToString();
                avgloadTB.Text = Math.Round(bld.avgload,3).ToString();
                ObjectId = bld.id;
                BuildPlan(ObjectId, true);
            }            
            // The id is turned back into an index through the parallel list. For example, ids
            // [3,7,9] with foundationtype 7 give index 1.
            if (bld != null)
                cmb_foundationtypes.SelectedIndex = Helper.getCBoxIndex(lidFoundationtypes, bld.foundationtype).Value;
            // Runs after ObjectId is set, so the building node for ObjectId can be marked selected
            // and expanded.
            FillTP();

            // обновим вывод
            upd_grid();
        }

        // Обновить вывод расчетов
        void upd_grid()
        {
            // Lists the calculations with n = 4 for the building, newest num first. diff is the
            // percent change against the calculation with num − 1: for average 0.05 and a previous
            // 0.04, it is 0.01/0.05*100 = 20. A zero average divides by 1. For the oldest
            // calculation there is no previous row, so the subquery is empty.
            Helper.LoadDataGrid(SettlementsGrd, App.db.OpenSQLP("select s.id, s.tpcnt, round(s.average * 100, 4) av, cast(round (s.longitudinal, 6) as varchar(32)) lng,  cast(round(s.transverse, 6) as varchar(32)) tr, round((abs(s.average - (select first 1 s2.average from settlements s2 where s2.link_buildings = s.link_buildings and s2.num = s.num - 1 and s2.n = 4)) / case when s.average = 0 then 1 else s.average end ) * 100) diff from settlements s where s.link_buildings = @p1 and n = 4 order by num desc", new object[] { ObjectId }), new string[] 
            { 
                                      "ID",
                                      App.Dict.GetValue("LBL_TPCNT").ToString(), 
                                      App.Dict.GetValue("LBL_AVGSETTLEMENT").ToString(),
                                      App.Dict.GetValue("LBL_LNGROLL").ToString(),
                                      App.Dict.GetValue("LBL_TRROLL").ToString(), 
                                      App.Dict.GetValue("LBL_SETTLEMENTDIFF").ToString()
           }, true);
            
            // осадка в ИП
            
            Helper.LoadDataGrid(SettlementsGrd2,
                App.db.OpenSQLP("select rm.tpnm,  rm.hc, rm.s tps, rm.k, rm.r  "+
                                "from v_reportmain rm "+
                                "where bld = @p1 and lng = @p2 and rm.hc > 0 " +
                                " and exists (select 1 from settlements where link_buildings = bld) " +
                                "order by tpnm", new object[] { ObjectId, App.idLng }), 
                                new string[] { 
                                App.Dict.GetValue("LBL_TPNUM").ToString(), 
                                      App.Dict.GetValue("LBL_HCTBL").ToString(), 
                                      App.Dict.GetValue("LBL_TPSETTLEMENT").ToString(), 
                                      App.Dict.GetValue("LBL_KTM").ToString(), 
                                      App.Dict.GetValue("LBL_SOILRESISTANCE").ToString() }, true);

            // расчет коэффициентов постели на закладку диаграмма коэф
            if (bld != null)
            {
                // Builds an in-memory X/Y/K table of bed coefficients, sampled on a square grid
                // over the building's length by width.
                var dt = new System.Data.DataView();
                dt.Table = new System.Data.DataTable("Data");
                dt.Table.Columns.Add("X", typeof(Double));
                dt.Table.Columns.Add("Y", typeof(Double));
                dt.Table.Columns.Add("K", typeof(Double));
                // SET_BEDCOEFSTEP must be positive, because the loops below move forward only by
                // this step.
                var step = (Double)Settings.Read("SET_BEDCOEFSTEP");

                // For length 10 and step 2, x takes the values 0, 2, 4, 6, 8. A point is kept only
                // when it lies inside bld.polygon, and its K is GetKShepard divided by 1000 and
                // rounded.
                for (Double _x = 0; _x < bld.length; _x += step)
                    for (Double _y = 0; _y < bld.width; _y += step)
                        if (bld.polygon.PointInPolygon(_x, _y))
                            dt.Table.Rows.Add(_x, _y, Math.Round(bld.GetKShepard(_x, _y, 2, 0.001)/1000));

                Helper.LoadDataGrid(CoefficientsGrd, dt, new string[] { 
                                      App.Dict.GetValue("LBL_X").ToString(), 
                                      App.Dict.GetValue("LBL_Y").ToString(), 
                                      App.Dict.GetValue("LBL_K").ToString()  });

                // Sets the coefficient grid's columns to 100.
                Helper.setColumnWidth(CoefficientsGrd, 100);

                // осадка на ИП
                StlData.DataContext = bld.GetLastSettlement(4);
            }
        }       

        // Заполнение компонента выбора типа фундамента
        void FillCB()
        {

            // Items and ids are cleared together so that position i in the combo always matches
            // lidFoundationtypes[i].
            cmb_foundationtypes.Items.Clear();
            lidFoundationtypes.Clear();

            // The names come in the current language, App.idLng.
            var rd = App.db.OpenSQLP("select id, nm from v_foundationtypes where lng = @p1", new object[] { App.idLng });

            foreach (DataRow dr in rd.Data.Rows)
            {
                cmb_foundationtypes.Items.Add(dr["nm"].ToString());
                // The id is parsed from the row's text, so a non-numeric id would throw here.
                lidFoundationtypes.Add(int.Parse(dr["id"].ToString()));
            }
        }

        // Заполнение tree иерархии объектов ИП
        void FillTP()
        {
            // очистим дерево
            TrvTestPlaces.Items.Clear();

            // Root node for the project; its tag "0" matches neither "bld" nor "tp", so selecting
            // it leaves the selection unchanged.
            TreeViewItem item = new TreeViewItem();
            TreeViewItem _bld = null;
            TreeViewItem _tp = null;
            item.Header = App.prj.nm;
            item.Tag = "0";
            item.IsExpanded = true;

            // The left joins keep buildings that have no test places, as one row with an empty
            // idTp. The order by b.id groups all rows of a building together, which the loop below
            // relies on.
            ResultData rd = App.db.OpenSQLP(
                    "select b.id as idBld, " +
                    "tp.id as idTp, " +
                    "b.nm as nmBld, " +
                    "tp.nm || ' - ' || et.nm as nmTp " +
                    "from buildings b " +
                    "left join testplaces tp on tp.link_buildings = b.id " +
                    "left join tests t2 on t2.link_testplaces = tp.id " +
                    "left join equipment eq on t2.link_equipment = eq.id " +
                    "left join equiptypes et on eq.link_equiptypes = et.id " +
                    "where b.link_projects =  @p1 order by b.id",
                    new object[] { App.prj.id });

            // -1 never matches a real id, so the first row always starts a building node.
            Int32 _bld_id = -1;
            foreach (DataRow dr in rd.Data.Rows)
            {
                // A new building node is started only when idBld differs from the previous row's.
                // The test place rows that follow are added under the latest node.
                if (_bld_id != Int32.Parse(dr["idBld"].ToString()))
                {
                    // новый обьект
                    _bld = new TreeViewItem();
                    _bld.Header = dr["nmBld"].ToString();
                    // Tags take the form "bld:<id>" and "tp:<id>", which
                    // TrvTestPlaces_SelectedItemChanged splits at ':'.
                    _bld.Tag = "bld:" + dr["idBld"].ToString();
                    item.Items.Add(_bld);
                }
                if (Int32.Parse(dr["idBld"].ToString()) == ObjectId)
                {
                    _bld.IsSelected = true;
                    _bld.IsExpanded = true;
                }

                // An empty idTp is the left-join row of a building with no test places, so no
                // child node is added.
                if (dr["idTp"].ToString() != "")
                {
                    _tp = new TreeViewItem();
                    _tp.Header = dr["nmTp"].ToString();
                    _tp.Tag = "tp:" + dr["idTp"].ToString();
                    _bld.Items.Add(_tp);
                    // Keeps the current test place selected after the tree is rebuilt, for example
                    // after AddTestPlaces or TestPlace params.
                    if (this.TPId == Int32.Parse(dr["idTp"].ToString()))
                        _tp.IsSelected = true;
                }

                _bld_id = Int32.Parse(dr["idBld"].ToString());
            }
            TrvTestPlaces.Items.Add(item);
        }

        // Событие при  выборе обьект/ИП
        private void TrvTestPlaces_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            // The event also fires when the tree is cleared, and then NewValue is null.
            if (((TreeViewItem)e.NewValue) == null)
                return;
            // The previous building is kept so the code can redraw only when the building really
            // changes.
            Int32 _tmp = ObjectId;

            var tag = ((TreeViewItem)e.NewValue).Tag.ToString();
            String idbld;
            // For a test place, the building id is read from the parent node's tag.
            if (tag.Split(':')[0] == "tp")
                idbld = ((TreeViewItem)((TreeViewItem)e.NewValue).Parent).Tag.ToString();
            else
                idbld = "";
            if (tag.Split(':')[0] == "tp")
            {
                // Changing from "bld:5" to "tp:12" under it gives ObjectId 5 and TPId 12. The
                // building is unchanged, so nothing is redrawn.
                ObjectId = Int32.Parse(idbld.Split(':')[1]);
                TPId = Int32.Parse(tag.Split(':')[1]);
            }
            if (tag.Split(':')[0] == "bld")
            {
                ObjectId = Int32.Parse(tag.Split(':')[1]);
                // Choosing a building node clears the test place, which turns off the test place
                // menus.
                TPId = 0;
            }
            // перерисовка
            if ((ObjectId > 0) && (_tmp != ObjectId))
            {
                // Reloads the building, then redraws the plan and the grids for it.
                bld = App.prj.GetBuilding(ObjectId);
                BuildPlan(ObjectId);
                // обновим вывод
                upd_grid();
            }
        }

        // Построение плана объекта
        void BuildPlan(int id, Boolean need_graph = true, double n = 2, double pwidth = 250)
        {
            // The plan lines, markers and labels are objects owned by the model. A WPF element can
            // have only one parent, so the canvas is cleared before they are added again.
            CanvObj.Children.Clear();
            // These are starting values that any real coordinate replaces. With no lines and no
            // test places they stay as they are, sc comes out negative, and nothing is drawn.
            Double maxx = -1000000;
            Double maxy = -1000000;
            Double minx = 1000000;
            Double miny = 1000000;

            Double max_y = 0;
            Double min_x = 0;
            Double _x_width = 0;

            // The extents are taken from each line's start point (x1l, y1l).
            foreach (var plan in bld.Lines)
            {
                if (plan.x1l < minx)    minx = plan.x1l;
                if (plan.y1l < miny)    miny = plan.y1l;                
                if (plan.x1l > maxx)    maxx = plan.x1l;
                if (plan.y1l > maxy)    maxy = plan.y1l;                
            }

            max_y = maxy;
            min_x = minx;
            _x_width = maxx - minx;

            foreach (var testPlace in bld.TestPlaces.Where(x => x.isForSettlement))
            {
                // Test places are rotated by bld.angle before they widen the extents, the same
                // rotation used where the markers are placed.
                var tt1 = GeoUtils.ConvertToAngle(testPlace.x, testPlace.y, bld.angle);
                if (tt1.X < minx)       minx = tt1.X;
                if (tt1.Y < miny)       miny = tt1.Y;
                if (tt1.X > maxx)       maxx = tt1.X;
                if (tt1.Y > maxy)       maxy = tt1.Y;
            }

            Double cx = (maxx - minx) / _x_width;

            // The scale is model units per pixel, and the larger of the two spans is used so the
            // plan fits in pwidth pixels. For spans 50 by 25 and pwidth 250, sc = 0.2.
            bld.sc = (maxx - minx) / pwidth;
            if (bld.sc < (maxy - miny) / pwidth) bld.sc = (maxy - miny) / pwidth;


            // Leaves a 20 pixel margin on the left: minx maps to (minx − xShift)/sc = 20.
            bld.xShift = minx - 20 * bld.sc;
            // Flips y, since canvas y grows downward, and centres the plan in a (pwidth+10) pixel
            // band. With maxy 25, miny 0 and sc 0.2, yShift is 38.5, so y 25 maps to 67.5 px and y
            // 0 maps to 192.5 px, around a centre of 130.
            bld.yShift = maxy + ((pwidth + 10) * bld.sc - (maxy - miny)) / 2;

            // The mesh is built here and stored in bld.Rect, which mnuCalc copies into RectGrd.
            if (bld.sc > 0)
            {
                // построение сетки
                bld.Rect = Mesh.BuildingMesh(bld, this.CanvObj.Width, pwidth);

                // 1. строим контур плана
                foreach (var plan in bld.Lines)
                {
                    plan.PlanLine2.X1 = (plan.x1l - bld.xShift) / bld.sc;
                    plan.PlanLine2.X2 = (plan.x2l - bld.xShift) / bld.sc;
                    plan.PlanLine2.Y1 = (-plan.y1l + bld.yShift) / bld.sc;
                    plan.PlanLine2.Y2 = (-plan.y2l + bld.yShift) / bld.sc;
                    CanvObj.Children.Add(plan.PlanLine2);
                }

                // 2. строим ИП
                foreach (TestPlace item in bld.TestPlaces)
                {
                    if (item.isForSettlement)
                    {
                        var newpoint = GeoUtils.ConvertToAngle(item.x, item.y, bld.angle);
                        // Subtracting half the marker's size centres the marker on the point. The
                        // label is placed at the marker's lower-right corner.
                        item.marker2.SetValue(Canvas.TopProperty, (-(newpoint.Y) + bld.yShift) / bld.sc - item.marker2.Height / 2);
                        item.marker2.SetValue(Canvas.LeftProperty, (newpoint.X - bld.xShift) / bld.sc - item.marker2.Width / 2);

                        item.tb2.SetValue(Canvas.TopProperty, (-(newpoint.Y) + bld.yShift) / bld.sc + item.marker2.Height / 2);
                        item.tb2.SetValue(Canvas.LeftProperty, (newpoint.X - bld.xShift) / bld.sc + item.marker2.Width / 2);

                        CanvObj.Children.Add(item.marker2);
                        CanvObj.Children.Add(item.tb2);
                    }
                }
            }
        }


        // Добавление ИП
        private void mnuAddTestPlaces_Click(object sender, RoutedEventArgs e)
        {
            AddTestPlaces();
        }

        private void AddTestPlaces()
        {
            if (ObjectId > 0)
            {
                var frm = new Settlements_AddTestPlaces_Form(bld);
                frm.ShowDialog();
                // The tree and the plan are rebuilt only when the dialog reports isOK.
                if (frm.isOK)
                {
                    //убираем все в дерево и заного прогоняем
                    FillTP();
                    // перерисуем все ИП
                    BuildPlan(ObjectId);
                }
            }
        }

        // Параметры ИП
        private void mnuTestPlaceParams_Click(object sender, RoutedEventArgs e)
        {
            if (TPId > 0)
            {
                TestPlaces_Form frm = new TestPlaces_Form(TPId, false);
                frm.ShowDialog();
                // Redraws and rebuilds the tree whatever the dialog result, since the test place
                // may have been moved or renamed.
                BuildPlan(ObjectId);
                FillTP();
            }
            else
                MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP").ToString());
        }

        // Расчет
        private void mnuCalc_Click(object sender, RoutedEventArgs e)
        {
            if (ObjectId > 0)
            {
                // запись параметров расчета в обьект
                bld.width = Helper.getDbl(widthTB.Text);
                bld.length = Helper.getDbl(lengthTB.Text);
                bld.avgload = Helper.getDbl(avgloadTB.Text);
                // The type is stored as lidFoundationtypes[index], the id the constructor looks
                // up. With nothing selected, the index is -1 and this stores 0.
                bld.foundationtype = cmb_foundationtypes.SelectedIndex >= 0 ? lidFoundationtypes[cmb_foundationtypes.SelectedIndex] : 0;
                bld.step = Helper.getDbl(GridSizeTB.Text);

                
                var waitScreen = new SplashScreen("Resources/SplashScreen.png");
                waitScreen.Show(false);

                // перерисовали
                BuildPlan(ObjectId);
                string details;
                // On success the plan and grids are drawn again with the new results. details is
                // shown whenever it is not empty, also after a failure.
                if (bld.CalcSettlements(out details))
                {
                    BuildPlan(ObjectId);
                    upd_grid();
                }
                if (details != "")
                {
                    MessageBox.Show(details);
                }

                waitScreen.Close(TimeSpan.FromMilliseconds(500));
                // Each mesh entry in bld.Rect becomes one MyTable row for RectGrd.
                var td = new List<MyTable>();
                foreach (var dr in bld.Rect)
                {
                    td.Add(new MyTable(dr.X1, dr.X2, dr.X3, dr.X4, dr.Y1, dr.Y2, dr.Y3, dr.Y4));
                }

                RectGrd.ItemsSource = td;
            }
        }

        // Просмотр расчетов
        private void SettlementsGrd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any failure of the cast or the parsing is swallowed, for example when the grid is
            // reloaded and SelectedItem becomes null.
            try
            {
                DataRowView dr = (DataRowView)((DataGrid)sender).SelectedItem;
                Double x = Helper.getDbl(dr[3].ToString());
                Double y = Helper.getDbl(dr[4].ToString());
                Double r = Helper.getDbl(dr[2].ToString());
            }
            catch { }
        }

        // Экспорт расчетов
        private void BTN_XLS_Click(object sender, RoutedEventArgs e)
        {
            String _reportpath = (String)Settings.Read("SET_REPORTPATH");
            // The three grids are exported in this order, starting from the SET_REPORTPATH folder.
            Helper.exportDatagrid(new DataGrid[] { SettlementsGrd2, SettlementsGrd, CoefficientsGrd }, _reportpath,
                                   App.Dict.GetValue("LBL_EXCELSAVE").ToString(),
                                 App.Dict.GetValue("LBL_EXCELFILTER").ToString());
        }

        // Удален. расчетов
        private void mnuClearCalc_Click(object sender, RoutedEventArgs e)
        {
            if (ObjectId > 0)
            {
                if (MessageBox.Show(App.Dict.GetValue("MSG_CALCDEL").ToString(), App.Dict.GetValue("MSG_DEL").ToString(), MessageBoxButton.YesNo)
                    == MessageBoxResult.Yes)
                {
                    // Deletes every stored calculation of the building at once, after the user
                    // confirms.
                    App.db.ExecSQLP("delete from settlements where link_buildings = @p1", new object[] { ObjectId }, true, true);
                    // нужно удалить все расчеты и результаты из всех ИП 
                    if (bld != null)
                    {
                        // Resets the in-memory results on bld and its test places to match the
                        // emptied table, so the plan is redrawn without values.
                        bld.maxstlnum = 0;
                        foreach (var tp in bld.TestPlaces)
                        {
                            tp.S = 0;
                            tp.K = 0;
                            tp.Hc = 0;
                            tp.Hct = 0;
                        }
                        BuildPlan(bld.id);
                    }
                    upd_grid();
                    // Set after upd_grid, because upd_grid would otherwise fill StlData again from
                    // GetLastSettlement(4).
                    StlData.DataContext = null;
                }
            }
        }

        // Сохранение плана объекта в png
        private void BTN_SAVEGRAPH_Click(object sender, RoutedEventArgs e)
        {
            // A Reports folder under the user's Personal folder is created when missing. It is
            // used only when SET_REPORTPATH is empty.
            string reportsDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\JalrovanField\\Reports";
            if (!Directory.Exists(reportsDir))
            {
                Directory.CreateDirectory(reportsDir);
            }

            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

            dlg.Filter = "PNG images (*.png)|*.png";
            string _reportpath = (String)Settings.Read("SET_REPORTPATH");
            if (_reportpath == "") _reportpath = reportsDir;

            dlg.InitialDirectory = _reportpath;
            // The suggested file name is the project name, then the order number, then "_KK.png".
            dlg.FileName = App.prj.nm + "_" + App.prj.ordernum + "_KK.png";
            if (dlg.ShowDialog() == true)
            {
                // Saves the canvas as it is drawn now, so the picture shows the last BuildPlan.
                GeoUtils.CreateSaveBitmap(CanvObj, dlg.FileName);
            }
        }

        // Характеристики ИП
        private void mnuTestPlaceChars_Click(object sender, RoutedEventArgs e)
        {
            if (TPId > 0)
            {
                // The test place is looked up only to add its name to the dialog title.
                var tp = App.prj.GetTestPlace(TPId);
                SettlementsChars_Form frm = new SettlementsChars_Form(TPId, false, App.Dict.GetValue("TTL_TPCHARS").ToString() + " " + tp.nm);
                frm.ShowDialog();
            }
            else
                MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP").ToString());
        }

        // Параметры объекта
        private void mnuObjectParams_Click(object sender, RoutedEventArgs e)
        {
            if (ObjectId > 0)
            {
                Buildings_Form frmBld = new Buildings_Form(ObjectId, true);
                frmBld.ShowDialog();
                // The building parameters may have changed in the dialog, so the plan and the tree
                // are rebuilt.
                BuildPlan(ObjectId);
                FillTP();
            }
        }

        // Диаграмма осадок
        private void mnuDiag_Click(object sender, RoutedEventArgs e)
        {
            if (bld != null)
            {
                var frm = new SettlementsDiagram_Form(bld);
                frm.ShowDialog();
            }
        }

        // Назначение коэффициентов постели
        private void mnuCoefSoilReact_Click(object sender, RoutedEventArgs e)
        {
            BedCoefficient_Form frm = new BedCoefficient_Form(0);
            frm.ShowDialog();
            frm = null;
        }

        // Закрытие формы
        private void Window_Closed(object sender, EventArgs e)
        {
            // Detaches the model-owned shapes from this canvas, so they can be added to a canvas
            // in another window.
            CanvObj.Children.Clear();
        }
        // Раздел значения сетки
        private void TensCB_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // SelectedIndex="0" in the XAML fires this handler during InitializeComponent,
            // before GridSize exists; GridSize starts collapsed.
            if (GridSize == null)
                return;
            // The grid size input is shown only for the third choice (index 2).
            if (TensCB.SelectedIndex == 2)
            {
                GridSize.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                GridSize.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        // помощь
        private void mnuHelp_Click(object sender, RoutedEventArgs e)
        {
            // The splash covers only the construction of the help form and is closed at once,
            // before ShowDialog.
            SplashScreen waitScreen = new SplashScreen("Resources/SplashScreen.png");
            waitScreen.Show(false);
            var frm = new info_help_Form("Settlements_Form", 1);
            waitScreen.Close(TimeSpan.Zero);
            frm.ShowDialog();
            frm = null;

        }
    }

    //таблица для сетки 
    class MyTable
    {

        /// <summary>
        /// One RectGrd row: the four X and four Y values of one bld.Rect entry, copied in order.
        /// </summary>
        public MyTable(double X1, double X2, double X3, double X4, double Y1, double Y2, double Y3, double Y4)
        {
            this.X1 = X1;
            this.X2 = X2;
            this.X3 = X3;
            this.X4 = X4;
            this.Y1 = Y1;
            this.Y2 = Y2;
            this.Y3 = Y3;
            this.Y4 = Y4;
        }

        public double X1 { get; set; }
        public double X2 { get; set; }
        public double X3 { get; set; }
        public double X4 { get; set; }

        public double Y1 { get; set; }
        public double Y2 { get; set; }
        public double Y3 { get; set; }
        public double Y4 { get; set; }
    }
}
