// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
using System.Drawing;
using System.Windows.Forms;
using FastReport.Engine;

namespace FastReport.Preview
{
    /// <summary>
    /// Shows a prepared report as text: page by page, line by line.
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
        /// The report shown; setting it shows its prepared pages (nothing before Prepare).
        /// </summary>
        public Report Report
        {
            get { return report; }
            set
            {
                report = value;
                text.Text = report?.PreparedPages == null ? "" : ReportEngine.ToText(report.PreparedPages);
                text.Select(0, 0);
            }
        }
    }
}
