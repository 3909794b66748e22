/*
 * Shows the stamp test records of one test place in a window. A combo picks a record, whose
 * pressure and settlement readings fill a grid and a curve, and a table of soil layers fills a
 * second chart. The layers give SigmaZG, the stress from soil weight at the stamp depth.
 * update_graph2 then reads s1 off the curve at SigmaZG and picks a second point (p2, s2), and
 * CalcE turns these into E. Stamp, SigmaZG, s1, s1Valid and sec are shared by these steps, so
 * update_graph2 has to run before CalcE; layer edits, imports and deletions go straight to the
 * database.
 */
using DBUtil;
using dorvatra.common;
using dorvatra.models;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;

namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for Form.StampTests_form.xaml
    /// </summary>
    public partial class StampTests_Form : Window
    {
        /// <summary>
        /// Points marked on the settlement curve: the chosen second point (p2, s2) and the point
        /// (SigmaZG, s1). It is cleared before each redraw.
        /// </summary>
        public List<Point> sec;
        public TestPlace tp { get; set; }
        public Building bld { get; set; }
        public DataGrid grid { get; set; }
        /// <summary>
        /// Stamp test records of the first test of tp; combo item i, shown as i + 1, selects
        /// ldt[i].
        /// </summary>
        private List<StampTest> ldt;
        public int StampTestNum { get; set; }
        public ObservableCollection<StampLithologic> Lithologic { get; set; }
        private common.ChartArea chartArea;
        private common.ChartArea chartArea1;
        /// <summary>
        /// Record being shown and edited; CalcE writes E into it, and the click and import handlers
        /// save it.
        /// </summary>
        private StampTest Stamp;
        /// <summary>
        /// Stress from the soil above the stamp depth, as CalcSigmaZG leaves it after dividing by
        /// 1000 and rounding to three decimals.
        /// </summary>
        double SigmaZG;
        /// <summary>
        /// Settlement at SigmaZG on the current curve; s1Valid is true only if the last
        /// update_graph2 run computed it, and CalcE does nothing without it.
        /// </summary>
        double s1;
        bool s1Valid;

        //конструктор
        public StampTests_Form(int pTestPlaceId)
        {
            InitializeComponent();
            chartArea = new common.ChartArea(zgc);
            chartArea1 = new common.ChartArea(zgc1);
            tp = App.prj.GetTestPlace(pTestPlaceId);

            gb.Header = tp.equipcode.ToString();
            // Everything here works with tp.Tests[0], so the test place must have at least one
            // test.
            ldt = StampTest.getByTest(tp.Tests[0].id);
            Lithologic = new ObservableCollection<StampLithologic>();
            sec = new List<Point>();
            if (ldt.Count >= 1)
            {
                for (int i = 0; i < ldt.Count; i++)
                {
                    cmbdistestnum.Items.Add((i + 1).ToString());
                }
                // The last record is selected by default.
                cmbdistestnum.SelectedIndex = cmbdistestnum.Items.Count - 1;
            }
            else
            {
                cmbdistestnum.Items.Add("1");
                cmbdistestnum.SelectedIndex = 0;

                // With no records, a blank record still gives later code a Stamp to read and fill.
                Stamp = new StampTest(tp.Tests[0].id);
            }

            // Lithologic is still empty here, so both updates skip the parts that read Stamp;
            // update_graph2 draws the curve only when a record with data exists.
            update_graph();
            update_graph2();
        }

        //расчет модуля деформации
        private void CalcE()
        {
            // Needs soil layers, readings, a valid s1 and a second point; without them the
            // previous E text stays as it is.
            if (Lithologic.Count > 0 && Stamp.testData != null && s1Valid && (Stamp.p2 != 0 || Stamp.s2 != 0))
            {
                Equipment E = Equipment.Select(tp.Tests[0].link_equipment.Value.ToString(), true);
                double b = Convert.ToDouble(E.GetParamVal("StampSquare"));
                // The stamp area comes from the equipment parameter StampSquare and is turned into
                // the diameter of a circle of that area: an area of 5000 gives 2 * sqrt(5000 / π)
                // ≈ 79.8.
                double d = 2 * Math.Sqrt(b / Math.PI);
                // Kp is looked up by depth * 100 / d; depth 2 with d 79.8 gives about 2.51.
                double Kp = App.TableKp.GetKp(((Stamp.depth.Value * 100) / d));
                double v = 0;
                double thick = 0;
                // Poisson's ratio comes from the first layer whose running thickness passes the
                // depth: layers 1.5 and 2.0 with depth 2 give 1.5, then 3.5, so the second layer.
                // If none passes, v stays 0.
                foreach (var item in Lithologic)
                {
                    thick += item.thickness;
                    if (thick > Stamp.depth)
                    {
                        v = item.v;
                        var p = item.p;
                        break;
                    }
                }

                // For RST the formula adds Kp and divides the settlement difference by 10. With v
                // 0.3 the factor 1 - v² is 0.91. If s2 equals s1, the double division gives
                // infinity or NaN rather than an exception.
                if (tp.equipcode == "RST")
                {
                    Stamp.E = Math.Round((1 - v * v) * 0.79 * d * Kp * ((Stamp.p2 - SigmaZG) / (((Stamp.s2 - s1) / 10))), 2);
                }
                else
                {
                    Stamp.E = Math.Round((1 - v * v) * 0.79 * d * ((Stamp.p2 - SigmaZG) / (Stamp.s2 - s1)), 2);
                }
                txte.Text = Stamp.E.ToString();
            }
        }

        //заполнение данных
        public void LoadData(int num)
        {
            // Only an index inside ldt whose record has readings is shown; anything else clears
            // the fields and shows an empty grid with the same column titles.
            if (ldt != null && num < ldt.Count && ldt[num].testData.Data != null)
            {
                grid_data.ItemsSource = null;
                var r = ldt[num];
                txtdepth.Text = r.depth.ToString();
                txte.Text = r.E.ToString();
                // The first two data columns are renamed to localized titles before binding, so
                // the grid shows stress and settlement headings.
                r.testData.Data.Columns[0].ColumnName = App.Dict.GetValue("LBL_STRESS_UNDER_STAMP", "") + ", " + App.Dict.GetValue("UNT_MPA", "");
                r.testData.Data.Columns[1].ColumnName = App.Dict.GetValue("LBL_STAMP_SETTL", "") + ", " + App.Dict.GetValue("UNT_MM", "");
                DBUtil.Helper.LoadDataGrid(grid_data, r.testData, null, true, new string[] { "LINK_STAMPTESTS" });
                Stamp = r;
            }
            else
            {
                txtdepth.Text = "";
                txte.Text = "";
                DataTable data = new DataTable();
                data.Columns.Add("ID");
                data.Columns.Add(App.Dict.GetValue("LBL_STRESS_UNDER_STAMP", "") + ", " + App.Dict.GetValue("UNT_MPA", ""));
                data.Columns.Add(App.Dict.GetValue("LBL_STAMP_SETTL", "") + ", " + App.Dict.GetValue("UNT_MM", ""));
                DBUtil.Helper.LoadDataGrid(grid_data, data.DefaultView, null, true, new[] { "LINK_STAMPTESTS" });


                // A blank record replaces Stamp so later steps do not act on the record shown
                // before.
                Stamp = new StampTest(tp.Tests[0].id);
            }

            // Soil layers are reloaded from the database for the test on every call, whichever
            // record is chosen.
            Lithologic.Clear();
            ResultData Res = App.db.OpenSQLP("select * from stamp_lithologic where link_test = @p1", new[] { tp.Tests[0].id.ToString() });
            foreach (DataRow item in Res.Data.Rows)//в цикле по строкам
            {
                // The depth column holds the layer thickness, since the row-edit handler writes
                // thickness into it; poisson and density are passed in that order.
                var l = new StampLithologic(DBUtil.Helper.getInt(item["id"].ToString()), DBUtil.Helper.getDbl(item["depth"].ToString()), DBUtil.Helper.getInt(item["soiltype"].ToString()), DBUtil.Helper.getDbl(item["poisson"].ToString()), DBUtil.Helper.getDbl(item["density"].ToString()));
                Lithologic.Add(l);
            }
            LitDG.DataContext = this;

        }

        //обновить таблицу
        private void update_grid()
        {
            // Reloads the records and rebuilds the combo, selecting the last record; only the
            // first record's data is checked before all of them are numbered.
            ldt = StampTest.getByTest(tp.Tests[0].id);
            cmbdistestnum.Items.Clear();
            if (ldt.Count >= 1 && ldt[0].testData.Data != null)
            {
                for (int i = 0; i < ldt.Count; i++)
                {
                    cmbdistestnum.Items.Add((i + 1).ToString());
                }
                cmbdistestnum.SelectedIndex = cmbdistestnum.Items.Count - 1;
            }
            else
            {
                cmbdistestnum.Items.Add("1");
                cmbdistestnum.SelectedIndex = 0;
            }
        }

        //обновить диаграмму грунтов
        private void update_graph()
        {
            if (Lithologic.Count > 0)
            {
                chartArea1.Clear();
                // Draws the layers with the groundwater levels and the stamp depth; the reversed Y
                // axis makes values grow downward.
                Chart.LoadChartSBTN(chartArea1, Lithologic, tp.Tests[0].GetGwLevels(), Stamp.depth);

                zgc1.GraphPane.YAxis.Scale.IsReverse = true;
                zgc1.AxisChange();
                zgc1.Invalidate();

                chartArea1.SetLayout();
            }
        }


        //обновление графика
        private void update_graph2()
        {
            // s1Valid is cleared first, so CalcE stays blocked whenever this run does not compute
            // s1.
            s1Valid = false;
            if (cmbdistestnum.SelectedIndex >= 0 && cmbdistestnum.SelectedIndex < ldt.Count && ldt[cmbdistestnum.SelectedIndex].testData.Data != null)
            {
                // Both arrays get one extra slot for a leading (0, 0) point, so 4 readings give 5
                // points and curve index k matches data row k - 1.
                double[] Sig = new double[ldt[cmbdistestnum.SelectedIndex].testData.Data.Rows.Count + 1];
                double[] E = new double[ldt[cmbdistestnum.SelectedIndex].testData.Data.Rows.Count + 1];
                Sig[0] = 0;
                E[0] = 0;
                List<TableXY> Res = new List<TableXY>();

                int gsl = 0;
                bool CalcSigma = true;

                sec.Clear();
                if (Lithologic.Count != 0)
                {
                    // On failure, SigmaZG and the E and SigmaZG fields are cleared, and no second
                    // point or s1 is computed.
                    CalcSigma = CalcSigmaZG();
                    if (!CalcSigma)
                    {
                        SigmaZG = 0;
                        txte.Text = "";
                        txtgzg.Text = "";
                    }
                }

                chartArea.Clear();
                for (int i = 0; i < ldt[cmbdistestnum.SelectedIndex].testData.Data.Rows.Count; i++)
                {
                    Sig[i + 1] = Convert.ToDouble(ldt[cmbdistestnum.SelectedIndex].testData.Data.Rows[i].ItemArray[0]);
                    E[i + 1] = Convert.ToDouble(ldt[cmbdistestnum.SelectedIndex].testData.Data.Rows[i].ItemArray[1]);
                    if (Lithologic.Count != 0)
                    {
                        if (CalcSigma)
                        {
                            // With no second point set yet, the third reading whose stress is
                            // strictly above SigmaZG is chosen: with SigmaZG 0.05 and stresses
                            // 0.025, 0.05, 0.1, 0.15, 0.2 it is 0.2. Once p2 is set, later rows
                            // take the other branch, so only one point is chosen.
                            if (Stamp.p2 == 0 && Stamp.s2 == 0)
                            {
                                if (Sig[i + 1] > SigmaZG && sec.Count == 0)
                                {
                                    gsl++;
                                }

                                if (gsl == 3)
                                {
                                    sec.Add(new Point(Sig[i + 1], E[i + 1]));
                                    Stamp.p2 = Sig[i + 1];
                                    Stamp.s2 = E[i + 1];
                                }
                            }
                            else
                            {
                                // An existing second point is put into sec once, before the
                                // SigmaZG point.
                                if (gsl != 3 && sec.Count == 0)
                                {
                                    sec.Add(new Point(Stamp.p2, Stamp.s2));
                                }
                            }
                            // Res gathers the readings only when the layers and SigmaZG are valid,
                            // and it feeds the s1 lookup.
                            Res.Add(new TableXY(Sig[i + 1], E[i + 1]));
                        }
                    }
                }

                if (Lithologic.Count != 0 && Lithologic[0].thickness > 0)
                {
                    double thick = 0;
                    foreach (var item in Lithologic)
                    {
                        thick += item.thickness;
                    }
                    // s1 is the GeoUtils.GetLinear result of the readings at SigmaZG, and only
                    // then is s1Valid set.
                    if (thick >= Stamp.depth && CalcSigma)
                    {

                        s1 = GeoUtils.GetLinear(Res, SigmaZG);
                        s1Valid = true;
                        sec.Add(new Point(SigmaZG, s1));
                    }
                }
                Chart.LoadSecChart(chartArea, Sig, E, sec, App.Dict.GetValue("LBL_STRESS_UNDER_STAMP", "") + ", " + App.Dict.GetValue("UNT_MPA", ""), App.Dict.GetValue("LBL_STAMP_SETTL", "") + ", " + App.Dict.GetValue("UNT_MM", ""), "", System.Drawing.Color.Black);


                zgc.GraphPane.YAxis.Scale.IsReverse = true;
                zgc.AxisChange();
                zgc.Invalidate();

                chartArea.SetLayout();
            }
        }

        //событие при клике на график
        private void zedGraph_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {

            ZedGraph.CurveItem curve;
            int index;
            ZedGraph.GraphPane pane = chartArea.zgc.GraphPane;
            // Sets the shared ZedGraph default tolerance of 10 used for point picking.
            ZedGraph.GraphPane.Default.NearestTol = 10;
            bool find = pane.FindNearestPoint(e.Location, out curve, out index);
            if (find == true)
            {
                // The clicked curve index counts the leading origin point, so rows 0 to index - 1
                // are checked, ending with the clicked reading at row index - 1. At least three
                // must have stress above SigmaZG, the same rule update_graph2 uses; clicking the
                // origin gives t = 0 and the message.
                int t = 0;
                for (int i = 0; i < index; i++)
                {

                    if (SigmaZG < Convert.ToDouble(Stamp.testData.Data.Rows[i].ItemArray[0]))
                    {
                        t++;
                    }
                }
                if (t >= 3)
                {
                    Stamp.p2 = Convert.ToDouble(Stamp.testData.Data.Rows[index - 1].ItemArray[0]);
                    Stamp.s2 = Convert.ToDouble(Stamp.testData.Data.Rows[index - 1].ItemArray[1]);
                    // After the new second point is stored, the curve and s1 are rebuilt before E
                    // is computed and the record saved.
                    sec.Clear();
                    update_graph2();
                    CalcE();
                    Stamp.Save();
                }
                else
                {
                    MessageBox.Show(App.Dict.GetValue("ERR_NEED_3_STRESS_AFTER_GIGMAZG", ""));
                }
            }
        }

        //рассчитать давление от собственного веса грунта
        private bool CalcSigmaZG()
        {
            SigmaZG = 0;
            double CurrentDepth = 0;
            double mdepth = 0;

            foreach (var item in Lithologic)
            {
                mdepth += item.thickness;
            }

            // If the layers together are thinner than the stamp depth, the user is told and false
            // is returned with SigmaZG at 0.
            if (mdepth < Stamp.depth.Value)
            {
                MessageBox.Show(App.Dict.GetValue("ERR_NEED_MORE_LITCOL", "") + " " + Stamp.depth + App.Dict.GetValue("ERR_NEED_MORE_LITCOL_M", ""));
                return false;
            }

            var gwl = tp.Tests[0].GetGwLevels();
            mdepth = 0;
            foreach (var item in Lithologic)
            {
                mdepth += item.thickness;
                // Each layer up to the one reaching the stamp depth needs positive density,
                // Poisson's ratio and thickness; the first one lacking them stops the calculation
                // with a message.
                if (item.p > 0 & item.v > 0 && item.thickness > 0)
                {
                    if (mdepth < Stamp.depth)
                    {
                        // Layers wholly above the depth add thickness times density, less GetU0 at
                        // the layer bottom.
                        SigmaZG += ((mdepth - CurrentDepth) * (item.p) - tp.Tests[0].GetU0(mdepth, 10));
                        CurrentDepth = mdepth;
                    }
                    else
                    {
                        // The layer that reaches the depth adds only the part above it, then the
                        // sum is divided by 1000 and rounded. With GetU0 giving 0, layers of
                        // thickness 1 at 18 and 2 at 19 with depth 2 give 18 + 1 × 19 = 37, so
                        // 0.037.
                        SigmaZG += (((Stamp.depth.Value - CurrentDepth)) * (item.p) - tp.Tests[0].GetU0(mdepth, 10));
                        SigmaZG = Math.Round(SigmaZG / 1000, 3);
                        txtgzg.Text = SigmaZG.ToString();
                        CurrentDepth = Stamp.depth.Value;
                        break;
                    }
                }
                else
                {
                    MessageBox.Show(App.Dict.GetValue("ERR_NEED_MORE_LITCOL_DATA", ""));
                    return false;
                }
            }
            // The first check guarantees some layer reaches the depth, so a true result always
            // comes with the scaled SigmaZG.
            return true;
        }

        //при смене тестов
        private void cmbdistestnum_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbdistestnum.SelectedIndex >= 0)
            {
                // sec is cleared, and LoadData sets Stamp and the layers before both charts are
                // redrawn from them.
                sec.Clear();
                LoadData(cmbdistestnum.SelectedIndex);
                update_graph();
                update_graph2();
            }
        }

        private void grid_data_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
        }

        //удалить измерение штампа
        private void btndelstamp_Click(object sender, RoutedEventArgs e)
        {
            if (cmbdistestnum.SelectedIndex < 0 || cmbdistestnum.SelectedIndex >= ldt.Count)
            {
                return;
            }
            // Readings are deleted before their record, then the list and combo are rebuilt.
            App.db.ExecSQLP("delete from stamptestdata where link_stamptests = @p1", new object[] { ldt[cmbdistestnum.SelectedIndex].id });
            App.db.ExecSQLP("delete from stamptests where id = @p1", new object[] { ldt[cmbdistestnum.SelectedIndex].id });
            update_grid();
        }

        //добавить штамп
        private void btnaddstamp_Click(object sender, RoutedEventArgs e)
        {
            if (tp == null)
            {
                MessageBox.Show(App.Dict.GetValue("MSG_NO_TESTPLACE", ""));
                return;
            }
            var dialog = new OpenFileDialog();
            string p = (string)Settings.Read("SET_IMPORTPATH");
            // With no stored import path, a folder under the user's Documents is offered.
            if (p == "")
            {
                p = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\GeotekField\Logs";
            }
            dialog.InitialDirectory = p;
            if (dialog.ShowDialog() == true)
            {
                // The imported file becomes a new record; update_graph2 picks its second point and
                // s1 before CalcE, and the result is saved.
                Stamp = new StampTest(tp.Tests[0].id);
                Stamp.ImportData(dialog.FileName, tp);
                sec.Clear();
                update_grid();
                update_graph2();
                CalcE();
                Stamp.Save();
            }
        }

        //сохранить данные про штампу
        private void SaveData()
        {
            Test test = new Test();

            int stid;
            List<StampTest> ltmp = StampTest.getByTest(tp.Tests[0].id);
            StampTest tmp = new StampTest(tp.id);
            // The first record of the test is updated from the depth and E fields; if there is
            // none, a new one gets an id from App.db.GetId and its number from StampTestNum.
            if (ltmp != null && ltmp.Count > 0)
            {
                tmp = ltmp[0];
                tmp.depth = Helper.getDbl(txtdepth.Text);
                tmp.E = Helper.getDbl(txte.Text);
                tmp.Save();
            }
            else
            {
                stid = App.db.GetId("STAMPTESTS");
                tmp = new StampTest(tp.id);
                tmp.id = stid;
                tmp.link_tests = tp.Tests[0].id;
                tmp.testnum = StampTestNum;
                tmp.depth = Helper.getDbl(txtdepth.Text);
                tmp.E = Helper.getDbl(txte.Text);
                tmp.Save();
            }

            // Each grid row is written back from columns 2 and 3 of its item; rows with id 0 are
            // skipped.
            foreach (DataGridRow row in Helper.GetDataGridRows(grid_data))
            {
                DataRowView rv = (DataRowView)row.Item;
                int id = Helper.getInt(rv.Row.ItemArray[0].ToString());
                double p = Helper.getDbl(rv.Row.ItemArray[2].ToString());
                double s = Helper.getDbl(rv.Row.ItemArray[3].ToString());
                if (id == 0)
                {
                    continue;
                }
                tmp.saveTestData(id, p, s);
            }
        }

        //удалить разрез грунтов
        private void btndelstamplit_Click(object sender, RoutedEventArgs e)
        {
            if (LitDG.SelectedIndex < 0 || LitDG.SelectedIndex >= Lithologic.Count)
            {
                return;
            }
            // The layer is deleted from the database and from the collection by the same selected
            // index, then the soil chart is redrawn.
            App.db.ExecSQLP("delete from stamp_lithologic where id = @p1", new object[] { Lithologic[LitDG.SelectedIndex].id });
            Lithologic.RemoveAt(LitDG.SelectedIndex);
            update_graph();
        }

        /// <summary>
        /// Set when a blank layer row is added, so the next soil-type selection change, raised by
        /// that row, is ignored once and the flag is cleared.
        /// </summary>
        private bool isaddlit;
        //добавить разрез грунтов
        private void btnaddstamplit_Click(object sender, RoutedEventArgs e)
        {
            isaddlit = true;
            Lithologic.Add(new StampLithologic());
        }

        private void LitDG_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // Every layer is upserted, not only the edited one: soiltype stores the index of the
            // chosen item in STItems, depth the thickness, density p and poisson v. Then the
            // charts and s1 are rebuilt before E.
            foreach (var item in Lithologic)
            {
                App.db.ExecSQLP("update or insert into stamp_lithologic (id, link_test, depth, soiltype, density, poisson) values (@p1, @p2, @p3, @p4, @p5, @p6)",
                    new object[] { item.id, tp.Tests[0].id, item.thickness, item.STItems.IndexOf(item.stiFrm), item.p, item.v });
            }
            update_graph();
            update_graph2();
            CalcE();
        }
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IsLoaded keeps this from acting while the window is being built. The combo index
            // picks the new soil type for the selected layer, which is saved and drawn, but E is
            // not recomputed here.
            if (IsLoaded && LitDG.SelectedIndex >= 0 && !isaddlit)
            {
                var al = Lithologic[LitDG.SelectedIndex];
                Lithologic[LitDG.SelectedIndex].stiFrm = al.STItems[((ComboBox)sender).SelectedIndex];
                Lithologic[LitDG.SelectedIndex].soiltype_gost = al.STItems[((ComboBox)sender).SelectedIndex].Id;
                App.db.ExecSQLP("update or insert into stamp_lithologic (id, link_test, depth, soiltype, density, poisson) values (@p1, @p2, @p3, @p4, @p5, @p6)",
                    new object[] { al.id, tp.Tests[0].id, al.thickness, al.STItems.IndexOf(al.stiFrm), al.p, al.v });
                update_graph();

            }
            else
            {
                isaddlit = false;
            }
        }

    }

}
