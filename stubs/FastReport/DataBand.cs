// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
using System.Collections.Generic;
using FastReport.Data;

namespace FastReport
{
    /// <summary>
    /// A band printed once for each row of its data source, or once when it has none.
    /// </summary>
    public class DataBand : BandBase
    {
        /// <summary>
        /// The data printed by the band; "[Name.Column]" in its texts takes the current row's value.
        /// </summary>
        public TableDataSource DataSource { get; set; }

        /// <summary>
        /// Printed above the first row.
        /// </summary>
        public DataHeaderBand Header { get; set; }

        /// <summary>
        /// Name of a report style whose fill is the background of every second row.
        /// </summary>
        public string EvenStyle { get; set; }

        internal override IEnumerable<ComponentBase> ChildObjects
        {
            get
            {
                if (Header != null)
                {
                    yield return Header;
                }
                foreach (var child in Objects)
                {
                    yield return child;
                }
            }
        }
    }
}
