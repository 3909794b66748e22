// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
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
