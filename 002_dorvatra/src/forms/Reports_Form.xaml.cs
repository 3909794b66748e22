/*
 * Builds a report for one building, shows it in the FastReport preview control rv, and lets the
 * user export it to Excel or PDF or print it. The constructor looks the building up from the
 * report settings, and MakeReport may recompute its characteristics and settlements before
 * preparing a ReportBuilder report behind a splash screen. LoadReport is a second path. It loads a
 * template from embedded resources and fills its captions from App.Dict. It then queries database
 * views for the building, draws charts into image tables through the zgc chart control, and binds
 * every table to a named band. The export and print handlers act on whatever report the preview
 * currently holds.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using DBUtil;
using dorvatra.common;
using dorvatra.models;
using FastReport;
using FastReport.Export.OoXML;
using FastReport.Export.Pdf;
using FastReport.Preview;

namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for Reports_Form.xaml
    /// </summary>
    public partial class Reports_Form : Window
    {
        /// <summary>
        /// Building the report is about, set once in the constructor from App.RepSet.repbldid and
        /// read by both MakeReport and LoadReport.
        /// </summary>
        private Building bld; //отчетный объект
        /// <summary>
        /// Wrapper around the zgc chart control, created in LoadReport and reused for every chart
        /// image, so each image must be cleared and redrawn in turn.
        /// </summary>
        private ChartArea chartArea;

        /// <summary>
        /// bld must be resolved before MakeReport runs, because MakeReport calls methods on it.
        /// </summary>
        public Reports_Form()
        {
            InitializeComponent();
            bld = App.prj.GetBuilding(App.RepSet.repbldid);
            MakeReport();
        }

        /// <summary>
        /// Shows a splash screen, optionally reruns the building calculations, then lets
        /// ReportBuilder produce the report from the current report settings and renders it into
        /// the preview.
        /// </summary>
        private void MakeReport()
        {
            var splashScreen = new SplashScreen("Resources/SplashScreen.png");
            try
            {
                // Passing false keeps the splash screen open until the finally block closes it, so
                // it covers the recalculation and report preparation.
                splashScreen.Show(false);

                if (App.RepSet.recalcchars)
                {
                    // Characteristics are recomputed only when the report settings ask for it, so
                    // they are current before the report reads them.
                    bld.process(false);
                }

                string s;
                if (App.RepSet.recalcsettlements)
                {
                    // The message returned through s is not used here.
                    bld.CalcSettlements(out s);
                }
                
                var rb = new ReportBuilder(App.RepSet);

                // Assigning the preview before Prepare and Show makes the prepared pages appear
                // inside this window's rv control.
                rb.rpt.Preview = rv;
                rb.rpt.Prepare();
                rb.rpt.Show();
            }
            finally
            {
                // Runs even if a calculation or report step throws, fading the splash screen out
                // over 500 ms.
                splashScreen.Close(TimeSpan.FromMilliseconds(500));
            }
        }

        /// <summary>
        /// Sets the text of a named TextObject in the template. The template must contain an object
        /// of that name and type, or the cast or the assignment throws.
        /// </summary>
        private void SetFrTextVal(string name, string val, Report rpt)
        {
            var txt = (TextObject)rpt.FindObject(name);
            txt.Text = val;
        }

        /// <summary>
        /// Same as SetFrTextVal, but for a table cell, with the same requirement on the template.
        /// </summary>
        private void SetFrCellVal(string name, string val, Report rpt)
        {
            var txt = (FastReport.Table.TableCell)rpt.FindObject(name);
            txt.Text = val;
        }

        /// <summary>
        /// Builds the full report by hand in four stages: localized captions, database tables,
        /// chart images, and band bindings. Each data table is registered under the name its band
        /// expects.
        /// </summary>
        private void LoadReport()
        {
            var r = new Report();
            // The template is kept as a byte array in the project resources and read through a
            // memory stream.
            Stream stream = new MemoryStream(Properties.Resources.CorrelationsReport);
            r.Load(stream);
            var txt = (TextObject)r.FindObject("maintxtTitle");
            txt.Text = App.Dict.GetValue("RPT_MAIN_TITLE","").ToString();
            var txt1 = (TextObject)r.FindObject("PerformerText");
            txt1.Text = App.Dict.GetValue("RPT_MAIN_PERF", "") + @" "+App.prj.foremanname;
            var txt2 = (TextObject)r.FindObject("ObjectText");
            txt2.Text = App.Dict.GetValue("RPT_MAIN_OBJ", "") + @" " + App.prj.nm;
            SetFrTextVal("tptext", App.Dict.GetValue("RPT_TPHEAD","").ToString(),r);
            SetFrCellVal("tpnm_header", App.Dict.GetValue("RPT_TPNM", "").ToString(), r);
            SetFrCellVal("tpcoords_header", App.Dict.GetValue("RPT_TPCOORDS", "").ToString(), r);
            SetFrCellVal("tpheight_header", App.Dict.GetValue("RPT_TPHEIGHT", "").ToString(), r);
            SetFrCellVal("tpdepth_header", App.Dict.GetValue("RPT_TPDEPTH", "").ToString(), r);
            SetFrCellVal("tpdate_header", App.Dict.GetValue("RPT_TPDATE", "").ToString(), r);

            // The first rows come from V_REPORTMAIN for this building, sorted by name; they are
            // bound to the maindata band later.
            var res = App.db.OpenSQLP("select nm, coords, height, testdepth, testdate, bld " +
                                      " from V_REPORTMAIN " +
                                      " where bld = @p1 " +
                                      " order by nm", 
                                      new object[] { bld.id },
                                      false, true);

            DataTable dt = null;
            dt = res.Data;

            SetFrTextVal("eqtitle", App.Dict.GetValue("RPT_EQHEAD", "").ToString(),r);

            // There is only one picture object, so when several equipment rows carry an image, the
            // last one read wins.
            var eqImg = (PictureObject)r.FindObject("eqimg");
            res = App.db.OpenSQLP("select img, nm, id from equipment where id in (select t.link_equipment " +
                                  "              from tests t " +
                                  "              join testplaces tp on t.link_testplaces = tp.id " +
                                  "              where tp.link_buildings = @p1)",
                                  new object[] { bld.id },
                                  false, true);
            // After the loop this holds the id of the last equipment row returned. If there are no
            // rows it keeps its initial value, so the parameter query below uses it.
            var eqid = "";
            foreach (DataRow row in res.Data.Rows)
            {
                eqid = row["id"].ToString();
                var eqnm = row["nm"].ToString();
                if (row["img"] != DBNull.Value)
                {
                    Byte[] byteImage = (byte[])row["img"];
                    var ims = new MemoryStream(byteImage);
                    var bmp = new Bitmap(ims);
                    eqImg.Image = bmp;
                    // The width is fixed at 709 and the height is taken from the bitmap's pixel
                    // height, so a tall image makes the picture object taller.
                    eqImg.Width = 709;
                    eqImg.Height = bmp.Height;
                }
            }

            // Returns parameters for the equipment chosen above, taking rows whose language link
            // is the current language or -1.
            res = App.db.OpenSQLP("select param, val " +
                                  " from V_REPORTEQUIP " +
                                  " where link_languages in (@p1, -1) and link_equipment = @p2 ",
                                  new object[] { App.idLng, eqid },
                                  false, true);
            DataTable eqdt = null;
            eqdt = res.Data;

            // Each row of this table holds one rendered chart as bytes. Every test place in the
            // final report adds two rows: a qc and fs chart, then a u2 and Ic chart.
            var graphdt = new DataTable("V_REPORTGRAPH");

            var col = new DataColumn("img");
            col.DataType = Type.GetType("System.Byte[]");
            graphdt.Columns.Add(col);

            // The chart area reuses the window's zgc control, so each image is taken from that
            // control after drawing.
            chartArea = new ChartArea(zgc);
            foreach (TestPlace tp in bld.TestPlaces)
            {
                // Only test places whose infinalrep is "1" get charts. For example, with three
                // test places of which two are marked, four image rows are added.
                if (tp.infinalrep == "1")
                {
                    DataGrid dg = GraphGrid;
                    // Reads interpretation data for this test place's test in the current
                    // language. The rows are loaded into GraphGrid, which the Chart calls then
                    // draw from.
                    res = App.db.OpenSQLP("select depth, qc, fs, u2, ic " +
                                          "from v_baseinterpretation bi " +
                                          "where bi.link_tests = @p1 and bi.link_languages = @p2",
                                          new object[] { App.prj.GetTestByTestplace(tp.id).id, App.idLng },
                                          false, true);
                    Helper.LoadDataGrid(dg, res, new[] { "ID",
                                                         App.Dict.GetValue("LBL_DEPTH","").ToString(),
                                                         App.Dict.GetValue("LBL_QC","").ToString(),
                                                         App.Dict.GetValue("LBL_FS","").ToString(),
                                                         App.Dict.GetValue("LBL_U2","").ToString()
                                                       }, true);

                    // Clearing first keeps curves from the previous test place or the previous
                    // image out of this one.
                    chartArea.Clear();

                    Chart.LoadChart(chartArea, GraphGrid, 1, 0, Chart.getXLabel("qc"), App.Dict.GetValue("LBL_DEPTH","").ToString(),
                                    tp.nm + " " + Chart.getChartTitle("qc"), Settings.ReadC("SET_DE_QC_COLOR"));

                    Chart.LoadChart(chartArea, GraphGrid, 2, 0, Chart.getXLabel("fs"), App.Dict.GetValue("LBL_DEPTH","").ToString(),
                        tp.nm + " " + Chart.getChartTitle("fs"), Settings.ReadC("SET_DE_FS_COLOR"));
                    chartArea.SetLayout();

                    var row1 = graphdt.NewRow();
                    // The image is captured after SetLayout, so it reflects the final arrangement
                    // of the panes.
                    row1["img"] = GeoUtils.ImageToByte(zgc.MasterPane.GetImage());
                    graphdt.Rows.Add(row1);

                    chartArea.Clear();

                    Chart.LoadChart(chartArea, GraphGrid, 3, 0, Chart.getXLabel("u2"), App.Dict.GetValue("LBL_DEPTH","").ToString(),
                        tp.nm + " " + Chart.getChartTitle("u2"), Settings.ReadC("SET_DE_QC_COLOR"));

                    Chart.LoadChartSBTI(chartArea, GraphGrid, 4, 0, Chart.getXLabel("Ic"), App.Dict.GetValue("LBL_DEPTH","").ToString(),
                        tp.nm + " " + Chart.getChartTitle("Ic"), Settings.ReadC("SET_DE_IC_COLOR"), null);


                    chartArea.SetLayout();

                    row1 = graphdt.NewRow();
                    row1["img"] = GeoUtils.ImageToByte(zgc.MasterPane.GetImage());
                    graphdt.Rows.Add(row1);
                }
            }   

            // Second image table, with two rows for each marked test place: an E, phi and c chart,
            // then a stress diagram.
            var graphdt2 = new DataTable("V_REPORTGRAPH2");

            col = new DataColumn("img");
            col.DataType = Type.GetType("System.Byte[]");
            graphdt2.Columns.Add(col);

            // Taken once for the whole building and passed as the last argument of every stress
            // diagram.
            double minhc = bld.GetMaxHc();

            foreach (TestPlace tp in bld.TestPlaces)
            {
                if (tp.infinalrep == "1")
                {
                    DataGrid dg = GraphGrid;
                    // sigmazg is returned negated. depth2 repeats depth only on rows where sigmazg
                    // is present and is null otherwise, so those two columns carry values on the
                    // same rows.
                    res = App.db.OpenSQLP("select rs.depth, rs.e, rs.phi, rs.c, rs.sigmazp, - rs.sigmazg, case when rs.sigmazg is not null then rs.depth else null end depth2 " +
                                          "from v_reportsettl rs " +
                                          "where rs.tp = @p1",
                                          new object[] {tp.id},
                                          false, true);
                    Helper.LoadDataGrid(dg, res, new[] { "ID", 
                                                         App.Dict.GetValue("LBL_DEPTH","").ToString(),
                                                         App.Dict.GetValue("LBL_E","").ToString(),
                                                         App.Dict.GetValue("LBL_PHI","").ToString(),
                                                         App.Dict.GetValue("LBL_C","").ToString(),
                                                         App.Dict.GetValue("LBL_SIGMAZP","").ToString(),
                                                         App.Dict.GetValue("LBL_SIGMAZG","").ToString()
                                                        }, true);

                    chartArea.Clear();

                    Chart.LoadChart(chartArea, GraphGrid, 1, 0, App.Dict.GetValue("UNT_MPA","").ToString(), App.Dict.GetValue("LBL_DEPTH","").ToString(),
                                    tp.nm + " " + App.Dict.GetValue("LBL_E","").ToString(), Settings.ReadC("SET_DE_QC_COLOR"));

                    Chart.LoadChart(chartArea, GraphGrid, 2, 0, App.Dict.GetValue("UNT_GRAD","").ToString(), App.Dict.GetValue("LBL_DEPTH","").ToString(),
                        tp.nm + " " + App.Dict.GetValue("LBL_PHI","").ToString(), Settings.ReadC("SET_DE_FS_COLOR"));

                    Chart.LoadChart(chartArea, GraphGrid, 3, 0, App.Dict.GetValue("UNT_KPA","").ToString(), App.Dict.GetValue("LBL_DEPTH","").ToString(),
                        tp.nm + " " + App.Dict.GetValue("LBL_C","").ToString(), Settings.ReadC("SET_DE_FS_COLOR"));
                    chartArea.SetLayout();

                    var row1 = graphdt2.NewRow();
                    row1["img"] = GeoUtils.ImageToByte(zgc.MasterPane.GetImage());
                    graphdt2.Rows.Add(row1);

                    chartArea.Clear();
                    // The diagram combines the settlement grid with the test's groundwater levels,
                    // the building's embedment and height, and this test place's Hc and Hct
                    // values, drawn in blue and red.
                    Chart.LoadChartDiagram(chartArea, GraphGrid, 5, 4, 6, App.Dict.GetValue("UNT_KPA","").ToString(), App.Dict.GetValue("LBL_DEPTH","").ToString(),
                            tp.nm + App.Dict.GetValue("LBL_TENSDIAG","").ToString(), App.prj.GetTestByTestplace(tp.id).GetGwLevels(), bld.embedment,
                            tp.Hc, tp.Hct, bld.height, new [] {Color.Blue, Color.Red}, new [] {true, true}, minhc);
                    chartArea.SetLayout();

                    row1 = graphdt2.NewRow();
                    row1["img"] = GeoUtils.ImageToByte(zgc.MasterPane.GetImage());
                    graphdt2.Rows.Add(row1);  
                }
            }

            // Building attributes for the object section, filtered by building id and current
            // language.
            res = App.db.OpenSQLP("select nm, length, width, height, embedment, avgload, btype, ftype " +
                                  " from V_REPORTOBJECT " +
                                  " where id = @p1 and lng = @p2 " +
                                  " order by nm",
                                  new object[] { bld.id, App.idLng },
                                  false, true);
            DataTable blddt = null;
            blddt = res.Data;

            SetFrTextVal("bldnm", App.Dict.GetValue("RPT_BLDNM", "").ToString(),r);
            SetFrTextVal("bldlength", App.Dict.GetValue("RPT_BLDLENGTH", "").ToString(), r);
            SetFrTextVal("bldwidth", App.Dict.GetValue("RPT_BLDWIDTH", "").ToString(), r);
            SetFrTextVal("bldheight", App.Dict.GetValue("RPT_BLDHEIGHT", "").ToString(), r);
            SetFrTextVal("bldembedment", App.Dict.GetValue("RPT_BLDEMB", "").ToString(), r);
            SetFrTextVal("bldavgload", App.Dict.GetValue("RPT_BLDAVGLOAD", "").ToString(), r);
            SetFrTextVal("bldbtype", App.Dict.GetValue("RPT_BLDBTYPE", "").ToString(), r);
            SetFrTextVal("bldftype", App.Dict.GetValue("RPT_BLDFTYPE", "").ToString(), r);

            // All columns of V_REPORTFINAL are taken, sorted by n. The template's finaldata band
            // supplies the layout.
            res = App.db.OpenSQLP("select *" +
                                  " from V_REPORTFINAL where bld = @p1 order by n", 
                                  new object[] { bld.id },
                                  false, true);
            DataTable finaldt = null;
            finaldt = res.Data;

            SetFrCellVal("cell_n_header", App.Dict.GetValue("RPT_STLN", "").ToString(), r);
            SetFrCellVal("cell_l_header", App.Dict.GetValue("RPT_STLL", "").ToString(), r);
            SetFrCellVal("cell_t_header", App.Dict.GetValue("RPT_STLT", "").ToString(), r);
            SetFrCellVal("cell_s_header", App.Dict.GetValue("RPT_STLS", "").ToString(), r);
            SetFrCellVal("cell_sp_header", App.Dict.GetValue("RPT_STLSP", "").ToString(), r);
            SetFrCellVal("cell_sps_header", App.Dict.GetValue("RPT_STLSPS", "").ToString(), r);

            // Characteristic values are rounded to three decimals in the query and sorted by ord,
            // then by depth.
            res = App.db.OpenSQLP("select depth, qc, fs, sigmav, sigmav2, method, round(val,3) val, chartype, unit, soiltype, ord, tp_nm " +
                                  " from V_REPORTCHARS " +
                                  " where link_languages = @p1 and bld = @p2 " +
                                  " order by ord, depth", 
                                  new object[] { App.idLng, bld.id},
                                  false, true);
            DataTable dt1 = null;
            dt1 = res.Data;

            var txt3 = (TextObject)r.FindObject("charstxtTitle");
            txt3.Text = App.Dict.GetValue("LBL_CORRELATIONS_REPORT","").ToString();
            var cellDepth = (FastReport.Table.TableCell)r.FindObject("cell_depth_header");
            cellDepth.Text = App.Dict.GetValue("LBL_DEPTH","").ToString();
            var cellqC = (FastReport.Table.TableCell)r.FindObject("cell_qc_header");
            cellqC.Text = App.Dict.GetValue("LBL_CHR_QC","").ToString();
            var cellfs = (FastReport.Table.TableCell)r.FindObject("cell_fs_header");
            cellfs.Text = App.Dict.GetValue("LBL_CHR_FS","").ToString();
            var cellsigmav = (FastReport.Table.TableCell)r.FindObject("cell_sigmav_header");
            cellsigmav.Text = App.Dict.GetValue("LBL_CHR_SIGMAV","").ToString() + @", " + App.Dict.GetValue("UNT_KPA","").ToString();
            var cellsigmav2 = (FastReport.Table.TableCell)r.FindObject("cell_sigmav2_header");
            cellsigmav2.Text = App.Dict.GetValue("LBL_CHR_SIGMAV2","").ToString() + @", " + App.Dict.GetValue("UNT_KPA","").ToString();
            var cellmethod = (FastReport.Table.TableCell)r.FindObject("cell_method_header");
            cellmethod.Text = App.Dict.GetValue("LBL_METHOD", "").ToString();
            // Data is bound only when the characteristics query returned a table. Otherwise the
            // template is cleared, and the empty report is still prepared and shown.
            if (dt1 != null)
            {
                // Each table is registered, its data source is enabled, and it is bound to a named
                // DataBand, so the band repeats once per row when Prepare runs.
                r.RegisterData(dt, "V_REPORTMAIN");
                r.GetDataSource("V_REPORTMAIN").Enabled = true;
                var band = (DataBand)r.FindObject("maindata");
                band.DataSource = r.GetDataSource("V_REPORTMAIN");

                r.RegisterData(eqdt, "V_REPORTEQUIP");
                r.GetDataSource("V_REPORTEQUIP").Enabled = true;
                var band1 = (DataBand)r.FindObject("eqdata");
                band1.DataSource = r.GetDataSource("V_REPORTEQUIP");

                r.RegisterData(graphdt, "V_REPORTGRAPH");
                r.GetDataSource("V_REPORTGRAPH").Enabled = true;
                var band2 = (DataBand)r.FindObject("graphdata");
                band2.DataSource = r.GetDataSource("V_REPORTGRAPH");

                r.RegisterData(graphdt2, "V_REPORTGRAPH2");
                r.GetDataSource("V_REPORTGRAPH2").Enabled = true;
                var band6 = (DataBand)r.FindObject("graphdata2");
                band6.DataSource = r.GetDataSource("V_REPORTGRAPH2");

                // The characteristics table is registered under the name V_BASECHARS rather than
                // the name of the view it came from. The band is bound through that name.
                r.RegisterData(dt1, "V_BASECHARS");
                r.GetDataSource("V_BASECHARS").Enabled = true;
                var band3 = (DataBand)r.FindObject("data");
                band3.DataSource = r.GetDataSource("V_BASECHARS");

                r.RegisterData(blddt, "V_REPORTOBJECT");
                r.GetDataSource("V_REPORTOBJECT").Enabled = true;
                var band4 = (DataBand)r.FindObject("blddataband");
                band4.DataSource = r.GetDataSource("V_REPORTOBJECT");

                r.RegisterData(finaldt, "V_REPORTFINAL");
                r.GetDataSource("V_REPORTFINAL").Enabled = true;
                var band5 = (DataBand)r.FindObject("finaldata");
                band5.DataSource = r.GetDataSource("V_REPORTFINAL");
            }
            else
            {
                r.Clear();
            }
            // Prepare builds the pages from the bound data, and Show renders them in this window's
            // preview.
            r.Preview = rv;
            r.Prepare();
            r.Show();
        }

        /// <summary>
        /// Exports the report currently in the preview to an .xlsx file chosen by the user.
        /// </summary>
        private void BTN_XLS_Click(object sender, RoutedEventArgs e)
        {
            var bm = new Excel2007Export();
            // A fallback folder under the user's Personal folder, used only when no report path is
            // saved in the settings.
            var path = Environment.GetFolderPath (Environment.SpecialFolder.Personal) + "\\JalrovanField\\Reports";

            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "Excel files (*.xlsx)|*.xlsx"
            };

            var rpath = (string) Settings.Read("SET_REPORTPATH");
            // A saved SET_REPORTPATH takes precedence over the fallback as the dialog's starting
            // folder.
            if (rpath == "")
            {
                dlg.InitialDirectory = path;
            }
            else
            {
                dlg.InitialDirectory = rpath;
            }

            var result = dlg.ShowDialog();

            // Process save file dialog box results 
            if (result != true) return;
            // The export reads from the preview's report, so it writes what is shown, whichever
            // path prepared it.
            rv.Report.Export(bm, dlg.FileName);
        }

        /// <summary>
        /// Exports the report currently in the preview to a PDF file. The folder and cancel
        /// handling are the same as in the Excel export.
        /// </summary>
        private void BTN_PDF_Click(object sender, RoutedEventArgs e)
        {
            var pdfe = new PDFExport();
            var path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\JalrovanField\\Reports";

            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "PDF files (*.pdf)|*.pdf"
            };

            var rpath = (string)Settings.Read("SET_REPORTPATH");
            if (rpath == "")
            {
                dlg.InitialDirectory = path;
            }
            else
            {
                dlg.InitialDirectory = rpath;
            }

            var result = dlg.ShowDialog();

            // Process save file dialog box results 
            if (result != true) return;
            // The file is written only after the dialog returns true; cancelling leaves no file.
            rv.Report.Export(pdfe, dlg.FileName);
        }

        /// <summary>
        /// Sends the report currently held by the preview control to printing.
        /// </summary>
        private void BTN_PRN_Click(object sender, RoutedEventArgs e)
        {
            rv.Report.Print();
        }
    }
}
