// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
using System.Drawing;

namespace FastReport
{
    /// <summary>
    /// The frame of an object: which sides are drawn, and their colour and width.
    /// </summary>
    public class Border
    {
        private Color color = Color.Black;
        private float width = 1;

        /// <summary>
        /// The sides drawn; none by default.
        /// </summary>
        public BorderLines Lines { get; set; }

        /// <summary>
        /// Colour of all sides (setting it also sets BottomLine.Color).
        /// </summary>
        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                BottomLine.Color = value;
            }
        }

        /// <summary>
        /// Width of all sides in pixels (setting it also sets BottomLine.Width).
        /// </summary>
        public float Width
        {
            get { return width; }
            set
            {
                width = value;
                BottomLine.Width = value;
            }
        }

        /// <summary>
        /// The bottom side, which can differ from the others.
        /// </summary>
        public BorderLine BottomLine { get; } = new BorderLine();
    }
}
