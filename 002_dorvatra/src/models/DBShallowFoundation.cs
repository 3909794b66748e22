/*
 * Loads bearing-capacity factor tables for shallow foundations and returns Nc, Nq and Ny for a
 * friction angle. Each class reads its table once in the constructor. Each getter call then
 * rebuilds a TableXY curve from the stored rows and passes it to GeoUtils.GetLinear. The Terzaghi
 * and Meyerhof classes key the factors by phi alone. The SP22 class groups rows by a fixed grid of
 * theta values, evaluates the phi curve inside each group, and then evaluates the theta curve
 * across the groups.
 */
using System.Collections.Generic;
using System.Linq;
using DBUtil;
using System.Data;
using dorvatra.common;

namespace dorvatra.models
{
    // Расчет мелкого фундамента
    public class TableShallowTerzaghi
    {
        private List<RecShallowTerzaghi> items { get; set; }
        public TableShallowTerzaghi()
        {
            items = new List<RecShallowTerzaghi>();
            items.Clear();
            ResultData rd = App.db.OpenSQLP("select nc, nq, ny, phi from TERZAGHIMETHOD_N", null, false, true);
            foreach (DataRow R in rd.Data.Rows)
            {
                double lnc = DBUtil.Helper.getDbl(R["nc"].ToString());
                double lnq = DBUtil.Helper.getDbl(R["nq"].ToString());
                double lny = DBUtil.Helper.getDbl(R["ny"].ToString());
                double lphi = DBUtil.Helper.getDbl(R["phi"].ToString());
                items.Add(new RecShallowTerzaghi(lnc, lnq, lny, lphi));
            }
        }

        /// <summary>
        /// Builds phi-to-nq pairs from every row. The curve is rebuilt on each call rather than
        /// kept, so repeated calls repeat the loop; GetNc and GetNy work the same way.
        /// </summary>
        public double GetNq(double phi)
        {
            List<TableXY> technicalList = new List<TableXY>();
            foreach (var I in items)
            {
                technicalList.Add(new TableXY(I.phi, I.nq));
            }
            return GeoUtils.GetLinear(technicalList, phi);
        }

        public double GetNc(double phi)
        {
            List<TableXY> technicalList = new List<TableXY>();
            foreach (var I in items)
            {
                technicalList.Add(new TableXY(I.phi, I.nc));
            }
            return GeoUtils.GetLinear(technicalList, phi);
        }

        public double GetNy(double phi)
        {
            List<TableXY> technicalList = new List<TableXY>();
            foreach (var I in items)
            {
                technicalList.Add(new TableXY(I.phi, I.ny));
            }
            return GeoUtils.GetLinear(technicalList, phi);
        }
    }

    /// <summary>
    /// Same structure and getters as TableShallowTerzaghi, but reads MEYERHOFMETHOD_N.
    /// </summary>
    public class TableShallowMeyerhof
    {
        private List<RecShallowMeyerhof> items { get; set; }
        public TableShallowMeyerhof()
        {
            items = new List<RecShallowMeyerhof>();
            items.Clear();
            ResultData rd = App.db.OpenSQLP("select nc, nq, ny, phi from MEYERHOFMETHOD_N", null, false, true);
            foreach (DataRow R in rd.Data.Rows)
            {
                double lnc = DBUtil.Helper.getDbl(R["nc"].ToString());
                double lnq = DBUtil.Helper.getDbl(R["nq"].ToString());
                double lny = DBUtil.Helper.getDbl(R["ny"].ToString());
                double lphi = DBUtil.Helper.getDbl(R["phi"].ToString());
                items.Add(new RecShallowMeyerhof(lnc, lnq, lny, lphi));
            }
        }

        public double GetNq(double phi)
        {
            List<TableXY> technicalList = new List<TableXY>();
            foreach (var I in items)
            {
                technicalList.Add(new TableXY(I.phi, I.nq));
            }
            return GeoUtils.GetLinear(technicalList, phi);
        }

        public double GetNc(double phi)
        {
            List<TableXY> technicalList = new List<TableXY>();
            foreach (var I in items)
            {
                technicalList.Add(new TableXY(I.phi, I.nc));
            }
            return GeoUtils.GetLinear(technicalList, phi);
        }

