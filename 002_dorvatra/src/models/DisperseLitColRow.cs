/*
 * Holds one row of a lithologic column for display in a WPF view. Its properties ending in Frm
 * wrap plain fields as strings and raise change notifications. A row is either created new for a
 * test place, taking a fresh id from the database, or loaded from a litologic_column DataRow.
 * Assigning IgeFrm fills the description, geo and brush from that Ige. Save writes the row back,
 * keyed by id and test place.
 */
using DBUtil;
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace dorvatra.models {
    public class DisperseLitColRow : INotifyPropertyChanged {
        public double id { get;  set; }
        public string geo { get; set; }
        public double depth { get;  set; }
        public double z { get; set; }
        public double h { get; set; }
        public double rowheight { get; set; }
        public TileBrush bgbrush { get; set; }
        public string description { get; set; }
        public TestPlace tp;
        public string CPTname { get; set; }
        public Ige ige { get; set; }
        /// <summary>
        /// Resolves the test place through App.prj and takes a new id for litologic_column before
        /// assigning the Ige.
        /// </summary>
        public DisperseLitColRow(int tpid, Ige pige)
        {
            tp = App.prj.GetTestPlace(tpid);
            
            id = App.db.GetId("litologic_column", false, true);

            IgeFrm = pige;
        }

        public DisperseLitColRow(DataRow row)
        {
            id = Convert.ToInt32(row["ID"]);

            depth = Convert.ToDouble(row["DEPTH"]);
            z = Convert.ToDouble(row["Z"]);
            
            h = Convert.ToDouble(row["H"]);
            
            IgeFrm = new Ige(Convert.ToInt32(row["LINK_IGE"]));

        }

        public TileBrush bgbrushFrm
        {
            get { return bgbrush;  }
            set { this.bgbrush = value; }
        }

        public string HeightFrm
        {
            // A zero h shows the default "40"; otherwise rowheight is scaled by 40, so a rowheight
            // of 2.5 gives "100".
            get { if (h == 0) return "40"; return (rowheight * 40).ToString(); }
            set { rowheight = Helper.getDbl(value); }
        }
        public string geoFrm { get { return geo; } set { this.geo = value; } }
        public string descriptionFrm { get { return description; } set { this.description = value; } }
        public string zFrm { get { return z.ToString(); } set { z = Helper.getDbl(value); OnPropertyChanged("zFrm"); } }
        /// <summary>
        /// Sets h and rowheight to the same parsed value and also notifies HeightFrm, so the
        /// displayed row height follows h.
        /// </summary>
        public string hFrm { get { return h.ToString(); } set { h = Helper.getDbl(value);rowheight = Helper.getDbl(value); OnPropertyChanged("hFrm"); OnPropertyChanged("HeightFrm"); } }
        public string depthFrm { get { return depth.ToString(); } set { depth = Helper.getDbl(value); OnPropertyChanged("depthFrm"); } }
        public string CPTnameFrm { get { return CPTname; } set { CPTname = value.ToString(); OnPropertyChanged("CPTnameFrm"); } }
        public Ige IgeFrm
        {
            get { return ige; }
            set
            {
                ige = value;
                // Index 3 of IgeCharList must hold a OneChar whose X becomes the description, and
                // index 2 one whose X becomes geo. These setters raise no notifications
                // themselves, hence the explicit calls below.
                descriptionFrm = ((OneChar)ige.IgeCharList[3]).X;
                geoFrm = ((OneChar)ige.IgeCharList[2]).X;
                bgbrushFrm = ige.bgbrushFrm;
                OnPropertyChanged("descriptionFrm");
                OnPropertyChanged("geoFrm");
                OnPropertyChanged("bgbrushFrm");
                
            }
        }

		public void Save()
		{
			// The statement updates the row matching both ID and LINK_TESTPLACES, or inserts it,
			// with the array supplying @p1 to @p6 in order.
			App.db.ExecSQLP("update or insert into litologic_column (ID, DEPTH, Z, H, LINK_IGE, LINK_TESTPLACES) values (@p1, @p2, @p3, @p4, @p5, @p6) matching (ID, LINK_TESTPLACES) ", new object[] { id, depth,            z, h,      ige.Id, tp.id }, true, true);
		}

		public event PropertyChangedEventHandler PropertyChanged;
        // The CallerMemberName attribute that is applied to the optional propertyName  
        // parameter causes the property name of the caller to be substituted as an argument.  
        public void OnPropertyChanged([CallerMemberName] string prop="") {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

    }
}
