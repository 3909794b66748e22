/*
 * Holds one trial slip circle: its centre, radius and intersections, averaged soil values, the
 * slices cut from it, and the calculation methods with their results. The constructor gives every
 * collection a new empty instance and every number zero. Clone gives a copy whose slices and lists
 * can be changed without touching the source.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using dorvatra.models;

namespace dorvatra.models
{
    public class GeomSection
    {
        public int id { get; set; }
        public double radius { get; set; }
        public GridPoint Center { get; set; }
        public GridPoint Intersect1 { get; set; }
        public GridPoint Intersect2 { get; set; }
        public double wi { get; set; }
        public double Kred { get; set; }
        public double avg_phi { get; set; }
        public double avg_yi { get; set; }
        public double avg_ci { get; set; }
        public double PointX { get; set; }
        public double PointY { get; set; }
        public bool BoolYi { get; set; }
        public bool BoolCi { get; set; }
        public bool BoolPhi { get; set; }
        public ObservableCollection<GeomSlice> SliceList { get; set; }
        public ObservableCollection<GeomSection> ReducedList { get; set; }
        public List<Point> Points { get; set; }
        public int Method_int { get; set; }
        public string Method { get; set; }
        public int SliceCount { get; set; }
        public double Kf { get; set; }
        public List<SlopeCalcMethod> ListMethods { get; set; }
        public GeomSection() { BoolYi = false; BoolCi = false; BoolPhi = false; id = 0; wi = 0.0; radius = 0.0; Kf = 0.0; Kred = 0.0; PointX = 0.0; PointY = 0.0; avg_ci = 0.0; avg_phi = 0.0; avg_yi = 0.0; Center = new GridPoint(); Intersect1 = new GridPoint(); Intersect2 = new GridPoint(); SliceList = new ObservableCollection<GeomSlice>(); ReducedList = new ObservableCollection<GeomSection>(); Points = new List<Point>(); Method = ""; Method_int = 0; ListMethods = new List<SlopeCalcMethod>(); SliceCount = 0; }

        /// <summary>
        /// Slices are copied through GeomSlice.Clone. Points and ListMethods get new lists holding
        /// the same elements, so SlopeCalcMethod objects are still shared. ReducedList is not
        /// copied: the copy keeps the empty one from its constructor.
        /// </summary>
        public GeomSection Clone()
        {
            GeomSection pol = new GeomSection();
            pol.id = this.id;
            pol.BoolYi = this.BoolYi;
            pol.BoolCi = this.BoolCi;
            pol.BoolPhi = this.BoolPhi;
            pol.id = this.id;
            pol.radius = this.radius;
            pol.wi = this.wi;
            pol.Kf = this.Kf;
            pol.Kred = this.Kred;
            pol.PointX = this.PointX;
            pol.PointY = this.PointY;
            pol.avg_ci = this.avg_ci;
            pol.avg_phi = this.avg_phi;
            pol.avg_yi = this.avg_yi;
            // The three GridPoint values are assigned as they are, not cloned.
            pol.Center = this.Center;
            pol.Intersect1 = this.Intersect1;
            pol.Intersect2 = this.Intersect2;
            if (this.SliceList != null) { foreach (GeomSlice pg in this.SliceList) { pol.SliceList.Add(pg.Clone()); } }
            pol.Points = this.Points.ToList();
            pol.Method = this.Method;
            pol.Method_int = this.Method_int;
            pol.ListMethods = this.ListMethods.ToList();
            pol.SliceCount = this.SliceCount;
            return pol;
        }
    }
}
