// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
using System.Collections.Generic;

namespace FastReport
{
    /// <summary>
    /// A page of the report design (A4).
    /// </summary>
    public class ReportPage : ComponentBase
    {
        /// <summary>
        /// The bands, printed top to bottom in this order after the title.
        /// </summary>
        public List<BandBase> Bands { get; } = new List<BandBase>();

        /// <summary>
        /// The frame around the printable area of the page.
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
        /// The page is printed across (297 x 210 mm) rather than upright.
        /// </summary>
        public bool Landscape { get; set; }

        /// <summary>
        /// Printed once at the top of the page.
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
