/*
 * Describes one value band of a colour scale for geometrization: a range from minval to maxval, an
 * order number, a checked flag and a colour kept as a text string. The clr property converts
 * between that string and a WPF Color. sysColor and GetColorRect turn the colour into
 * System.Drawing objects, and MinVal and MaxVal expose the range rounded for display.
 */
using System;
using System.Windows.Media;
using DBUtil;
using System.Windows.Forms;
using System.Drawing;
using Color = System.Windows.Media.Color;

namespace dorvatra.models
{
    /// <summary>
    /// Цвета геометризации
    /// </summary>
    public class GeometrizationColor
    {
        public int id { get; set; }
        public int num { get; set; }
        public int geom_id { get; set; }
        public double minval { get; set; }
        public double maxval { get; set; }
        /// <summary>
        /// Stored as decimal alpha, red, green and blue bytes joined by '|', for example
        /// "255|0|128|0" for an opaque colour with green 128.
        /// </summary>
        public string color { get; set; }
        public bool chkd { get; set; }

        public Color clr
        {
            get
            {
                // An empty string gives White. Otherwise the string must have at least four parts,
                // each parsing as a byte from 0 to 255.
                if (color != "")
                {
                    string[] Col = color.Split(new char[] { '|' });
                    return Color.FromArgb(Byte.Parse(Col[0]), Byte.Parse(Col[1]), Byte.Parse(Col[2]), Byte.Parse(Col[3]));
                }
                return System.Windows.Media.Colors.White;
            }
            set
            {
                color = value.A.ToString() + "|" + value.R.ToString() + "|" + value.G.ToString() + "|" + value.B.ToString();
            }
        }

        public System.Drawing.Color sysColor
        {
            get
            {
                Color cl = clr;
                return System.Drawing.Color.FromArgb(cl.A, clr.R, clr.G, clr.B);
            }
        }

        public double MinVal
        {
            get
            {
                // Only the reading is rounded: a stored 1.23456 reads as 1.235, but minval keeps
                // the full value.
                return System.Math.Round(minval, 3);
            }
            set
            {
                minval = value;
            }
        }

        public double MaxVal
        {
            get
            {
                return System.Math.Round(maxval, 3);
            }
            set
            {
                maxval = value;
            }
        }

        public GeometrizationColor(int pid, int pgeom_id, int pnum, double pminval, double pmaxval, string pcolor, bool pchkd)
        {
            id = pid;
            geom_id = pgeom_id;
            minval = pminval;
            maxval = pmaxval;
            num = pnum;
            color = pcolor;
            chkd = pchkd;
        }

        public GeometrizationColor(double pminval, double pmaxval, string pcolor, bool pchkd, int pnum)
        {
            id = 0;
            geom_id = 0;
            minval = pminval;
            maxval = pmaxval;
            num = pnum;
            color = pcolor;
            chkd = pchkd;
        }

        /// <summary>
        /// num and chkd are not set here, so they keep 0 and false.
        /// </summary>
        public GeometrizationColor(double pminval, double pmaxval, string pcolor)
        {
            id = 0;
            geom_id = 0;
            minval = pminval;
            maxval = pmaxval;
            color = pcolor;
        }

        public void Save()
        {
        }

        /// <summary>
        /// Returns a new bitmap of the given size, filled entirely with the band colour; the caller
        /// owns the bitmap.
        /// </summary>
        public System.Drawing.Bitmap GetColorRect(int width, int height)
        {
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(width, height);
            
            Color cl = clr;
            System.Drawing.Color sysClr = System.Drawing.Color.FromArgb(cl.A, cl.R, cl.G, cl.B);
            
            System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bmp);
            System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(sysClr);

            gr.FillRectangle(brush, 0, 0, bmp.Width, bmp.Height);

            return bmp;
        }
    }
}
