// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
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
