// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FastReport.Data;
using FastReport.Engine;
using FastReport.Export;
using FastReport.Preview;

namespace FastReport
{
    /// <summary>
    /// A report: pages of bands and objects, styles and registered data.
    /// </summary>
    public class Report
    {
        private readonly List<TableDataSource> dataSources = new List<TableDataSource>();
        private PreviewControl preview;

        /// <summary>
        /// The design pages, printed in this order.
        /// </summary>
        public List<ReportPage> Pages { get; } = new List<ReportPage>();

        /// <summary>
        /// Named styles that bands and tables refer to.
        /// </summary>
        public List<Style> Styles { get; } = new List<Style>();

        /// <summary>
        /// The control Show puts the prepared report into; setting it shows this report there.
        /// </summary>
        public PreviewControl Preview
        {
            get { return preview; }
            set
            {
                preview = value;
                if (preview != null)
                {
                    preview.Report = this;
                }
            }
        }

        /// <summary>
        /// The pages' texts made by the last Prepare, or null before it.
        /// </summary>
        internal List<PreparedPage> PreparedPages { get; private set; }

        internal IEnumerable<TableDataSource> DataSources
        {
            get { return dataSources; }
        }

        /// <summary>
        /// Reads a report design (.frx XML) from the stream, replacing the current pages and styles.
        /// Pages, bands, texts, pictures and tables are taken with their names, positions and texts.
        /// </summary>
        public void Load(Stream stream)
        {
            Clear();
            FrxLoader.Load(this, stream);
        }

        /// <summary>
        /// Empties the report: no pages, styles, data or prepared pages.
        /// </summary>
        public void Clear()
        {
            Pages.Clear();
            Styles.Clear();
            dataSources.Clear();
            PreparedPages = null;
        }

        /// <summary>
        /// The first object of any page with this name (depth first), or null.
        /// </summary>
        public ComponentBase FindObject(string name)
        {
            foreach (var page in Pages)
            {
                var found = page.Find(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Registers a table under a name (replacing one of the same name); the source starts
        /// disabled.
        /// </summary>
        public void RegisterData(DataTable data, string name)
        {
            var existing = GetDataSource(name);
            if (existing != null)
            {
                existing.Table = data;
                return;
            }
            dataSources.Add(new TableDataSource(name, data));
        }

        /// <summary>
        /// The data source registered under the name, or null.
        /// </summary>
        public TableDataSource GetDataSource(string name)
        {
            return dataSources.FirstOrDefault(d => d.Name == name);
        }

        /// <summary>
        /// Reads the report's texts page by page (see ReportEngine), filling data fields from the
        /// enabled data sources.
        /// </summary>
        public void Prepare()
        {
            PreparedPages = ReportEngine.Prepare(this);
        }

        /// <summary>
        /// Shows the prepared report (preparing it first if needed) in Preview, or in a new preview
        /// window when no preview control is set.
        /// </summary>
        public void Show()
        {
            if (PreparedPages == null)
            {
                Prepare();
            }
            if (preview != null)
            {
                preview.Report = this;
                return;
            }
            var form = new Form
            {
                Text = "Preview",
                Width = 1000,
                Height = 700,
                StartPosition = FormStartPosition.CenterScreen
            };
            form.Controls.Add(new PreviewControl { Dock = DockStyle.Fill, Report = this });
            form.Show();
        }

        /// <summary>
        /// Asks for a printer and prints the prepared pages as text (preparing them first if
        /// needed).
        /// </summary>
        public void Print()
        {
            if (PreparedPages == null)
            {
                Prepare();
            }
            ReportPrinter.Print(PreparedPages);
        }

        /// <summary>
        /// Writes the prepared report (preparing it first if needed) to the file in the export's
        /// format.
        /// </summary>
        public void Export(ExportBase export, string fileName)
        {
            if (export == null)
            {
                throw new ArgumentNullException(nameof(export));
            }
            if (PreparedPages == null)
            {
                Prepare();
            }
            export.Write(PreparedPages, fileName);
        }
    }
}
