// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
using System.Collections.Generic;
using FastReport.Engine;

namespace FastReport.Export
{
    /// <summary>
    /// Base of the file formats a prepared report can be written in.
    /// </summary>
    public abstract class ExportBase
    {
        internal abstract void Write(IList<PreparedPage> pages, string fileName);
    }
}
