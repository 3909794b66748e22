// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
using System;
using System.Collections.Generic;

namespace FastReport.Table
{
    /// <summary>
    /// A row of a table: cells from left to right.
    /// </summary>
    public class TableRow : ComponentBase
    {
        /// <summary>
        /// Row height used when none is set: 5 mm.
        /// </summary>
        internal const float DefaultHeight = 18.9f;

        private float height = DefaultHeight;

        internal List<TableCell> Cells { get; } = new List<TableCell>();

        public override float Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// When above zero, the row is at least this high (FastReport grows it to fit its texts).
        /// </summary>
        public float MinHeight { get; set; }

        /// <summary>
        /// Appends a cell at the right end of the row.
        /// </summary>
        public void AddChild(TableCell cell)
        {
            if (cell == null)
            {
                throw new ArgumentNullException(nameof(cell));
            }
            Cells.Add(cell);
        }

        /// <summary>
        /// The row's height before any growth: Height, or MinHeight when that is larger.
        /// </summary>
        internal float BaseHeight
        {
            get { return Math.Max(Height, MinHeight); }
        }

        internal override IEnumerable<ComponentBase> ChildObjects
        {
            get { return Cells; }
        }
    }
}
