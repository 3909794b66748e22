// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
namespace FastReport
{
    /// <summary>
    /// A named look that bands and tables refer to by name; here only a background fill.
    /// </summary>
    public class Style
    {
        public string Name { get; set; }

        public SolidFill Fill { get; set; }
    }
}
