/*
 * Shows a WPF window that collects per-layer lab values for the project's buildings and test
 * places, displays them in a grid and a chart, and passes them, together with typed-in parameters,
 * to a FreezeFoundBear calculation. Picking a node in the tree of project, buildings and test
 * places rebuilds the shared table dt. A single test place goes through Preparegrd alone, while a
 * building or the whole project runs Preparegrd for every DRILL test place and averages the
 * results row by row in SumTables. AveTables then merges runs of equal soil type for the grid,
 * listflag resets the series checklist and ZGPaint_Graph redraws from dt. mnuCalc runs only when
 * err, filled by Preparegrd, is empty and dt is not null. The region and town combo boxes come
 * from TABLEFDH_O, with the town nearest the project's coordinates preselected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Data;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using dorvatra.models;
namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для FreezeFoundBear_Form.xaml
    /// </summary>
    /// 
    public partial class FreezeFoundBear_Form : Window
    {
        /// <summary>
        /// Names of lab columns missing from the first layer of a test place, joined with "; ".
        /// While it is not empty, mnuCalc only reports it and does not calculate.
        /// </summary>
        private string err = "";
        /// <summary>
        /// Scratch view whose Table Preparegrd replaces on every call; only the copy made by
        /// ToTable leaves the method.
        /// </summary>
        private DataView dv = new DataView();
        /// <summary>
        /// Scratch column reused by SumTables, AveTables and LayTables while each copies a schema.
        /// </summary>
        private DataColumn dc = new DataColumn();
        /// <summary>
        /// Current layer table of nine columns (depth, soil type, seven numeric lab values), read
        /// by the chart and passed to the calculation. It becomes null after a failed SumTables,
        /// which skips the chart and blocks mnuCalc.
        /// </summary>
        public DataTable dt;
        /// <summary>
        /// Holds the table returned by the last successful calculation (fffb.dto).
        /// </summary>
        public DataTable dt0;
        /// <summary>
        /// Chart wrapper over zgc; ZGPaint_Graph clears it and replaces it with a fresh one on each
        /// redraw.
        /// </summary>
        private common.ChartArea chartArea;
        public Projects prj;
        /// <summary>
        /// Id of the selected building, 0 when none is known.
        /// </summary>
        private int ObjectId;
        /// <summary>
        /// Id of the selected test place. It is set to 0 when a building or the project root is
        /// picked, which switches AllUdtsGrd and the menu actions to their non-test-place
        /// behaviour.
        /// </summary>
        private int TPId;
        private Building bld;
        private Test tst;
        private TestPlace tp;
        /// <summary>
        /// Localised grid headers, one per column built by Preparegrd and in the same order;
        /// entries from index 2 on also name the chart series in listflag.
        /// </summary>
        string[] colmname = { App.Dict.GetValue("LBL_DEPTH").ToString(), App.Dict.GetValue("LBL_SOILTYPE").ToString(), App.Dict.GetValue("RTH_GAMMA").ToString(), App.Dict.GetValue("MFC_ITOT").ToString(), App.Dict.GetValue("MFC_WTOT").ToString(), App.Dict.GetValue("MFC_WP").ToString(), App.Dict.GetValue("MFC_WM").ToString(), App.Dict.GetValue("MFC_IP").ToString(), App.Dict.GetValue("MFC_DSAL").ToString() };
        public System.Collections.ObjectModel.ObservableCollection<LitColRow> LithList0 { get; private set; }
        /// <summary>
        /// Builds the window for project pprj and an optional building id. With no id, the first
        /// building of App.prj is taken and its width and length are copied into the inputs rounded
        /// to two decimals. Buildings are looked up in App.prj, while prj (from pprj) supplies the
        /// coordinates in near and the project-wide queries.
        /// </summary>
        public FreezeFoundBear_Form(Projects pprj, int pObjectId = 0)
        {
            InitializeComponent();
            // chartArea must exist before any redraw, because ZGPaint_Graph calls Clear on it
            // first.
            chartArea = new common.ChartArea(zgc);
            ObjectId = pObjectId;
            prj = pprj;
            if (ObjectId > 0)
            {
                bld = App.prj.GetBuilding(ObjectId);
            }
            else if (App.prj.Buildings.Count > 0)
            {
                bld = App.prj.Buildings[0];
                ObjectId = bld.id;
                tb_width.Text = Math.Round(bld.width, 2).ToString();
                tb_length.Text = Math.Round(bld.length, 2).ToString();
            }
            // If this changes the index, cbconstructtyp_SelectionChanged runs and shows pointcalc
            // while hiding grdfndf.
            cbconstructtyp.SelectedIndex = 0;
            tablout.Visibility = System.Windows.Visibility.Collapsed;
            // fll must fill cbc0 before it is given index 0; that selection change fills cbc1 with
            // the towns of the first region.
            fll();
            cbc0.SelectedIndex = 0;
            cbtpf.SelectedIndex = 0;
            FillTP();
            // near runs after the combo boxes are filled because it selects existing items by
            // value, replacing the default first region and town.
            near();
            AddTextBox();
            listflag();
        }

        /// <summary>
        /// Rebuilds the tree as a project root (tag "0"), building nodes ("bld:&lt;id&gt;") and
        /// test-place nodes ("tp:&lt;id&gt;"), and marks the remembered building and test place as
        /// selected. The query joins test places to buildings, so a building appears only if it has
        /// a test place. The left joins add the equipment type name to each label and give one row
        /// per test of a place.
        /// </summary>
        private void FillTP()
        {
            TrvTestPlaces.Items.Clear();
            TreeViewItem tviPrj = new TreeViewItem();
            TreeViewItem tviBld = null;
            TreeViewItem tviTstPl = null;
            App.Dict.GetValue("");
            tviPrj.Header = App.prj.nm;
            tviPrj.Tag = "0";
            tviPrj.IsExpanded = true;
            // This local dt is a query result and hides the layer-table field of the same name.
            DBUtil.ResultData dt = App.db.OpenSQLP("select b.id as idBld, tp.id as idTp, b.nm as nmBld, tp.nm || ' - ' || et.nm as nmTp " +
                                                   "from testplaces tp join buildings b on b.id = tp.link_buildings left join tests t2 on t2.link_testplaces = tp.id left join " +
                                                   "equipment eq on t2.link_equipment = eq.id left join equiptypes et on eq.link_equiptypes = et.id where b.link_projects =  @p1 order by b.id", new object[] { App.prj.id });

            // Rows come ordered by building id, so a new building node opens whenever idBld
            // differs from the previous row; -1 makes the first row open one. Example: building
            // ids 5, 5, 7 give two building nodes, the first with two children.
            int id = -1;
            foreach (DataRow row in dt.Data.Rows)
            {
                if (id != int.Parse(row["idBld"].ToString()))
                {
                    tviBld = new TreeViewItem();
                    tviBld.Header = row["nmBld"].ToString();
                    tviBld.Tag = "bld:" + row["idBld"].ToString();
                    tviPrj.Items.Add(tviBld);
                }
                // Re-selects the building in ObjectId so the choice survives a rebuild, as after
                // mnuTestPlaceParams.
                if (int.Parse(row["idBld"].ToString()) == ObjectId)
                {
                    tviBld.IsSelected = true;
                    tviBld.IsExpanded = true;
                }
                if (row["idTp"].ToString() != "")
                {
                    tviTstPl = new TreeViewItem();
                    tviTstPl.Header = row["nmTp"].ToString();
                    tviTstPl.Tag = "tp:" + row["idTp"].ToString();
                    tviBld.Items.Add(tviTstPl);
                    // Likewise re-selects the test place held in TPId.
                    if (TPId == int.Parse(row["idTp"].ToString()))
                        tviTstPl.IsSelected = true;
                }
                id = int.Parse(row["idBld"].ToString());
            }
            TrvTestPlaces.Items.Add(tviPrj);
            tviPrj.ExpandSubtree();
        }
        //Treeview выбор элемента здание и выработка для расчета
        private void TrvTestPlaces_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The chosen node's tag sets the scope. "tp:<id>" computes from one test place,
            // "bld:<id>" averages the building's DRILL test places, and the root tag "0" averages
            // the DRILL test places of every building of prj.
            if (e.NewValue as TreeViewItem != null)
            {
                // Previous building id, compared at the end so bld is reloaded only when the
                // building changed.
                int id = ObjectId;
                string[] tag = (e.NewValue as TreeViewItem).Tag.ToString().Split(':');
                string tagTs = (e.NewValue as TreeViewItem).Tag.ToString();
                string tagB;
                // A test-place node's building id is read from its parent node's tag.
                if (tagTs.Split(':')[0] == "tp") tagB = ((e.NewValue as TreeViewItem).Parent as TreeViewItem).Tag.ToString(); else tagB = "";
                if (tag[0] == "tp")
                {
                    ObjectId = int.Parse(tagB.Split(':')[1]);
                    TPId = int.Parse(tagTs.Split(':')[1]);
                    tp = App.prj.GetTestPlace(TPId);
                    tst = App.prj.GetTestByTestplace(TPId);
                    tp = App.prj.GetTestPlace(TPId);

                    // err must be cleared before Preparegrd, which only appends to it.
                    err = "";
                    Preparegrd(TPId);
                    // The result of AveTables is not stored. The grid shows the merged soil runs,
                    // while dt keeps one row per layer for the chart and the calculation.
                    AveTables(dt);
                    listflag();
                    ZGPaint_Graph();
                }
                else if (tag[0] == "bld")
                {
                    ObjectId = int.Parse(tag[1]);
                    TPId = 0;
                    List<DataTable> listdt = new List<DataTable>();
                    err = "";
                    DBUtil.ResultData dtPlaces = App.db.OpenSQLP("select eqtypecode, id from v_testplaces where link_buildings = @p1", new object[] { ObjectId.ToString() });
                    foreach (DataRow testplace in dtPlaces.Data.Rows)
                    {
                        //только для выработок
                        if (testplace["eqtypecode"].ToString() == 
                            "DRILL")
                        {
                            // Preparegrd assigns dt a new table on each call, so adding dt right
                            // after it collects one separate table per drill test place.
                            Preparegrd(Convert.ToInt32(testplace["id"]));
                            listdt.Add(dt);
                        }
                    }
                    // With no DRILL test places the list is empty and SumTables returns null. dt
                    // is then null, so the chart is skipped and mnuCalc reports missing data.
                    dt = SumTables(listdt);
                    AveTables(dt);
                    listflag();
                    ZGPaint_Graph();
                }
                else
                {
                    // This root branch leaves ObjectId unchanged; only TPId is reset.
                    TPId = 0;
                    List<DataTable> listdt = new List<DataTable>();
                    err = "";
                    DBUtil.ResultData dtBld = App.db.OpenSQLP("select id from buildings where LINK_PROJECTS = @p1", new object[] { prj.id.ToString() });
                    foreach (DataRow rowBuilding in dtBld.Data.Rows)
                    {
                        DBUtil.ResultData dtPlaces = App.db.OpenSQLP("select eqtypecode, id from v_testplaces where link_buildings = @p1", new object[] { rowBuilding["id"].ToString() });
                        foreach (DataRow testplace in dtPlaces.Data.Rows)
                        {

                            if (testplace["eqtypecode"].ToString() ==
                            "DRILL")
                            {
                                Preparegrd(Convert.ToInt32(testplace["id"]));
                                listdt.Add(dt);
                            }
                        }
                    }
                    dt = SumTables(listdt);
                    AveTables(dt);
                    listflag();
                    ZGPaint_Graph();
                }
                if (ObjectId > 0 && id != ObjectId)
                {
                    bld = App.prj.GetBuilding(ObjectId);
                }
            }
        }
        //Складываем данные массивов и усредняем
        public DataTable SumTables(List<DataTable> dtb)
        {
            // Averages several layer tables row by row. The schema and row count come from the
            // first table, and row o of every table is paired by position, not by depth. Any
            // exception, such as an empty list or a table shorter than the first, makes the method
            // return null; rows beyond the first table's count are ignored.
            DataTable ddt = new DataTable();
            try
            {
                DataView dv1 = new DataView();
                dv1.Table = new DataTable("Data");

                int count1 = dtb.Count;
                string[] colName1 = new string[dtb[0].Columns.Count];
                for (int i = 0; i < dtb[0].Columns.Count; i++)
                {
                    colName1[i] = dtb[0].Columns[i].ColumnName;
                }
                for (int i = 0; i < colName1.Length; i++)
                {
                    dc = new DataColumn(colName1[i], dtb[0].Columns[i].DataType);
                    dc.ReadOnly = true;
                    dv1.Table.Columns.Add(dc);
                }
                ddt = dv1.ToTable();
                for (int o = 0; o < dtb[0].Rows.Count; o++)
                {
                    DataRow datR = dv1.Table.NewRow();
                    // Depth comes from the first table only.
                    datR[0] = dtb[0].Rows[o][0];
                    string[] arr0 = new string[count1];
                    for (int k = 0; k < dtb.Count; k++)
                    {
                        arr0[k] = dtb[k].Rows[o][1].ToString(); // строки грунтов заполнить
                    }
                    // Each distinct soil type is written in turn, so the last distinct value in
                    // order of first appearance wins, and the counts go unused. Example: sand,
                    // clay, sand gives Distinct sand, clay, so "clay" is kept.
                    var multipleResult = arr0.Distinct().Select(s => new { Name = s, Count1 = arr0.Count(s1 => s1 == s) });
                    foreach (var obj in multipleResult)
                    {
                        //Значения
                        datR[1] = obj.Name;
                    }
                    for (int k = 2; k < colName1.Length; k++)
                    {
                        double sum = 0;
                        for (int j = 0; j < dtb.Count; j++)
                        {
                            // Empty cells (DBNull prints as "") add 0 but still count in the
                            // divisor. Example: 2.0, empty and 4.0 give (2+0+4)/3 = 2.0.
                            if (dtb[j].Rows[o][k].ToString() != "")
                                sum = sum + Convert.ToDouble(dtb[j].Rows[o][k]);
                            else
                                sum = sum + 0;
                        }
                        datR[k] = (sum / count1);
                    }
                    dv1.Table.Rows.Add(datR);
                }
                ddt = dv1.ToTable();
                // This loads the grid of the form instance the method is called on; AllUdtsGrd
                // calls it on a separate instance.
                DBUtil.Helper.LoadDataGrid(lithcol, ddt.DefaultView, colmname);
                return ddt;
            }
            catch
            {
                return null;
            }
        }
        // Сброс копий грунтов
        public DataTable AveTables(DataTable dtb)
        {
            // Merges consecutive rows of equal soil type (compared as strings) into one row. That
            // row takes the depth of the run's last row and the run's average of each numeric
            // column, rounded to two decimals; equal types separated by another type stay
            // separate. Null input returns null, an empty table gives an empty result, and any
            // exception gives null. Example: sand at 1.0 and 2.0 with Wtot 0.20 and 0.30, then
            // clay, gives (2.0, sand, 0.25) followed by the clay row.
            if (dtb != null)
            {
                try
                {
                    DataTable ddt = new DataTable();
                    DataView dv1 = new DataView();
                    dv1.Table = new DataTable("Data");

                    string soilType1 = "";
                    string soilType2 = "";
                    // sum1 holds the running sums of the current run per column, except index 0,
                    // which keeps the latest depth.
                    double[] sum1 = new double[dtb.Columns.Count];
                    string[] colName1 = new string[dtb.Columns.Count];
                    for (int i = 0; i < dtb.Columns.Count; i++)
                    {
                        colName1[i] = dtb.Columns[i].ColumnName;
                    }
                    for (int i = 0; i < colName1.Length; i++)
                    {
                        dc = new DataColumn(colName1[i], dtb.Columns[i].DataType);
                        dc.ReadOnly = true;
                        dv1.Table.Columns.Add(dc);
                    }
                    ddt = dv1.ToTable();
                    int count = 0;
                    for (int i0 = 0; i0 < dtb.Rows.Count; i0++)
                    {
                        soilType2 = dtb.Rows[i0][1].ToString();
                        // A change of soil type after the first row closes the previous run before
                        // the current row starts the next one.
                        if ((i0 != 0) && (soilType2 != soilType1))
                        {
                            DataRow datRow = dv1.Table.NewRow();
                            // последние строки записываем перед записью новых строк
                            datRow[0] = (sum1[0]);
                            datRow[1] = (soilType1); // строки грунтов заполнить
                            for (int j = 2; j < colName1.Length; j++)
                            {
                                // Записываем значения
                                datRow[j] = Math.Round(sum1[j] / count, 2);
                            }
                            count = 0;
                            dv1.Table.Rows.Add(datRow);
                            // заполнение суммарного массива 0
                            for (int i1 = 0; i1 < sum1.Length; i1++) sum1[i1] = 0;
                            for (int i = 0; i < colName1.Length; i++)
                            {
                                // Записываем сумму значений
                                if (dtb.Columns[i].DataType == typeof(string))
                                {
                                    // Only column 1 is text, so this branch just records the run's
                                    // soil type.
                                    soilType1 = soilType2;
                                }
                                else
                                {
                                    // Depth is overwritten, not summed.
                                    if (i == 0)
                                        sum1[i] = Convert.ToDouble(dtb.Rows[i0][i]);
                                    else
                                    if (dtb.Rows[i0][i].ToString() != "")
                                        sum1[i] = sum1[i] + Convert.ToDouble(dtb.Rows[i0][i]);
                                    else
                                        sum1[i] = sum1[i] + 0;
                                }
                            }
                            // The current row is the first of the new run, so count starts again
                            // at 1.
                            count++;

                        }
                        else
                        {
                            for (int i = 0; i < colName1.Length; i++)
                            {
                                // Записываем сумму значений
                                if (dtb.Columns[i].DataType == typeof(string))
                                {
                                    soilType1 = soilType2;
                                }
                                else
                                {
                                    if (i == 0) sum1[i] =
                                         Convert.ToDouble(dtb.Rows[i0][i]);
                                    else
                                    if (dtb.Rows[i0][i].ToString() != "")
                                        sum1[i] = sum1[i] + Convert.ToDouble(dtb.Rows[i0][i]);
                                    else
                                        sum1[i] = sum1[i] + 0;
                                }
                            }
                            count++;
                        }
                    }
                    // Any non-empty table leaves an open last run, written here with the last
                    // row's soil type.
                    if (dtb.Rows.Count > 0)
                    {

                        DataRow datRow = dv1.Table.NewRow();
                        // последние строки записываем перед записью новых строк
                        datRow[0] = (sum1[0]);
                        datRow[1] = (soilType2); // строки грунтов заполнить
                        for (int j = 2; j < colName1.Length; j++)
                        {
                            // Записываем значения
                            datRow[j] = Math.Round(sum1[j] / count, 2);
                        }
                        count = 0;
                        dv1.Table.Rows.Add(datRow);
                        count = 0;
                    }
                    ddt = dv1.ToTable();
                    DBUtil.Helper.LoadDataGrid(lithcol, ddt.DefaultView, colmname);
                    return ddt;
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }
        // разбитие грунтов
        public DataTable LayTables(DataTable dtb, double hh)
        {
            // Splits each row into sub-rows every hh of depth up to the next row's depth, copying
            // all other columns; the last row gives a single sub-row. Returns null when the first
            // two depths are no more than hh apart, and on any exception, including tables with
            // fewer than two rows. Example: with hh 0.4 and depths 0 and 1.0, hl runs 1.0, 0.6,
            // 0.2 and then goes negative, giving rows at 0, 0.4 and 0.8.
            try
            {
                if ((Convert.ToDouble(dtb.Rows[1][0]) -
                Convert.ToDouble(dtb.Rows[0][0])) <= hh)
                {
                    return null;
                }
                DataTable ddt = new DataTable();
                DataView dv1 = new DataView();
                dv1.Table = new DataTable("Data");
                string[] colName1 = new string[dtb.Columns.Count];
                for (int i = 0; i < dtb.Columns.Count; i++)
                {
                    colName1[i] = dtb.Columns[i].ColumnName;
                }
                for (int i = 0; i < colName1.Length; i++)
                {
                    dc = new DataColumn(colName1[i], dtb.Columns[i].DataType);
                    dc.ReadOnly = true;
                    dv1.Table.Columns.Add(dc);
                }
                ddt = dv1.ToTable();
                int count = 0;
                double hl = 0;
                double depth2 = 0;

                for (int i = 0; i < dtb.Rows.Count; i++)
                {
                    if (i == dtb.Rows.Count - 1)
                    {
                        depth2 = Convert.ToDouble(dtb.Rows[i][0]);
                    }
                    else
                    {
                        depth2 = Convert.ToDouble(dtb.Rows[i + 1][0]);
                    }
                    // A layer thinner than hh still yields one row because hl starts at zero or
                    // above; a decreasing depth yields none.
                    hl = depth2 - Convert.ToDouble(dtb.Rows[i][0]);
                    for (int j = 0; 0 <= hl; j++)
                    {
                        DataRow datRow = dv1.Table.NewRow();
                        datRow[0] = Convert.ToDouble(dtb.Rows[i][0]) +
                        hh * j;
                        for (int k = 1; k < colName1.Length; k++)
                        {
                            datRow[k] = (dtb.Rows[i][k]);  // строки грунтов заполнить	
                        }
                        dv1.Table.Rows.Add(datRow);
                        count++;
                        hl = hl - hh;
                    }
                }
                ddt = dv1.ToTable();
                return ddt;
            }
            catch
            {
                return null;
            }
        }
        // считываем столбцы и ошибки
        private void Preparegrd(int tpId)
        {
            // err is cleared by the callers, so the missing names of several test places add up.
            string[] colcod = { "", "", "labP", "labItot", "labWtot", "labWp", "labWm", "labIp", "labDsal" };
            // Depth and soil type get localised names, while the lab columns get short fixed names
            // that the chart later uses as series labels. colcod maps each lab column to its key
            // in the dictionary from Layer.PrepareData, with "" for the two columns filled
            // directly.
            string[] colName = { App.Dict.GetValue("LBL_DEPTH").ToString(), App.Dict.GetValue("LBL_SOILTYPE").ToString(), "Pdth", "Itot", "Wtot", "Wp", "Wm", "Ip", "Dsal" };
            // With no test for the place, the table keeps its columns but gets no rows.
            Test tst = App.prj.GetTestByTestplace(tpId);
            dv.Table = new DataTable("Data");
            DataColumn dc;
            for (int i = 0; i < colName.Length; i++)
            {
                // Column 1 holds text; every other column is double.
                if (i == 1)
                {
                    dc = new DataColumn(colName[i], typeof(string));
                    dc.ReadOnly = true;
                }
                else
                {
                    dc = new DataColumn(colName[i], typeof(double));
                    dc.ReadOnly = true;
                }
                dv.Table.Columns.Add(dc);
            }
            for (int ia = 0; tst != null && ia < tst.layers.Count; ia++)
            {
                Dictionary<string, double> cols = tst.layers[ia].PrepareData();
                Layer lr = tst.layers[ia];
                DataRow datRow = dv.Table.NewRow();
                datRow[0] = lr.depth;
                datRow[1] = lr.soiltype_s;
                for (int j = 0; j < colName.Length; j++)
                {
                    if (colcod[j] != "")
                    {
                        if (cols.ContainsKey(colcod[j]))
                        {
                            // A key missing from a layer's dictionary leaves the cell DBNull.
                            // SumTables and AveTables treat such a cell as 0, and the chart stops
                            // plotting at it.
                            datRow[j] = cols[colcod[j]];
                        }
                        else
                        {
                            // Only the first layer reports missing columns, so gaps in later
                            // layers alone do not block the calculation.
                            if (ia == 0)
                            {
                                if (err != "")
                                {
                                    err += "; ";
                                }
                                err += colName[j];
                            }

                        }
                    }
                }
                dv.Table.Rows.Add(datRow);
            }
            // ToTable copies the rows into a new table, so dt does not depend on the shared dv.
            dt = dv.ToTable();
            DBUtil.Helper.LoadDataGrid(lithcol, dt.DefaultView, colmname);
        }
        // выработка берем весь список вырвботок и здания бежим по нему
        private void AllUdtsGrd()
        {
            // Recomputes dt for the current scope with the same three branches as the tree
            // handler: one test place, the building's DRILL places, or every building of prj. The
            // helper form ssd goes through the full constructor only to run SumTables, so that
            // call loads ssd's grid. This form's grid is then set by this.AveTables.
            FreezeFoundBear_Form ssd = new FreezeFoundBear_Form(this.prj, this.ObjectId);
            if ((this.TPId != 0) && (this.ObjectId != 0))
            {
                err = "";
                Preparegrd(this.TPId);
                AveTables(this.dt);
                listflag();
                ZGPaint_Graph();
            }
            else if ((this.TPId == 0) && (this.ObjectId != 0))
            {
                List<DataTable> listdt = new List<DataTable>();
                err = "";
                DBUtil.ResultData dtPlaces = App.db.OpenSQLP("select eqtypecode, id from v_testplaces where link_buildings = @p1", new object[] { this.ObjectId.ToString() });
                foreach (DataRow testplace in dtPlaces.Data.Rows)
                {
                    //только для выработок
                    if (testplace["eqtypecode"].ToString() == "DRILL")
                    {
                        Preparegrd(Convert.ToInt32(testplace["id"]));
                        listdt.Add(dt);
                    }
                }
                this.dt = ssd.SumTables(listdt);
                this.AveTables(this.dt);
                listflag();
                ZGPaint_Graph();
            }
            else
            {
                List<DataTable> listdt = new List<DataTable>();
                err = "";
                DBUtil.ResultData dtBld =
                App.db.OpenSQLP("select id from buildings where LINK_PROJECTS = @p1",
                new object[] { prj.id.ToString() });
                foreach (DataRow rowBuilding in dtBld.Data.Rows)
                {
                    DBUtil.ResultData dtPlaces = App.db.OpenSQLP("select eqtypecode, id from v_testplaces where link_buildings = @p1"
                    , new object[] { rowBuilding["id"].ToString() });
                    foreach (DataRow testplace in dtPlaces.Data.Rows)
                    {
                        if (testplace["eqtypecode"].ToString() == "DRILL")
                        {
                            Preparegrd(Convert.ToInt32(testplace["id"]));
                            listdt.Add(this.dt);
                        }

                    }
                }
                this.dt = ssd.SumTables(listdt);
                this.AveTables(this.dt);
                listflag();
                ZGPaint_Graph();
            }
        }
        // пользовательская таблица входных данных
        public void fll()
        {
            // Adds each RGN to cbc0 when it differs from the previous row's value. Only adjacent
            // duplicates are skipped, so a region split across separate runs of rows would be
            // listed twice.
            string pregion = "";
            DBUtil.ResultData dt =
            App.db.OpenSQLP("select * from TABLEFDH_O");
            foreach (DataRow row in dt.Data.Rows)
            {
                if (pregion != row["RGN"].ToString())
                {
                    cbc0.Items.Add(row["RGN"].ToString());
                    pregion = row["RGN"].ToString();
                }
            }
            // Also reloads bld for the current ObjectId.
            bld = App.prj.GetBuilding(this.ObjectId);

        }
        public void near()
        {
            // Preselects the region and town of the TABLEFDH_O row closest to the project's
            // latitude and longitude. Distance is the plain Euclidean distance of the two
            // coordinate differences.
            var lat0 = prj.latitude;
            var lon0 = prj.longitude;
            double lat1 = 0, lon1 = 0;
            int k = 0;
            DBUtil.ResultData dt =
            App.db.OpenSQLP("Select count(*) from TABLEFDH_O");
            foreach (DataRow row in dt.Data.Rows)
            {
                k = Convert.ToInt32(row[0]);
            }
            // An empty town table has no nearest town (Min of no values throws).
            if (k == 0) return;
            double[] Y = new double[k];
            string[] S1 = new string[k];
            string[] S2 = new string[k];
            dt = App.db.OpenSQLP("select * from TABLEFDH_O");
            k = 0;
            foreach (DataRow row in dt.Data.Rows)
            {
                // Columns are read by position: 1 and 2 are the values to select in cbc0 and cbc1,
                // 3 and 4 the coordinates.
                S1[k] = row[1].ToString();
                S2[k] = row[2].ToString();
                try
                {
                    lat1 = Convert.ToDouble(row[3]) - Convert.ToDouble(lat0);
                    lon1 = Convert.ToDouble(row[4]) - Convert.ToDouble(lon0);
                }
                catch
                {
                    // A row whose coordinates fail to convert gets distance 0, which makes it the
                    // minimum.
                    lat1 = 0;
                    lon1 = 0;
                }
                Y[k] = Math.Sqrt((Math.Pow(lat1, 2)) + (Math.Pow(lon1, 2)));
                k++;
            }
            // On ties IndexOf returns the first row with the smallest distance. Example: distances
            // 0.5, 0.2, 0.2 pick the second row.
            int i = Array.IndexOf(Y, Y.Min());
            // Setting cbc0 raises its change handler, which refills cbc1 before cbc1's value is
            // set.
            cbc0.SelectedValue = S1[i];
            cbc1.SelectedValue = S2[i];
        }
        private void BTN_RESET_Click(object sender, RoutedEventArgs e)
        {
            // Rechecking every series and redrawing restores the full chart.
            listflag();
            ZGPaint_Graph();
        }
        // вызов литологической колонки
        private void BTN_LITCOL_Click(object sender, RoutedEventArgs e)
        {
            // Needs a test place; a building or root node leaves TPId at 0.
            if (TPId > 0)
            {
                LithologicColumn_Form lc_win = new LithologicColumn_Form(TPId, 1);
                
                lc_win.ShowDialog();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP").ToString());
            }
        }
        // вызов окна параметры здания
        private void mnuObjectParams_Click(object sender, RoutedEventArgs e)
        {
            // Needs a known building; otherwise nothing happens.
            if (ObjectId > 0)
            {
                Buildings_Form bld_Win = new Buildings_Form(ObjectId, true);
                bld_Win.ShowDialog();
            }
        }
        // вызов окна параметры выработки
        private void mnuTestPlaceParams_Click(object sender, RoutedEventArgs e)
        {
            if (TPId > 0)
            {
                TestPlaces_Form f = new TestPlaces_Form(TPId, false);
                f.ShowDialog();
                // Rebuilds the tree so edits made in the dialog appear; TPId stays set, so FillTP
                // re-selects the same node.
                FillTP();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP").ToString());
            }

        }
        // вызов окна пробоотборы
        private void mnuSamples_Click(object sender, RoutedEventArgs e)
        {
            if (TPId > 0)
            {
                Samples_Form smpl = new Samples_Form(TPId, 1);
                smpl.ShowDialog();
                // Edited samples change the lab values, so the table is rebuilt for the current
                // scope. This is skipped until a table has been loaded once.
                if (dt != null)
                {
                    AllUdtsGrd();
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP").ToString());
            }

        }

        // вызов окна описания ошибок
        private void mnuHelp_Click(object sender, RoutedEventArgs e)
        {
            // The splash shows only while the help form is constructed and is closed before the
            // form is displayed.
            SplashScreen ss = new SplashScreen("Resources/SplashScreen.png");
            ss.Show(false);
            info_help_Form cd_win = new info_help_Form(this.GetType().Name, 1);
            ss.Close(TimeSpan.Zero);
            cd_win.ShowDialog();
            cd_win = null;
        }
        //параметры метода расчета
        private void cbtpf_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null checks make the handler do nothing when it fires while grdlng or
            // cbconstructtype is still unassigned.
            if (cbtpf.SelectedItem != null && grdlng != null && cbconstructtype != null)
            {
                cbconstructtype.Items.Clear();
                string[] str = new string[] { "MFC_TYPE_FND0", "MFC_TYPE_FND1", "MFC_TYPE_FND2", "MFC_TYPE_FND3", "MFC_TYPE_FND4", "MFC_TYPE_FND5", "MFC_TYPE_FND6" };
                // Index 0 uses length labels, shows the width inputs and offers the first two
                // foundation type keys. Any other index uses diameter labels, hides width and
                // offers keys 2 to 6. The index later sent to the calculation is therefore
                // relative to the sublist shown.
                if (cbtpf.SelectedIndex == 0)
                {
                    llng.Content = "Длина, м";
                    llng0.Content = "Длина нижней ступени, м";
                    grdwdth.Visibility = System.Windows.Visibility.Visible;
                    for (int i = 0; i < 2; i++)
                    {
                        cbconstructtype.Items.Add(App.Dict.GetValue(str[i]).ToString());
                    }
                }
                else
                {
                    llng.Content = "Диаметр, м";
                    llng0.Content = "Диаметр нижней ступени, м";
                    grdwdth.Visibility = System.Windows.Visibility.Collapsed;
                    for (int i = 2; i < str.Length; i++)
                    {
                        cbconstructtype.Items.Add(App.Dict.GetValue(str[i]).ToString());
                    }
                }
                // Resetting means the calculation receives index 0 of the new sublist rather than
                // an index from the old one.
                cbconstructtype.SelectedIndex = 0;
            }
        }
        // параметры климатического района
        private void cbclimatregion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Row 0 and row 1 hold the two bounds for each of the 16 region indices, and a whole
            // number between them is drawn into tmm and tpm. SelectedIndex must be 0 to 15.
            // Example: index 0 gives tmm -32 (both bounds equal) and tpm one of 4 to 18.
            int[,] mm = { { -32, -28, -14, -14, -14, -4, -3, -4, -5, -14, -5, -5, -10, 2, 0, -15 }, { -32, -28, -28, -28, -32, -14, -5, -14, -14, -20, 2, -14, 2, 6, 2, 0 } };
            int[,] tp = { { 4, 0, 12, 0, 10, 8, 12, 12, 12, 21, 21, 21, 28, 22, 25, 25 }, { 19, 13, 21, 14, 20, 12, 21, 21, 21, 25, 25, 25, 28, 28, 28, 28 } };
            int selreg = cbclimatregion.SelectedIndex;
            tmm.Text = RandomNumber(mm[0, selreg], mm[1, selreg]).ToString();
            tpm.Text = RandomNumber(tp[0, selreg], tp[1, selreg]).ToString();
        }
        //случайное число
        private int RandomNumber(int min, int max)
        {
            // Swaps reversed bounds. Random.Next excludes the upper bound unless both are equal,
            // so (4, 19) gives 4 to 18 and (28, 28) gives 28.
            int temp = 0;
            if (min > max)
            {
                temp = max;
                max = min;
                min = temp;
            }
            Random rand = new Random();
            return rand.Next(min, max);
        }
        //выбор населенного пункта
        private void cbc0_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Lists, in table order, the towns whose RGN equals the chosen region and selects the
            // first one, which runs cbc1_SelectionChanged to fill o.
            cbc1.Items.Clear();
            DBUtil.ResultData dt = App.db.OpenSQLP("select * from TABLEFDH_O");
            foreach (DataRow row in dt.Data.Rows)
            {
                if (cbc0.SelectedItem.ToString() == row["RGN"].ToString())
                {
                    cbc1.Items.Add(row["Name"].ToString());
                }
            }
            cbc1.SelectedIndex = 0;
        }
        //выбор коэффициента под полом цокольного этажа
        private void cbc1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies column 5 of the row whose Name matches the chosen town into o. With several
            // matches the last one wins; with none, o becomes empty.
            if (cbc1.SelectedItem != null)
            {
                string param = "";
                DBUtil.ResultData dt = App.db.OpenSQLP("select * from TABLEFDH_O");
                foreach (DataRow row in dt.Data.Rows)
                {
                    if (cbc1.SelectedItem.ToString() == row["Name"].ToString())
                    {
                        param = row[5].ToString();
                    }
                }
                o.Text = param;
            }
        }
        //метод расчета промерзаний
        private void cbmclc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Whatever is selected, the same panels are shown and grdlng is hidden; the check on
            // grdif skips calls made while it is unassigned.
            if (grdif != null)
            {
                grdo.Visibility = System.Windows.Visibility.Visible;
                grdif.Visibility = System.Windows.Visibility.Visible;
                grdndf.Visibility = System.Windows.Visibility.Visible;
                grdform.Visibility = System.Windows.Visibility.Visible;
                grdconstructtyp.Visibility = System.Windows.Visibility.Visible;
                pointcalc.Visibility = System.Windows.Visibility.Visible;
                grdconstructtype.Visibility = System.Windows.Visibility.Visible;
                grdconstructtyp.Visibility = System.Windows.Visibility.Visible;
                lvl.Visibility = System.Windows.Visibility.Visible;
                grdlng.Visibility = System.Windows.Visibility.Collapsed;
                grdTth.Visibility = System.Windows.Visibility.Visible;
            }

        }
        //тип фундамента
        private void cbconstructtyp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (pointcalc != null)
            {
                // Index 0 shows pointcalc and hides grdfndf; every other index does the reverse.
                if (cbconstructtyp.SelectedIndex == 0)
                {
                    pointcalc.Visibility = System.Windows.Visibility.Visible;
                    grdfndf.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    pointcalc.Visibility = System.Windows.Visibility.Collapsed;
                    grdfndf.Visibility = System.Windows.Visibility.Visible;
                }
            }

        }
        //рассчитать
        private void mnuCalc_Click(object sender, RoutedEventArgs e)
        {
            // No table, or a lab column missing in any included test place, stops here and lists
            // the missing names.
            if (err != "" || dt == null)
            {
                System.Windows.Forms.MessageBox.Show("Нет данных: " + err);
                return;
            }
            SplashScreen ss = new SplashScreen("Resources/SplashScreen.png");
            try
            {
                ss.Show(false);
                // The sixteen input values are passed by position in this array, followed by dt
                // and the selected combo indices, so their order is part of the contract with
                // FreezeFoundBear.
                FreezeFoundBear fffb = new FreezeFoundBear(new double[] {
                    DBUtil.Helper.getDbl(tb_width.Text),
                    DBUtil.Helper.getDbl(tb_length.Text),
                    DBUtil.Helper.getDbl(z.Text),
                    DBUtil.Helper.getDbl(f.Text),
                    DBUtil.Helper.getDbl(t0.Text),
                    DBUtil.Helper.getDbl(wdth.Text),
                    DBUtil.Helper.getDbl(lng.Text),
                    DBUtil.Helper.getDbl(ty.Text),
                    DBUtil.Helper.getDbl(o.Text),
                    DBUtil.Helper.getDbl(tthm.Text),
                    DBUtil.Helper.getDbl(dth.Text),
                    DBUtil.Helper.getDbl(tpm.Text),
                    DBUtil.Helper.getDbl(tmm.Text),
                    DBUtil.Helper.getDbl(z0.Text),
                    DBUtil.Helper.getDbl(wdth0.Text),//wdth0
                    DBUtil.Helper.getDbl(lng0.Text)//lng0
                   }, dt, cbtpf.SelectedIndex,cbconstructtype.SelectedIndex,
                   cbconstructtyp.SelectedIndex,cbpc.SelectedIndex,cbcform.SelectedIndex,
                   cbconstructt.SelectedIndex,cblvl.SelectedIndex,0,0,cbcalс.SelectedIndex,cbyaf.SelectedIndex);
                fffb.Calc();
                // zfu is shown rounded to a whole number; fif is shown as returned.
                zfu.Text = Math.Round(fffb.zfu, 0).ToString();
                fif.Text = fffb.fif.ToString();
                dt0 = fffb.dto;
                ss.Close(TimeSpan.Zero);
                           }
            catch
            {
                // Any failure while building or running the calculation closes the splash and
                // reports unfilled inputs; the results of a previous run stay shown.
                ss.Close(TimeSpan.Zero);
                System.Windows.Forms.MessageBox.Show("Некоторые поля таблицы 'Входные данные' не заполнены");
            }
            // The chart is redrawn whether or not the calculation succeeded.
            listflag();
            ZGPaint_Graph();
           
        }
        // параметры входных данных
        public static double getDbl(string Value)
        {
            // Accepts either '.' or ',' as the decimal separator by turning both into the current
            // culture's separator before parsing; empty or unparsable text gives 0. Example: with
            // a ',' culture, "1.5" becomes "1,5" and parses as 1.5.
            try
            {
                if (Value == "")
                    return 0;
                else
                    return double.Parse(Value.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
                    .Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            }
            catch
            {
                return 0;
            }
        }
        // ограничение ввода только чисел и разделителя в текстбоксах
        private void TextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marks every key other than Backspace and the main-row digits as handled, which
            // includes keypad digits. The separator and minus keys are then edited into the text
            // directly. Example: "12" with the caret at the end plus a comma gives "12."; minus
            // turns "3.5" into "-3.5" and "-3.5" back into "3.5".
            TextBox tb = sender as TextBox; ;
            var cursor = tb.CaretIndex;
            if (e.Key != System.Windows.Input.Key.Back &&
                e.Key != System.Windows.Input.Key.D0 &&
                e.Key != System.Windows.Input.Key.D1 &&
                e.Key != System.Windows.Input.Key.D2 &&
                e.Key != System.Windows.Input.Key.D3 &&
                e.Key != System.Windows.Input.Key.D4 &&
                e.Key != System.Windows.Input.Key.D5 &&
                e.Key != System.Windows.Input.Key.D6 &&
                e.Key != System.Windows.Input.Key.D7 &&
                e.Key != System.Windows.Input.Key.D8 &&
                e.Key != System.Windows.Input.Key.D9)
            {
                e.Handled = true;
            }
            if (e.Key == System.Windows.Input.Key.OemComma
                 || e.Key == System.Windows.Input.Key.OemPeriod
                  || e.Key == System.Windows.Input.Key.Oem2)
            {
                // Comma, period and Oem2 all store ".", so the text keeps one separator form
                // whichever key was used.
                tb.Text = tb.Text.Insert(cursor, ".");
                tb.CaretIndex = cursor + 1;
            }
            if (e.Key == System.Windows.Input.Key.OemMinus)
            {
                if (tb.Text.Contains("-"))
                {
                    // Removes every '-', not just a leading one.
                    string newT = tb.Text.Replace("-", "");
                    tb.Text = newT;
                    e.Handled = true;
                }
                else
                {
                    tb.Text = "-" + tb.Text;
                    tb.CaretIndex = cursor + 1;
                }
            }
        }
        //добаочение к ограниениям на все текст боксы ввода
        private void AddTextBox()
        {
            // Only these fourteen inputs get the key filter. tmm and tpm, filled by
            // cbclimatregion_SelectionChanged, are not in the list.
            TextBox[] CountBox = new TextBox[] { tthm, dth, t0, tb_width, ty, tb_length, o, z, wdth, lng, f, lng0, wdth0, z0 };
            for (int i = 0; i < CountBox.Length; i++)
            {
                CountBox[i].KeyDown += TextBox_KeyDown;
            }
        }
        //построение графика
        private void ZGPaint_Graph()
        {
            // Draws one depth profile per checked lab column and, when a test exists for TPId, the
            // lithology column. Exceptions are swallowed, so a failure leaves the chart as far as
            // it was drawn.
            if (dt != null)
            {
                try
                {
                    Test tst = App.prj.GetTestByTestplace(TPId);
                    chartArea.Clear();
                    chartArea = new common.ChartArea(zgc);
                    double[] Valy = new double[dt.Rows.Count];
                    double[] Valx = new double[dt.Rows.Count];
                    // c is the dt column for the current checklist item. The id 0 entry resets it
                    // to 2, and each later entry advances it by one whether checked or not, so the
                    // list order must match columns 2 to 8.
                    var c = 0;
                   List<CheckList> xxs = lst.ItemsSource as List<CheckList>;
                    foreach (CheckList tt in xxs)
                    {
                        if (tt.id != 0)
                        {
                            if (tt.IsChecked && tt.IsEnabled)
                            {
                                int n = 0;
                                // Rows are read until the first value that cannot be converted,
                                // such as a DBNull cell, and only that leading run of n rows is
                                // plotted. Example: 0.2, 0.3, empty, 0.4 plots two points.
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    try
                                    {
                                        Valy[i] = Convert.ToDouble(dt.Rows[i].ItemArray[c]);
                                        Valx[i] = Convert.ToDouble(dt.Rows[i].ItemArray[0]);
                                        n = i + 1;
                                    }
                                    catch
                                    {
                                        break;
                                    }
                                }
                                try
                                {
                                    // Take(n) keeps values left in the shared arrays by an earlier
                                    // series out of this one.
                                    common.Chart.LoadChartLab(chartArea, Valy.Take(n).ToArray(), Valx.Take(n).ToArray(), dt.Columns[c].ColumnName,
                                   App.Dict.GetValue("LBL_DEPTH").ToString(), dt.Columns[c].ColumnName,
                                    System.Drawing.Color.Black, false);
                                }
                                catch
                                {
                                }
                            }
                            c++;
                        }
                        else
                        {
                            c = 2;
                            continue;
                        }
                    }
                    //График литологии
                    try
                    {
                        if (tst != null)
                            common.Chart.LoadChartPile(chartArea, tst.id, DBUtil.Helper.getDbl(z.Text), 1,
                            "v_lithology", "LBL_LITHOLOGY", true, 0);
                    }
                    catch
                    { }
                    chartArea.SetLayout();
                }
                catch
                {
                }
            }
        }
        private void zedGraph_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }
        // список графиков
        private void listflag()
        {
            
            // Rebuilds the checklist with the "all" entry (id 0) first, then ids 2 to 8 named from
            // colmname, all checked; ZGPaint_Graph and CheckBoxChanged rely on that order.
            List<CheckList> xxs = new List<CheckList>();
            lst.ItemsSource = xxs;
            xxs.Clear();

            xxs.Add(new CheckList { id = 0, Name = App.Dict.GetValue("LBL_CALCALL").ToString(), IsChecked = true, IsEnabled = true });

            for (int i = 2; i < colmname.Length; i++)
            {
                xxs.Add(new CheckList { id = i, Name = colmname[i], IsChecked = true, IsEnabled = true });
            }

        }
        // обновить график на чек бокс
        private void CheckBoxChanged(object sender, RoutedEventArgs e)
        {
           

            // Boxes are recognised by text: the "all" box is the one whose content equals the
            // LBL_CALCALL string.
            CheckBox ch = (CheckBox)sender;
            CheckList cal = new CheckList();
            var k = 0;
            if (ch.Content.ToString() == App.Dict.GetValue("LBL_CALCALL").ToString())
            {
                // The id 0 item comes first, so cal is set before the other items copy its state.
                foreach (CheckList idem in lst.ItemsSource as List<CheckList>)
                {
                    if (idem.id == 0)
                    {
                        cal = idem;
                    }
                    else
                    {
                        idem.IsChecked = cal.IsChecked;
                    }
                }
                lst.Items.Refresh();
            }
            else
            {
                k = 0;
                foreach (CheckList idem in lst.ItemsSource as List<CheckList>)
                {
                    if (idem.id == 0)
                    {
                        cal = idem;
                    }
                    // k counts series boxes whose state differs from the "all" box.
                    if (idem.IsChecked != cal.IsChecked && idem.id != 0)
                    {
                        k++;
                    }
                }
                // When every series box differs from the "all" box, they all agree with each
                // other, so the "all" box flips to match them; otherwise it is cleared. Example:
                // with "all" unchecked and six of seven boxes checked, checking the seventh gives
                // k = 7 = 8 − 1, which turns "all" on.
                if (k == lst.Items.Count - 1)
                {
                    cal.IsChecked = !cal.IsChecked;
                }
                else
                {
                    cal.IsChecked = false;
                }
                lst.Items.Refresh();
            }
            ZGPaint_Graph();
        }
    }
}
