/*
 * Loads pile-design lookup tables from the database into memory and answers queries against them.
 * Each class runs one select in its constructor through App.db.OpenSQLP, converts every row with
 * DBUtil.Helper and keeps the records in a private list, so the database is read once per
 * instance. Each getter builds TableXY pairs from chosen columns and passes them, with the query
 * value, to GeoUtils.GetLinear. Two-argument getters do this in two stages: first inside each
 * group of rows that share a fixed grid value, then across the groups. Some getters pick rows by
 * list index, or replace the result with a floor value or a constant.
 */
using System.Collections.Generic;
using System.Linq;
using DBUtil;
using System.Data;
using dorvatra.common;

namespace dorvatra.models
{
    /// <summary>
    /// Holds tablepile73 rows as (il, h, fi) values for a lookup of fi by h and il.
    /// </summary>
    public class TablePileSP2473Lab
    {
        private List<RecPileSP2473Lab> items { get; set; }
        public TablePileSP2473Lab()
        {
            items = new List<RecPileSP2473Lab>();
            items.Clear();
            ResultData rd = App.db.OpenSQLP("select il, h, fi from tablepile73", null, false, true);
            foreach (DataRow R in rd.Data.Rows)
            {
                double lil = DBUtil.Helper.getDbl(R["il"].ToString());
                double lh = DBUtil.Helper.getDbl(R["h"].ToString());
                double lfi = DBUtil.Helper.getDbl(R["fi"].ToString());
                items.Add(new RecPileSP2473Lab(lil, lh, lfi));
            }
        }

        /// <summary>
        /// Two-stage lookup: for each il in the fixed grid, the rows with exactly that il give an
        /// h-to-fi curve evaluated at h; the nine results then form an il curve evaluated at il.
        /// Rows whose il is not exactly one of the grid values never take part.
        /// </summary>
        public double GetFi(double h, double il)
        {
            List<TableXY> technicalList = new List<TableXY>();
            List<TableXY> liquiditiList = new List<TableXY>();
            double[] il_list = { 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9, 1.0 };
            foreach (double ltil in il_list)
            {
                // The same list is reused for every grid value, so it must be emptied before the
                // next group is collected.
                technicalList.Clear();
                foreach (var I in items)
                {
                    if (I.il == ltil)
                    {
                        technicalList.Add(new TableXY(I.h, I.fi));
                    }
                }
                liquiditiList.Add(new TableXY(ltil, GeoUtils.GetLinear(technicalList, h)));
            }
            return GeoUtils.GetLinear(liquiditiList, il);
        }
    }

    /// <summary>
    /// Holds tablepeck57 rows as integers and answers one-dimensional lookups keyed by N.
    /// </summary>
    public class TablePeck57
    {
        private List<RecTablePeck57> items { get; set; }
        public TablePeck57()
        {
            items = new List<RecTablePeck57>();
            items.Clear();
            ResultData rd = App.db.OpenSQLP("select N, GAMMA, IDP, PHI from tablepeck57", null, false, true);
            foreach (DataRow R in rd.Data.Rows)
            {
                int i_n = DBUtil.Helper.getInt(R["N"].ToString());
                int i_gamma = DBUtil.Helper.getInt(R["GAMMA"].ToString());
                int i_idp = DBUtil.Helper.getInt(R["IDP"].ToString());
                int i_phi = DBUtil.Helper.getInt(R["PHI"].ToString());
                items.Add(new RecTablePeck57(i_n, i_gamma, i_idp, i_phi));
            }
        }

        /// <summary>
        /// Pairs every row's N with its PHI; GetGamma and GetID below follow the same pattern with
        /// other columns.
        /// </summary>
        public double GetPhi(int N)
        {
            List<TableXY> technicalList = new List<TableXY>();
            foreach (var I in items)
            {
                technicalList.Add(new TableXY(I.N, I.PHI));
            }
            return GeoUtils.GetLinear(technicalList, N);
        }

        public double GetGamma(int N)
        {
            List<TableXY> technicalList = new List<TableXY>();
            foreach (var I in items)
            {
                technicalList.Add(new TableXY(I.N, I.GAMMA));
            }
            return GeoUtils.GetLinear(technicalList, N);
        }

        public double GetID(int N)
        {
            List<TableXY> technicalList = new List<TableXY>();
            foreach (var I in items)
            {
                technicalList.Add(new TableXY(I.N, I.ID));
            }
            return GeoUtils.GetLinear(technicalList, N);
        }
    }

