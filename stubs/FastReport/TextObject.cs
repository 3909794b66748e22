// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
using System.Drawing;

namespace FastReport
{
    /// <summary>
    /// A text in a rectangle. Text may hold data fields as "[DataSource.Column]", filled in for each
    /// data row when the report is prepared.
    /// </summary>
    public class TextObject : ComponentBase
    {
        /// <summary>
        /// Font used when none is set: Arial, 10 pt.
        /// </summary>
        internal static readonly Font DefaultFont = new Font("Arial", 10f);

        private Font font = DefaultFont;

        public string Text { get; set; } = "";

        /// <summary>
        /// The font; setting null restores the default font.
        /// </summary>
        public Font Font
        {
            get { return font; }
            set { font = value ?? DefaultFont; }
        }

        public HorzAlign HorzAlign { get; set; }

        public VertAlign VertAlign { get; set; }

        /// <summary>
        /// Rotation of the text in degrees, clockwise (270 reads upwards).
        /// </summary>
        public int Angle { get; set; }

        /// <summary>
        /// When set, FastReport sizes the width to the text; the plain stand-in keeps the flag only.
        /// </summary>
        public bool AutoWidth { get; set; }

        public Border Border { get; } = new Border();
    }
}
