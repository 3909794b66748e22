// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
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
        /// The sheets made by the last Prepare, or null before it.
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
        /// Empties the report: no pages, styles, data or prepared sheets.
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
        /// Lays the report out on sheets (see the file comment), filling data fields from the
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
        /// Asks for a printer and prints the prepared sheets (preparing them first if needed).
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
