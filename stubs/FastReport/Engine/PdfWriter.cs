// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace FastReport.Engine
{
    /// <summary>
    /// Writes the pages as a PDF file: each page's lines of text are drawn on a white A4 picture
    /// (see TextPageDrawer), stored as a JPEG covering the PDF page.
    /// </summary>
    internal static class PdfWriter
    {
        private const float Dpi = 150f;
        private const long JpegQuality = 90L;

        public static void Write(IList<PreparedPage> pages, string fileName)
        {
            if (pages.Count == 0)
            {
                // A PDF needs a page: an empty report gives one blank page.
                pages = new List<PreparedPage> { new PreparedPage(false) };
            }
            var jpeg = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
            using (var file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                var offsets = new List<long>();
                WriteAscii(file, "%PDF-1.4\n");
                file.Write(new byte[] { (byte)'%', 0xE2, 0xE3, 0xCF, 0xD3, (byte)'\n' }, 0, 6);

                // Objects: 1 catalog, 2 page tree, then per page: page, contents, picture.
                var kids = string.Join(" ", Enumerable.Range(0, pages.Count).Select(i => (3 + 3 * i) + " 0 R"));
                BeginObject(file, offsets, 1);
                WriteAscii(file, "<< /Type /Catalog /Pages 2 0 R >>\nendobj\n");
                BeginObject(file, offsets, 2);
                WriteAscii(file, "<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Count + " >>\nendobj\n");

                for (int i = 0; i < pages.Count; i++)
                {
                    int pageId = 3 + 3 * i;
                    var paper = TextPageDrawer.PaperSize(pages[i]);
                    float widthPt = paper.Width / 100f * 72f;
                    float heightPt = paper.Height / 100f * 72f;
                    byte[] picture;
                    int pixelWidth;
                    int pixelHeight;
                    using (var bitmap = Draw(pages[i], paper))
                    using (var stream = new MemoryStream())
                    using (var parameters = new EncoderParameters(1))
                    {
                        parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, JpegQuality);
                        bitmap.Save(stream, jpeg, parameters);
                        picture = stream.ToArray();
                        pixelWidth = bitmap.Width;
                        pixelHeight = bitmap.Height;
                    }

                    BeginObject(file, offsets, pageId);
                    WriteAscii(file, "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + Number(widthPt) + " " + Number(heightPt) + "]"
                        + " /Resources << /XObject << /Im0 " + (pageId + 2) + " 0 R >> >> /Contents " + (pageId + 1) + " 0 R >>\nendobj\n");

                    var contents = "q " + Number(widthPt) + " 0 0 " + Number(heightPt) + " 0 0 cm /Im0 Do Q\n";
                    BeginObject(file, offsets, pageId + 1);
                    WriteAscii(file, "<< /Length " + contents.Length + " >>\nstream\n" + contents + "endstream\nendobj\n");

                    BeginObject(file, offsets, pageId + 2);
                    WriteAscii(file, "<< /Type /XObject /Subtype /Image /Width " + pixelWidth + " /Height " + pixelHeight
                        + " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length " + picture.Length + " >>\nstream\n");
                    file.Write(picture, 0, picture.Length);
                    WriteAscii(file, "\nendstream\nendobj\n");
                }

                long xref = file.Position;
                var table = new StringBuilder();
                table.Append("xref\n0 ").Append(offsets.Count + 1).Append('\n');
                table.Append("0000000000 65535 f \n");
                foreach (var offset in offsets)
                {
                    table.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
                }
                table.Append("trailer\n<< /Size ").Append(offsets.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
                WriteAscii(file, table.ToString());
            }
        }

        /// <summary>
        /// The page as a white picture at Dpi, its text inside margins of half an inch.
        /// </summary>
        private static Bitmap Draw(PreparedPage page, Size paper)
        {
            var bitmap = new Bitmap((int)(paper.Width * Dpi / 100f), (int)(paper.Height * Dpi / 100f), PixelFormat.Format24bppRgb);
            bitmap.SetResolution(Dpi, Dpi);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                float margin = Dpi / 2;
                TextPageDrawer.Draw(g, page, new RectangleF(margin, margin, bitmap.Width - 2 * margin, bitmap.Height - 2 * margin));
            }
            return bitmap;
        }

        /// <summary>
        /// Notes where object id starts (ids are written in order 1, 2, 3 ...) and writes its
        /// opening line.
        /// </summary>
        private static void BeginObject(Stream file, List<long> offsets, int id)
        {
            offsets.Add(file.Position);
            WriteAscii(file, id + " 0 obj\n");
        }

        private static void WriteAscii(Stream file, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            file.Write(bytes, 0, bytes.Length);
        }

        private static string Number(float value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }
    }
}
