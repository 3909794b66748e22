/*
 * Computes per-layer sums for a foundation over a stack of soil layers and turns them into three
 * "Да"/"Нет" checks. The constructor must run first. It stores four selector indices, builds an
 * empty eight-column result table, turns the input layer table into per-layer arrays and copies
 * eleven scalars from Prm. Calc2 then walks the layers from depth z down to dth and adds one row
 * of intermediate values per layer to the result table. It also fills s0, s1 and s2 along with
 * fif0, fif1 and fif2. Several coefficients are read from database tables through App.db on every
 * call.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;

namespace dorvatra.models
{
    public class FreezeFoundSettl
    {
        #region Parametres
        /// <summary>
        /// Results of Calc2: s0 is the summed layer value, s1 is ffd reduced by two factors, and s2
        /// is the last FFU2 value; fif0, fif1 and fif2 hold the matching checks.
        /// </summary>
        public double s0, s1, s2;
        public string fif0, fif1, fif2; //для формулы из отчета
        /// <summary>
        /// Set to wdth by Calc2 before the layer loop; tab77 divides depth by this field rather
        /// than by a parameter, so it must be set before tab77 is called.
        /// </summary>
        public double b;
        public double l;
        public double z;
        public double deep;
        public double wdth;
        /// <summary>
        /// Calc2 replaces lng with wdth when cb4 is nonzero, so the field no longer holds the input
        /// value after the call.
        /// </summary>
        public double lng;
        public double ty;
        public double pp;
        public double rcn;
        public double ld;
        public double dr;
        public double su;
        public double ff0i;
        public double ffd;
        public double dth;
        /// <summary>
        /// Selector indices: cb1 indexes FYN (0–2), cb2 indexes FYG0 (0–1) and picks the FFU2
        /// branch, cb3 indexes FYP (0–2), and cb4 picks the length in fab; out-of-range values
        /// throw in Calc2.
        /// </summary>
        public int cb1;
        public int cb2;
        public int cb3;
        public int cb4;
        public string[] type; //виды грунта слоя
        public double[] hi; //толщина слоя 
        public double[] p; 
        /// <summary>
        /// Filled from input columns 3–5; Calc2 multiplies mth entries by 1e-5 in place, so the
        /// arrays are changed by the calculation.
        /// </summary>
        public double[] ath, mth, il;
        public DataTable dt;
        public DataTable  dto;
        /// <summary>
        /// Holds the result table built by OutputDt; Calc2 adds rows to it and copies it into dto.
        /// </summary>
        DataView dv = new DataView();
        #endregion 
        
        /// <summary>
        /// The table must already be set when dtb runs, and Prm needs at least eleven entries or
        /// InitParams2 throws IndexOutOfRangeException.
        /// </summary>
        public FreezeFoundSettl(double[] Prm, DataTable pdt, int pcb1,int pcb2,int pcb3,int pcb4)
        {
                cb1 = pcb1;
                cb2 = pcb2;
                cb3 = pcb3;
                cb4 = pcb4;
                dt = pdt;
                OutputDt();
                dtb();
                InitParams2(Prm);
        }
        /// <summary>
        /// Leaves the layer arrays null, so Calc2 does nothing until the fields are filled in some
        /// other way.
        /// </summary>
        public FreezeFoundSettl()
        { 
        }
        /// <summary>
        /// Reads column 0 as each layer's depth, so layer thickness is the difference between
        /// neighbouring depths. Row 0 takes the gap to row 1, so depths 0, 1.5 and 4 give 1.5, 1.5
        /// and 2.5. A single row is as thick as its depth. An empty table leaves the arrays
        /// null.
        /// </summary>
        private void dtb()
        {
            if (dt.Rows.Count != 0)
            {   
                int n = dt.Rows.Count;
                hi = new double[n];
                type = new string[n];
                p = new double[n];
                ath = new double[n];
                mth = new double[n];
                il = new double[n];
                for (int i = 0; i < dt.Rows.Count; i++) {

                    type[i] = dt.Rows[i][1].ToString();
                    if (i == 0) { hi[i] = dt.Rows.Count > 1 ? Convert.ToDouble(dt.Rows[i+1][0])-Convert.ToDouble(dt.Rows[i][0]) : Convert.ToDouble(dt.Rows[i][0]); }
                    else { hi[i] = Convert.ToDouble(dt.Rows[i][0]) - Convert.ToDouble(dt.Rows[i - 1][0]); }
                    p[i] = Convert.ToDouble(dt.Rows[i][2]);
                    ath[i] = Convert.ToDouble(dt.Rows[i][3]);
                    mth[i] = Convert.ToDouble(dt.Rows[i][4]);
                    il[i] = Convert.ToDouble(dt.Rows[i][5]);
                }
            }
        }

        /// <summary>
        /// Maps fixed positions of Prm onto fields: 0 is z, 1 is pp, 2 and 3 are width and length,
        /// 4 is the end depth dth, and 9 and 10 feed the s1 check.
        /// </summary>
        private void InitParams2(double[] Prm)
        {
            z = Prm[0];
            pp = Prm[1];
            wdth = Prm[2];
            lng = Prm[3];
            dth = Prm[4];
            ld = Prm[5];
            dr = Prm[6];
            su = Prm[7];
            rcn = Prm[8];
            ff0i = Prm[9];
            ffd = Prm[10];
        }

        /// <summary>
        /// Example with z=1, hi={1,2,2} and dth=4. khi starts at 0, below z, so it grows to 1 and
        /// layer 0 gives no row. Layer 1 then writes a row at depth 1 and khi becomes 3. Layer 2
        /// writes a row at 3 and khi becomes 5, which ends the loop.
        /// </summary>
        public void Calc2()
        {
            // With fewer than two layers, all results keep their previous values.
            if (type != null && type.Length > 1)
            {
                double ox, fneg, sth, sp, fsi;
                double ss0 = 0.0;
                double p0, kh, ff, kui, kqi;
                double fni = 0.0;
                double yg0, fup;
                double sfni = 0.0, sfrq = 0.0, khi = 0.0, fi = 0.0, kim1 = 0.0;
                double ym1 = 1.2, yn = FYN(cb1), yp = FYP(cb3);
                double yc = 1.1;
                double dp = 1.0, dt = 1.0, dff = 1.0;
                // ox uses the input length before fab may replace lng, so moving this line below
                // would change the area.
                ox = wdth * lng;
                lng = fab(wdth, lng, cb4);
                b = wdth;
                yg0 = FYG0(cb2);
                fup = FUP(wdth, lng);
                int j = 0, js = -1;
                while (khi <= dth)
                {
                    // Past the last layer, j stays on the last index, so the deepest layer repeats
                    // until khi passes dth.
                    if (j >= type.Length) { j = type.Length - 1; }
                    if (khi < z) { khi += hi[j]; }
                    else
                    {
                        DataRow row = dv.Table.NewRow();
                        // js keeps the 1e-5 scaling to once per layer even when the clamp above
                        // revisits the last layer many times.
                        if (j != js) { mth[j] = mth[j] * Math.Pow(10, -5); js = j; }
                        // fi is the thickness already walked below z, so fi and fi+hi[j] are the
                        // layer's top and bottom relative to z.
                        fsi = FOZGI(p[j], z, fi + hi[j], fi);
                        kh = FKUI(type[j], z, b, 0);
                        kui = FKUI(type[j], fi + hi[j], b, 1);
                        kqi = tab77(fi + hi[j], lng, wdth);
                        // Example with z=2 and hi=1.5, 1.5, 2: sfrq goes 0, then 1.5 (still ≤2),
                        // then 3, so only the first two layers add to sfni.
                        if (sfrq <= z)
                        {
                            ff = ffni(hi[j], il[j], type[j]);
                            sfni += ff;
                            sfrq += hi[j];
                        }
                        FI(dt, dff, b);
                        // The arguments do not change inside the loop, so s2 gets the same value
                        // whatever the layer count.
                        fni = FFU2(rcn, ox, yg0, ld, dr, cb2);
                        p0 = fp0(pp, p[j], z);
                        sth = FSTH(ath[j], mth[j], fsi, hi[j]);
                        sp = FSP(p0, b, kh, mth[j], kui, kqi, kim1);
                        // fi and kim1 advance only after FOZGI, FKUI, tab77 and FSP have used the
                        // old values; FSP needs the previous layer's coefficient in kim1.
                        fi += hi[j]; kim1 = kqi;
                        ss0 += FS0(sth, sp);
                        row[0] = Math.Round(khi, 2);
                        row[1] = Math.Round(fsi, 6);
                        row[2] = Math.Round(sth, 6);
                        row[3] = Math.Round(kui, 6);
                        row[4] = Math.Round(kh, 6);
                        row[5] = Math.Round(kqi, 6);
                        row[6] = Math.Round(sp, 6);
                        row[7] = Math.Round(FS0(sth, sp), 6);
                        dv.Table.Rows.Add(row);
                        khi += hi[j];
                    }
                    j += 1;
                }
                // dto is a copy taken after the loop, so later changes to dv's table do not reach
                // it.
                dto = dv.ToTable();
                fneg = FFNEG(sfni, sfrq, fup);
                s0 = ss0;
                fif0 = FSSU(s0, su);
                // ym1 is 1.2, so with yn=1.1 the limit s1 is ffd/1.32.
                s1 = FFFD(ffd, ym1, yn);
                fif1 = FFF(ff0i, s1);
                s2 = fni;
                // With dp=1 and yc=1.1, fif2 is "Да" only when 1 ≤ s2/1.1 − yp·fneg.
                fif2 = FST(dp, s2, yc, yp, fneg);
            }
        }   

        /// <summary>
        /// The first column header comes from the App.Dict lookup; all eight columns are double and
        /// read-only.
        /// </summary>
        private void OutputDt()
        {
            string[] colName = new string[] { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                            "ozgi",
                                            "sth",
                                            "kui",
                                            "kh",
                                            "ki",
                                            "sp",
                                            "si"
            };
            dv.Table = new DataTable("Data");
            DataColumn dtcol;
            for (int j = 0; j < colName.Length; j++) { dtcol = new DataColumn(colName[j], typeof(double)); dtcol.ReadOnly = true;  dv.Table.Columns.Add(dtcol); }
            // Gives dto an empty table with the same columns, so it is not null before Calc2 runs.
            dto = dv.ToTable();
        }

        /// <summary>
        /// cb zero keeps bx; any other value returns ax.
        /// </summary>
        private double fab(double ax, double bx, int cb)
        {
            if (cb == 0) { return bx; }
            else { return ax; }
        }

        private double FYN(int k)
        {
            double[] stack = { 1.2, 1.15, 1.1 };            
            return stack[k];
        }

        private string FSSU(double sd, double su)
        {
            if (sd <= su) { return "Да"; }
            else { return "Нет"; }
        }
        private string FFF(double ff, double ffd)
        {
            if (ff <= ffd) { return "Да"; }
            else { return "Нет"; }
        }
        private string FST(double f, double fu, double yk, double yp, double fneg)
        {
            if (f <= fu / yk - yp * fneg) { return "Да"; }
            else { return "Нет"; }
        }

        /// <summary>
        /// ksi grows with ld/dr0 and is capped at 3: ld=5 and dr0=2 give 2, while ld=10 and dr0=2
        /// give 3. With kl zero, ksi is not applied.
        /// </summary>
        private double FFU2(double rcn, double a, double yg0, double ld, double dr0, int kl)
        {
            double ksi = 1 + 0.4 * ld / dr0;
            if (ksi > 3) { ksi = 3; }
            if (kl == 0) { return rcn * a / yg0; } //подпертые
            return rcn * a / yg0 * ksi; //отапливаемые
        }

        /// <summary>
        /// Product of the perimeter-like FUP term, the summed sfni and the thickness sfrq it was
        /// summed over.
        /// </summary>
        private double FFNEG(double fni, double hi, double up)  
        {
            return up * fni * hi;
        }

        #region кумулятива
        private double FI(double sa, double sb, double b)
        {
            return (sa - sb) / b;
        }

        /// <summary>
        /// The difference ki−kim1 makes each layer add only the growth of the cumulative tab77
        /// coefficient across its thickness.
        /// </summary>
        private double FSP(double p0, double b, double kh, double mthi, double kui, double ki, double kim1)
        {
            return p0 * b * kh * mthi * kui * (ki-kim1);
        }
        private double FS0(double sth, double sp)
        {
            return sth + sp;
        }

        private double FSTH(double athi, double mthi, double ozgi, double hi)
        {
            return (athi + mthi * ozgi) * hi ;
        }

        /// <summary>
        /// The midpoint of zi and zi1 is added to z; the absolute value keeps the result
        /// non-negative.
        /// </summary>
        private double FOZGI(double p, double z, double zi, double zi1)
        {
            return 9.81 * p * Math.Abs((z + 0.5 * (zi + zi1)));
        }

        private double fp0(double pp, double p, double z)
        {
            return pp - 9.81 * p * z;
        }
        #endregion 
        /// <summary>
        /// Queries TABLEFDH_KUI on every call and returns 0 when no row has ZB at or above z/b.
        /// </summary>
        private double FKUI(string s, double z, double b, int k)
        {
            double ki = 0.0;
            string[] typ = { "рупнооблом", "ес", "углин", "лина" };
            DBUtil.ResultData ds = App.db.OpenSQLP("select * from TABLEFDH_KUI");
            DataTable dt = ds.Data;
            foreach (DataRow row1 in dt.Rows)
            {
                // The first row in returned order whose ZB is at least z/b is used, after which
                // the loop breaks.
                if (z / b <= double.Parse(row1["ZB"].ToString()))
                {
                    if (k == 0) //kh
                    {
                        ki = Convert.ToDouble(row1["KH"]);
                        break;
                    }
                    else
                    {
                        for (int i = 0; i < typ.Length; i++)
                        {
                            // All four substrings are checked without stopping, so when several
                            // match, the last match picks the column.
                            if (s.Contains(typ[i])) { ki = Convert.ToDouble(row1[2 + i]); }
                        }
                        break;
                    }
                }
            }
            return ki;
        }

        private double fk2(double z, double b, double a)
        {
            double ki = 0.0;
            double[] lb = { 1, 1.4, 1.8, 2.4, 3.2, 5, 10 };
            DBUtil.ResultData ds = App.db.OpenSQLP("select * from TABLEFDH_KAB");
            DataTable dt = ds.Data;
            foreach (DataRow row1 in dt.Rows)
            {
                if (z / b <= double.Parse(row1["ZB"].ToString()))
                {
                    for (int i = 0; i < lb.Length; i++)
                    {
                        if (a / b <= lb[i])
                        {
                            ki = Convert.ToDouble(row1[1 + i]);
                        }
                    }
                    break;
                }
            }
            return ki;
        }

        private double FYP(int c)
        {
            double[] stack = { 1.1, 1, 0.9 };
            return stack[c];
        }

        /// <summary>
        /// Queries TABLEfdh_fni on every call; soil types matching neither substring return 0.
        /// </summary>
        private double ffni(double h, double il, string s)
        {
            double fni = 0.0;
            double[] li = { 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9, 1 };
            DBUtil.ResultData ds = App.db.OpenSQLP("select * from TABLEfdh_fni");
            DataTable dt = ds.Data;
            foreach (DataRow row1 in dt.Rows)
            {
                // There is no break here, so every row whose H is at least h overwrites fni, and
                // the last such row in returned order wins.
                if (h <= double.Parse(row1["H"].ToString()))
                {
                    if (s.Contains("есок"))
                    {
                            fni = Convert.ToDouble(row1[1]);
                    }
                    else if (s.Contains("лин"))
                    {
                        // The first threshold at or above il picks column 1+i; il above 1 matches
                        // none and leaves fni unchanged for this row.
                        for (int i = 0; i < li.Length; i++)
                        {
                            if (il <= li[i])
                            {
                                fni = Convert.ToDouble(row1[1 + i]); 
                                break;
                            }
                        }
                    }
                }
            }
            return fni;
        }

        /// <summary>
        /// Example: a=3 and b=4 give c=5 and a result of 30.
        /// </summary>
        private double FUP(double a, double b)
        {
            double c = Math.Sqrt(Math.Pow(a, 2) + Math.Pow(b, 2));
            return 2 * a * c;
        }
        private double FYG0(int k)
        {
            double[] stack = { 1.0, 1.4 };
            return stack[k];
        }

        /// <summary>
        /// Called with yc=1.2 from Calc2, so ffd is divided by 1.2·yn.
        /// </summary>
        private double FFFD(double ffd, double yc, double yn)
        {
            return ffd / (yc * yn);
        }

        /// <summary>
        /// z/b is clamped to 1–10 before the logarithm, so ln(zb) stays between 0 and ln 10.
        /// Example at zb=1 with ax/bx=2.0: the ratio lies between 1.8 and 2.4, so the result is
        /// 0.5191+(0.5421−0.5191)·0.2/0.6 ≈ 0.5268.
        /// </summary>
        public double tab77(double z, double ax, double bx)
        {
            double zb = z / b;
            double lb = ax / bx;
            double[] lb77x = { 1.0, 1.4, 1.8, 2.4, 3.2, 5.0, 10.0 };
            if (zb < 1)
            { zb = 1; }
            if (zb > 10)
            { zb = 10; }
            double[] k_h = { 0.1775 * Math.Log(zb) + 0.4459, 0.2072 * Math.Log(zb) + 0.4944, 0.2575 * Math.Log(zb) + 0.5191, 0.2995 * Math.Log(zb) + 0.5421, 0.3412 * Math.Log(zb) + 0.5591, 0.3973 * Math.Log(zb) + 0.5681, 0.4987 * Math.Log(zb) + 0.6033 };
            // An exact match at an index returns that curve, a ratio of exactly 10 returns the
            // last curve, and values in between are interpolated linearly.
            for (int i = 0; i < lb77x.Length - 1; i++)
            {
                if (lb == lb77x[i]) { return k_h[i]; }
                else if(lb == lb77x[lb77x.Length - 1]) { return k_h[lb77x.Length-1];  }
                else if (lb > lb77x[i] && lb < lb77x[i + 1]) { return intrpl(lb77x[i], lb77x[i + 1], lb, k_h[i], k_h[i + 1]); }
            }
            // Ratios below 1 or above 10 fall through to the first curve.
            return k_h[0];
        }
        private double intrpl(double x1, double x2, double x, double fx1, double fx2)
        {
            return fx1 + (fx2 - fx1) * (x - x1) / (x2 - x1);
        }

    }
}
