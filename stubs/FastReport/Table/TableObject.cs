// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FastReport.Table
{
    /// <summary>
    /// A table: columns (widths) and rows of cells.
    /// </summary>
    public class TableObject : ComponentBase
    {
        private float height;

        internal List<TableColumn> Columns { get; } = new List<TableColumn>();

        internal List<TableRow> Rows { get; } = new List<TableRow>();

        /// <summary>
        /// Name of a report style whose fill is the table's background.
        /// </summary>
        public string Style { get; set; }

        /// <summary>
        /// The sum of the rows' heights once the table has rows, else the height set.
        /// </summary>
        public override float Height
        {
            get { return Rows.Count > 0 ? Rows.Sum(r => r.BaseHeight) : height; }
            set { height = value; }
        }

        /// <summary>
        /// Adds a column (at the right) or a row (at the bottom).
        /// </summary>
        public void AddChild(ComponentBase child)
        {
            if (child is TableColumn column)
            {
                Columns.Add(column);
            }
            else if (child is TableRow row)
            {
                Rows.Add(row);
            }
            else
            {
                throw new ArgumentException("A table holds only columns and rows.", nameof(child));
            }
        }

        /// <summary>
        /// The cell in the given column and row (both from 0), counting cells of the row from the
        /// left; the row is padded with empty cells when needed.
        /// </summary>
        public TableCell this[int col, int row]
        {
            get
            {
                var r = Rows[row];
                while (r.Cells.Count <= col)
                {
                    r.AddChild(new TableCell());
                }
                return r.Cells[col];
            }
            set
            {
                var r = Rows[row];
                while (r.Cells.Count <= col)
                {
                    r.AddChild(new TableCell());
                }
                r.Cells[col] = value;
            }
        }

        internal override IEnumerable<ComponentBase> ChildObjects
        {
            get { return Columns.Cast<ComponentBase>().Concat(Rows); }
        }
    }
}
