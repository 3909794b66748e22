// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace FastReport.Engine
{
    /// <summary>
    /// Prints sheets: asks for the printer, then prints each sheet as drawn by PageRenderer, upright
    /// or across as the sheet is.
    /// </summary>
    internal static class ReportPrinter
    {
        private const float DrawScale = 2f;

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
                    var page = pages[index];
                    using (var bitmap = PageRenderer.Render(page, DrawScale))
                    {
                        // Page units are hundredths of an inch, counted from the printable area.
                        var size = page.Size;
                        e.Graphics.DrawImage(bitmap, new RectangleF(-e.PageSettings.HardMarginX, -e.PageSettings.HardMarginY,
                            size.Width / 96f * 100f, size.Height / 96f * 100f));
                    }
                    index++;
                    e.HasMorePages = index < pages.Count;
                };
                document.Print();
            }
        }
    }
}
