// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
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
        /// When set, the width follows the text's width when the report is prepared.
        /// </summary>
        public bool AutoWidth { get; set; }

        public Border Border { get; } = new Border();
    }
}
