// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FastReport.Table;

namespace FastReport.Engine
{
    /// <summary>
    /// Lays a report's design out on sheets. For each design page: a new sheet, the title band, then
    /// every band in order, stacked from the top of the printable area. A data band with a data
    /// source prints its header and then itself once per row of the source (nothing when the source
    /// is disabled or empty), with "[Source.Column]" in its texts replaced by the row's values; a
    /// band that no longer fits goes to a new sheet, where a repeating header is printed again.
    /// Other bands print once. A band is as tall as its Height or its lowest object, whichever is
    /// more; table rows with MinHeight grow to fit their texts.
    /// </summary>
    internal static class ReportEngine
    {
        /// <summary>
        /// Space in pixels between a text and the left and right edges of its rectangle.
        /// </summary>
        internal const float TextPadding = 2f;

        private static readonly Regex FieldPattern = new Regex(@"\[([^\[\]]+)\]");

        private static readonly Graphics measure = Graphics.FromImage(new Bitmap(1, 1));

        public static List<PreparedPage> Prepare(Report report)
        {
            var pages = new List<PreparedPage>();
            foreach (var design in report.Pages)
            {
                new PageLayout(report, design, pages).Build();
            }
            return pages;
        }

        /// <summary>
        /// Size of a text in pixels when wrapped at the given width (no wrapping when width is 0).
        /// </summary>
        internal static SizeF MeasureText(string text, Font font, float width)
        {
            lock (measure)
            {
                if (string.IsNullOrEmpty(text))
                {
                    return new SizeF(0, font.GetHeight(measure));
                }
                return width > 0 ? measure.MeasureString(text, font, (int)Math.Max(1, width)) : measure.MeasureString(text, font);
            }
        }

        /// <summary>
        /// The sheets of one design page.
        /// </summary>
        private sealed class PageLayout
        {
            private readonly Report report;
            private readonly ReportPage design;
            private readonly List<PreparedPage> pages;
            private PreparedPage page;

            /// <summary>
            /// Height already used on the current sheet, from the top of its printable area.
            /// </summary>
            private float used;

            public PageLayout(Report report, ReportPage design, List<PreparedPage> pages)
            {
                this.report = report;
                this.design = design;
                this.pages = pages;
            }

            public void Build()
            {
                NewSheet();
                if (design.ReportTitle != null)
                {
                    Place(BuildBand(design.ReportTitle, null, null, null));
                }
                foreach (var band in design.Bands)
                {
                    var dataBand = band as DataBand;
                    if (dataBand != null && dataBand.DataSource != null)
                    {
                        PrintRows(dataBand);
                        continue;
                    }
                    if (dataBand != null && dataBand.Header != null)
                    {
                        Place(BuildBand(dataBand.Header, null, null, StyleColor(dataBand.Header.Style)));
                    }
                    Place(BuildBand(band, null, null, null));
                }
            }

            private void PrintRows(DataBand band)
            {
                var source = band.DataSource;
                var rows = source.Enabled && source.Table != null ? source.Table.Rows.Cast<DataRow>().ToList() : new List<DataRow>();
                if (rows.Count == 0)
                {
                    return;
                }
                var header = band.Header;
                if (header != null)
                {
                    Place(BuildBand(header, null, null, StyleColor(header.Style)));
                }
                for (int i = 0; i < rows.Count; i++)
                {
                    var instance = BuildBand(band, source.Name, rows[i], i % 2 == 1 ? StyleColor(band.EvenStyle) : null);
                    if (!Fits(instance))
                    {
                        NewSheet();
                        if (header != null && header.RepeatOnEveryPage)
                        {
                            Place(BuildBand(header, null, null, StyleColor(header.Style)));
                        }
                    }
                    Place(instance);
                }
            }

            private void NewSheet()
            {
                page = new PreparedPage(design);
                pages.Add(page);
                used = 0;
            }

            private bool Fits(BandInstance instance)
            {
                return used == 0 || used + instance.Height <= page.ContentArea.Height;
            }

            /// <summary>
            /// Puts the band below what is already on the sheet, on a new sheet when it does not
            /// fit (a band taller than a whole sheet is put on its own sheet and runs off it).
            /// </summary>
            private void Place(BandInstance instance)
            {
                if (!Fits(instance))
                {
                    NewSheet();
                }
                float dx = page.ContentArea.X;
                float dy = page.ContentArea.Y + used;
                foreach (var o in instance.Objects)
                {
                    o.Bounds.Offset(dx, dy);
                    page.Objects.Add(o);
                }
                used += instance.Height;
            }

            private Color? StyleColor(string styleName)
            {
                if (string.IsNullOrEmpty(styleName))
                {
                    return null;
                }
                var style = report.Styles.LastOrDefault(s => s.Name == styleName);
                return style?.Fill?.Color;
            }

            /// <summary>
            /// The band's objects laid out for one printing, relative to the band's top-left corner.
            /// </summary>
            private BandInstance BuildBand(BandBase band, string sourceName, DataRow row, Color? fill)
            {
                var objects = new List<PreparedObject>();
                float bottom = Math.Max(0, band.Height);
                foreach (var child in band.Objects)
                {
                    bottom = Math.Max(bottom, AddObject(child, objects, sourceName, row));
                }
                float width = page.ContentArea.Width;
                if (fill.HasValue)
                {
                    objects.Insert(0, new PreparedObject { Kind = PreparedKind.Fill, Bounds = new RectangleF(0, 0, width, bottom), FillColor = fill.Value });
                }
                if (band.Border.Lines != BorderLines.None)
                {
                    objects.Add(new PreparedObject { Kind = PreparedKind.Frame, Bounds = new RectangleF(0, 0, width, bottom), Border = band.Border });
                }
                return new BandInstance { Height = bottom, Objects = objects };
            }

