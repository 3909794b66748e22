/*
 * Imports load-test readings from a text or Excel file into a StampTest. The raw file is shown,
 * and the user maps two file columns, labelled through the dictionary keys for stress under the
 * stamp and stamp settlement, with their units. The parsed rows are previewed in a grid, where a
 * range can be cut, and the grid is then written to the test. The column map lives in eqfs; its
 * two detail entries, ids 63 and 64, pair with the combo box and text box of the same Tag in
 * units. ShowUnits copies eqfs into those controls and SetupUnits copies them back. Refresh parses
 * the file into dt and st.FinalData, and Import sends the edited grid, minus its checkbox column,
 * to st.insertTestData.
 */
using DBUtil;
using dorvatra.common;
using dorvatra.models;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Excel = Microsoft.Office.Interop.Excel;

namespace dorvatra.forms
{
    public partial class ImportStampData_Form : Window
    {
        /// <summary>
        /// Maps each unit combo box to the column-number text box of the same row; both carry the
        /// same Tag, 63 or 64, which is the id of the EqFileStructDetl they edit.
        /// </summary>
        private Dictionary<ComboBox, TextBox> units;
        private TestPlace tp { get; set; }
        private Test t { get; set; }
        private Equipment eq { get; set; }
        private string fn { get; set; }
        /// <summary>
        /// Parsing settings (header line count, delimiter, row filter, averaging step and interval,
        /// column map) read by ShowUnits and Refresh and written by SetupUnits; InitUnits rebuilds
        /// it with defaults each time the form is constructed.
        /// </summary>
        private EqFileStruct eqfs { get; set; }
        /// <summary>
        /// Rows parsed by Refresh, or rebuilt from the grid by ZGDel_Click; column 0 is the bool
        /// selection column named "*", and columns 1 and 2 hold the mapped values.
        /// </summary>
        private DataTable dt { get; set; }
        private StampTest st { get; set; }
        private ChartArea chartArea;
        public double Depth { get; set; }
        /// <summary>
        /// Each string setter parses with getDbl and stores the absolute value, so assigning "-2.5"
        /// to SDepth sets Depth to 2.5.
        /// </summary>
        public string SDepth { set { Depth = Math.Abs(DBUtil.Helper.getDbl(value)); } }
        public double SigmaZG { get; set; }
        public string SSigmaZG { set { SigmaZG = Math.Abs(DBUtil.Helper.getDbl(value)); } }
        public double Density { get; set; }
        public string SDensity { set { Density = Math.Abs(DBUtil.Helper.getDbl(value)); } }
        public double Poisson { get; set; }
        public string SPoisson { set { Poisson = Math.Abs(DBUtil.Helper.getDbl(value)); } }

        /// <summary>
        /// Builds only the window; the file, test and column setup come from the three-argument
        /// constructor.
        /// </summary>
        public ImportStampData_Form()
        {
            InitializeComponent();
        }

        public ImportStampData_Form(string pfn, TestPlace ptp, StampTest pst)
        {
            fn = pfn;
            tp = ptp;
            st = pst;

            InitializeComponent();

            StaticGrd.Visibility = Visibility.Visible;

            Title = App.Dict.GetValue("MM_IMPORTDATA", "", false).ToString();
            // The Test for the given test place becomes the DataContext, and its link_equipment
            // selects the Equipment record.
            t = App.prj.GetTestByTestplace(tp.id);
            eq = Equipment.Select(t.link_equipment.ToString(), true);
            this.DataContext = t;
            // Order matters: ShowUnits reads both the units dictionary filled by PrepareUnits and
            // eqfs created by InitUnits, so both must run first.
            LoadFile();
            PrepareUnits();
            InitUnits();
            ShowUnits();
        }

        /// <summary>
        /// Row indexes ticked in the "*" column, maintained by ImpDG_CellEditEnding; the list is
        /// created only in Refresh_Click.
        /// </summary>
        private List<int> sec;

