// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FastReport.Table;

namespace FastReport.Engine
{
    /// <summary>
    /// Reads a report design in FastReport's XML form (.frx): elements named after the object types
    /// (ReportPage, ReportTitleBand, DataBand, DataHeaderBand, TextObject, PictureObject,
    /// TableObject, TableColumn, TableRow, TableCell, Style), properties as attributes (Name, Left,
    /// Top, Width, Height, Text ...). Other elements and attributes are skipped; bands of other kinds
    /// (page headers, footers, groups ...) are kept as plain bands printed in place.
    /// </summary>
    internal static class FrxLoader
    {
        public static void Load(Report report, Stream stream)
        {
            var root = XDocument.Load(stream).Root;
            if (root == null)
            {
                return;
            }
            foreach (var element in root.Descendants("Style"))
            {
                var style = new Style { Name = Attr(element, "Name") };
                var color = ColorAttr(element, "Fill.Color");
                if (color.HasValue)
                {
                    style.Fill = new SolidFill(color.Value);
                }
                report.Styles.Add(style);
            }
            foreach (var element in root.Elements("ReportPage"))
            {
                report.Pages.Add(LoadPage(element));
            }
        }

        private static ReportPage LoadPage(XElement element)
        {
            var page = new ReportPage { Name = Attr(element, "Name") };
            page.Landscape = BoolAttr(element, "Landscape") ?? false;
            page.LeftMargin = FloatAttr(element, "LeftMargin") ?? page.LeftMargin;
            page.RightMargin = FloatAttr(element, "RightMargin") ?? page.RightMargin;
            page.TopMargin = FloatAttr(element, "TopMargin") ?? page.TopMargin;
            page.BottomMargin = FloatAttr(element, "BottomMargin") ?? page.BottomMargin;
            LoadBorder(element, page.Border);
            foreach (var child in element.Elements())
            {
                AddBand(page, child);
            }
            return page;
        }

        private static void AddBand(ReportPage page, XElement element)
        {
            var name = element.Name.LocalName;
            if (name == "ReportTitleBand")
            {
                page.ReportTitle = LoadBand(new ReportTitleBand(), element);
            }
            else if (name == "DataBand")
            {
                var band = LoadBand(new DataBand(), element);
                var header = element.Element("DataHeaderBand");
                if (header != null)
                {
                    band.Header = LoadBand(new DataHeaderBand(), header);
                    band.Header.RepeatOnEveryPage = BoolAttr(header, "RepeatOnEveryPage") ?? false;
                }
                page.Bands.Add(band);
                // Bands nested in a data band (detail data, footers) follow it.
                foreach (var nested in element.Elements().Where(e => e.Name.LocalName.EndsWith("Band") && e.Name.LocalName != "DataHeaderBand"))
                {
                    AddBand(page, nested);
                }
            }
            else if (name.EndsWith("Band"))
            {
                page.Bands.Add(LoadBand(new LoadedBand(), element));
                foreach (var nested in element.Elements().Where(e => e.Name.LocalName.EndsWith("Band")))
                {
                    AddBand(page, nested);
                }
            }
        }

        private static T LoadBand<T>(T band, XElement element) where T : BandBase
        {
            LoadBounds(band, element);
            LoadBorder(element, band.Border);
            foreach (var child in element.Elements())
            {
                var item = LoadObject(child);
                if (item != null)
                {
                    band.AddChild(item);
                }
            }
            return band;
        }

        private static ComponentBase LoadObject(XElement element)
        {
            switch (element.Name.LocalName)
            {
                case "TextObject":
                    return LoadText(new TextObject(), element);
                case "PictureObject":
                    var picture = new PictureObject();
                    LoadBounds(picture, element);
                    return picture;
                case "TableObject":
                    var table = new TableObject();
                    LoadBounds(table, element);
                    foreach (var column in element.Elements("TableColumn"))
                    {
                        table.AddChild(LoadBounds(new TableColumn(), column));
                    }
                    foreach (var rowElement in element.Elements("TableRow"))
                    {
                        var row = LoadBounds(new TableRow(), rowElement);
                        row.MinHeight = FloatAttr(rowElement, "MinHeight") ?? 0;
                        foreach (var cellElement in rowElement.Elements("TableCell"))
                        {
                            var cell = LoadText(new TableCell(), cellElement);
                            cell.ColSpan = (int)(FloatAttr(cellElement, "ColSpan") ?? 1);
                            row.AddChild(cell);
                        }
                        table.AddChild(row);
                    }
                    return table;
                default:
                    return null;
            }
        }

        private static T LoadText<T>(T text, XElement element) where T : TextObject
        {
            LoadBounds(text, element);
            text.Text = Attr(element, "Text") ?? "";
            text.Angle = (int)(FloatAttr(element, "Angle") ?? 0);
            text.AutoWidth = BoolAttr(element, "AutoWidth") ?? false;
            HorzAlign horz;
            if (Enum.TryParse(Attr(element, "HorzAlign"), out horz))
            {
                text.HorzAlign = horz;
            }
            VertAlign vert;
            if (Enum.TryParse(Attr(element, "VertAlign"), out vert))
            {
                text.VertAlign = vert;
            }
            var font = Attr(element, "Font");
            if (!string.IsNullOrEmpty(font))
            {
                try
                {
                    text.Font = (Font)new FontConverter().ConvertFromInvariantString(font);
                }
                catch (Exception)
                {
                    // An unreadable font keeps the default one.
                }
            }
            LoadBorder(element, text.Border);
            return text;
        }

        private static T LoadBounds<T>(T item, XElement element) where T : ComponentBase
        {
            item.Name = Attr(element, "Name");
            item.Left = FloatAttr(element, "Left") ?? item.Left;
            item.Top = FloatAttr(element, "Top") ?? item.Top;
            item.Width = FloatAttr(element, "Width") ?? item.Width;
            item.Height = FloatAttr(element, "Height") ?? item.Height;
            return item;
        }

        private static void LoadBorder(XElement element, Border border)
        {
            var lines = Attr(element, "Border.Lines");
            if (!string.IsNullOrEmpty(lines))
            {
                BorderLines value;
                if (Enum.TryParse(lines.Replace(" ", ""), out value))
                {
                    border.Lines = value;
                }
            }
            var color = ColorAttr(element, "Border.Color");
            if (color.HasValue)
            {
                border.Color = color.Value;
            }
            border.Width = FloatAttr(element, "Border.Width") ?? border.Width;
        }

        private static string Attr(XElement element, string name)
        {
            return element.Attribute(name)?.Value;
        }

        private static float? FloatAttr(XElement element, string name)
        {
            float value;
            var text = Attr(element, name);
            if (text != null && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return null;
        }

        private static bool? BoolAttr(XElement element, string name)
        {
            bool value;
            var text = Attr(element, name);
            if (text != null && bool.TryParse(text, out value))
            {
                return value;
            }
            return null;
        }

        private static Color? ColorAttr(XElement element, string name)
        {
            var text = Attr(element, name);
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            try
            {
                return (Color)new ColorConverter().ConvertFromInvariantString(text);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A band of a kind this stand-in has no class for; printed once in its place.
        /// </summary>
        private sealed class LoadedBand : BandBase
        {
        }
    }
}
