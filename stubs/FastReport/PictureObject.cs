// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
using System.Drawing;
using System.Windows.Forms;

namespace FastReport
{
    /// <summary>
    /// A picture in a rectangle.
    /// </summary>
    public class PictureObject : ComponentBase
    {
        public Image Image { get; set; }

        /// <summary>
        /// How the picture fills the rectangle: StretchImage stretches it, Zoom fits it keeping its
        /// proportions, CenterImage centres it unscaled, AutoSize makes the rectangle the picture's
        /// size, Normal puts it unscaled at the top left.
        /// </summary>
        public PictureBoxSizeMode SizeMode { get; set; } = PictureBoxSizeMode.Zoom;
    }
}
