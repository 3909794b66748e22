// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
using System;

namespace FastReport
{
    /// <summary>
    /// Which sides of an object's frame are drawn.
    /// </summary>
    [Flags]
    public enum BorderLines
    {
        None = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8,
        All = Left | Right | Top | Bottom
    }
}
