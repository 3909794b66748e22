/*
 * Shows the IGE records held in the view model's IgeListFrm in a grid, lets the user add, delete,
 * save, import and export them, and builds the grid's columns from the default rows of
 * IGE_CHARTYPES. updateDG pairs a header grid that shows names with a data grid of template
 * columns. Those columns bind by index into each record's IgeCharList, and each branch adds one
 * column to each grid with the same width, so the two stay aligned by position. Import reads a
 * tab-separated text file or the first sheet of an Excel workbook and replaces the list. It then
 * opens the settings dialog and rebuilds the columns. Every handler casts DataContext to
 * IGE_ViewModel, so that view model must be set before the window loads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using dorvatra.models;

using Microsoft.Win32;
using DBUtil;
using System.Windows.Threading;

namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for IGE_Form.xaml
    /// </summary>
    public partial class IGE_Form : Window
    {
        public IGE_Form()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The grid shows the view model's list itself. The columns are built after that because
        /// their binding indexes depend on the first record's characteristic order.
        /// </summary>
        private void IGE_Form_Loaded(object sender, RoutedEventArgs e)
        {
            IGEsDG.ItemsSource = (DataContext as IGE_ViewModel).IgeListFrm;
            this.updateDG();
        }
        private void BTN_IMP_Click(object sender, RoutedEventArgs e)
        {
            var op = new Microsoft.Win32.OpenFileDialog();
            // An empty import-path setting falls back to a fixed folder under the user's Documents
            // folder.
            var fp = (string)dorvatra.models.Settings.Read("SET_IMPORTPATH");
            if(fp == "")
            {
                fp = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\GeotekField\Logs";
            }
            op.InitialDirectory = fp;
            if (op.ShowDialog() == true)
            {
                // The splash is shown without auto-close so it covers the import and the settings
                // dialog. It closes with a 500 ms fade only after the columns are rebuilt.
                SplashScreen splash = new SplashScreen("Resources/SplashScreen.png");
                splash.Show(false);
                // ImportData clears and refills IgeListFrm and reports its own errors in a message
                // box, so the steps below still run after a failed import.
                this.ImportData(op.FileName);
                (DataContext as IGE_ViewModel).UpdateCharsCheck();
                // The settings dialog shares this window's view model, so updateDG sees any
                // changes made there once it closes.
                var cnl = new IGESettings_Form { DataContext = DataContext };
                cnl.ShowDialog();
                this.updateDG();
                splash.Close(TimeSpan.FromMilliseconds(500));
            }
        }
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            SplashScreen splash = new SplashScreen("Resources/SplashScreen.png");
            splash.Show(false);
            info_help_Form cn = new info_help_Form("IGE_Form",1);
            // The splash only covers building the help form and is closed at once, before the
            // modal dialog opens.
            splash.Close(TimeSpan.Zero);
            cn.ShowDialog();
            cn = null;
        }
        private void ADD_IGE_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as IGE_ViewModel).AddEmptyRow();
            this.updateDG();
        }
        private void BTN_SAVE_IGE_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as IGE_ViewModel).SaveIgeTable();
        }
        private void DEL_IGE_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected. Otherwise the grid index goes straight
            // to DeleteIGE as a list index, and the columns are not rebuilt.
            if(this.IGEsDG.SelectedIndex != -1)
            {
                int i = (int)this.IGEsDG.SelectedIndex;
                (DataContext as IGE_ViewModel).DeleteIGE(i);
            }
        }
        private void BTN_SETTINGS_Click(object sender, RoutedEventArgs e)
        {
            var cnl = new IGESettings_Form { DataContext = DataContext };
            cnl.ShowDialog();
            this.updateDG();
        }
        /// <summary>
        /// Returns the position in the first record's IgeCharList of the first characteristic whose
        /// Col_num equals num. For a list "0","1","16", FindChar("16") gives 2 and FindChar("5")
        /// gives -1. With an empty list it returns the number itself ("16" gives 16), and a
        /// non-numeric string makes Convert.ToInt32 throw.
        /// </summary>
        private int FindChar(string num)
        {
            var r = -1;
            if((DataContext as IGE_ViewModel).IgeListFrm.Count>0)
            { 
                int i = 0;
                foreach (var c in (DataContext as IGE_ViewModel).IgeListFrm[0].IgeCharList)
                {
                    if(c.Col_num == num)
                    {
                        r = i;
                        break;
                    }
                    i++;
                }
            }
            else
            {
                r = Convert.ToInt32(num);
            }
            return r;
        }
        /// <summary>
        /// Rebuilds both grids' columns, one per default characteristic type. It picks the cell
        /// layout and width by num and binds each cell to IgeCharList[n_col]. Finally it reports
        /// characteristics of the first record that have no column.
        /// </summary>
        private void updateDG()
        {
            error_msg.Content = @"";
            // The result order sets column order. The num 0 column is deferred to the end and
            // takes its header from row 0 of this result.
            var dt = App.db.OpenSQLP("select * from IGE_CHARTYPES where isdefault=1 order by num");
            // Both grids are cleared together, so their columns stay paired by position.
            this.IGEsDG.Columns.Clear();
            this.IGEsDGHeader.Columns.Clear();
            
            DataGridColumn column;
            DataGridTemplateColumn dtc;
            // ff marks that the num 0 row was seen, so its column is added after the loop. ss
            // marks that the num 5 row has been seen, which gates the columns for nums 5 to 15.
            var ff = false;
            var n_col = 0;
            var ss = false;
            List<string> nopos = new List<string> { };
            foreach (DataRow row in dt.Data.Rows)
            {
                if(row["isdefault"].ToString() == "1")
                {
                    // n_col becomes the index inside the binding path. If the first record has no
                    // characteristic with this num, the num itself is used as the index.
                    n_col = this.FindChar(row["num"].ToString());
                    if(n_col == -1)
                    {
                        nopos.Add(row["num"].ToString());
                        n_col = Convert.ToInt32( row["num"].ToString() );
                    }
                }
                // The num 0 row is skipped here, and its column is appended after the loop.
                if(row["isdefault"].ToString() == "1" && row["num"].ToString() == "0" )
                {
                    ff = true;
                    continue;
                }
                if (row["isdefault"].ToString() == "1" && row["num"].ToString() == "5")
                {
                    ss = true;
                }
                if(row["isdefault"].ToString() == "1" )
                {
                   //textboxes
                        column = new DataGridTextColumn();
                        dtc = new DataGridTemplateColumn();

                    // Nums 5 to 15 carry one value with the unit in the header. They are added
                    // only when ss is already set, that is, when the num 5 row came earlier in the
                    // result. Otherwise neither grid gets a column for the row.
                    if (row["num"].ToString() == "6" || row["num"].ToString() == "7" || row["num"].ToString() == "8" || row["num"].ToString() == "9" || row["num"].ToString() == "10" || row["num"].ToString() == "11" || row["num"].ToString() == "12" || row["num"].ToString() == "13" || row["num"].ToString() == "14" || row["num"].ToString() == "15" || row["num"].ToString() == "5")
                    {
                        if (ss)
                        {
                            // The header is the name, a comma and the unit text that App.Dict
                            // returns for the UNITNAME key, with an empty default. Name "W" and
                            // unit "%" give "W, %".
                            column.Header = row["name"].ToString()+", "+ ((string)App.Dict.GetValue(row["UNITNAME"].ToString(),@"")).ToString()  ;
                            column.Width = 80;
                            IGEsDGHeader.Columns.Add(column);
                            // The data grid's header holds the num, while the readable name goes
                            // to the header grid above it.
                            dtc.Header = row["num"].ToString();
                            dtc.Width = 80;
                            // The cell template is parsed from XAML at run time because the index
                            // is only known now. With n_col 3 the path is IgeCharList[3].X,
                            // written back as each key is typed.
                            MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                                                                 xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""                                                                             
                                                                 xmlns:c=""clr-namespace:MyApp.Converters;assembly=MyApp"">
                <TextBox Text = ""{Binding IgeCharList[" + n_col.ToString() + @"].X, Mode=TwoWay, UpdateSourceTrigger=PropertyChanged}"" VerticalContentAlignment=""Center"" TextAlignment=""Center""></TextBox>
      </DataTemplate>"));
                            DataTemplate dt2 = (DataTemplate)XamlReader.Load(stream);
                            dtc.CellTemplate = dt2;
                            IGEsDG.Columns.Add(dtc);
                        }
                    }
                    else if (row["num"].ToString() == "1" || row["num"].ToString() == "4")
                    {
                        // Nums 1 and 4 show the plain name without a unit.
                        column.Header = row["name"].ToString();
                        column.Width = 80;
                        IGEsDGHeader.Columns.Add(column);
                        dtc.Header = row["num"].ToString();
                        dtc.Width = 80;
                        MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                                                                 xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""                                                                             
                                                                 xmlns:c=""clr-namespace:MyApp.Converters;assembly=MyApp"">
                <TextBox Text = ""{Binding IgeCharList[" + n_col.ToString() + @"].X, Mode=TwoWay, UpdateSourceTrigger=PropertyChanged}"" VerticalContentAlignment=""Center"" TextAlignment=""Center""></TextBox>
      </DataTemplate>"));
                        DataTemplate dt2 = (DataTemplate)XamlReader.Load(stream);
                        dtc.CellTemplate=dt2;
                        IGEsDG.Columns.Add(dtc);
                    }
                    else if (row["num"].ToString() == "16")
                    {
                        //three textboxes
                        column.Header = row["name"].ToString();
                        column.Width = 80;
                        IGEsDGHeader.Columns.Add(column);
                        dtc.Header = row["num"].ToString();
                        dtc.Width = 80;
                        MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                                                                 xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""                                                                             
                                                                 xmlns:c=""clr-namespace:MyApp.Converters;assembly=MyApp"">
            <StackPanel Orientation=""Vertical"" Margin=""0"">
                <TextBox Text = ""{Binding IgeCharList[" + n_col.ToString() + @"].XH}"" VerticalContentAlignment=""Center"" TextAlignment=""Center"" IsReadOnly=""True""></TextBox>
                <Border BorderBrush = ""Black"" BorderThickness = ""0 0 0 1""/>
                <TextBox Text = ""{Binding IgeCharList[" + n_col.ToString() + @"].XI}"" VerticalContentAlignment=""Center"" TextAlignment=""Center"" IsReadOnly=""True""></TextBox>
                <Border BorderBrush = ""Black"" BorderThickness = ""0 0 0 1""/>
                <TextBox Text = ""{Binding IgeCharList[" + n_col.ToString() + @"].XII}"" VerticalContentAlignment=""Center"" TextAlignment=""Center"" IsReadOnly=""True""></TextBox >
            </StackPanel>
      </DataTemplate>"));
                        DataTemplate dt2 = (DataTemplate)XamlReader.Load(stream);
                        dtc.CellTemplate = dt2;
                        IGEsDG.Columns.Add(dtc);
                    }
                    else
                    if (row["num"].ToString() == "2")
                    {
                        // Num 2 gets the same single editable box in a 100-wide column.
                        column.Header = row["name"].ToString();
                        column.Width = 100;
                        IGEsDGHeader.Columns.Add(column);
                        dtc.Header = row["num"].ToString();
                        dtc.Width = 100;
                        MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                                                                 xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""                                                                             
                                                                 xmlns:c=""clr-namespace:MyApp.Converters;assembly=MyApp"">
                <TextBox Text = ""{Binding IgeCharList[" + n_col.ToString() + @"].X, Mode=TwoWay, UpdateSourceTrigger=PropertyChanged}"" VerticalContentAlignment=""Center"" TextAlignment=""Center""></TextBox>
      </DataTemplate>"));
                        DataTemplate dt2 = (DataTemplate)XamlReader.Load(stream);
                        dtc.CellTemplate = dt2;
                        IGEsDG.Columns.Add(dtc);
                    }
                    else
                    if (row["num"].ToString() == "3")
                    {
                        // Num 3 gets the same single editable box in a 150-wide column.
                        column.Header = row["name"].ToString();
                        column.Width = 150;
                        IGEsDGHeader.Columns.Add(column);
                        dtc.Header = row["num"].ToString();
                        dtc.Width = 150;
                        MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                                                                 xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""                                                                             
                                                                 xmlns:c=""clr-namespace:MyApp.Converters;assembly=MyApp"">
                <TextBox Text = ""{Binding IgeCharList[" + n_col.ToString() + @"].X, Mode=TwoWay, UpdateSourceTrigger=PropertyChanged}"" VerticalContentAlignment=""Center"" TextAlignment=""Center""></TextBox>
      </DataTemplate>"));
                        DataTemplate dt2 = (DataTemplate)XamlReader.Load(stream);
                        dtc.CellTemplate = dt2;
                        IGEsDG.Columns.Add(dtc);
                    }
                    else
                    {
                        // Any other num, for example above 16, gets a header with the unit and
                        // three editable boxes for XH, XI and XII. These match the three-line
                        // values that import stores for column numbers outside 0 to 15.
                        column.Header = row["name"].ToString()+", "+((string)App.Dict.GetValue(row["UNITNAME"].ToString(), @"")).ToString();
                        column.Width = 80;
                        IGEsDGHeader.Columns.Add(column);
                        dtc.Header = row["num"].ToString();
                        dtc.Width = 80;
                        MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                                                                 xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""                                                                             
                                                                 xmlns:c=""clr-namespace:MyApp.Converters;assembly=MyApp"">
            <StackPanel Orientation=""Vertical"" Margin=""0"">
                <TextBox Text = ""{Binding IgeCharList[" + n_col.ToString() + @"].XH, Mode=TwoWay, UpdateSourceTrigger=PropertyChanged}""></TextBox>
                <Border BorderBrush = ""Black"" BorderThickness = ""0 0 0 1""/>
                <TextBox Text = ""{Binding IgeCharList[" + n_col.ToString() + @"].XI, Mode=TwoWay, UpdateSourceTrigger=PropertyChanged}""></TextBox>
                <Border BorderBrush = ""Black"" BorderThickness = ""0 0 0 1""/>
                <TextBox Text = ""{Binding IgeCharList[" + n_col.ToString() + @"].XII, Mode=TwoWay, UpdateSourceTrigger=PropertyChanged}""></TextBox >
            </StackPanel>
      </DataTemplate>"));
                        DataTemplate dt2 = (DataTemplate)XamlReader.Load(stream);
                        dtc.CellTemplate = dt2;
                        IGEsDG.Columns.Add(dtc);
                    }
                }
                
            }
            
            // The num 0 column goes last and is 200 wide. It is added when the first record has a
            // characteristic with Col_num "0", or when the list is empty and FindChar returns 0.
            if (ff)
            {
                n_col = this.FindChar("0");
                if (n_col == -1)
                {
                    nopos.Add("0");
                }
                else
                {
                    column = new DataGridTextColumn();
                    dtc = new DataGridTemplateColumn();

                    // The header comes from result row 0, which is the num 0 row when it sorts
                    // first.
                    column.Header = dt.Data.Rows[0]["name"].ToString();
                    column.Width = 200;
                    IGEsDGHeader.Columns.Add(column);
                    dtc.Header = dt.Data.Rows[0]["num"].ToString();
                    dtc.Width = 200;
                    MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                                                                 xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""                                                                             
                                                                 xmlns:c=""clr-namespace:MyApp.Converters;assembly=MyApp"">
                <TextBox Text = ""{Binding IgeCharList[" + n_col.ToString() + @"].X, Mode=TwoWay, UpdateSourceTrigger=PropertyChanged}"" VerticalContentAlignment=""Center"" TextAlignment=""Center""></TextBox>
      </DataTemplate>"));
                    DataTemplate dt2 = (DataTemplate)XamlReader.Load(stream);
                    dtc.CellTemplate = dt2;
                    IGEsDG.Columns.Add(dtc);
                }
            }
            // Lists characteristics of the first record whose Col_num matches no default type row,
            // since no column shows them. If records carry "0","1","17" and the defaults are 0 and
            // 1, the message lists 17.
            if ((DataContext as IGE_ViewModel).IgeListFrm.Count > 0)
            { 
                List<string> hid_col = new List<string> { };
                foreach (var cc in (DataContext as IGE_ViewModel).IgeListFrm[0].IgeCharList)
                {
                    //check hidden
                    var flag = false;
                    foreach (DataRow row in dt.Data.Rows)
                    {
                        if (row["num"].ToString() == cc.Col_num)
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (!flag)
                    {
                        hid_col.Add(cc.Col_num);
                    }
                    if (hid_col.Count > 0)
                    {
                        // The message says, in Russian, that the summary table has hidden
                        // characteristics, and it is followed by their numbers.
                        var ssq = "В сводной таблице есть скрытые характеристики: ";
                        foreach (var vv in hid_col)
                        {
                            ssq += vv + ", ";
                        }
                        // Trimming removes the trailing ", ", so "17, 20, " shows as "17, 20".
                        error_msg.Content = ssq.TrimEnd(new char[] { ',', ' ' });
                    }
                }
            }
        }
        private void BTN_XLS_Click(object sender, RoutedEventArgs e)
        {
            // Export starts in the report-path folder, and its filter and title texts come from
            // App.Dict.
            System.Windows.Forms.SaveFileDialog fdd = new System.Windows.Forms.SaveFileDialog
            {
                InitialDirectory = (string)dorvatra.models.Settings.Read("SET_REPORTPATH"),
                Filter = (string)App.Dict.GetValue("LBL_EXCELFILTER"),
                Title = (string)App.Dict.GetValue("LBL_EXCELSAVE")
            };
            fdd.ShowDialog();
            (DataContext as IGE_ViewModel).SaveXls(fdd.FileName);
        }
        /// <summary>
        /// Expects rows 0 to 3 to be ignored, row 4 to list column numbers, and each record to
        /// follow as three rows. The first of those three rows must contain an "XH" cell; the first
        /// row without one ends the import.
        /// </summary>
        private void ImportData(string fn)
        {
            try
            {
                string[] c = null;
                // The extension is the last piece after splitting on backslashes and dots,
                // compared case-sensitively, so "C:\logs\a.xlsx" gives "xlsx". Anything else is
                // read as text.
                string ext = fn.Split(new[] { @"\", @"." }, StringSplitOptions.RemoveEmptyEntries).Last();
                if (ext == "xlsx" || ext=="xls")
                {
                    string str = "";
                    Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.Application();
                    Microsoft.Office.Interop.Excel.Workbook workbooks = excelApp.Workbooks.Open(fn);
                    Microsoft.Office.Interop.Excel.Worksheet worksheet = workbooks.Sheets[1];
                    // The last used cell gives the row and column counts. A last cell at row 12,
                    // column 5 yields 12 lines of 5 tab-terminated values.
                    Microsoft.Office.Interop.Excel.Range cells = worksheet.Cells.SpecialCells(Microsoft.Office.Interop.Excel.XlCellType.xlCellTypeLastCell, Type.Missing);
                    int numRow = cells.Row;
                    int numCol = cells.Column;
                    c = new string[numRow];
                    for (int row = 0; row < cells.Row; row++)
                    {
                        for (int col = 0; col < cells.Column; col++)
                        {
                            // Excel cells are 1-based, hence the +1. Text is the displayed text,
                            // so values arrive as formatted in the sheet.
                            str += worksheet.Cells[row + 1, col + 1].Text.ToString();
                            str += "\t";
                        }
                        c[row] = str;
                        str = "";
                    }
                    // The workbook closes without saving and Excel quits. GC.Collect then lets the
                    // runtime release the COM wrappers that still hold the process.
                    workbooks.Close(false);
                    excelApp.Quit();
                    GC.Collect();
                }
                else
                {
                    // Each text line is one row, with cells separated by tabs.
                    c = System.IO.File.ReadAllLines(fn);
                }
                string[] cell = null;
                (DataContext as IGE_ViewModel).IgeListFrm.Clear();
                // The loop starts at the header line. Together with the j+=2 below, each record
                // consumes three lines.
                for (int j = 4; j < c.Length; j+=1)
                {
                    string[] cells = c[j].Split('\t');
                    // The next two lines are read before the end check. If fewer than two lines
                    // follow, indexing throws and the catch ends the import, keeping the records
                    // already added.
                    string[] cells1 = c[j+1].Split('\t');
                    string[] cells2 = c[j+2].Split('\t');
                    // After the header, a line with no "XH" cell ends parsing.
                    if (j>4 && IsEmptyRow(cells)==true)
                    {
                        break;
                    }
                    if (j == 4)
                    {
                        // The header keeps only non-empty cells, including dropping the trailing
                        // empty piece that the Excel rows produce. cell[k] lines up with data
                        // cells[k] only if the header has no gaps.
                        cell = (from x in cells where !String.IsNullOrEmpty(x) select x).ToArray();
                    }
                    else
                    {
                        Ige i = new Ige();
                        for (int k = 0; k < cell.Length; k++)
                        {
                            // Column numbers 0 to 15 take one value from the first line. Others
                            // take three values from the three lines. With header "0\t5\t16", k 2
                            // builds ThreeChar("16", cells[2], cells1[2], cells2[2]). A
                            // non-numeric header cell throws here.
                            if (Convert.ToInt32(cell[k])>=0 && Convert.ToInt32(cell[k]) < 16)
                            {
                                OneChar o = new OneChar(cell[k], cells[k]);
                                i.AddNewRow(o);
                            }
                            else
                            {
                                ThreeChar o = new ThreeChar(cell[k], cells[k], cells1[k], cells2[k]);
                                i.AddNewRow(o);
                            }
                        }
                        // Skips the record's second and third lines, and the loop's increment then
                        // moves to the next record's first line.
                        j+=2;
                        // The soil type is derived only after all characteristics of the record
                        // are added.
                        i.GetSoilType();
                        (DataContext as IGE_ViewModel).IgeListFrm.Add(i);
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure is only shown to the user, and the caller goes on with whatever the
                // list now holds.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Returns true when no cell equals "XH" exactly, with case and spacing counting. A
        /// record's first line is recognised only by that marker cell.
        /// </summary>
        private bool IsEmptyRow(string[] row)
        {
            bool IsEmpty = true;

            for (int i = 0; i < row.Length; i++)
            {
                if (row[i] == "XH")
                {
                    IsEmpty = false;
                    break;
                }
            }

            return IsEmpty;
        }
    }
}
