// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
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
        /// When above zero, the row grows from this height to fit its cells' texts.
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
