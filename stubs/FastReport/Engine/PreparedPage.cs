// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
using System.Collections.Generic;
using System.Drawing;

namespace FastReport.Engine
{
    /// <summary>
    /// One printed sheet of a prepared report.
    /// </summary>
    internal class PreparedPage
    {
        /// <summary>
        /// Pixels (at 96 dpi) per millimetre.
        /// </summary>
        public const float PixelsPerMm = 96f / 25.4f;

        public PreparedPage(ReportPage design)
        {
            Landscape = design.Landscape;
            float widthMm = Landscape ? ReportPage.PaperHeightMm : ReportPage.PaperWidthMm;
            float heightMm = Landscape ? ReportPage.PaperWidthMm : ReportPage.PaperHeightMm;
            WidthMm = widthMm;
            HeightMm = heightMm;
            ContentArea = new RectangleF(
                design.LeftMargin * PixelsPerMm,
                design.TopMargin * PixelsPerMm,
                (widthMm - design.LeftMargin - design.RightMargin) * PixelsPerMm,
                (heightMm - design.TopMargin - design.BottomMargin) * PixelsPerMm);
            if (design.Border.Lines != BorderLines.None)
            {
                Objects.Add(new PreparedObject { Kind = PreparedKind.Frame, Bounds = ContentArea, Border = design.Border });
            }
        }

        public bool Landscape { get; }

        public float WidthMm { get; }

        public float HeightMm { get; }

        /// <summary>
        /// The sheet's size in pixels.
        /// </summary>
        public SizeF Size
        {
            get { return new SizeF(WidthMm * PixelsPerMm, HeightMm * PixelsPerMm); }
        }

        /// <summary>
        /// The area inside the margins, in pixels.
        /// </summary>
        public RectangleF ContentArea { get; }

        public List<PreparedObject> Objects { get; } = new List<PreparedObject>();
    }
}