        public double GetNy(double phi)
        {
            List<TableXY> technicalList = new List<TableXY>();
            foreach (var I in items)
            {
                technicalList.Add(new TableXY(I.phi, I.ny));
            }
            return GeoUtils.GetLinear(technicalList, phi);
        }
    }

    /// <summary>
    /// Holds TABLE_SP22T512 rows, each keyed by both phi and theta.
    /// </summary>
    public class TableShallowSP22
    {
        private List<RecShallowSP22> items { get; set; }
        public TableShallowSP22()
        {
            items = new List<RecShallowSP22>();
            items.Clear();
            // Columns are read by name from select *, so NC, NQ, NY, THETA and PHI must exist, or
            // the row indexer throws.
            ResultData rd = App.db.OpenSQLP("select * from TABLE_SP22T512", null, false, true);
            foreach (DataRow R in rd.Data.Rows)
            {
                double lnc = DBUtil.Helper.getDbl(R["NC"].ToString());
                double lnq = DBUtil.Helper.getDbl(R["NQ"].ToString());
                double lny = DBUtil.Helper.getDbl(R["NY"].ToString());
                double ltheta = DBUtil.Helper.getDbl(R["THETA"].ToString());
                double lphi = DBUtil.Helper.getDbl(R["PHI"].ToString());
                items.Add(new RecShallowSP22(lnc, lnq, lny, ltheta, lphi));
            }
        }

        /// <summary>
        /// For each theta from 0 to 40 in steps of 5, takes the rows with exactly that theta and
        /// evaluates their phi-to-nq curve at phi. The nine results are then evaluated at theta.
        /// For theta = 12 and phi = 30, each group yields its value at phi 30, and 12 is looked up
        /// among the keys 0, 5, 10, 15 and so on.
        /// </summary>
        public double GetNq(double phi, double theta)
        {
            List<TableXY> technicalList = new List<TableXY>();
            List<TableXY> liquiditiList = new List<TableXY>();
            double[] theta_list = { 0, 5, 10, 15, 20, 25, 30, 35, 40 };
            foreach (double ltheta in theta_list)
            {
                // Must be emptied for each theta, because the same list is refilled per group.
                technicalList.Clear();
                foreach (var I in items)
                {
                    if (I.theta == ltheta)
                    {
                        technicalList.Add(new TableXY(I.phi, I.nq));
                    }
                }
                liquiditiList.Add(new TableXY(ltheta, GeoUtils.GetLinear(technicalList, phi)));
            }
            return GeoUtils.GetLinear(liquiditiList, theta);
        }

        /// <summary>
        /// Same two-stage lookup as GetNq, applied to column nc.
        /// </summary>
        public double GetNc(double phi, double theta)
        {
            List<TableXY> technicalList = new List<TableXY>();
            List<TableXY> liquiditiList = new List<TableXY>();
            double[] theta_list = { 0, 5, 10, 15, 20, 25, 30, 35, 40 };
            foreach (double ltheta in theta_list)
            {
                technicalList.Clear();
                foreach (var I in items)
                {
                    if (I.theta == ltheta)
                    {
                        technicalList.Add(new TableXY(I.phi, I.nc));
                    }
                }
                liquiditiList.Add(new TableXY(ltheta, GeoUtils.GetLinear(technicalList, phi)));
            }
            return GeoUtils.GetLinear(liquiditiList, theta);
        }

        /// <summary>
        /// Same two-stage lookup as GetNq, applied to column ny.
        /// </summary>
        public double GetNy(double phi, double theta)
        {
            List<TableXY> technicalList = new List<TableXY>();
            List<TableXY> liquiditiList = new List<TableXY>();
            double[] theta_list = { 0, 5, 10, 15, 20, 25, 30, 35, 40 };
            foreach (double ltheta in theta_list)
            {
                technicalList.Clear();
                foreach (var I in items)
                {
                    if (I.theta == ltheta)
                    {
                        technicalList.Add(new TableXY(I.phi, I.ny));
                    }
                }
                liquiditiList.Add(new TableXY(ltheta, GeoUtils.GetLinear(technicalList, phi)));
            }
            return GeoUtils.GetLinear(liquiditiList, theta);
        }
    }
}
