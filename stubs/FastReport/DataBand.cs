// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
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
        /// Printed above the first row (and again on further sheets if it repeats).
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
