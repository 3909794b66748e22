// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
using System.Drawing;
using System.Windows.Forms;

namespace FastReport.Engine
{
    /// <summary>
    /// What a prepared object draws.
    /// </summary>
    internal enum PreparedKind
    {
        /// <summary>
        /// A text in its rectangle.
        /// </summary>
        Text,

        /// <summary>
        /// A picture in its rectangle.
        /// </summary>
        Picture,

        /// <summary>
        /// A background colour over the rectangle.
        /// </summary>
        Fill,

        /// <summary>
        /// Only the frame of the rectangle.
        /// </summary>
        Frame
    }

    /// <summary>
    /// One object placed on a prepared sheet, in pixels (96 dpi) from the sheet's top-left corner.
    /// </summary>
    internal class PreparedObject
    {
        public PreparedKind Kind;

        public RectangleF Bounds;

        public string Text;

        public Font Font;

        public HorzAlign HorzAlign;

        public VertAlign VertAlign;

        public int Angle;

        public Image Image;

        public PictureBoxSizeMode SizeMode;

        public Color FillColor;

        /// <summary>
        /// The frame, or null for none.
        /// </summary>
        public Border Border;
    }
}
