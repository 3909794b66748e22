// Stand-in for FastReport .NET (report designer/engine by Fast Reports Inc.), which is not served
// here. It keeps the report's object tree as the program builds it; Prepare lays the objects out on
// pages in a plain way (bands stacked top to bottom, data bands repeated per data row), Show puts the
// pages as text into the preview control, Export writes them to PDF (pages drawn as pictures) or to
// an .xlsx workbook (the texts, through ClosedXML), Print sends the drawn pages to a printer.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;

namespace FastReport.Engine
{
    /// <summary>
    /// Draws prepared sheets: backgrounds, texts (aligned, rotated), pictures and frames.
    /// </summary>
    internal static class PageRenderer
    {
        /// <summary>
        /// The sheet as a white picture, scale times its size in pixels at 96 dpi.
        /// </summary>
        public static Bitmap Render(PreparedPage page, float scale)
        {
            var size = page.Size;
            var bitmap = new Bitmap((int)Math.Ceiling(size.Width * scale), (int)Math.Ceiling(size.Height * scale), PixelFormat.Format24bppRgb);
            bitmap.SetResolution(96f, 96f);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                g.ScaleTransform(scale, scale);
                Draw(g, page);
            }
            return bitmap;
        }

        /// <summary>
        /// Draws the sheet's objects in their order, in pixels at 96 dpi.
        /// </summary>
        public static void Draw(Graphics g, PreparedPage page)
        {
            foreach (var o in page.Objects)
            {
                switch (o.Kind)
                {
                    case PreparedKind.Fill:
                        using (var brush = new SolidBrush(o.FillColor))
                        {
                            g.FillRectangle(brush, o.Bounds);
                        }
                        break;
                    case PreparedKind.Text:
                        DrawText(g, o);
                        break;
                    case PreparedKind.Picture:
                        DrawPicture(g, o);
                        break;
                }
                if (o.Border != null)
                {
                    DrawBorder(g, o.Bounds, o.Border);
                }
            }
        }

        private static void DrawText(Graphics g, PreparedObject o)
        {
            if (string.IsNullOrEmpty(o.Text))
            {
                return;
            }
            using (var format = new StringFormat())
            {
                format.Alignment = o.HorzAlign == HorzAlign.Center ? StringAlignment.Center : StringAlignment.Near;
                format.LineAlignment = o.VertAlign == VertAlign.Center ? StringAlignment.Center : StringAlignment.Near;
                format.Trimming = StringTrimming.Character;
                var r = o.Bounds;
                int angle = ((o.Angle % 360) + 360) % 360;
                if (angle == 0)
                {
                    r.Inflate(-ReportEngine.TextPadding, 0);
                    g.DrawString(o.Text, o.Font, Brushes.Black, r, format);
                    return;
                }
                var state = g.Save();
                g.TranslateTransform(r.X + r.Width / 2, r.Y + r.Height / 2);
                g.RotateTransform(angle);
                bool across = angle % 180 != 0;
                float w = across ? r.Height : r.Width;
                float h = across ? r.Width : r.Height;
                g.DrawString(o.Text, o.Font, Brushes.Black, new RectangleF(-w / 2 + ReportEngine.TextPadding, -h / 2, w - 2 * ReportEngine.TextPadding, h), format);
                g.Restore(state);
            }
        }

        private static void DrawPicture(Graphics g, PreparedObject o)
        {
            var r = o.Bounds;
            var image = o.Image;
            if (image.Width <= 0 || image.Height <= 0 || r.Width <= 0 || r.Height <= 0)
            {
                return;
            }
            switch (o.SizeMode)
            {
                case PictureBoxSizeMode.StretchImage:
                case PictureBoxSizeMode.AutoSize:
                    g.DrawImage(image, r);
                    break;
                case PictureBoxSizeMode.Zoom:
                    float k = Math.Min(r.Width / image.Width, r.Height / image.Height);
                    float w = image.Width * k;
                    float h = image.Height * k;
                    g.DrawImage(image, new RectangleF(r.X + (r.Width - w) / 2, r.Y + (r.Height - h) / 2, w, h));
                    break;
                default:
                    var state = g.Save();
                    g.SetClip(r);
                    float x = o.SizeMode == PictureBoxSizeMode.CenterImage ? r.X + (r.Width - image.Width) / 2 : r.X;
                    float y = o.SizeMode == PictureBoxSizeMode.CenterImage ? r.Y + (r.Height - image.Height) / 2 : r.Y;
                    g.DrawImage(image, new RectangleF(x, y, image.Width, image.Height));
                    g.Restore(state);
                    break;
            }
        }

        private static void DrawBorder(Graphics g, RectangleF r, Border border)
        {
            using (var pen = new Pen(border.Color, border.Width))
            {
                if ((border.Lines & BorderLines.Left) != 0)
                {
                    g.DrawLine(pen, r.Left, r.Top, r.Left, r.Bottom);
                }
                if ((border.Lines & BorderLines.Right) != 0)
                {
                    g.DrawLine(pen, r.Right, r.Top, r.Right, r.Bottom);
                }
                if ((border.Lines & BorderLines.Top) != 0)
                {
                    g.DrawLine(pen, r.Left, r.Top, r.Right, r.Top);
                }
            }
            if ((border.Lines & BorderLines.Bottom) != 0)
            {
                using (var pen = new Pen(border.BottomLine.Color, border.BottomLine.Width))
                {
                    g.DrawLine(pen, r.Left, r.Bottom, r.Right, r.Bottom);
                }
            }
        }
    }
}
