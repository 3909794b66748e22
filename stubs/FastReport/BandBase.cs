// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
using System;
using System.Collections.Generic;

namespace FastReport
{
    /// <summary>
    /// A horizontal strip of a page holding objects.
    /// </summary>
    public abstract class BandBase : ComponentBase
    {
        /// <summary>
        /// The objects in the band.
        /// </summary>
        public List<ComponentBase> Objects { get; } = new List<ComponentBase>();

        public Border Border { get; } = new Border();

        /// <summary>
        /// Puts an object (text, picture, table ...) into the band.
        /// </summary>
        public void AddChild(ComponentBase child)
        {
            if (child == null)
            {
                throw new ArgumentNullException(nameof(child));
            }
            Objects.Add(child);
        }

        internal override IEnumerable<ComponentBase> ChildObjects
        {
            get { return Objects; }
        }
    }
}