    /// <summary>
    /// Holds tablepile77lab rows, each keyed by phi and carrying the coefficient columns a1, a2,
    /// a3, a41 and a42.
    /// </summary>
    public class TablePileSP2477Lab
    {
        private List<RecPileSP2477Lab> items { get; set; }
        public TablePileSP2477Lab()
        {
            items = new List<RecPileSP2477Lab>();
            items.Clear();
            ResultData rd = App.db.OpenSQLP("select a1, a2, a3, a41, a42, dh, phi from tablepile77lab", null, false, true);
            foreach (DataRow R in rd.Data.Rows)
            {
                double la1 = DBUtil.Helper.getDbl(R["a1"].ToString());
                double la2 = DBUtil.Helper.getDbl(R["a2"].ToString());
                double la3 = DBUtil.Helper.getDbl(R["a3"].ToString());
                double la41 = DBUtil.Helper.getDbl(R["a41"].ToString());
                double la42 = DBUtil.Helper.getDbl(R["a42"].ToString());
                double ldh = DBUtil.Helper.getDbl(R["dh"].ToString());
                double lphi = DBUtil.Helper.getDbl(R["phi"].ToString());
                items.Add(new RecPileSP2477Lab(la1, la2, la3, la41, la42, ldh, lphi));
            }
        }

        /// <summary>
        /// Evaluates the phi-to-a1 curve over all rows; a negative result is replaced by the fixed
        /// value 9.5.
        /// </summary>
        public double GetA1(double phi)
        {
            List<TableXY> technicalList = new List<TableXY>();
            foreach (var I in items)
            {
                technicalList.Add(new TableXY(I.phi, I.a1));
            }
            double a1 = GeoUtils.GetLinear(technicalList, phi);
            if (a1 < 0)
                return 9.5;
            else return a1;
        }

        /// <summary>
        /// Same as GetA1 for column a2, with 18.6 returned for a negative result.
        /// </summary>
        public double GetA2(double phi)
        {
            List<TableXY> technicalList = new List<TableXY>();
            foreach (var I in items)
            {
                technicalList.Add(new TableXY(I.phi, I.a2));
            }
            double a2 = GeoUtils.GetLinear(technicalList, phi);
            if (a2 < 0)
                return 18.6;
            else return a2;
        }

        /// <summary>
        /// Two-stage lookup: within each phi group of the grid 23 to 39 in steps of 2, the
        /// del-to-a3 curve is evaluated at h / diametr, then the nine results are evaluated at phi.
        /// </summary>
        public double GetA3(double phi, double diametr, double h)
        {
            List<TableXY> technicalList = new List<TableXY>();
            List<TableXY> liquiditiList = new List<TableXY>();
            double[] phi_list = { 23, 25, 27, 29, 31, 33, 35, 37, 39 };
            foreach (double lphi in phi_list)
            {
                technicalList.Clear();
                foreach (var I in items)
                {
                    if (I.phi == lphi)
                    {
                        technicalList.Add(new TableXY(I.del, I.a3));
                    }
                }
                // A diametr of zero gives an infinite ratio, or NaN when h is also zero, because
                // double division does not throw.
                liquiditiList.Add(new TableXY(lphi, GeoUtils.GetLinear(technicalList, (h / diametr))));
            }
            // The grid value is always computed, but it is replaced below when both the ratio and
            // phi fall outside the grid corners.
            double a3 = GeoUtils.GetLinear(liquiditiList, phi);

            // A corner constant applies only when both conditions hold. For example, h = 2 and
            // diametr = 1 give a ratio of 2, which is below 4, and phi = 20 is below 23, so the
            // method returns 0.78. With phi = 30 and the same ratio, a3 is returned. A ratio
            // between 4 and 25 always falls through to a3.
            if ((h / diametr < 4) && phi < 23)
                return 0.78;
            else if ((h / diametr < 4) && phi > 39)
                return 0.87;
            else if ((h / diametr > 25) && phi < 23)
                return 0.44;
            else if ((h / diametr > 25) && phi > 39)
                return 0.77;
            else return a3;
        }

        /// <summary>
        /// Uses column a41 for diameters below 0.8 and a42 otherwise, so 0.6 reads a41 and 0.8
        /// reads a42. Rows that hold 0 in the chosen column are skipped and never enter the phi
        /// curve.
        /// </summary>
        public double GetA4(double phi, double diametr)
        {
            List<TableXY> technicalList = new List<TableXY>();
            foreach (var I in items)
            {
                if (diametr < 0.8){
                    if (I.a41 != 0) technicalList.Add(new TableXY(I.phi, I.a41));
                }
                else{
                    if (I.a42 != 0) technicalList.Add(new TableXY(I.phi, I.a42)); 
                }
            }
            return GeoUtils.GetLinear(technicalList, phi);
        }
    }

