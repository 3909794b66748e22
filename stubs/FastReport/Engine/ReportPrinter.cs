// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace FastReport.Engine
{
    /// <summary>
    /// Prints the pages' texts: asks for the printer, then prints each page as lines of text,
    /// upright or across as the page is.
    /// </summary>
    internal static class ReportPrinter
    {
        public static void Print(IList<PreparedPage> pages)
        {
            if (pages.Count == 0)
            {
                return;
            }
            using (var document = new PrintDocument())
            using (var dialog = new PrintDialog { Document = document, UseEXDialog = true })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                document.DocumentName = "Report";
                int index = 0;
                document.BeginPrint += (sender, e) => index = 0;
                document.QueryPageSettings += (sender, e) => e.PageSettings.Landscape = pages[index].Landscape;
                document.PrintPage += (sender, e) =>
                {
                    TextPageDrawer.Draw(e.Graphics, pages[index], e.MarginBounds);
                    index++;
                    e.HasMorePages = index < pages.Count;
                };
                document.Print();
            }
        }
    }
}
