/*
 * Builds and plots a depth table of lab soil values (Pd, Ath, Mth, IL) for a selected test place,
 * building or whole project, then feeds that table and the entered foundation fields to
 * models.FreezeFoundSettl and shows its settlement results. A tree selection sets ObjectId and
 * TPId, clears err, and runs Preparegrd once per drill test place, each run replacing the shared
 * dt. Several tables are merged through a FreezeFoundBear_Form helper instance, then shown in the
 * grid, and the checked columns are drawn against depth. listflag must fill lst before
 * ZGPaint_Graph reads it, and mnuCalc refuses to run while err is non-empty or dt is null.
 */
using DBUtil;
using dorvatra.common;
using dorvatra.models;
using System.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Media;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для FreezeFoundSettl_Form.xaml
    /// </summary>
    public partial class FreezeFoundSettl_Form : Window
    {
        #region Данные
        public ObservableCollection<LitColRow> LithList0 { get; private set; }
        /// <summary>
        /// Current lab table; each Preparegrd call replaces it, and the building and project
        /// branches then overwrite it with the merged SumTables result.
        /// </summary>
        public DataTable dt;
        /// <summary>
        /// Per-depth result table returned by the settlement calculation, shown in the litcol grid.
        /// </summary>
        public DataTable dt0;
        /// <summary>
        /// Semicolon-separated names of lab columns missing for the first layer of a test place;
        /// callers clear it before a run of Preparegrd calls, so several test places add to the
        /// same text.
        /// </summary>
        private string err = "";
        /// <summary>
        /// Reused working view; Preparegrd gives it a fresh table each time and copies it out with
        /// ToTable.
        /// </summary>
        private DataView dv = new DataView();//для обработки таблицы с данными
        private DataColumn dc = new DataColumn();

        /// <summary>
        /// Grid captions for the six Preparegrd columns in the same order; listflag uses entries 2
        /// to 5 as checkbox names, and checkbox id i plots column i, so the order must match the
        /// table.
        /// </summary>
        string[] colmname = { App.Dict.GetValue("LBL_DEPTH").ToString(), App.Dict.GetValue("LBL_SOILTYPE").ToString(),
            App.Dict.GetValue("RTH_GAMMA").ToString(),
            "Ath, д.е.", App.Dict.GetValue("MFC_MTH").ToString(), "IL, д.е." };
        #endregion

        #region Работа с данными
        //НАЧАЛО ЗАГРУЗКИ ФОРМЫ
        public FreezeFoundSettl_Form(Projects pprj, int pObjectId = 0)
        {
            // Building id in use; 0 means none is chosen, and it is read by the tree fill, the
            // menus and the data refresh.
            ObjectId = pObjectId;
            prj = pprj;
            InitializeComponent();
            chartArea = new ChartArea(zgc);
            ObjectId = pObjectId;

            // A positive id loads that building. Otherwise the first building of the project is
            // used, and its avgload times 1000 is shown in pp rounded to two places, e.g. 0.12345
            // gives 123.45.
            if (ObjectId > 0)
            {
                bld = App.prj.GetBuilding(ObjectId);
            }
            else if (App.prj.Buildings.Count > 0)
            {
                bld = App.prj.Buildings[0];
                ObjectId = bld.id;
                pp.Text = Math.Round((bld.avgload * 1000), 2).ToString();
            }

            // Once the controls exist, changing the index here can raise cbctpr_SelectionChanged,
            // which shows only the field groups of the first section type.
            cbctpr.SelectedIndex = 0;
            tabfnd.Visibility = Visibility.Collapsed;
            tablout.Visibility = Visibility.Collapsed;
            tablyr.IsSelected = true;

            // listflag runs last so lst has its checkbox list before any redraw reads
            // lst.ItemsSource.
            FillTP();
            AddTextBox();
            listflag();
        }

        private ChartArea chartArea;
        public Projects prj;
        /// <summary>
        /// Ids of the selected building and test place; TPId 0 means no test place is selected and
        /// widens the data to the building or the project.
        /// </summary>
        private int ObjectId;
        private int TPId = 0;
        private Building bld;
        private Test tst;
        private TestPlace tp;
        #endregion

        #region Работа с деревом
        /// <summary>
        /// Rebuilds the tree with a project root tagged "0", building nodes tagged "bld:id" and
        /// test place nodes tagged "tp:id"; the tag prefixes drive
        /// TrvTestPlaces_SelectedItemChanged.
        /// </summary>
        private void FillTP()//заполнение дерева
        {
            TrvTestPlaces.Items.Clear();

            var root = new TreeViewItem();
            TreeViewItem Building = null;
            TreeViewItem TP = null;
            var strrootProject = App.Dict.GetValue("", "");

            root.Header = App.prj.nm;
            root.Tag = "0";
            root.IsExpanded = true;

            #region проекты - объекты - площадки
            // Rows start from testplaces joined to buildings, so a building with no test place
            // gets no node; the left joins only add the equipment type name to the test place
            // caption.
            ResultData rs = App.db.OpenSQLP("select b.id as idBld, tp.id as idTp, b.nm as nmBld, tp.nm || ' - ' || et.nm as nmTp from testplaces tp join buildings b on b.id = tp.link_buildings left join tests t2 on t2.link_testplaces = tp.id left join equipment eq on t2.link_equipment = eq.id left join equiptypes et on eq.link_equiptypes = et.id where b.link_projects =  @p1 order by b.id", new object[] { App.prj.id });

            // Rows come sorted by building id, so a new building node is made only when the id
            // changes, e.g. rows (5,11), (5,12), (7,20) give two building nodes holding two and
            // one test places.
            int OBJ_ID = -1;
            foreach (DataRow row in rs.Data.Rows)
            {
                if (OBJ_ID != int.Parse(row["idBld"].ToString()))
                {
                    Building = new TreeViewItem();
                    Building.Header = row["nmBld"].ToString();
                    Building.Tag = "bld:" + row["idBld"].ToString();
                    root.Items.Add(Building);
                }
                // Marks the current building as selected and expanded while the tree is rebuilt.
                if (int.Parse(row["idBld"].ToString()) == ObjectId) { Building.IsSelected = true; Building.IsExpanded = true; }

                if (row["idTp"].ToString() != "")
                {
                    TP = new TreeViewItem();
                    TP.Header = row["nmTp"].ToString();
                    TP.Tag = "tp:" + row["idTp"].ToString();
                    Building.Items.Add(TP);
                    // Restores the previously chosen test place after a rebuild, for example after
                    // the test place dialog closes.
                    if (TPId == int.Parse(row["idTp"].ToString())) { TP.IsSelected = true; }
                }
                OBJ_ID = int.Parse(row["idBld"].ToString());
            }
            #endregion

            TrvTestPlaces.Items.Add(root);
            root.ExpandSubtree();
        }

        //при выборе в дереве площадки заполняем таблицы
        private void TrvTestPlaces_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // This instance is used only for its SumTables helper and is created on every
            // selection change.
            var rndFdsettl = new FreezeFoundBear_Form(prj, ObjectId);
            // NewValue is null when the selection is cleared, for example by Items.Clear in
            // FillTP; nothing is refreshed then.
            if ((TreeViewItem)e.NewValue != null)
            {
                // Remembers the building id so bld is reloaded at the end only when the selection
                // moved to another building.
                var BID = ObjectId;
                string type = ((TreeViewItem)e.NewValue).Tag.ToString();
                string tg;
                // A test place node's building id is read from its parent node's tag.
                if (type.Split(':')[0] == "tp") { tg = ((TreeViewItem)((TreeViewItem)e.NewValue).Parent).Tag.ToString(); }
                else { tg = ""; }
                #region Работа с таблицами

                // если условие отработало - заполняем контролы по х/ф для всей выбранной площадки
                if (type.Split(':')[0] == "tp")
                {
                    // "bld:5" and "tp:12" split on ':' give ObjectId 5 and TPId 12.
                    ObjectId = int.Parse(tg.Split(':')[1]);
                    TPId = int.Parse(type.Split(':')[1]);
                    tp = App.prj.GetTestPlace(TPId);
                    tst = App.prj.GetTestByTestplace(TPId);
                    tp = App.prj.GetTestPlace(TPId);

                    // Cleared before Preparegrd so missing-data names from an earlier selection do
                    // not block mnuCalc.
                    err = "";
                    Preparegrd(TPId);
                    AveTables(dt);
                    listflag();
                    ZGPaint_Graph();
                }
                // если выбрано здание - заполняем таблицу по всем его площадкам
                else if (type.Split(':')[0] == "bld")
                {
                    // Building node: one table per DRILL test place of the building, merged into
                    // dt.
                    ObjectId = int.Parse(type.Split(':')[1]);
                    TPId = 0;
                    //Выборка всех площадок для таблицы
                    List<DataTable> dt1 = new List<DataTable>();

                    #region sql с выборкой всех площадок для выбранного здания
                    // Only test places whose equipment type code is DRILL add a table; other types
                    // are skipped.
                    ResultData rs1 = App.db.OpenSQLP("select eqtypecode, id from v_testplaces where link_buildings = @p1", new string[] { ObjectId.ToString() });
                    err = "";
                    foreach (DataRow row1 in rs1.Data.Rows)
                    {
                        if (row1["eqtypecode"].ToString() == "DRILL")
                        {
                            // Preparegrd replaces dt on each call, so dt is added right after it;
                            // each entry is a separate table made by ToTable.
                            Preparegrd((int)row1["id"]);
                            dt1.Add(dt);
                        }
                    }
                    #endregion

                    // If the building has no DRILL test place the list is empty; what SumTables
                    // returns then is decided by FreezeFoundBear_Form.
                    dt = rndFdsettl.SumTables(dt1);
                    AveTables(dt);
                    listflag();
                    ZGPaint_Graph();
                }
                //если ничего не выбрано
                else
                {
                    // Root node: tables from the DRILL test places of every building of the
                    // project are merged, and ObjectId keeps its last value.
                    TPId = 0;
                    //Выборка всех площадок для таблицы
                    List<DataTable> dt1 = new List<DataTable>();

                    #region sql с выборкой всех площадок для все зданий
                    // The building list uses the project passed to the constructor, while the tree
                    // is filled from App.prj.
                    ResultData rs = App.db.OpenSQLP("select id from buildings where LINK_PROJECTS = @p1", new string[] { prj.id.ToString() });
                    err = "";
                    foreach (DataRow row in rs.Data.Rows)
                    {
                        ResultData rs1 = App.db.OpenSQLP("select eqtypecode, id from v_testplaces where link_buildings = @p1", new string[] { row["id"].ToString() });
                        foreach (DataRow row1 in rs1.Data.Rows)
                        {
                            if (row1["eqtypecode"].ToString() == "DRILL")
                            {
                                Preparegrd((int)row1["id"]);
                                dt1.Add(dt);
                            }
                        }
                    }
                    #endregion

                    dt = rndFdsettl.SumTables(dt1);
                    AveTables(dt);
                    listflag();
                    ZGPaint_Graph();
                }

                if (ObjectId > 0 && BID != ObjectId)
                {
                    bld = App.prj.GetBuilding(ObjectId);
                }
                #endregion
            }
        }
        #endregion

        #region Процедуры работы с данными и их обработки
        //усреднение данных таблицы для отображения в интерфейсе
        private DataTable AveTables(DataTable dtb)
        {
            // Passes the table to FreezeFoundBear_Form.AveTables and shows the result in lithcol.
            // A null input or any exception returns null and leaves the grid as it was. Callers
            // here discard the returned table, and dt is not reassigned by this method.
            if (dtb != null)
            {
                try
                {
                    var rndFdsettl = new FreezeFoundBear_Form(prj, ObjectId);
                    dtb = rndFdsettl.AveTables(dtb);
                    DBUtil.Helper.LoadDataGrid(lithcol, dtb.DefaultView, colmname);
                    return dtb;
                }
                catch { return null; }
            }
            else return null;
        }

        //прореживание данных таблицы для расчета
        private DataTable LayTables(DataTable dtb, double hh)
        {
            try
            {
                var rndFdsettl = new FreezeFoundBear_Form(prj, ObjectId);
                dtb = rndFdsettl.LayTables(dtb, hh);
                DBUtil.Helper.LoadDataGrid(lithcol, dtb.DefaultView, colmname);
                return dtb;
            }
            catch { return null; }
        }

        //заполнение таблицы з.д. лабораторными данными из бд
        private void Preparegrd(int tpId)
        {
            // err is cleared by the callers, so the missing names of several test places add up.
            // cllab and colname are parallel arrays. Index i of one names the same column as index
            // i of the other. Indices 0 and 1, depth and soil type, are filled directly from the
            // layer, so their lab keys are empty.
            string[] cllab = new string[] { "", "", "labP", "labAth", "labMth", "labIL" };
            // Column names of the working table; index 1 is text, all others are doubles.
            string[] colname = new string[] { App.Dict.GetValue("LBL_DEPTH").ToString(),
                App.Dict.GetValue("LBL_SOILTYPE").ToString(), "Pd", "Ath","Mth","IL" };

            // This local prj is the test of the test place and hides the project field of the same
            // name inside this method.
            var prj = App.prj.GetTestByTestplace(tpId);//испытание площадки, для которой создается таблица
            // A new table each call, so rows never carry over between test places.
            dv.Table = new DataTable("Data");

            // Every column is read-only; only rows added here fill them.
            for (int y = 0; y < colname.Length; y++)// заполнение таблицы данными
            {
                if (y == 1) { dc = new DataColumn(colname[y], typeof(string)); dc.ReadOnly = true; }
                else { dc = new DataColumn(colname[y], typeof(double)); dc.ReadOnly = true; }
                dv.Table.Columns.Add(dc);
            }
            // When the test place has no test, the loop runs zero times and dt gets the columns
            // but no rows.
            for (int x = 0; x < (prj != null ? prj.layers.Count : 0); x++)//заполнение каждой строки
            {
                // PrepareData gives the layer's lab values keyed by names such as labP and labAth,
                // which cllab maps to columns.
                var sJournal = prj.layers[x].PrepareData();//как одна строка журнала
                var line = prj.layers[x];
                DataRow row = dv.Table.NewRow();
                row[0] = line.depth.ToString();
                row[1] = line.soiltype_s.ToString();
                for (int i = 2; i < colname.Length; i++)
                {
                    if (colname[i] != "")
                    {
                        // A missing key leaves that cell empty (DBNull) for this row.
                        if (sJournal.ContainsKey(cllab[i]))
                            row[i] = sJournal[cllab[i]].ToString();
                        else
                        {
                            // Only the first layer records missing names, so each column is named
                            // once per test place, e.g. no labAth and no labIL gives "Ath; IL".
                            if (x == 0)
                            {
                                if (err != "") { err += "; "; }
                                err += colname[i];
                            }
                            continue;
                        }
                    }
                }
                dv.Table.Rows.Add(row);
            }
            // ToTable copies the view into a new table, so dt does not share rows with dv.
            dt = dv.ToTable();
            DBUtil.Helper.LoadDataGrid(lithcol, dt.DefaultView, colmname);
        }

        //заполнение таблиц по всей выборке зданий или площадок
        private void AllUdtsGrd()
        {
            // Repeats the tree-selection refresh from the stored ids without a tree event: test
            // place, then building, then the whole project.
            var rndFdsettl = new FreezeFoundBear_Form(prj, ObjectId);
            // Both ids set: refresh the single test place.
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
                List<DataTable> dt1 = new List<DataTable>();

                #region sql с выборкой всех площадок для выбранного здания
                ResultData rs1 = App.db.OpenSQLP("select eqtypecode, id from v_testplaces where link_buildings = @p1", new string[] { ObjectId.ToString() });
                err = "";
                foreach (DataRow row1 in rs1.Data.Rows)
                {
                    if (row1["eqtypecode"].ToString() == "DRILL")
                    {
                        Preparegrd((int)row1["id"]);
                        dt1.Add(dt);
                    }
                }
                #endregion

                dt = rndFdsettl.SumTables(dt1);
                AveTables(dt);
                listflag();
                ZGPaint_Graph();
            }
            else
            {
                // Both ids are 0, or only TPId is set: merge every DRILL test place of the
                // project.
                List<DataTable> dt1 = new List<DataTable>();
                #region sql с выборкой всех площадок для все зданий
                ResultData rs = App.db.OpenSQLP("select id from buildings where LINK_PROJECTS = @p1", new string[] { prj.id.ToString() });
                err = "";
                foreach (DataRow row in rs.Data.Rows)
                {
                    ResultData rs1 = App.db.OpenSQLP("select eqtypecode, id from v_testplaces where link_buildings = @p1", new string[] { row["id"].ToString() });
                    foreach (DataRow row1 in rs1.Data.Rows)
                    {
                        if (row1["eqtypecode"].ToString() == "DRILL")
                        {
                            Preparegrd((int)row1["id"]);
                            dt1.Add(dt);
                        }
                    }
                }
                #endregion

                dt = rndFdsettl.SumTables(dt1);
                AveTables(dt);
                listflag();
                ZGPaint_Graph();
            }
        }
        #endregion

        #region Кнопки
        //сброс состояния графика (обновление без выбора в дереве
        private void BTN_RESET_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilds the checkbox list with every entry checked, then redraws from the current
            // dt.
            listflag();
            ZGPaint_Graph();
        }

        //Откръть форму журнала скважин для площадки
        private void BTN_LITCOL_Click(object sender, RoutedEventArgs e)
        {

            // The borehole log form needs a chosen test place; otherwise a message asks for one.
            if (TPId > 0)
            {
                LithologicColumn_Form litclmnfrm = new LithologicColumn_Form(TPId, 1);
                litclmnfrm.ShowDialog();
            }
            else System.Windows.Forms.MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP").ToString());
        }
        #endregion

        #region Меню
        // меню - основные параметры объекта
        private void mnuObjectParams_Click(object sender, RoutedEventArgs e)
        {
            // Opens the building parameters only when a building id is set; with none it does
            // nothing.
            if (ObjectId > 0)
            {
                Buildings_Form objfrm = new Buildings_Form(ObjectId, true);
                objfrm.ShowDialog();
            }
        }

        // меню - параметры площадки
        private void mnuTestPlaceParams_Click(object sender, RoutedEventArgs e)
        {
            if (TPId > 0)
            {
                TestPlaces_Form tstplfrm = new TestPlaces_Form(TPId, false);
                tstplfrm.ShowDialog();
                // The tree is rebuilt so edited names show up; TPId keeps the test place selected.
                FillTP();
            }
            else System.Windows.Forms.MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP").ToString());
        }

        // меню - образцы грунта
        private void mnuSamples_Click(object sender, RoutedEventArgs e)
        {
            if (TPId > 0)
            {
                Samples_Form frm = new Samples_Form(TPId, 1);
                frm.ShowDialog();
                // Lab values come from samples, so the tables are rebuilt after the dialog, but
                // only once some data has been loaded.
                if (dt != null)
                {
                    AllUdtsGrd();
                }
            }
            else System.Windows.Forms.MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP").ToString());
        }

        // меню - помощь
        private void mnuHelp_Click(object sender, RoutedEventArgs e)
        {
            // The splash shows while the help form is built and closes at once, before the help
            // dialog opens.
            SplashScreen splash = new SplashScreen("Resources/SplashScreen.png");
            splash.Show(false);
            var frm = new info_help_Form("FreezeFoundSettl_Form", 1);
            splash.Close(new TimeSpan(0, 0, 0));

            frm.ShowDialog();
            frm = null;
        }

        private void cbtpf_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null checks cover calls before the named elements exist, such as during
            // InitializeComponent.
            if ((cbtpf.SelectedItem != null)&&(grdlng!=null)&&(wdthlb!=null))
            {
                // Index 0 uses a width field and shows the length field; any other index relabels
                // the width field as a diameter and hides the length.
                if (cbtpf.SelectedIndex == 0)
                {
                    wdthlb.Content = App.Dict.GetValue("MFC_WDT0").ToString();
                    grdlng.Visibility = Visibility.Visible;
                }
                else
                {
                    wdthlb.Content = "Диаметр, м";
                    grdlng.Visibility = Visibility.Collapsed;
                }

            }
        }

        /// <summary>
        /// Hides every input group, resets the width label, then shows only the groups of the
        /// chosen section type; any index other than 0, 1 or 2 leaves all of them hidden.
        /// </summary>
        private void cbctpr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (grdif4 != null)
            {
                grdif4.Visibility = Visibility.Collapsed;
                grdyp.Visibility = Visibility.Collapsed;
                rzh.Visibility = Visibility.Collapsed;
                grdndf0.Visibility = Visibility.Collapsed;
                grdif3.Visibility = Visibility.Collapsed;
                grdif2.Visibility = Visibility.Collapsed;
                grdif1.Visibility = Visibility.Collapsed;
                grdif0.Visibility = Visibility.Collapsed;
                grdlvl.Visibility = Visibility.Collapsed;
                grdrcn.Visibility = Visibility.Collapsed;
                grdsu.Visibility = Visibility.Collapsed;
                grdffd.Visibility = Visibility.Collapsed;
                grdff.Visibility = Visibility.Collapsed;
                grddr.Visibility = Visibility.Collapsed;
                grdld.Visibility = Visibility.Collapsed;
                grdpp.Visibility = Visibility.Collapsed;
                grdlng.Visibility = Visibility.Collapsed;
                grdwdth.Visibility = Visibility.Collapsed;
                grdz.Visibility = Visibility.Collapsed;
                wdthlb.Content = "Ширина, м";

                if (cbctpr.SelectedIndex == 0)/*Круглое поперечное сечение*/
                {
                    grdif0.Visibility = Visibility.Visible;
                    grdndf0.Visibility = Visibility.Visible;
                    grdpp.Visibility = Visibility.Visible;
                    grdlng.Visibility = Visibility.Visible;
                    grdwdth.Visibility = Visibility.Visible;
                    grdz.Visibility = Visibility.Visible;
                }
                else if (cbctpr.SelectedIndex == 1)/*Круглое сплошное сечение*/
                {
                    grdif4.Visibility = Visibility.Visible;
                    grdif1.Visibility = Visibility.Visible;
                    grdffd.Visibility = Visibility.Visible;
                    grdff.Visibility = Visibility.Visible;
                    grdlvl.Visibility = Visibility.Visible;
                    grdffd.Visibility = Visibility.Visible;
                    grdff.Visibility = Visibility.Visible;
                }
                else if (cbctpr.SelectedIndex == 2)/*Сплошное квадратное сечение*/
                {
                    grdif2.Visibility = Visibility.Visible;
                    grdif3.Visibility = Visibility.Visible;
                    grdyp.Visibility = Visibility.Visible;
                    rzh.Visibility = Visibility.Visible;
                    grdsu.Visibility = Visibility.Visible;
                    grddr.Visibility = Visibility.Visible;
                    grdrcn.Visibility = Visibility.Visible;
                    grdld.Visibility = Visibility.Visible;
                }
            }
        }
        #endregion

        #region расчеты
        //Расчет
        private void mnuCalc_Click(object sender, RoutedEventArgs e)
        {
            // The calculation needs a loaded table and no missing lab columns; the message lists
            // the names gathered in err.
            if ((err!="")||(dt==null))
            {
                System.Windows.Forms.MessageBox.Show("Нет лабораторных данных: "+ err);
                return;
            }
            SplashScreen splash = null;
            try
            {
                splash = new SplashScreen("Resources/SplashScreen.png");
                splash.Show(false);
                // Slots 0 to 10 take the eleven input fields in this order; slot 11 stays 0.
                // FreezeFoundSettl reads them by position, so the order must not change.
                // DBUtil.Helper.getDbl reads the text, not this class's getDbl.
                double[] gm = new double[12];

                gm[0] = DBUtil.Helper.getDbl(z.Text);
                gm[1] = DBUtil.Helper.getDbl(pp.Text);
                gm[2] = DBUtil.Helper.getDbl(wdth.Text);
                gm[3] = DBUtil.Helper.getDbl(lng.Text);
                gm[4] = DBUtil.Helper.getDbl(dth.Text);
                gm[5] = DBUtil.Helper.getDbl(ld.Text);
                gm[6] = DBUtil.Helper.getDbl(dr.Text);
                gm[7] = DBUtil.Helper.getDbl(su.Text);
                gm[8] = DBUtil.Helper.getDbl(rcn.Text);
                gm[9] = DBUtil.Helper.getDbl(ff.Text);
                gm[10] = DBUtil.Helper.getDbl(ffd.Text);

                // The four combo indices pass the water level, two lookup choices and the
                // foundation type into the model along with dt.
                var mySettl = new models.FreezeFoundSettl(gm, dt, cblvl.SelectedIndex, cbczh.SelectedIndex, cbcyp.SelectedIndex,cbtpf.SelectedIndex);

                mySettl.Calc2();
                // Settlements are rounded to four decimals for display.
                s0.Text = Math.Round(mySettl.s0, 4).ToString();
                s1.Text = Math.Round(mySettl.s1, 4).ToString();
                s2.Text = Math.Round(mySettl.s2, 4).ToString();

                fif0.Text = mySettl.fif0.ToString();
                fif1.Text = mySettl.fif1.ToString();
                fif2.Text = mySettl.fif2.ToString();

                dt0 = mySettl.dto;
                // The grid gets eight captions, one per column expected in the result table.
                DBUtil.Helper.LoadDataGrid(litcol, dt0.DefaultView, new string[] { App.Dict.GetValue("LBL_DEPTH").ToString(), "ozgi", "sth", "kui", "kh", "ki", "sp", "si" }, true);
                splash.Close(new TimeSpan(0, 0, 0));
            }
            catch
            {
                // Any exception during calculation ends up here, and the splash screen is
                // closed on this path too.
                if (splash != null) { splash.Close(new TimeSpan(0, 0, 0)); }
                // Any exception in the try block, including one raised by the model, shows this
                // message.
                System.Windows.Forms.MessageBox.Show("Некоторые поля таблицы 'Входные данные' не заполнены");
            }
            // Runs after both success and failure, so the checkboxes are reset and the chart
            // redrawn either way.
            listflag();
            ZGPaint_Graph();
        }

        //выправление запятых для расчетов
        public static double getDbl(string Value)
        {
            // Both '.' and ',' become the current culture's decimal separator, so "1,5" and "1.5"
            // both give 1.5. Empty text or text that does not parse gives 0.
            try { if (Value == "") return 0; else return double.Parse(Value.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator).Replace(",", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)); }
            catch { return 0; }
        }

        //Код для вбиваемых цифр в текстбокс в формах с расчетами
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Attached to the eleven input boxes by AddTextBox.
            TextBox tb = sender as TextBox;
            int position = tb.CaretIndex;

            // Every key that reaches this handler other than Backspace and the top-row digits is
            // marked handled, including numpad digits.
            if (e.Key != Key.Back
                && e.Key != Key.D0 && e.Key != Key.D1 && e.Key != Key.D2 && e.Key != Key.D3 && e.Key != Key.D4
                && e.Key != Key.D5 && e.Key != Key.D6 && e.Key != Key.D7 && e.Key != Key.D8 && e.Key != Key.D9)
                e.Handled = true;

            // Comma, period and the Oem2 key insert a '.' at the caret, so the text always uses
            // '.' as the decimal mark.
            if ((e.Key == Key.OemComma) || (e.Key == Key.OemPeriod) || (e.Key == Key.Oem2))
            {
                tb.Text = tb.Text.Insert(position, ".");
                tb.CaretIndex = position + 1;
            }
            // Minus toggles the sign: "-12" becomes "12", and "12" becomes "-12" with the caret
            // moved one place right.
            if (e.Key == Key.OemMinus)
            {
                if (tb.Text.Contains("-"))
                {
                    string str = tb.Text.Replace("-", "");
                    tb.Text = str;
                    e.Handled = true;
                }
                else
                {
                    tb.Text = "-" + tb.Text;
                    tb.CaretIndex = position + 1;
                }
            }
        }

        //загрузка событий для текстбоксов 
        private void AddTextBox()
        {
            // The same eleven boxes that mnuCalc reads into gm.
            TextBox[] cl = { dth, z, wdth, lng, rcn, dr, ld,
                pp, ffd, su, ff };
            for (int x = 0; x < cl.Length; x++)
            {
                cl[x].KeyDown += TextBox_KeyDown;
            }
        }
        #endregion

        /// <summary>
        /// Redraws the chart from dt; nothing happens while dt is null, and any error ends the
        /// redraw without a message.
        /// </summary>
        private void ZGPaint_Graph()
        {
            if (dt != null)
            {
                //Графики
                try
                {
                    chartArea.Clear();

                    // A new ChartArea is made on the same zgc after the old one is cleared.
                    chartArea = new ChartArea(zgc);

                    double[] zs = new double[dt.Rows.Count];
                    double[] hs = new double[dt.Rows.Count];
                    // The lithology column is drawn only when a test exists for TPId.
                    var prj = App.prj.GetTestByTestplace(TPId);
                    // The first list item (id 0, "all") sets d to 2. Each later item then moves d
                    // on by one whether or not it is checked, so item id i always plots column i.
                    // For example, unchecking Ath (id 3) skips column 3, and Mth still plots
                    // column 4.
                    int d = 0;//мерило для оторбажения графика 0 - все графики, 1 и другое - определенный столбец                           

                    foreach (CheckList item in lst.ItemsSource as List<CheckList>)
                    {
                        if (item.id != 0)
                        {
                            if (item.IsChecked && item.IsEnabled)
                            {
                                int n = 0;
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    try
                                    {
                                        // If a cell does not convert to a number, the loop stops
                                        // and the curve ends at the last numeric row.
                                        zs[i] = Convert.ToDouble(dt.Rows[i].ItemArray[d]);
                                        // Column 0, depth, is the vertical axis for every curve.
                                        hs[i] = Convert.ToDouble(dt.Rows[i].ItemArray[0]);
                                        n = i + 1;

                                    }
                                    catch { break; }
                                }
                                // Only the first n rows are plotted, so an empty first cell gives
                                // a curve with no points.
                                try { Chart.LoadChartLab(chartArea, zs.Take(n).ToArray(), hs.Take(n).ToArray(), dt.Columns[d].ColumnName, App.Dict.GetValue("LBL_DEPTH").ToString(), dt.Columns[d].ColumnName, System.Drawing.Color.Black); }
                                catch { }
                            }
                            d++;
                        }
                        else { d = 2; }
                    }

                    #region Изображение колонки
                    // The lithology column is drawn for the test down to the depth typed in z.
                    try { if (prj != null) { Chart.LoadChartPile(chartArea, prj.id, DBUtil.Helper.getDbl(z.Text), 1, "v_lithology", "LBL_LITHOLOGY", true, 0); } }
                    catch { }
                    #endregion

                    chartArea.SetLayout();
                }
                catch { }
            }
        }

        private void zedGraph_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }

        /// <summary>
        /// Builds five checkboxes: "all" with id 0, then ids 2 to 5 named from colmname, all
        /// checked.
        /// </summary>
        private void listflag()//таблица чекбоксов для графиков
        {
            List<CheckList> li = new List<CheckList>();
            lst.ItemsSource = li;
            li.Clear();
            li.Add(new CheckList { id = 0, Name = App.Dict.GetValue("LBL_CALCALL").ToString(), IsChecked = true, IsEnabled = true });

            for (int i = 2; i < colmname.Length; i++) { li.Add(new CheckList { id = i, Name = colmname[i], IsChecked = true, IsEnabled = true }); }
        }

        //апдейт графика при чекбоксах
        private void CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            CheckBox SendItem = (CheckBox)sender;
            CheckList ids = new CheckList();
            // The "all" box is first in the list, so ids is set to it before the other items copy
            // its checked state.
            if (SendItem.Content.ToString() == App.Dict.GetValue("LBL_CALCALL").ToString())
            {
                foreach (CheckList item in lst.ItemsSource as List<CheckList>) { if (item.id == 0) { ids = item; } else { item.IsChecked = ids.IsChecked; } }
                lst.Items.Refresh();
            }
            else
            {
                // act counts the column boxes whose state differs from "all".
                int act = 0;
                foreach (CheckList item in lst.ItemsSource as List<CheckList>)
                {
                    if (item.id == 0) { ids = item; }
                    if ((item.IsChecked != ids.IsChecked) && (item.id != 0)) { act++; }
                }
                // If every column box differs from "all", the master flips to match them. For
                // example, "all" on and all four unchecked turns it off, and "all" off and all
                // four checked turns it on. Any mixed state sets it off.
                if (act == lst.Items.Count - 1) { ids.IsChecked = !ids.IsChecked; }
                else { ids.IsChecked = false; }
                lst.Items.Refresh();
            }
            ZGPaint_Graph();
        }
        
    }
}
