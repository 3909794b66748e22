// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
using System.Drawing;
using System.Windows.Forms;
using FastReport.Engine;

namespace FastReport.Preview
{
    /// <summary>
    /// Shows a prepared report as text: sheet by sheet, one line per row of objects.
    /// </summary>
    public class PreviewControl : UserControl
    {
        private readonly TextBox text;
        private Report report;

        public PreviewControl()
        {
            text = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                WordWrap = false,
                ScrollBars = ScrollBars.Both,
                MaxLength = 0,
                Dock = DockStyle.Fill,
                BackColor = SystemColors.Window,
                Font = new Font(FontFamily.GenericMonospace, 9f)
            };
            Controls.Add(text);
        }

        /// <summary>
        /// The report shown; setting it shows its prepared sheets (nothing before Prepare).
        /// </summary>
        public Report Report
        {
            get { return report; }
            set
            {
                report = value;
                text.Text = report?.PreparedPages == null ? "" : TextLayout.ToText(report.PreparedPages);
                text.Select(0, 0);
            }
        }
    }
}
