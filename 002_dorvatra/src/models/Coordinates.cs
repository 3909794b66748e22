/*
 * Converts one point between four coordinate systems: geographic latitude and longitude, Mercator
 * metres (X, Y), plan coordinates relative to the origin App.prjX/App.prjY (PlanX, PlanY) and
 * canvas pixels (CanvX, CanvY). Each constructor starts from one system and fills the others. It
 * uses the ellipsoidal Mercator formulas, App.RasterRes for the plan-to-canvas scale and
 * App.CanvHeight to flip Y. For latitude/longitude, local and canvas input, the offset from the
 * origin is also scaled by a latitude-dependent factor built from get_width_m and GetK, so plan
 * units differ from raw Mercator units.
 */
using System;
using System.Collections.Generic;


namespace dorvatra.models
{
    public class Coordinates
    {

        private const double PI_2 = 1.5707963267948966;	/* for Mercator */
        private const double MAX_LAT = 89.5;	        /* used for Mercator mapping */

        /* Equatorial radius for WGS-84 */
        private const double R_MAJOR = 6378137.0;

        /* Polar radius for WGS-84 */
        private const double R_MINOR = 6356752.3142;

        /* Average radius for map projections, and geocoding */
        private const double R_AVG = 6371000.0;

        /* degrees to real world conversion ratio */
        private const double DEG_RAD = 0.017453292519943295;
        private const double RAD_DEG = 57.29577951308232;
        /// <summary>
        /// ECCENT is the first eccentricity of the WGS-84 ellipsoid, computed from the two radii.
        /// ECCNTH is half of it, the exponent used by merc_y and unmerc_y.
        /// </summary>
        private static double ECCENT = Math.Sqrt(1.0 - Math.Pow((R_MINOR / R_MAJOR), 2.0));
        private static double ECCNTH = ECCENT * 0.5;

        public string GetLatLong
        {
            get
            {
                string ll = "";
                // Zero falls into the else branches, so latitude 0 prints as 0S and longitude 0 as
                // 0W. For example, -33.5 and 151.2 give "33.5S; 151.2E".
                if (Latitude > 0)
                {
                    ll = ll + Math.Round(this.Latitude, 6).ToString() + "N; ";
                }
                else
                {
                    ll = ll + Math.Abs(Math.Round(this.Latitude, 6)).ToString() + "S; ";
                }

                if (Longitude > 0)
                {
                    ll = ll + Math.Round(this.Longitude, 6).ToString() + "E";
                }
                else
                {
                    ll = ll + Math.Abs(Math.Round(this.Longitude, 6)).ToString() + "W";
                }
                return ll;
            }
        }
    

    private static double merc_x(double longitude)
    {
        return R_MAJOR * longitude * DEG_RAD;
    }

    /// <summary>
    /// This is the inverse of merc_x: metres back to degrees of longitude.
    /// </summary>
    private static double unmerc_x(double longitude)
    {
        return longitude * RAD_DEG / R_MAJOR;
    }

    private static double merc_y(double latitude)
    {
        // Latitude is clamped to ±MAX_LAT because Mercator y grows without bound toward the poles.
        if (latitude > MAX_LAT)
                latitude = MAX_LAT;
            if (latitude < -MAX_LAT)
                latitude = -MAX_LAT;

            var c = latitude * DEG_RAD;
            var ts = ECCENT * Math.Sin(c);
            var phi = Math.Pow((1 - ts) / (1 + ts), ECCNTH);
            // Ellipsoidal Mercator northing: the tangent term is the spherical form, and phi
            // corrects it for eccentricity.
            var y = -R_MAJOR * Math.Log(Math.Tan(0.5 * (PI_2 - c)) / phi);

            return y;
        }

        private static double unmerc_y(double y) 
        {
            // The inverse has no closed form. It starts from the spherical latitude and iterates
            // until the correction falls to 1e-9 radians or 15 passes have run, then returns
            // degrees.
            double ts = Math.Exp(-y / R_MAJOR);
            double phi = PI_2 - 2 * Math.Atan(ts);
            uint i = 0;
            double dphi = 1.0;
            while ((dphi >= 0 ? dphi : -dphi) > 0.000000001 && i++ < 15)
            {
                double con = ECCENT * Math.Sin(phi);
                dphi = PI_2 - 2 * Math.Atan(ts * Math.Pow((1.0 - con) / (1.0 + con), ECCNTH)) - phi;
                phi += dphi;
            }
            return phi * RAD_DEG;
        }