    /// <summary>
    /// Holds TablePileSP72Lab rows with two resistance columns, one for soil types below 5 and one
    /// for the rest.
    /// </summary>
    public class TablePileSP2472Lab
    {
        private List<RecPileSP2472Lab> items { get; set; }
        public TablePileSP2472Lab()
        {
            items = new List<RecPileSP2472Lab>();
            items.Clear();
            ResultData rd = App.db.OpenSQLP("select h, il, rsand, rclay from TablePileSP72Lab", null, false, true);
            foreach (DataRow R in rd.Data.Rows)
            {
                double lh = DBUtil.Helper.getDbl(R["h"].ToString());
                double lil = DBUtil.Helper.getDbl(R["il"].ToString());
                double lrsand = DBUtil.Helper.getDbl(R["rsand"].ToString());
                double lrclay = DBUtil.Helper.getDbl(R["rclay"].ToString());
                items.Add(new RecPileSP2472Lab(lh, lil, lrsand, lrclay));
            }
        }

        /// <summary>
        /// Two-stage lookup over the il grid 0 to 0.6. Within each il group the h curve is
        /// evaluated at h, then the results are evaluated at il. soiltype 4 reads rclay and
        /// soiltype 5 reads rsand. Rows with an il off the grid are ignored.
        /// </summary>
        public double GetR(double h, double il, int soiltype)
        {
            List<TableXY> technicalList = new List<TableXY>();
            List<TableXY> liquiditiList = new List<TableXY>();
            double[] il_list = { 0, 0.1, 0.2, 0.3, 0.4, 0.5, 0.6 };
            foreach (double ltil in il_list)
            {
                technicalList.Clear();
                foreach (var I in items)
                {
                    if (I.il == ltil)
                    {
                        if (soiltype < 5)
                        {
                            technicalList.Add(new TableXY(I.h, I.rclay));
                        }
                        else
                        {
                            technicalList.Add(new TableXY(I.h, I.rsand));
                        }
                    }
                }
                liquiditiList.Add(new TableXY(ltil, GeoUtils.GetLinear(technicalList, h)));
            }
            return GeoUtils.GetLinear(liquiditiList, il);
        }
    }

    /// <summary>
    /// Holds tablepilesp24t716 rows. The getters key coefficients by qs or fs and raise any result
    /// below the last row's value up to that value.
    /// </summary>
    public class TablePileSP24T716
    {
        private List<RecPileSP24T716> items { get; set; }
        public TablePileSP24T716()
        {
            items = new List<RecPileSP24T716>();
            items.Clear();
            // Columns are read by name from select *, so each named column must exist, or the
            // DataRow indexer throws.
            ResultData rd = App.db.OpenSQLP("select * from tablepilesp24t716", null, false, true);
            foreach (DataRow R in rd.Data.Rows)
            {
                int i_qs = DBUtil.Helper.getInt(R["QS"].ToString());
                double lB1sc = DBUtil.Helper.getDbl(R["B1SC"].ToString());
                double lb1dr = DBUtil.Helper.getDbl(R["B1DR"].ToString());
                int i_fs = DBUtil.Helper.getInt(R["FS"].ToString());
                double lBiS = DBUtil.Helper.getDbl(R["BIS"].ToString());
                double lBiC = DBUtil.Helper.getDbl(R["BIC"].ToString());
                items.Add(new RecPileSP24T716(i_qs, lB1sc, lb1dr, i_fs, lBiS, lBiC));
            }
        }

        /// <summary>
        /// Uses only the first five rows (indices 0 to 4), so the table needs at least five. If
        /// GetLinear returns 0.4 and the last row holds 0.5, the method returns 0.5.
        /// </summary>
        public double GetB1DR(double pqc)
        {
            List<TableXY> technicalList = new List<TableXY>();
            for (int i = 0; i < 5; i++)
                technicalList.Add(new TableXY(items[i].qs, items[i].B1Dr));
            double b1dr = GeoUtils.GetLinear(technicalList, pqc);
            if (b1dr < items.Last().B1Dr)
                b1dr = items.Last().B1Dr;
            return b1dr;
        }

