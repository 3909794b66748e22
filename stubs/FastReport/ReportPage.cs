// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
using System.Collections.Generic;

namespace FastReport
{
    /// <summary>
    /// A page of the report design (A4). It prints as many sheets as its bands need.
    /// </summary>
    public class ReportPage : ComponentBase
    {
        /// <summary>
        /// A4 size in millimetres.
        /// </summary>
        internal const float PaperWidthMm = 210f;
        internal const float PaperHeightMm = 297f;

        /// <summary>
        /// The bands, printed top to bottom in this order after the title.
        /// </summary>
        public List<BandBase> Bands { get; } = new List<BandBase>();

        /// <summary>
        /// The frame drawn around the printable area of each sheet.
        /// </summary>
        public Border Border { get; } = new Border();

        /// <summary>
        /// Margins in millimetres.
        /// </summary>
        public float LeftMargin { get; set; } = 10f;

        public float RightMargin { get; set; } = 10f;

        public float TopMargin { get; set; } = 10f;

        public float BottomMargin { get; set; } = 10f;

        /// <summary>
        /// Sheets are printed across (297 x 210 mm) rather than upright.
        /// </summary>
        public bool Landscape { get; set; }

        /// <summary>
        /// Printed once at the top of the first sheet.
        /// </summary>
        public ReportTitleBand ReportTitle { get; set; }

        internal override IEnumerable<ComponentBase> ChildObjects
        {
            get
            {
                if (ReportTitle != null)
                {
                    yield return ReportTitle;
                }
                foreach (var band in Bands)
                {
                    yield return band;
                }
            }
        }
    }
}
