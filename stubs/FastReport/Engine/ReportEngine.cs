// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using FastReport.Table;

namespace FastReport.Engine
{
    /// <summary>
    /// Reads a report's texts. For each design page: the title band, then every band in order; a
    /// data band with a data source gives its header once and then its own lines once for each row
    /// of the source (none when the source is disabled or empty), with "[Source.Column]" replaced by
    /// the row's value. The objects of a band are read from the top down, then from the left; empty
    /// texts and table rows are left out.
    /// </summary>
    internal static class ReportEngine
    {
        private static readonly Regex FieldPattern = new Regex(@"\[([^\[\]]+)\]");

        public static List<PreparedPage> Prepare(Report report)
        {
            var pages = new List<PreparedPage>();
            foreach (var design in report.Pages)
            {
                var page = new PreparedPage(design.Landscape);
                pages.Add(page);
                if (design.ReportTitle != null)
                {
                    AddBand(page, design.ReportTitle, null, null);
                }
                foreach (var band in design.Bands)
                {
                    var dataBand = band as DataBand;
                    if (dataBand != null && dataBand.Header != null)
                    {
                        AddBand(page, dataBand.Header, null, null);
                    }
                    if (dataBand == null || dataBand.DataSource == null)
                    {
                        AddBand(page, band, null, null);
                        continue;
                    }
                    var source = dataBand.DataSource;
                    if (source.Enabled && source.Table != null)
                    {
                        foreach (DataRow row in source.Table.Rows)
                        {
                            AddBand(page, band, source.Name, row);
                        }
                    }
                }
            }
            return pages;
        }

        /// <summary>
        /// The pages as text: a heading per page, then its lines with the cells of a line
        /// separated by " | ".
        /// </summary>
        public static string ToText(IList<PreparedPage> pages)
        {
            var text = new StringBuilder();
            for (int i = 0; i < pages.Count; i++)
            {
                text.Append("===== ").Append(i + 1).Append(" / ").Append(pages.Count).Append(" =====").Append(Environment.NewLine);
                foreach (var line in pages[i].Lines)
                {
                    text.Append(string.Join(" | ", line)).Append(Environment.NewLine);
                }
                text.Append(Environment.NewLine);
            }
            return text.ToString();
        }

        private static void AddBand(PreparedPage page, BandBase band, string sourceName, DataRow row)
        {
            foreach (var child in band.Objects.OrderBy(o => o.Top).ThenBy(o => o.Left))
            {
                var table = child as TableObject;
                if (table != null)
                {
                    foreach (var tableRow in table.Rows)
                    {
                        var cells = tableRow.Cells.Select(c => FillFields(c.Text, sourceName, row)).ToArray();
                        if (cells.Any(c => !string.IsNullOrWhiteSpace(c)))
                        {
                            page.Lines.Add(cells);
                        }
                    }
                    continue;
                }
                var text = child as TextObject;
                if (text != null && !string.IsNullOrWhiteSpace(text.Text))
                {
                    page.Lines.Add(new[] { FillFields(text.Text, sourceName, row) });
                    continue;
                }
                if (child is PictureObject)
                {
                    page.Lines.Add(new[] { "[picture]" });
                }
            }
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
                if (dot <= 0 || field.Substring(0, dot) != sourceName || !row.Table.Columns.Contains(field.Substring(dot + 1)))
                {
                    return m.Value;
                }
                var value = row[field.Substring(dot + 1)];
                return value == null || value == DBNull.Value || value is byte[] ? "" : Convert.ToString(value, CultureInfo.CurrentCulture);
            });
        }
    }
}
