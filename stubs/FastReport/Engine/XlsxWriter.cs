// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
using System.Collections.Generic;
using ClosedXML.Excel;

namespace FastReport.Engine
{
    /// <summary>
    /// Writes the pages as an .xlsx workbook through ClosedXML: one worksheet per page, one line a
    /// row, the cells of a line from column A on.
    /// </summary>
    internal static class XlsxWriter
    {
        public static void Write(IList<PreparedPage> pages, string fileName)
        {
            using (var book = new XLWorkbook())
            {
                for (int i = 0; i < pages.Count; i++)
                {
                    var sheet = book.Worksheets.Add("Page " + (i + 1));
                    for (int row = 0; row < pages[i].Lines.Count; row++)
                    {
                        var line = pages[i].Lines[row];
                        for (int column = 0; column < line.Length; column++)
                        {
                            sheet.Cell(row + 1, column + 1).Value = line[column];
                        }
                    }
                }
                if (pages.Count == 0)
                {
                    book.Worksheets.Add("Page 1");
                }
                book.SaveAs(fileName);
            }
        }
    }
}
