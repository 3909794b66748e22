// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace FastReport.Engine
{
    /// <summary>
    /// Reads prepared sheets as lines: objects whose tops are (nearly) level form one line, read
    /// from left to right.
    /// </summary>
    internal static class TextLayout
    {
        /// <summary>
        /// Objects whose tops differ by no more than this (in pixels) are on one line.
        /// </summary>
        private const float LevelTolerance = 2f;

        /// <summary>
        /// The texts and pictures of the sheet grouped into lines, top to bottom, each line left to
        /// right. Empty texts are left out.
        /// </summary>
        public static List<List<PreparedObject>> Lines(PreparedPage page)
        {
            var items = page.Objects
                .Where(o => (o.Kind == PreparedKind.Text && !string.IsNullOrWhiteSpace(o.Text)) || o.Kind == PreparedKind.Picture)
                .OrderBy(o => o.Bounds.Top)
                .ThenBy(o => o.Bounds.Left)
                .ToList();
            var lines = new List<List<PreparedObject>>();
            List<PreparedObject> line = null;
            float lineTop = 0;
            foreach (var o in items)
            {
                if (line == null || o.Bounds.Top > lineTop + LevelTolerance)
                {
                    line = new List<PreparedObject>();
                    lines.Add(line);
                    lineTop = o.Bounds.Top;
                }
                line.Add(o);
            }
            foreach (var l in lines)
            {
                l.Sort((a, b) => a.Bounds.Left.CompareTo(b.Bounds.Left));
            }
            return lines;
        }

        /// <summary>
        /// All sheets as text: a heading per sheet, then its lines with the objects of a line
        /// separated by " | "; a picture shows as "[picture W x H]".
        /// </summary>
        public static string ToText(IList<PreparedPage> pages)
        {
            var text = new StringBuilder();
            for (int i = 0; i < pages.Count; i++)
            {
                text.Append("===== ").Append(i + 1).Append(" / ").Append(pages.Count).Append(" =====").Append(Environment.NewLine);
                foreach (var line in Lines(pages[i]))
                {
                    if (line.Count == 1 && line[0].Kind == PreparedKind.Text)
                    {
                        foreach (var part in SplitLines(line[0].Text))
                        {
                            text.Append(part).Append(Environment.NewLine);
                        }
                        continue;
                    }
                    text.Append(string.Join(" | ", line.Select(Describe))).Append(Environment.NewLine);
                }
                text.Append(Environment.NewLine);
            }
            return text.ToString();
        }

        /// <summary>
        /// The object as one line of text.
        /// </summary>
        public static string Describe(PreparedObject o)
        {
            if (o.Kind == PreparedKind.Picture)
            {
                return string.Format(CultureInfo.InvariantCulture, "[picture {0:0} x {1:0}]", o.Bounds.Width, o.Bounds.Height);
            }
            return string.Join(" ", SplitLines(o.Text));
        }

        private static string[] SplitLines(string text)
        {
            return (text ?? "").Replace("\r\n", "\n").Split('\n');
        }
    }
}
