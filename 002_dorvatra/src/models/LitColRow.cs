/*
 * Mutable record of one row's numeric values, text fields, a lithology code and WPF brush and
 * image values; the constructor only sets defaults, and nothing here is computed or checked.
 */
namespace dorvatra.models
{
    /// <summary>
    /// объект строки графы таблицы литологии
    /// </summary>
    public class LitColRow
    {
        public double id { get; set; }
        public double depth { get; set; }
        public double z { get; set; }
        public double h { get; set; }
        public string geo { get; set; }
        public int litology { get; set; }
        public string description { get; set; }

        public double Gamma { get; set; } 
        public double w { get; set; } 
        public double E { get; set; } 
        public double phi { get; set; } 
        public double c { get; set; } 
        public double IL { get; set; } 
        public double Idc { get; set; } 
        public double sr { get; set; } 
        public double pdth { get; set; } 
        public double ath { get; set; } 
        public double mth { get; set; } 
        public double itot { get; set; } 
        public double wtot { get; set; } 
        public double wp { get; set; } 
        public double wm { get; set; } 
        public double ip { get; set; } 
        public double dsal { get; set; } 
        public string com { get; set; }
        public string ige { get; set; }
        public double link_testplaces {get; set;}

        /// <summary>
        /// These two properties carry WPF media objects alongside the data, so the class depends on
        /// System.Windows.Media.
        /// </summary>
        public System.Windows.Media.TileBrush bgbrush { get; set; }
        public System.Windows.Media.ImageSource bgsource { get; set; }

        /// <summary>
        /// Strings start empty rather than null, so they can be shown or concatenated without null
        /// checks; id, link_testplaces and bgsource are not assigned and keep the language defaults
        /// of 0 and null.
        /// </summary>
        public LitColRow()
        {
            this.depth = 0;
            this.z = 0;
            this.h = 0;
            this.geo = "";
            // Only the lithology code starts at -1 instead of 0, so a row whose code was never
            // assigned can be told apart from one set to 0.
            this.litology = -1;
            this.description = "";
            this.ige = "";

            this.Gamma = 0;
            this.w = 0;
            this.E = 0;
            this.phi = 0;
            this.c = 0;
            this.IL = 0;
            this.Idc = 0;
            this.sr = 0;
            this.pdth = 0;
            this.ath = 0;
            this.mth = 0;
            this.itot = 0;
            this.wtot = 0;
            this.wp = 0;
            this.wm = 0;
            this.ip = 0;
            this.dsal = 0;
            this.com = "";
            this.bgbrush = null;
        }
    }
}
