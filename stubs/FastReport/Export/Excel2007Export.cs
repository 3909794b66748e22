// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
using System.Collections.Generic;
using FastReport.Engine;

namespace FastReport.Export.OoXML
{
    /// <summary>
    /// Writes the prepared report as an .xlsx workbook: one worksheet per sheet, one row per line of
    /// objects, one cell per text, pictures placed at their line.
    /// </summary>
    public class Excel2007Export : ExportBase
    {
        internal override void Write(IList<PreparedPage> pages, string fileName)
        {
            XlsxWriter.Write(pages, fileName);
        }
    }
}
