// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
namespace FastReport.Table
{
    /// <summary>
    /// A cell of a table row: a text that can span several columns.
    /// </summary>
    public class TableCell : TextObject
    {
        /// <summary>
        /// Number of columns the cell covers (at least 1).
        /// </summary>
        public int ColSpan { get; set; } = 1;
    }
}
