// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
using System.Data;

namespace FastReport.Data
{
    /// <summary>
    /// A data table registered in a report under a name.
    /// </summary>
    public class TableDataSource
    {
        internal TableDataSource(string name, DataTable table)
        {
            Name = name;
            Table = table;
        }

        public string Name { get; }

        public DataTable Table { get; internal set; }

        /// <summary>
        /// Only an enabled source gives rows to its bands; a newly registered one is not enabled.
        /// </summary>
        public bool Enabled { get; set; }
    }
}
