// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
using System.Collections.Generic;

namespace FastReport.Engine
{
    /// <summary>
    /// The texts of one design page: lines top to bottom, each line its cells left to right (a
    /// text object is a line of one cell, a table row a line of its cells).
    /// </summary>
    internal class PreparedPage
    {
        public PreparedPage(bool landscape)
        {
            Landscape = landscape;
        }

        public bool Landscape { get; }

        public List<string[]> Lines { get; } = new List<string[]>();
    }
}
