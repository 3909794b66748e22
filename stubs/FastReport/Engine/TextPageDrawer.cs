// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
using System.Drawing;

namespace FastReport.Engine
{
    /// <summary>
    /// Draws a page's lines as plain text, one below the other, for printing and for the PDF.
    /// </summary>
    internal static class TextPageDrawer
    {
        private static readonly Font TextFont = new Font("Arial", 9f);

        /// <summary>
        /// A4 size in hundredths of an inch, upright or across.
        /// </summary>
        public static Size PaperSize(PreparedPage page)
        {
            return page.Landscape ? new Size(1169, 827) : new Size(827, 1169);
        }

        /// <summary>
        /// Draws the lines from the top left of area downwards, each cut off at its right edge;
        /// lines below the area are left out.
        /// </summary>
        public static void Draw(Graphics g, PreparedPage page, RectangleF area)
        {
            float lineHeight = TextFont.GetHeight(g);
            float y = area.Top;
            foreach (var line in page.Lines)
            {
                if (y + lineHeight > area.Bottom)
                {
                    break;
                }
                g.DrawString(string.Join(" | ", line), TextFont, Brushes.Black, new RectangleF(area.Left, y, area.Width, lineHeight));
                y += lineHeight;
            }
        }
    }
}