        private void ShowUnits()
        {
            HeadLnNum.Text = eqfs.headerlines.ToString();
            Filter.Text = eqfs.filter.ToString();
            U2Step.Text = DBUtil.Helper.DblToSt(eqfs.depthstep, 2);

            // A stored step of zero means averaging is off, so the box is unchecked and 5 is put
            // in the step field for when it is switched on.
            if (U2Step.Text == "0")
            {
                AvgData.IsChecked = false;
                U2Step.Text = "5";
            }
            else
            {
                AvgData.IsChecked = true;
            }

            // Selects the item whose Tag equals the stored delimiter; when none matches, the
            // current selection is left as it is.
            foreach (ComboBoxItem l in Delimiter.Items)
            {
                if (l.Tag.ToString() == eqfs.delimiter)
                {
                    l.IsSelected = true;
                }
            }

            foreach (ComboBoxItem l in AvgIntCb.Items)
            {
                if (l.Tag.ToString() == eqfs.avgint.ToString())
                {
                    l.IsSelected = true;
                }
            }

            EqFileStructDetl detl;
            foreach (var u in units)
            {
                // The control's Tag is parsed as the detail id; a Tag with no detail in eqfs
                // leaves that row's controls untouched.
                detl = eqfs.GetDetl(int.Parse(u.Key.Tag.ToString()));
                if (detl != null)
                {
                    foreach (ComboBoxItem l in u.Key.Items)
                    {
                        if (l.Tag.ToString() == detl.unt)
                        {
                            l.IsSelected = true;
                        }
                    }

                    // Column 0 means the value is not mapped and is shown as an empty box.
                    if (detl.colnum.ToString() != "0")
                    {
                        u.Value.Text = detl.colnum.ToString();
                    }
                    else
                    {
                        u.Value.Text = "";
                    }
                }
            }
        }

