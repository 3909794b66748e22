// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace FastReport.Engine
{
    /// <summary>
    /// Writes sheets as a PDF file: each sheet is drawn at twice its pixel size and stored as a JPEG
    /// picture covering a page of the sheet's paper size.
    /// </summary>
    internal static class PdfWriter
    {
        private const float DrawScale = 2f;
        private const long JpegQuality = 90L;

        public static void Write(IList<PreparedPage> pages, string fileName)
        {
            if (pages.Count == 0)
            {
                // A PDF needs a page: an empty report gives one blank sheet.
                pages = new List<PreparedPage> { new PreparedPage(new ReportPage()) };
            }
            var jpeg = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
            using (var file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                var offsets = new List<long>();
                WriteAscii(file, "%PDF-1.4\n");
                file.Write(new byte[] { (byte)'%', 0xE2, 0xE3, 0xCF, 0xD3, (byte)'\n' }, 0, 6);

                // Objects: 1 catalog, 2 page tree, then per sheet: page, contents, picture.
                var kids = string.Join(" ", Enumerable.Range(0, pages.Count).Select(i => (3 + 3 * i) + " 0 R"));
                BeginObject(file, offsets, 1);
                WriteAscii(file, "<< /Type /Catalog /Pages 2 0 R >>\nendobj\n");
                BeginObject(file, offsets, 2);
                WriteAscii(file, "<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Count + " >>\nendobj\n");

                for (int i = 0; i < pages.Count; i++)
                {
                    int pageId = 3 + 3 * i;
                    float widthPt = pages[i].WidthMm / 25.4f * 72f;
                    float heightPt = pages[i].HeightMm / 25.4f * 72f;
                    byte[] picture;
                    int pixelWidth;
                    int pixelHeight;
                    using (var bitmap = PageRenderer.Render(pages[i], DrawScale))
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
