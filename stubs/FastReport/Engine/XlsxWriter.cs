// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using ClosedXML.Excel;

namespace FastReport.Engine
{
    /// <summary>
    /// Writes sheets as an .xlsx workbook through ClosedXML: one worksheet per sheet, each line of
    /// objects (see TextLayout) in one row, each text in its own cell from column A on, each picture
    /// placed at its cell with its size and the rows below it left free.
    /// </summary>
    internal static class XlsxWriter
    {
        /// <summary>
        /// Height in pixels of a worksheet row at the default height (15 pt).
        /// </summary>
        private const float RowHeightPixels = 20f;

        public static void Write(IList<PreparedPage> pages, string fileName)
        {
            var pictures = new List<MemoryStream>();
            try
            {
                using (var book = new XLWorkbook())
                {
                    for (int i = 0; i < pages.Count; i++)
                    {
                        var sheet = book.Worksheets.Add("Page " + (i + 1));
                        int row = 1;
                        foreach (var line in TextLayout.Lines(pages[i]))
                        {
                            int column = 1;
                            int rowsTaken = 1;
                            foreach (var o in line)
                            {
                                var cell = sheet.Cell(row, column);
                                if (o.Kind == PreparedKind.Text)
                                {
                                    cell.Value = o.Text;
                                    if (o.Text.Contains("\n"))
                                    {
                                        cell.Style.Alignment.WrapText = true;
                                    }
                                }
                                else
                                {
                                    var stream = new MemoryStream();
                                    o.Image.Save(stream, ImageFormat.Png);
                                    stream.Position = 0;
                                    pictures.Add(stream);
                                    sheet.AddPicture(stream).MoveTo(cell).WithSize((int)Math.Round(o.Bounds.Width), (int)Math.Round(o.Bounds.Height));
                                    rowsTaken = Math.Max(rowsTaken, (int)Math.Ceiling(o.Bounds.Height / RowHeightPixels));
                                }
                                column++;
                            }
                            row += rowsTaken;
                        }
                    }
                    if (pages.Count == 0)
                    {
                        book.Worksheets.Add("Page 1");
                    }
                    book.SaveAs(fileName);
                }
            }
            finally
            {
                foreach (var stream in pictures)
                {
                    stream.Dispose();
                }
            }
        }
    }
}
