/*
 * Holds the geometry and forces of one slice of a slip circle, together with the soil layers it
 * cuts through. The constructor sets most numbers to zero and creates empty lists and a new M
 * point. Clone copies the numeric values, but the Points and layers lists are shared with the
 * source.
 */
using System.Collections.Generic;
using System.Windows;

namespace dorvatra.models
{
    public class GeomSlice
    {
        public int id { get; set; }
        public double ci { get; set; }
        public double wi { get; set; }
        public double phi { get; set; }
        public double li { get; set; }
        public double di { get; set; }
        public double ri { get; set; }
        public double ui { get; set; }
        public double Ni { get; set; }
        public double Ti { get; set; }
        public double yi { get; set; }
        public double pos_x { get; set; }
        public double top { get; set; }
        public double bottom { get; set; }
        public double hi { get; set; }
        public double ffi { get; set; }
        public double width { get; set; }
        public double Ei { get; set; }
        public double betta { get; set; }
        public double zi { get; set; }
        public double delta { get; set; }
        public Point M { get; set; }
        public double Fxi { get; set; }
        public double Fyi { get; set; }
        public double theta { get; set; }
        public List<GeomLayer> layers { get; set; }
        public int LayerCount { get; set; }
        public List<Point> Points { get; set; }

        public GeomSlice() { id = 0; ci = 0.0; wi = 0.0; yi = 0.0; phi = 0.0; li = 0.0; di = 0.0; ri = 0.0; ui = 0.0; Ni = 0.0; Ti = 0.0; ffi = 0.0; Ei = 0.0; zi = 0.0; betta = 0.0; Fxi = 0.0; Fyi = 0.0; width = 0.0; theta = 0.0; layers = new List<GeomLayer>(); LayerCount = 0; Points = new List<Point>(); M = new Point(); }

        /// <summary>
        /// hi, ffi, delta and M are not copied, so the copy has 0 for the three numbers and a new
        /// Point for M.
        /// </summary>
        public GeomSlice Clone()
        {
            // Because Points and layers are the same list objects, adding to or removing from them
            // in the copy also changes the source.
            return new GeomSlice()
            {
                id = this.id,
                ci = this.ci,
                wi = this.wi,
                yi = this.yi,
                phi = this.phi,
                li = this.li,
                di = this.di,
                ri = this.ri,
                ui = this.ui,
                Ni = this.Ni,
                Ti = this.Ti,
                Ei = this.Ei,
                zi = this.zi,
                Fxi = this.Fxi,
                Fyi = this.Fyi,
                betta = this.betta,
                theta = this.theta,
                width = this.width,
                pos_x = this.pos_x,
                top = this.top,
                bottom = this.bottom,
                Points = this.Points,
                layers = this.layers,
                LayerCount = this.LayerCount
            };
        }
    }
}
