/*
 * Describes one coloured value band: a stored min/max range, a colour kept as text, a checked flag
 * and a link id saved into link_buildings. The clr property converts between that text and a WPF
 * colour, MinVal and MaxVal show the stored range divided by 10000, Save writes the row, and
 * GetColorRect draws the colour as a GDI+ bitmap.
 */
using System;
using System.Drawing;
using System.Windows.Media;

namespace dorvatra.models
{
    public class BedCoefColor
    {
        public int id { get; set; }
        public int bld_id { get; set; }
        public double minval { get; set; }
        public double maxval { get; set; }
        public string color { get; set; }
        public bool chkd { get; set; }
        /// <summary>
        /// The colour is stored as decimal bytes in A|R|G|B order, so opaque red is "255|255|0|0";
        /// an empty string reads back as white.
        /// </summary>
        public System.Windows.Media.Color clr
        {
            get
            {
                if (this.color !="")
                {
                    string[] cs = this.color.Split('|');
                    return System.Windows.Media.Color.FromArgb(byte.Parse((cs[0])), byte.Parse(cs[1]), byte.Parse(cs[2]), byte.Parse(cs[3]));
                }
                return Colors.White;
            }
            set
            {
                color = value.A.ToString() + "|" + value.R.ToString() + "|" + value.G.ToString() + "|" + value.B.ToString();
            }
        }

        /// <summary>
        /// The stored value is 10000 times the displayed one: minval 15000 reads as 1.5, rounded to
        /// three decimals, and setting 1.5 stores 15000.
        /// </summary>
        public double MinVal
        {
            get { return Math.Round(minval/ 10000, 3); }
            set { minval = value * 10000; }
        }
        public double MaxVal
        {
            get { return Math.Round(maxval / 10000, 3); }
            set { maxval = value * 10000; }
        }
        public BedCoefColor(int pid, int pbld_id, double pminval, double pmaxval, string pcolor, bool pchkd)
        {
            this.id = pid;
            this.bld_id = pbld_id;
            this.minval = pminval;
            this.maxval = pmaxval;
            this.color = pcolor;
            this.chkd = pchkd;
        }
        public BedCoefColor( double pminval, double pmaxval, string pcolor)
        {
            this.minval = pminval;
            this.maxval = pmaxval;
            this.color = pcolor;
        }
        /// <summary>
        /// A zero id first draws a new id from the bedcoefficientcolor generator. The checked flag
        /// is written as 1 or 0.
        /// </summary>
        public void Save()
        {
            if (this.id == 0)
                this.id = App.db.GetId("bedcoefficientcolor");
            int chkd = 0;
            if (this.chkd) chkd = 1;
            App.db.ExecSQLP("update or insert into bedcoefficientcolor (id, minval, maxval, color, checked, link_buildings) values(@p1, @p2, @p3, @p4, @p5, @p6)", 
                           new object[] { this.id, this.minval, this.maxval, this.color, chkd, this.bld_id });
        }
        /// <summary>
        /// The WPF colour, alpha included, is copied into a GDI+ colour and fills the whole bitmap.
        /// </summary>
        public Bitmap GetColorRect(int width, int height)
        {
            Bitmap imaged = new Bitmap(width, height);
            System.Drawing.Color clrtofill = System.Drawing.Color.FromArgb(clr.A, clr.R, clr.G, clr.B);
            Graphics gd = Graphics.FromImage(imaged);
            System.Drawing.SolidBrush shBrush = new System.Drawing.SolidBrush(clrtofill);
            gd.FillRectangle(shBrush, 0, 0, imaged.Width, imaged.Height);  
            return imaged;
        }
    }
}