            /// <summary>
            /// Adds the prepared form of one object and returns its bottom edge.
            /// </summary>
            private float AddObject(ComponentBase child, List<PreparedObject> objects, string sourceName, DataRow row)
            {
                var table = child as TableObject;
                if (table != null)
                {
                    return AddTable(table, objects, sourceName, row);
                }
                var text = child as TextObject;
                if (text != null)
                {
                    var value = FillFields(text.Text, sourceName, row);
                    float width = text.AutoWidth ? (float)Math.Ceiling(MeasureText(value, text.Font, 0).Width) + 2 * TextPadding + 2 : text.Width;
                    objects.Add(MakeText(text, value, new RectangleF(text.Left, text.Top, width, text.Height)));
                    return text.Top + text.Height;
                }
                var picture = child as PictureObject;
                if (picture != null && picture.Image != null)
                {
                    float width = picture.Width;
                    float height = picture.Height;
                    if (picture.SizeMode == PictureBoxSizeMode.AutoSize || width <= 0 || height <= 0)
                    {
                        width = picture.Image.Width;
                        height = picture.Image.Height;
                    }
                    objects.Add(new PreparedObject
                    {
                        Kind = PreparedKind.Picture,
                        Bounds = new RectangleF(picture.Left, picture.Top, width, height),
                        Image = picture.Image,
                        SizeMode = picture.SizeMode
                    });
                    return picture.Top + height;
                }
                return 0;
            }

            private float AddTable(TableObject table, List<PreparedObject> objects, string sourceName, DataRow row)
            {
                var columnWidths = table.Columns.Select(c => c.Width).ToList();
                var cells = new List<PreparedObject>();
                float y = table.Top;
                float tableWidth = 0;
                foreach (var tableRow in table.Rows)
                {
                    var texts = tableRow.Cells.Select(c => FillFields(c.Text, sourceName, row)).ToList();
                    var widths = new List<float>();
                    int column = 0;
                    foreach (var cell in tableRow.Cells)
                    {
                        int span = Math.Max(1, cell.ColSpan);
                        float w = 0;
                        for (int k = column; k < column + span; k++)
                        {
                            w += k < columnWidths.Count
                                ? columnWidths[k]
                                : (columnWidths.Count > 0 ? columnWidths[columnWidths.Count - 1] : table.Width / Math.Max(1, tableRow.Cells.Count));
                        }
                        widths.Add(w);
                        column += span;
                    }
                    float rowHeight = tableRow.BaseHeight;
                    if (tableRow.MinHeight > 0)
                    {
                        for (int i = 0; i < texts.Count; i++)
                        {
                            var size = MeasureText(texts[i], tableRow.Cells[i].Font, widths[i] - 2 * TextPadding);
                            rowHeight = Math.Max(rowHeight, size.Height + 2 * TextPadding);
                        }
                    }
                    float x = table.Left;
                    for (int i = 0; i < texts.Count; i++)
                    {
                        cells.Add(MakeText(tableRow.Cells[i], texts[i], new RectangleF(x, y, widths[i], rowHeight)));
                        x += widths[i];
                    }
                    tableWidth = Math.Max(tableWidth, x - table.Left);
                    y += rowHeight;
                }
                var color = StyleColor(table.Style);
                if (color.HasValue)
                {
                    objects.Add(new PreparedObject
                    {
                        Kind = PreparedKind.Fill,
                        Bounds = new RectangleF(table.Left, table.Top, Math.Max(tableWidth, table.Width), y - table.Top),
                        FillColor = color.Value
                    });
                }
                objects.AddRange(cells);
                return Math.Max(y, table.Top + (table.Rows.Count == 0 ? table.Height : 0));
            }

            private static PreparedObject MakeText(TextObject source, string text, RectangleF bounds)
            {
                return new PreparedObject
                {
                    Kind = PreparedKind.Text,
                    Bounds = bounds,
                    Text = text,
                    Font = source.Font,
                    HorzAlign = source.HorzAlign,
                    VertAlign = source.VertAlign,
                    Angle = source.Angle,
                    Border = source.Border.Lines == BorderLines.None ? null : source.Border
                };
            }

            /// <summary>
            /// Replaces "[Source.Column]" by the value of the column in the current row of that
            /// source; fields of other sources are left as they are.
            /// </summary>
            private static string FillFields(string text, string sourceName, DataRow row)
            {
                if (string.IsNullOrEmpty(text) || row == null)
                {
                    return text ?? "";
                }
                return FieldPattern.Replace(text, m =>
                {
                    var field = m.Groups[1].Value;
                    int dot = field.IndexOf('.');
                    if (dot <= 0 || field.Substring(0, dot) != sourceName)
                    {
                        return m.Value;
                    }
                    var column = field.Substring(dot + 1);
                    if (!row.Table.Columns.Contains(column))
                    {
                        return m.Value;
                    }
                    return FormatValue(row[column]);
                });
            }

            private static string FormatValue(object value)
            {
                if (value == null || value == DBNull.Value || value is byte[])
                {
                    return "";
                }
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// One printing of a band.
        /// </summary>
        private sealed class BandInstance
        {
            public float Height;

            public List<PreparedObject> Objects;
        }
    }
}
