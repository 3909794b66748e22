using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ClosedXML.Excel;
using Microsoft.Win32;

namespace DBUtil
{
    /// <summary>
    /// Conversions and grid helpers shared by both parts of the program.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// A number written with a point or a comma; 0 when the text is empty or not a number.
        /// </summary>
        public static double getDbl(object p_Value)
        {
            double d;
            string s = Convert.ToString(p_Value, CultureInfo.InvariantCulture);
            if (s == null)
            {
                return 0;
            }
            s = s.Trim().Replace(',', '.');
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        public static double getFloat(string p_Value)
        {
            return getDbl(p_Value);
        }

        /// <summary>
        /// A whole number; a decimal is cut to its integer part, anything else gives 0.
        /// </summary>
        public static int getInt(object p_Value)
        {
            int i;
            string s = Convert.ToString(p_Value, CultureInfo.InvariantCulture);
            if (s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
            {
                return i;
            }
            return (int)getDbl(s);
        }

        public static bool isDouble(string p_Value)
        {
            double d;
            return p_Value != null && double.TryParse(p_Value.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        public static string DblToSt(double p_Value)
        {
            return p_Value.ToString(CultureInfo.InvariantCulture);
        }

        public static string DblToSt(double p_Value, int p_Digits)
        {
            return Math.Round(p_Value, p_Digits).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Coefficient of determination of the fitted values against the observed ones.
        /// </summary>
        public static double R2(double[] p_X, double[] p_Y, double[] p_YFit)
        {
            double avg = p_Y.Average();
            double ssTot = 0;
            double ssRes = 0;
            for (int i = 0; i < p_Y.Length; i++)
            {
                ssTot += (p_Y[i] - avg) * (p_Y[i] - avg);
                ssRes += (p_Y[i] - p_YFit[i]) * (p_Y[i] - p_YFit[i]);
            }
            return ssTot == 0 ? 0 : 1 - ssRes / ssTot;
        }

        /// <summary>
        /// A colour stored as "A|R|G|B" decimal bytes; black when the text is not of that form.
        /// </summary>
        public static Color getColor(string p_Color)
        {
            string[] p = (p_Color ?? "").Split('|');
            byte a, r, g, b;
            if (p.Length == 4 && byte.TryParse(p[0], out a) && byte.TryParse(p[1], out r) && byte.TryParse(p[2], out g) && byte.TryParse(p[3], out b))
            {
                return Color.FromArgb(a, r, g, b);
            }
            return Colors.Black;
        }

        public static string getColorStr(Color p_Color)
        {
            return p_Color.A + "|" + p_Color.R + "|" + p_Color.G + "|" + p_Color.B;
        }

        public static object getToolTip(string[] p_Lines)
        {
            return new ToolTip { Content = string.Join(Environment.NewLine, p_Lines) };
        }

        /// <summary>
        /// The position of the id in the list that fills a combo box, -1 when it is not there.
        /// </summary>
        public static int? getCBoxIndex(List<int> p_Ids, int? p_Id)
        {
            return p_Id.HasValue ? p_Ids.IndexOf(p_Id.Value) : -1;
        }

        public static int? getCBoxValue(ComboBox p_Cb, List<int> p_Ids)
        {
            if (p_Cb.SelectedIndex < 0 || p_Cb.SelectedIndex >= p_Ids.Count)
            {
                return null;
            }
            return p_Ids[p_Cb.SelectedIndex];
        }

        public static int getCBoxValueInt(ComboBox p_Cb, List<int> p_Ids)
        {
            return getCBoxValue(p_Cb, p_Ids) ?? 0;
        }

        /// <summary>
        /// Fills a grid from a ResultData, DataTable or DataView: one column per data column,
        /// headed by p_Headers in order where given, p_Hidden columns collapsed; p_ReadOnly makes
        /// the grid read-only, false leaves it as its XAML sets it.
        /// </summary>
        public static void LoadDataGrid(this DataGrid p_Grid, object p_Data, string[] p_Headers = null, bool p_ReadOnly = false, string[] p_Hidden = null)
        {
            DataView dv = null;
            if (p_Data is ResultData)
            {
                DataTable dt = ((ResultData)p_Data).Data;
                dv = dt == null ? null : dt.DefaultView;
            }
            else if (p_Data is DataTable)
            {
                dv = ((DataTable)p_Data).DefaultView;
            }
            else if (p_Data is DataView)
            {
                dv = (DataView)p_Data;
            }

            p_Grid.AutoGenerateColumns = false;
            p_Grid.ItemsSource = null;
            p_Grid.Columns.Clear();
            if (p_ReadOnly)
            {
                p_Grid.IsReadOnly = true;
            }
            if (dv == null)
            {
                return;
            }
            for (int i = 0; i < dv.Table.Columns.Count; i++)
            {
                DataColumn dc = dv.Table.Columns[i];
                DataGridTextColumn col = new DataGridTextColumn();
                col.Binding = new Binding("[" + dc.ColumnName + "]");
                col.Header = (p_Headers != null && i < p_Headers.Length) ? p_Headers[i] : dc.ColumnName;
                if (p_Hidden != null && p_Hidden.Any(h => string.Equals(h, dc.ColumnName, StringComparison.OrdinalIgnoreCase)))
                {
                    col.Visibility = System.Windows.Visibility.Collapsed;
                }
                p_Grid.Columns.Add(col);
            }
            p_Grid.ItemsSource = dv;
        }

        public static void LoadDataGrid(this DataGrid p_Grid, object p_Data, string[] p_Headers, string[] p_Hidden)
        {
            LoadDataGrid(p_Grid, p_Data, p_Headers, false, p_Hidden);
        }

        /// <summary>
        /// Draws the rows again, so that LoadingRow handlers colour them anew.
        /// </summary>
        public static void renderGrid(this DataGrid p_Grid)
        {
            p_Grid.Items.Refresh();
        }

        public static void setColumnWidth(DataGrid p_Grid, int p_Width)
        {
            foreach (DataGridColumn col in p_Grid.Columns)
            {
                col.Width = p_Width;
            }
        }

        /// <summary>
        /// In a grid with generated columns only the first one (the row's check box) stays
        /// editable.
        /// </summary>
        public static void grid_AutoGeneratedColumns(object sender, EventArgs e)
        {
            DataGrid grid = (DataGrid)sender;
            for (int i = 1; i < grid.Columns.Count; i++)
            {
                grid.Columns[i].IsReadOnly = true;
            }
        }

        public static DataTable getDataTableFromGrid(DataGrid p_Grid)
        {
            DataView dv = p_Grid.ItemsSource as DataView;
            return dv == null ? new DataTable() : dv.ToTable();
        }

        /// <summary>
        /// The values of one column of the grid's rows, from row p_FromRow on.
        /// </summary>
        public static object[] getDataColumnFromGrid(DataGrid p_Grid, int p_Col, int p_FromRow = 0)
        {
            DataView dv = p_Grid.ItemsSource as DataView;
            if (dv == null)
            {
                return new object[0];
            }
            return dv.Cast<DataRowView>().Skip(p_FromRow).Select(r => r.Row[p_Col]).ToArray();
        }

        /// <summary>
        /// The row containers of every item, scrolling to those not yet made.
        /// </summary>
        public static List<DataGridRow> GetDataGridRows(DataGrid p_Grid)
        {
            List<DataGridRow> rows = new List<DataGridRow>();
            if (p_Grid.ItemsSource == null)
            {
                return rows;
            }
            foreach (object item in p_Grid.ItemsSource)
            {
                DataGridRow row = p_Grid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                if (row == null)
                {
                    p_Grid.UpdateLayout();
                    p_Grid.ScrollIntoView(item);
                    row = p_Grid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                }
                if (row != null)
                {
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// Asks for a file and writes each grid to a sheet of an Excel workbook, headers first.
        /// </summary>
        public static void exportDatagrid(DataGrid[] p_Grids, string p_Dir, string p_Title, string p_Filter)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.InitialDirectory = p_Dir;
            dlg.Title = p_Title;
            dlg.Filter = p_Filter;
            if (dlg.ShowDialog() != true)
            {
                return;
            }
            using (XLWorkbook wb = new XLWorkbook())
            {
                int n = 1;
                foreach (DataGrid grid in p_Grids)
                {
                    IXLWorksheet ws = wb.Worksheets.Add("Sheet" + n++);
                    List<DataGridColumn> cols = grid.Columns.Where(c => c.Visibility == System.Windows.Visibility.Visible).ToList();
                    for (int c = 0; c < cols.Count; c++)
                    {
                        ws.Cell(1, c + 1).Value = Convert.ToString(cols[c].Header);
                    }
                    int r = 2;
                    foreach (object item in grid.Items)
                    {
                        for (int c = 0; c < cols.Count; c++)
                        {
                            DataRowView drv = item as DataRowView;
                            string path = cols[c].SortMemberPath.Trim('[', ']');
                            object v = (drv != null && drv.Row.Table.Columns.Contains(path)) ? drv[path] : null;
                            ws.Cell(r, c + 1).Value = XLCellValue.FromObject(v is DBNull ? null : v);
                        }
                        r++;
                    }
                }
                wb.SaveAs(dlg.FileName);
            }
        }
    }
}
