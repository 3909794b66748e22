// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
using System;
using System.Collections.Generic;

namespace FastReport
{
    /// <summary>
    /// A horizontal strip of a page holding objects. When prepared, a band is as tall as its Height
    /// or as its lowest object, whichever is more.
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