        /// <summary>
        /// Unlike GetB1DR, pairs qs with B1Sc across all rows before applying the same floor from
        /// the last row.
        /// </summary>
        public double GetB1SC(double pqc)
        {
            List<TableXY> technicalList = new List<TableXY>();
            foreach (var I in items)
            {
                technicalList.Add(new TableXY(I.qs, I.B1Sc));
            }
            double B1SC = GeoUtils.GetLinear(technicalList, pqc);
            if (B1SC < items.Last().B1Sc) B1SC = items.Last().B1Sc;
                return B1SC;
        }

        /// <summary>
        /// Uses the first six rows keyed by fs and floors the result at the last row's BiC; GetBiS
        /// below does the same for BiS.
        /// </summary>
        public double GetBiC(double pfs)
        {
            List<TableXY> technicalList = new List<TableXY>();
            for (int i = 0; i < 6; i++)
                technicalList.Add(new TableXY(items[i].fs, items[i].BiC));
            double biC = GeoUtils.GetLinear(technicalList, pfs);
            if (biC < items.Last().BiC)
                biC = items.Last().BiC;
            return biC;
        }

        public double GetBiS(double pfs)
        {
            List<TableXY> technicalList = new List<TableXY>();
            for (int i = 0; i < 6; i++)
                technicalList.Add(new TableXY(items[i].fs, items[i].BiS));
            double biS = GeoUtils.GetLinear(technicalList, pfs);
            if (biS < items.Last().BiS)
                biS = items.Last().BiS;
            return biS;
        }
    }

    /// <summary>
    /// Holds tablepilesp24t717 rows as integers. The getters read fixed index ranges keyed by qc,
    /// so what each range means depends on the order in which the select returns rows.
    /// </summary>
    public class TablePileSP24T717
    {
        private List<RecPileSP24T717> items { get; set; }
        public TablePileSP24T717()
        {
            items = new List<RecPileSP24T717>();
            items.Clear();
            ResultData rd = App.db.OpenSQLP("select * from tablepilesp24t717", null, false, true);
            foreach (DataRow R in rd.Data.Rows)
            {
                int i_qc = DBUtil.Helper.getInt(R["QC"].ToString());
                int i_rs = DBUtil.Helper.getInt(R["RS"].ToString());
                int i_rc = DBUtil.Helper.getInt(R["RC"].ToString());
                int i_fs = DBUtil.Helper.getInt(R["FS"].ToString());
                int i_fc = DBUtil.Helper.getInt(R["FC"].ToString());
                items.Add(new RecPileSP24T717(i_qc, i_rs, i_rc, i_fs, i_fc));
            }
        }

        /// <summary>
        /// Uses rows 2–7, and the result is floored at row 7's rs.
        /// </summary>
        public double GetRS(double pqc)
        {
            // Indices are zero-based, so the table needs at least eight rows; with fewer, the List
            // indexer throws ArgumentOutOfRangeException.
            List<TableXY> technicalList = new List<TableXY>();
            for (int i = 2; i <= 7; i++)
                technicalList.Add(new TableXY(items[i].qc, items[i].rs));
            double rs = GeoUtils.GetLinear(technicalList, pqc);
            if (rs < items[7].rs)
                rs = items[7].rs;
            return rs;
        }

        /// <summary>
        /// Reads rows 0 to 4 keyed by qc and floors the result at row 4's rc, the last row of that
        /// range; at least five rows are needed.
        /// </summary>
        public double GetRC(double pqc)
        {
            List<TableXY> technicalList = new List<TableXY>();
            for (int i = 0; i <= 4; i++)
                technicalList.Add(new TableXY(items[i].qc, items[i].rc));
            double rc = GeoUtils.GetLinear(technicalList, pqc);
            if (rc < items[4].rc)
                rc = items[4].rc;
            return rc;
        }

        /// <summary>
        /// Same row range and floor rule as GetRS, applied to column fs.
        /// </summary>
        public double GetFS(double pqc)
        {
            List<TableXY> technicalList = new List<TableXY>();
            for (int i = 2; i <= 7; i++)
                technicalList.Add(new TableXY(items[i].qc, items[i].fs));
            double fs = GeoUtils.GetLinear(technicalList, pqc);
            if (fs < items[7].fs)
                fs = items[7].fs;
            return fs;
        }

        /// <summary>
        /// Same row range and floor rule as GetRC, applied to column fc.
        /// </summary>
        public double GetFC(double pqc)
        {
            List<TableXY> technicalList = new List<TableXY>();
            for (int i = 0; i <= 4; i++)
                technicalList.Add(new TableXY(items[i].qc, items[i].fc));
            double fc = GeoUtils.GetLinear(technicalList, pqc);
            if (fc < items[4].fc)
                fc = items[4].fc;
            return fc;
        }

    }

}
