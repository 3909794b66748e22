// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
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