        public static double get_width_m(double lat, double width_grad)
        {
            double width;
            // Uses the spherical law of cosines for two points on the same latitude that are
            // width_grad degrees of longitude apart, multiplied by the mean radius. At latitude 60
            // the result is about half the equator value for the same span.
            double alpha = Math.Acos(Math.Sin(DEG_RAD * lat) * Math.Sin(DEG_RAD * lat) + Math.Cos(DEG_RAD * lat) * Math.Cos(DEG_RAD * lat) * Math.Cos(DEG_RAD * width_grad));
            width = alpha * R_AVG;
            return width;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double CanvX { get; set; }
        public double CanvY { get; set; }
        public double PlanX { get; set; }
        public double PlanY { get; set; }

        //разница в длине градуса долготы на разной широте
        public double GetK(double lat)
        {
            // k comes from linear interpolation between the last App.latconv key at or below lat
            // and the first key at or above it, in enumeration order; these are the nearest keys
            // only if the keys enumerate in ascending order. If lat is outside the table, or a
            // bracketing key is 0, K2 + K3·lat is used instead.
            double l1 = 0, l2 = 0, k1 = 0, k2 = 0, lk;
            double k = K2 + K3 * lat;
            foreach (KeyValuePair<double, double> kvp in App.latconv)
            {
                if (kvp.Key <= lat) { l1 = kvp.Key; k1 = kvp.Value; };
                // An l2 of 0 marks "not found yet", so only the first key that is at or above lat
                // is kept.
                if (kvp.Key >= lat) { if (l2 == 0) { l2 = kvp.Key; k2 = kvp.Value; } };
            }
            if (l1 != 0 && l2 != 0)
            {
                // Linear interpolation, e.g. keys 50→1.0 and 60→1.2 give 1.1 at lat 55. When lat
                // equals a key, l1 and l2 are both that key and k is that key's value.
                lk = (l2 == l1) ? 0 : (lat - l1) / (l2 - l1);
                k = k1 + (k2 - k1) * lk;
            }

            return k;
            
        }

        private const double K2 = 0.98469;
        private const double K3 = 0.00408;

        public Coordinates(double Lat, double Long)
        {
            Latitude = Lat;
            Longitude = Long;
            // cur_k is the ratio of the equator width to the width at this latitude for the same
            // longitude span, divided by k. Here the origin offsets are divided by it, while the
            // "L" and "C" constructors multiply by it again using the point's own latitude.
            double k = GetK(this.Latitude);
            var curWidth = get_width_m(0, 0.03);
            var curHeight = get_width_m(Latitude, 0.03);
            var cur_k = curWidth / curHeight / k;
            X = merc_x(Long);
            Y = merc_y(Lat);
            // Both origin coordinates must be non-zero. Otherwise PlanX and PlanY are 0, X and Y
            // keep raw Mercator values, and the canvas position is (0, CanvHeight).
            if ((App.prjX != 0) & (App.prjY != 0))
            {
                PlanX = X - App.prjX;
                PlanY = Y - App.prjY;
                PlanX = PlanX / cur_k;
                PlanY = PlanY / cur_k;
                X = PlanX + App.prjX;
                Y = PlanY + App.prjY;
            }
            else
            {
                PlanX = 0;
                PlanY = 0;
            }
            // Canvas Y grows downward, so plan Y is flipped. With CanvHeight 1000 and RasterRes
            // 0.5, PlanY 100 gives CanvY = 1000 - 200 = 800.
            CanvX = PlanX / App.RasterRes;
            CanvY = App.CanvHeight - PlanY / App.RasterRes;
        }

        public Coordinates(double Xc, double Yc, string tp)
        {

            // tp selects the input system: "G" and "M" take Mercator metres and are handled
            // identically, "L" takes plan coordinates and "C" takes canvas pixels. Any other value
            // leaves every property at 0.
            if (tp == "G")
            {
                X = Xc;
                Y = Yc;
                PlanX = Xc - App.prjX;
                PlanY = Yc - App.prjY;
                CanvX = PlanX / App.RasterRes;
                CanvY = App.CanvHeight - PlanY / App.RasterRes;
                Longitude = unmerc_x(X);
                Latitude = unmerc_y(Y);
            }
            else if (tp == "L")
            {
                X = Xc + App.prjX;
                Y = Yc + App.prjY;
                PlanX = Xc;
                PlanY = Yc;
                CanvX = PlanX / App.RasterRes;
                CanvY = App.CanvHeight - PlanY / App.RasterRes;
                Longitude = unmerc_x(X);
                Latitude = unmerc_y(Y);
                // This is a two-pass conversion. The first pass only supplies a latitude for
                // cur_k; X, Y, latitude and longitude are then recomputed from the scaled offset.
                // PlanX, PlanY and the canvas values keep the unscaled input.
                double k = GetK(this.Latitude);
                var curWidth = get_width_m(0, 0.03);
                var curHeight = get_width_m(Latitude, 0.03);
                var cur_k = curWidth / curHeight / k;
                X = Xc * cur_k + App.prjX;
                Y = Yc * cur_k + App.prjY;
                Longitude = unmerc_x(X);
                Latitude = unmerc_y(Y);
            }
            else if (tp == "C")
            {
                CanvX = Xc;
                CanvY = Yc;
                PlanX = Xc * App.RasterRes;
                // Inverts the canvas flip: PlanY = (CanvHeight - CanvY) · RasterRes.
                PlanY = (App.CanvHeight - Yc) * App.RasterRes;
                X = PlanX + App.prjX;
                Y = PlanY + App.prjY;
                Longitude = unmerc_x(X);
                Latitude = unmerc_y(Y);
                double k = GetK(this.Latitude);
                var curWidth = get_width_m(0, 0.03);
                var curHeight = get_width_m(Latitude, 0.03);
                var cur_k = curWidth / curHeight / k;
                X = PlanX * cur_k + App.prjX;
                Y = PlanY * cur_k + App.prjY;
                Longitude = unmerc_x(X);
                Latitude = unmerc_y(Y);

            }
            else if (tp == "M")
            {
                X = Xc;
                Y = Yc;
                PlanX = Xc - App.prjX;
                PlanY = Yc - App.prjY;
                CanvX = PlanX / App.RasterRes;
                CanvY = App.CanvHeight - PlanY / App.RasterRes;
                Longitude = unmerc_x(X);
                Latitude = unmerc_y(Y);
            }
        }

        public override string ToString()
        {
            return "Lat " + Math.Round(Latitude, 6).ToString() + " Long " + Math.Round(Longitude, 6).ToString() + " X " + Math.Round(PlanX, 2).ToString() + " Y " + Math.Round(PlanY, 2).ToString();
        }
    }
}