        /// <summary>
        /// Reverse of ShowUnits: copies the controls into eqfs. It reads Items[SelectedIndex]
        /// directly, so the delimiter, interval and unit combo boxes each need a selection.
        /// </summary>
        private void SetupUnits()
        {
            eqfs.headerlines = DBUtil.Helper.getInt(HeadLnNum.Text);
            eqfs.filter = Filter.Text;
            eqfs.delimiter = ((ComboBoxItem)Delimiter.Items[Delimiter.SelectedIndex]).Tag.ToString();
            eqfs.avgint = DBUtil.Helper.getInt(((ComboBoxItem)AvgIntCb.Items[AvgIntCb.SelectedIndex]).Tag.ToString());
            // The step is stored only when averaging is ticked; otherwise 0 is stored, which
            // ShowUnits reads back as averaging off.
            if (AvgData.IsChecked == true && AvgData.IsChecked != null)
            {
                eqfs.depthstep = DBUtil.Helper.getDbl(U2Step.Text);
            }
            else
            {
                eqfs.depthstep = 0;
            }

            EqFileStructDetl detl;
            foreach (var u in units)
            {
                detl = eqfs.GetDetl(int.Parse(u.Key.Tag.ToString()));
                if (detl != null)
                {
                    detl.unt = ((ComboBoxItem)u.Key.Items[u.Key.SelectedIndex]).Tag.ToString();
                    // An empty box stores column 0, which Refresh treats as unmapped and skips.
                    if (u.Value.Text != "")
                    {
                        detl.colnum = DBUtil.Helper.getInt(u.Value.Text);
                    }
                    else
                    {
                        detl.colnum = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Default map: detail 63 reads column 6 in MPa and detail 64 reads column 10 in mm, each
        /// captioned with the localized name and unit. The order of AddDetl calls is the order in
        /// which Refresh fills the grid's value columns.
        /// </summary>
        private void InitUnits()
        {
            eqfs = new EqFileStruct(1, "\t", "", "UNT_MPA", 1, 5, 1);

            eqfs.AddDetl(63, "UNT_MPA", 6, App.Dict.GetValue("LBL_STRESS_UNDER_STAMP", "", false).ToString() + ", " + App.Dict.GetValue("UNT_MPA", "", false).ToString(), "UNT_MPA");
            eqfs.AddDetl(64, "UNT_MM", 10, App.Dict.GetValue("LBL_STAMP_SETTL", "", false).ToString() + ", " + App.Dict.GetValue("UNT_MM", "", false).ToString(), "UNT_MM");
        }

        /// <summary>
        /// Rebuilds the two mapping rows from scratch, clearing both the panel and the dictionary
        /// so repeated calls do not add duplicate rows.
        /// </summary>
        private void PrepareUnits()
        {
            untsp.Children.Clear();
            if (units == null)
            {
                units = new Dictionary<ComboBox, TextBox>();
            }
            units.Clear();

            Grid g = new Grid();
            Label l = new Label();
            l.Content = App.Dict.GetValue("LBL_STRESS_UNDER_STAMP", "", false).ToString();
            l.Foreground = Brushes.Blue;
            l.VerticalAlignment = VerticalAlignment.Center;
            l.HorizontalAlignment = HorizontalAlignment.Left;
            g.Children.Add(l);

            ComboBox cbm = new ComboBox();
            // This Tag must equal the detail id added in InitUnits, because ShowUnits and
            // SetupUnits look the detail up by parsing it.
            cbm.Tag = "63";
            cbm.VerticalAlignment = VerticalAlignment.Center;
            cbm.HorizontalAlignment = HorizontalAlignment.Right;
            cbm.Width = 55;
            cbm.Margin = new Thickness(0, 0, 120, 0);

            // Unit choices come from v_units: each unt_mnemolist for the base mnemonic becomes an
            // item showing the localized text, with the raw mnemonic in Tag, which is the value
            // compared with and stored in detl.unt.
            ResultData rs = App.db.OpenSQLP("select unt_mnemolist from v_units where unt_mnemo = @p1", new object[] { "UNT_MPA" }, false);
            ComboBoxItem cbi;
            foreach (DataRow dr in rs.Data.Rows)
            {
                cbi = new ComboBoxItem();
                cbi.Content = App.Dict.GetValue(dr["unt_mnemolist"].ToString(), "", false);
                cbi.Tag = dr["unt_mnemolist"].ToString();
                cbm.Items.Add(cbi);
            }
            // Preselects the third entry; ShowUnits replaces it with the stored unit when a Tag
            // matches.
            cbm.SelectedIndex = 2;
            g.Children.Add(cbm);

            l = new Label();
            l.Content = App.Dict.GetValue("UNT_MPA", "", false).ToString();
            l.VerticalAlignment = VerticalAlignment.Center;
            l.HorizontalAlignment = HorizontalAlignment.Right;
            l.Margin = new Thickness(0, 0, 60, 0);
            g.Children.Add(l);

            TextBox tb = new TextBox();
            tb.Tag = "63";
            tb.VerticalAlignment = VerticalAlignment.Center;
            tb.HorizontalAlignment = HorizontalAlignment.Right;
            tb.Width = 55;
            tb.PreviewTextInput += textBox_PreviewTextInput;
            g.Children.Add(tb);

            units.Add(cbm, tb);
            untsp.Children.Add(g);

            g = new Grid();
            l = new Label();
            l.Content = "Осадка штампа";
            l.Foreground = Brushes.Blue;
            l.VerticalAlignment = VerticalAlignment.Center;
            l.HorizontalAlignment = HorizontalAlignment.Left;
            g.Children.Add(l);

            tb = new TextBox();
            tb.Tag = "64";
            tb.VerticalAlignment = VerticalAlignment.Center;
            tb.HorizontalAlignment = HorizontalAlignment.Right;
            tb.Width = 55;
            tb.PreviewTextInput += textBox_PreviewTextInput;

            cbm = new ComboBox();
            cbm.Tag = "64";
            cbm.VerticalAlignment = VerticalAlignment.Center;
            cbm.HorizontalAlignment = HorizontalAlignment.Right;
            cbm.Width = 55;
            cbm.Margin = new Thickness(0, 0, 120, 0);

            rs = App.db.OpenSQLP("select unt_mnemolist from v_units where unt_mnemo = @p1", new object[] { "UNT_MM" }, false);
            foreach (DataRow dr in rs.Data.Rows)
            {
                cbi = new ComboBoxItem();
                cbi.Content = App.Dict.GetValue(dr["unt_mnemolist"].ToString(), "", false);
                cbi.Tag = dr["unt_mnemolist"].ToString();
                cbm.Items.Add(cbi);
            }
            // The settlement unit defaults to the first entry of its list.
            cbm.SelectedIndex = 0;
            g.Children.Add(cbm);

            l = new Label();
            l.Content = App.Dict.GetValue("UNT_MM", "", false).ToString();
            l.VerticalAlignment = VerticalAlignment.Center;
            l.HorizontalAlignment = HorizontalAlignment.Right;
            l.Margin = new Thickness(0, 0, 60, 0);
            g.Children.Add(l);

            g.Children.Add(tb);
            // The text box is added to the grid after the combo and label, and is registered
            // against its combo here.
            units.Add(cbm, tb);
            untsp.Children.Add(g);
        }

        /// <summary>
        /// Cancels any typed text whose first character is not a digit, so typed column numbers are
        /// whole numbers for getInt in SetupUnits.
        /// </summary>
        private void textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsDigit(e.Text, 0))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shows the file contents in FileContentTB for the user to inspect before choosing
        /// columns.
        /// </summary>
        private void LoadFile()
        {
            // The extension is the last piece after splitting on backslashes and dots:
            // "C:\d\run.v2.xlsx" gives "xlsx". A name without a dot yields the name itself, and an
            // upper-case "XLSX" also falls to the plain-text branch.
            string fext = fn.Split(new string[] { @"\", "." }, StringSplitOptions.RemoveEmptyEntries).Last();

            if (fext == "xlsx" || fext == "xls")
            {
                string line = "";
                Excel.Application exl = new Excel.Application();
                Excel.Workbook workbook = exl.Workbooks.Open(fn);
                Excel.Worksheet worksheet = workbook.Sheets[1];
                // The last used cell bounds the read: rows 1..Row and columns 1..Column of the
                // first sheet, each cell's displayed Text followed by a tab, and each row ended by
                // a newline.
                Excel.Range range = worksheet.Cells.SpecialCells(Excel.XlCellType.xlCellTypeLastCell);
                int cols = range.Column;
                int rows = range.Row;
                for (int ir = 0; ir < range.Row; ir++)
                {
                    for (int ic = 0; ic < range.Column; ic++)
                    {
                        line += (string)(worksheet.Cells[ir + 1, ic + 1] as Excel.Range).Text + "\t";
                    }
                    line += "\n";
                }
                // The workbook is closed without saving and Excel is quit before the text is
                // shown.
                workbook.Close(false);
                exl.Quit();
                GC.Collect();
                FileContentTB.Text = line;
            }
            else
            {
                FileContentTB.Text = File.ReadAllText(fn);
            }

            fnlbl.Content = fn;
        }

        /// <summary>
        /// Parses the file with the current eqfs into a new DataTable and binds it to the grid;
        /// returns false, with a message, when the settings or a data line cannot be used.
        /// </summary>
        private bool Refresh()
        {
            if (eqfs.depthcolnum <= 0)
            {
                MessageBox.Show(App.Dict.GetValue("MSG_BADDEPTHCOL", "", false).ToString());
                return false;
            }

            ImpDG.ItemsSource = null;
            dt = new DataTable();
            // Column 0 is the bool "*" selection column; the two value columns follow in eqfs
            // detail order.
            dt.Columns.Add(new DataColumn("*", typeof(bool))); dt.Columns.Add(App.Dict.GetValue("LBL_STRESS_UNDER_STAMP", "", false).ToString());
            dt.Columns.Add(App.Dict.GetValue("LBL_STAMP_SETTL", "", false).ToString());

            // A one-character setting is used as is; the two-character text backslash-t means tab;
            // anything else falls back to a space.
            char delimiter = ' ';
            if (eqfs.delimiter.Length == 1)
            {
                delimiter = eqfs.delimiter[0];
            }
            else if (eqfs.delimiter == "\\t")
            {
                delimiter = '\t';
            }

            // The filter is "column=value" pairs separated by ';', with 1-based columns: "3=A;5=B"
            // keeps only rows whose third field is "A" and fifth field is "B".
            string[] flts = eqfs.filter.Split(';');
            string flterr = "";
            Dictionary<int, string> flt = new Dictionary<int, string>();
            foreach (var f in flts)
            {
                string[] spclf = f.Split('=');
                // An entry without '=' or with a non-positive column is collected as an error; an
                // empty filter splits into one empty entry, which is not reported.
                if (spclf.Count() > 1 && DBUtil.Helper.getInt(spclf[0]) > 0)
                {
                    // Stored 0-based to index the split fields; a column given twice makes
                    // Dictionary.Add throw.
                    flt.Add(DBUtil.Helper.getInt(spclf[0]) - 1, spclf[1]);
                }
                else if (eqfs.filter != "")
                {
                    flterr += "\n" + f;
                }
            }

            if (flterr != "")
            {
                // Malformed filter entries are listed, and parsing continues without them only if
                // the user answers Yes.
                if (MessageBox.Show(App.Dict.GetValue("MSG_BADFLT", "", false).ToString() + flterr, App.Dict.GetValue("LBL_CONTINUE", "", false).ToString(), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                {
                    return false;
                }
            }

            // n is the 1-based line number, header lines included, used for skipping headers and
            // in error messages.
            int n = 1;
            string[] lines = null; 
            string sline = fn.Split(new string[] { @"\", "." }, StringSplitOptions.RemoveEmptyEntries).Last();
            // For Excel, each row becomes one string of tab-joined cells with a trailing tab, so a
            // tab delimiter is needed to split it, and the last field is empty.
            if (sline == "xlsx" || sline == "xls")
            {
                string line = "";
                Excel.Application exl = new Excel.Application();
                Excel.Workbook workbook = exl.Workbooks.Open(fn);
                Excel.Worksheet worksheet = workbook.Sheets[1];
                Excel.Range range = worksheet.Cells.SpecialCells(Excel.XlCellType.xlCellTypeLastCell);
                int cols = range.Column;
                int rows = range.Row;
                lines = new string[rows];
                for (int ir = 0; ir < range.Row; ir++)
                {
                    for (int ic = 0; ic < range.Column; ic++)
                    {
                        line += (string)(worksheet.Cells[ir + 1, ic + 1] as Excel.Range).Text + "\t";
                    }
                    lines[ir] = line;
                    line = "";
                }
                workbook.Close(false);
                exl.Quit();
                GC.Collect();
            }
            else
            {
                lines = File.ReadAllLines(fn);
            }
            foreach (var ln in lines)
            {

                if (n > eqfs.headerlines)
                {
                    string[] chnks = ln.Split(delimiter);

                    bool rowok = true;
                    // A row is kept when its fields equal the filter values; a filter column past
                    // the row's last field sets the flag back to true.
                    foreach (var f in flt)
                    {
                        if (f.Key < chnks.Count())
                        {
                            if (chnks[f.Key] != f.Value)
                            {
                                rowok = false;
                            }
                        }
                        else
                        {
                            rowok = true;
                        }
                    }

                    if (rowok)
                    {
                        DataRow dr = dt.NewRow();
                        // i is the target grid column: it advances only for mapped details, so an
                        // unmapped first detail lets the second fill column 1.
                        int i = 0;
                        // Rows with fewer fields than depthcolnum are not added and are only
                        // written to the error log.
                        if (eqfs.depthcolnum <= chnks.Count())
                        {
                            foreach (EqFileStructDetl detl in eqfs.detl)
                            {
                                if (detl.colnum > 0)
                                {
                                    i++;
                                    // With the defaults on "a\tb\tc\td\te\t1.5\tf\tg\th\t0.42",
                                    // field 6 gives 1.5 to column 1 and field 10 gives 0.42 to
                                    // column 2, each rounded to 6 decimals.
                                    if (detl.colnum - 1 < chnks.Count() && DBUtil.Helper.isDouble(chnks[detl.colnum - 1]))
                                    {
                                        dr[i] = Math.Round((DBUtil.Helper.getDbl(chnks[detl.colnum - 1]) * 1), 6);
                                    }
                                    else
                                    {
                                        // A missing or non-numeric mapped value aborts the whole
                                        // refresh and reports the line number, column and raw
                                        // line.
                                        MessageBox.Show(App.Dict.GetValue("MSG_IMPERR", "", false).ToString() + n.ToString() + ":" + detl.colnum.ToString() + ", '" + ln + "'");
                                        return false;
                                    }
                                }
                            }
                            dr[0] = false;
                            dt.Rows.Add(dr);
                        }
                        else
                        {
                            DBUtil.SYSTEM_Logging.ErrorLog("Не удалось загрузить cтроку " + ln + " из " + fn);
                        }
                    }
                }

                n++;
            }

            ImpDG.AutoGeneratedColumns += new EventHandler(DBUtil.Helper.grid_AutoGeneratedColumns);
            // st.FinalData holds the preview; Import later replaces it with the grid contents,
            // including cuts made by ZGDel_Click.
            ImpDG.ItemsSource = dt.DefaultView;
            st.FinalData = dt;

            return true;
        }

        /// <summary>
        /// Takes the depth from DepthTB, reads the grid back as a table, drops the selection column
        /// and hands the two value columns with the depth to st.insertTestData; it always returns
        /// true.
        /// </summary>
        private bool Import()
        {
            SDepth = DepthTB.Text;
            st.FinalData = DBUtil.Helper.getDataTableFromGrid(ImpDG);

            st.FinalData.Columns.RemoveAt(0);

            st.depth = Depth;
            st.insertTestData(st.FinalData);
            return true;
        }

        /// <summary>
        /// Subtracts the column-1 value of the last row from column 1 of every row and stores the
        /// result as text; if the last row holds 12.5, a row with 20 becomes "7.5" and the last row
        /// becomes "0".
        /// </summary>
        private void TimeReset()
        {
            object[] testrow = st.FinalData.Rows[st.FinalData.Rows.Count - 1].ItemArray;
            double firsttime = DBUtil.Helper.getDbl(testrow[1].ToString());

            for (int i = 0; i < st.FinalData.Rows.Count; i++)
            {
                testrow = st.FinalData.Rows[i].ItemArray;
                testrow[1] = Convert.ToString(Convert.ToDouble(testrow[1]) - firsttime);
                st.FinalData.Rows[i].ItemArray = testrow;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            // Resets the ticked-row list, copies the controls into eqfs, shows eqfs again so the
            // controls reflect normalized values (such as the default step), and then reparses.
            sec = new List<int>();
            SetupUnits();
            ShowUnits();
            Refresh();
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            SetupUnits();
            // ItemsSource is cleared when Refresh starts parsing and set again only on success, so
            // nothing is imported before a successful preview.
            if (ImpDG.ItemsSource != null)
            {
                SplashScreen splashScreen = new SplashScreen(@"Resources/SplashScreen.png");
                splashScreen.Show(false);
                if (Import())
                {
                    Close();
                }
                splashScreen.Close(TimeSpan.FromMilliseconds(500));
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            App.OpenHelp("#_Toc506739928", 0);
        }

        /// <summary>
        /// Cuts the rows from the first ticked row through the second, inclusive, and shifts column
        /// 1 of every later row down by the gap between the two ticked values.
        /// </summary>
        private void ZGDel_Click(object sender, RoutedEventArgs e)
        {
            dt = DBUtil.Helper.getDataTableFromGrid(ImpDG);
            List<bool> ss = ((object[])DBUtil.Helper.getDataColumnFromGrid(ImpDG, 0)).OfType<bool>().ToList();

            int c = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (ss[i])
                {
                    c++;
                }
            }

            // Exactly two ticked rows are required; any other count shows MSG_ERRDELROW and
            // changes nothing.
            if (c == 2)
            {
                double dt0 = 0;
                bool first = false;
                bool second = false;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Rows before the first tick match no branch and stay unchanged; once the
                    // first tick is seen, unticked rows are deleted. Each i-- keeps ss and the row
                    // index aligned, which relies on Delete removing the row from the collection.
                    if (!Convert.ToBoolean(ss[i]) && first != false)
                    {
                        ss.RemoveAt(i);
                        dt.Rows[i].Delete();
                        i--;
                    }
                    else if (Convert.ToBoolean(ss[i]) && first == false)
                    {
                        // The first ticked value is remembered in dt0, and that row is removed.
                        dt0 = Convert.ToDouble(dt.Rows[i][1].ToString());
                        dt.Rows[i].Delete();
                        ss.RemoveAt(i); i--;
                        first = !first;
                    }
                    else if (Convert.ToBoolean(ss[i]) && first != false)
                    {
                        // The gap is the absolute difference of the two ticked values: ticks at 10
                        // and 14 give 4, so a later row holding 20 becomes "16".
                        dt0 = Math.Abs(dt0 - Convert.ToDouble(dt.Rows[i][1].ToString()));
                        ss.RemoveAt(i);
                        dt.Rows[i].Delete();
                        second = true;
                        first = !first;
                        i--;
                    }
                    else if (second)
                    {
                        // Only rows after the second tick are shifted, because second is set just
                        // when that tick is handled.
                        object[] rd = dt.Rows[i].ItemArray;
                        rd[1] = Convert.ToString(Convert.ToDouble(rd[1]) - dt0);
                        dt.Rows[i].ItemArray = rd;
                    }
                }
                ImpDG.ItemsSource = dt.DefaultView;
            }
            else
            {
                MessageBox.Show(App.Dict.GetValue("MSG_ERRDELROW", "", false).ToString());
            }
        }

        /// <summary>
        /// Selects the grid row matching the chart point nearest the click, assuming point index
        /// and row index line up.
        /// </summary>
        private void zedGraph_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ZedGraph.GraphPane pane = chartArea.zgc.GraphPane;

            ZedGraph.CurveItem curve; int idx;
            // The 10-pixel search tolerance is set on the static default pane settings, not only
            // on this pane.
            ZedGraph.GraphPane.Default.NearestTol = 10;
            bool found = pane.FindNearestPoint(e.Location, out curve, out idx);

            if (found)
            {
                ImpDG.SelectedIndex = idx;
                ImpDG.ScrollIntoView(ImpDG.SelectedItem);
            }
        }

        /// <summary>
        /// Keeps sec in step with the ticks in the "*" column as edits are committed.
        /// </summary>
        private void ImpDG_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Commit)
            {
                var column = e.Column as System.Windows.Controls.DataGridBoundColumn;
                if (column != null)
                {
                    string bindingPath = (column.Binding as System.Windows.Data.Binding).Path.Path;
                    if (bindingPath == "*")
                    {
                        int rownumber = e.Row.GetIndex();
                        CheckBox wc = e.EditingElement as CheckBox;
       
                        if (wc.IsChecked == true)
                        {
                            // Ticking the same row twice adds its index twice, and Remove takes
                            // out only one occurrence.
                            sec.Add(rownumber);
                        }
                        else
                        {
                            sec.Remove(rownumber);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The splash screen covers construction of the help form and is closed at once before the
        /// help form opens modally.
        /// </summary>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            SplashScreen splashScreen = new SplashScreen(@"Resources/SplashScreen.png");
            splashScreen.Show(false);
            info_help_Form ihf = new info_help_Form("ImportStampData_Form", 1);
            splashScreen.Close(TimeSpan.Zero);

            ihf.ShowDialog();
            ihf = null;
        }

    }
}
