/*
 * Builds a per-layer results table for one foundation element on a layered soil profile and
 * finishes with a single yes/no check of a load against a computed limit. The constructor copies
 * integer selector indexes, unpacks a parameter array into public fields, turns the rows of an
 * input DataTable into parallel per-layer arrays, and creates the empty output table. Calc then
 * walks the layers from depth dth down to z. For each layer it chains helpers of
 * FreezeMinFoundDepth with this class's fitted-curve and database lookups, and adds one output
 * row. It then sums a side term over those layers and stores the limit in zfu and the verdict in
 * fif. Many lookups read tables through App.db on every call. The constructor taking arguments
 * must run before Calc, because that is where dv.Table and the layer arrays are created.
 */
using System;
using System.Linq;
using System.Data;
using DBUtil;

namespace dorvatra.models
{
    /// <summary>
    /// Holds the inputs, the per-layer arrays and the results of one calculation in public fields.
    /// Callers read zfu, fif and dto after Calc.
    /// </summary>
    public class FreezeFoundBear
    {
        /// <summary>
        /// OutputDt gives this view its Table. Calc adds one row to that Table per processed layer,
        /// and dto is a copy taken with ToTable.
        /// </summary>
        DataView dv = new DataView();
        //параметры для расчета абсолютной деформации
        public double b,  //ширина фундамента
               l,  //длинна фундамента
               z,  //заложение фундамента относительно поверхности
               f0, //расчетное давление
               pp,
               deep, //глубиа зоны деформаций под подошвой(обсалютных)
               t0, //расчетная температура основания
               wdth, //ширина здания
               lng, //длинна здания
               ty, //предельная деформация основания
               lng0,
               wdth0,
               z0;

        //{Расчетные параметры,которые являются одинаковыми
        //для наружных и вн.фундаментов внешнего периметра}
        public double o, //морозное пучение по СНиП
               tthm0, //средняя температура поверхности по СНиП
               dth, //глубина заложения здания
               tpm, //январьская темп.воздуха
               tmm; //июльская темп.воздуха
        //}
        //{Вычисляемые параметры для элемента фундамента внешнего периметра}
        public double zfu, //расчетное значение норм.с.м.д.внеш.периметра
               s0,
               s1,
               s2;
        /// <summary>
        /// Only fif is assigned in this class: Calc sets it to "Да" or "Нет" through ff0.
        /// </summary>
        public string fif,
               fif0,
               fif1,
               fif2;
        /// <summary>
        /// Calc overwrites tbf for each processed layer, so after Calc it holds the value for the
        /// last processed layer.
        /// </summary>
        public double tbf,
               fun, //ум.нормальн.сила пучения сис.фунд.и гр.осн.
               rcn, // среднее касательное пучение грунта по боковой поверхности фундамента
               ld,// длина боковой поверхности фундамента, испытывающей касательное пучение
               dr, // характерный размер подошвы фундаментов
               su, // среднее усилие, передаваемое на боковуи поверхность фундамента от собственного веса
               ff0i,
               ffd;
        /// <summary>
        /// Selector indexes that pick array entries, table columns and formula branches. Values
        /// outside the sizes those arrays expect make lookups such as fyn or fyaf throw
        /// IndexOutOfRangeException.
        /// </summary>
        public int cb0, cb1, cb2, cb3, cb4, cb5, cb6, cb7, cb9, cb10, cb11, cb12;
        /// <summary>
        /// type and the arrays below are aligned by index with the rows of dt; dtb allocates all of
        /// them with the same length.
        /// </summary>
        public string[] type;
        public double[] hi;
        public double[] p; //plotnost
        public double[] ath; //akt
        public double[] mth; //mkt
        public double[] ip;
        public double[] il;
        /// <summary>
        /// These arrays, together with ip, are filled from dt columns 3 to 8 in this order: itot,
        /// wtot, wp, wm, ip, dsal. The arrays ath, mth and il are allocated but not filled by dtb.
        /// </summary>
        public double[] itot, wtot, wp, wm, dsal;

        /// <summary>
        /// Input layer table. Column 0 holds a depth, column 1 a soil type string, columns 2 to 8
        /// numbers; dtb reads the columns by position, not by name.
        /// </summary>
        public DataTable dt;
        public DataTable dto;
        /// <summary>
        /// Order matters: dt must be set before dtb reads it, and OutputDt must create dv.Table
        /// before Calc adds rows. InitParams needs Prm to have at least 16 entries, otherwise it
        /// throws IndexOutOfRangeException.
        /// </summary>
        public FreezeFoundBear(double[] Prm, DataTable pdt, int pcb0, int pcb2, int pcb3, int pcb4, int pcb5, int pcb6, int pcb7, int pcb9, int pcb10, int pcb11, int pcb12)
        {
            this.cb0 = pcb0;//k
            this.cb2 = pcb2;//tip pochvi
            this.cb3 = pcb3;//rezhim
            this.cb4 = pcb4;//m.o.
            this.cb5 = pcb5;//forma
            this.cb6 = pcb6;//svay
            this.cb7 = pcb7;//chilografia
            this.cb9 = pcb9;//konstr osobennost
            this.cb10 = pcb10;
            this.cb11 = pcb11;//zasolennost
            this.cb12 = pcb12;
            dt = pdt;
            OutputDt();
            dtb();
            InitParams(Prm);
        }
        /// <summary>
        /// Leaves dt, the layer arrays and dv.Table unset. Calc then does nothing because type is
        /// null, but the table and formula helpers can still be called.
        /// </summary>
        public FreezeFoundBear() { }
        private void dtb()
        {
            // With zero rows the layer arrays stay null, and Calc then computes nothing.
            if (dt.Rows.Count != 0)
            {


                    // One slot per row in every array, so index i in any array refers to row i of
                    // dt.
                    int kolv = dt.Rows.Count; //в одном основании суммируем кол-во всех видов грунтов 
                    hi = new double[kolv];
                    type = new string[kolv];
                    p = new double[kolv];
                    ath = new double[kolv];
                    mth = new double[kolv];
                    il = new double[kolv];
                    itot = new double[kolv];
                    wtot = new double[kolv];
                    wp = new double[kolv];
                    wm = new double[kolv];
                    ip = new double[kolv];
                    dsal = new double[kolv];
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {

                        type[i] = dt.Rows[i][1].ToString();
                        if (i == 0)
                        {
                            // The first layer takes its thickness from the gap to the second row's
                            // depth; a single row is as thick as its depth. Example: depths 0.5
                            // and 1.2 give hi[0] = 0.7.
                            hi[i] = dt.Rows.Count > 1 ? Convert.ToDouble(dt.Rows[i + 1][0]) - Convert.ToDouble(dt.Rows[i][0]) : Convert.ToDouble(dt.Rows[i][0]);
                        }
                        else
                        {
                            // Thickness is the depth difference to the previous row. Example:
                            // depths 0.5, 1.2, 2.0 give hi = 0.7, 0.7, 0.8. Rows not sorted by
                            // increasing depth give zero or negative thicknesses.
                            hi[i] = Convert.ToDouble(dt.Rows[i][0]) - Convert.ToDouble(dt.Rows[i - 1][0]);
                        }

                        p[i] = Convert.ToDouble(dt.Rows[i][2]);
                        itot[i] = Convert.ToDouble(dt.Rows[i][3]);
                        wtot[i] = Convert.ToDouble(dt.Rows[i][4]);
                        wp[i] = Convert.ToDouble(dt.Rows[i][5]);
                        wm[i] = Convert.ToDouble(dt.Rows[i][6]);
                        ip[i] = Convert.ToDouble(dt.Rows[i][7]);
                        dsal[i] = Convert.ToDouble(dt.Rows[i][8]);
                    }

            }

        }
        /// <summary>
        /// Layout for the constructor: Prm[3] is f0, Prm[4] is t0, and indices 13 to 15 are z0,
        /// wdth0 and lng0. pp, deep, ld, dr, su, rcn, ff0i and ffd are not set by this layout.
        /// </summary>
        private void InitParams(double[] Prm)
        {
            b = Prm[0];
            l = Prm[1];
            z = Prm[2];
            f0 = Prm[3];
            t0 = Prm[4];
            wdth = Prm[5];
            lng = Prm[6];
            ty = Prm[7];
            o = Prm[8];
            tthm0 = Prm[9];
            dth = Prm[10];
            tpm = Prm[11];
            tmm = Prm[12];
            z0 = Prm[13];
            wdth0 = Prm[14];
            lng0 = Prm[15];
        }
        /// <summary>
        /// Second layout with different positions: Prm[3] is pp, Prm[4] is deep, and ty and lng
        /// swap places compared with InitParams. Index 10 is skipped and 17 entries are needed.
        /// </summary>
        private void InitParams2(double[] Prm)
        {
            b = Prm[0];
            l = Prm[1];
            z = Prm[2];
            pp = Prm[3];
            deep = Prm[4];
            t0 = Prm[5];
            wdth = Prm[6];
            ty = Prm[7];
            lng = Prm[8];
            dth = Prm[9];
            ld = Prm[11];
            dr = Prm[12];
            su = Prm[13];
            rcn = Prm[14];
            ff0i = Prm[15];
            ffd = Prm[16];
        }
        /// <summary>
        /// Runs only when dtb built at least two layers. With zero or one layer, zfu, fif and dto
        /// keep their earlier values.
        /// </summary>
        public void Calc()
        {
            if (type != null && type.Length > 1)
            {

                FreezeMinFoundDepth takz = new FreezeMinFoundDepth();
                double
                c = 0, d = 0, e = 0, f = 0, h = 0, i = 0, j = 0, k = 0, m = 0;
                double n;
                double q = 0, r = 0, s = 0, t = 0, u = 0, v = 0, w = 0, x = 0, y = 0;
                double ab = 0, af = 1, al = 0, am = 0, ax = 0, bb = 0;
                double bl = 0, bq = 0;
                double bx = 0;
                // Half the difference of the two air temperatures. Example: tpm = -20 and tmm = 18
                // give by = -19. It is passed to fv as its third argument.
                double by = (tpm - tmm) / 2;

                //{Вычисления}
                c = ffa(wdth, lng, cb0);
                n = hi.Sum(g => g);
                d = fyc(cb2, cb0); //kn fyc
                e = fyn(cb7);     //kn fyn
                t = 1.2;
                int kx;
                // cb is 0 or 1. It is passed as k to tab73, as fnd to fcfc, and as cb + 1 to
                // tab74, so tab74 only ever sees k of 1 or 2 from here.
                int cb = fkx(cb2);
                // kx selects the ftmze formula: it is cb4 when cb3 is 0, otherwise 3, which is the
                // only branch that uses h.
                kx = fcb(cb3, cb4);
                // cb6 selects the row of the kts array in fkts and must be 0 or 1.
                h = fkts(cb6, z);
                n = 0;
                int cf = cb11;
                int ci = 0;
                // ab is a multiplier from fyaf that scales each layer's w below.
                ab = fyaf(cb12);

                // Inside this loop il is the local index and hides the field array il. y is the
                // running depth of the current layer's top. Layers are only added to y until y
                // reaches dth. After that, each layer whose top is above z + 0.01 is processed,
                // and the first one that is not ends the loop. Example with dth = 1, z = 2, hi =
                // 0.5, 0.5, 0.7, 0.7: layers 0 and 1 are skipped, layer 2 (top 1.0) and layer 3
                // (top 1.7) are processed, and y ends at 2.4.
                for (int il = 0; il < hi.Length; il++)
                {

                    if (y < dth) { y = y + hi[il]; }//dth глубина заложения фундамента
                    else
                    {
                        if(y <z + 0.01)
                        {
                            // The calls that follow depend on one another in this order: bq feeds
                            // tbf, tbf and bx feed af, and af / 2 feeds al, am and s. These are
                            // then combined in fcw and fcf into bb.
                            bx = takz.fttc0(tthm0);
                            bl = takz.tabb8(dsal[il], wtot[il], p[il], type[il], 1);
                            bq = takz.fcps(dsal[il], itot[il], wtot[il], wm[il]);
                            tbf = takz.ftbf(type[il], cb11, bq);
                            af = takz.ft2(t0, tbf, bx);
                            al = takz.fn(type[il], cf, ip[il], af / 2);
                            am = takz.fkw(type[il], ip[il], af / 2);
                            s = takz.fww(wp[il], dsal[il], am, al, wtot[il], af / 2, tbf, itot[il], wm[il]);
                            x = takz.fcw(bq, af, cf);
                            bb = takz.fcf(type[il], p[il], af, s, wtot[il], x);

                            // f is dth scaled by the square root of bb / bl; fz replaces bl = 0 by
                            // 1.
                            f = fz(dth, bb, bl);
                            i = fti0(tbf, t0, z, b, cb0);
                            v = tab73(f, cb);
                            // cb4 + 1 is passed as ktmze, so a cb4 of 2 or more selects the second
                            // curve family in tab74.
                            q = tab74(z, l, b, cb + 1, cb4 + 1, cb5);
                            // s is overwritten here with the temperature from ftmze. rafall below
                            // and rall after the loop read this value, not the one from fww.
                            s = ftmze(tbf, t0, i, v, h, q, kx);
                            j = fcfc(type[il], cb);
                            k = fdme(f, cb0);
                            u = fv(tbf, i, by, o, k, s, j);
                            // t starts at 1.2 but is overwritten for every processed layer, so
                            // ffu0 uses the value from the last processed layer.
                            t = fyt(u, ty);
                            // w is a per-area value from the table chosen by cb11 at temperature
                            // s, scaled by ab. k = 0 selects the first variant.
                            w = ab * rafall(s, dsal[il], type[il], cb11, 0);
                            // Layers whose top lies no deeper than z - z0 use the first building
                            // dimensions for the side area, and deeper layers use wdth0 and lng0.
                            if(y <= z - z0)
                            {
                                x = faafi(hi[il], wdth, lng, cb0);
                            }
                            else
                            {
                                x = faafi(hi[il], wdth0, lng0, cb0);
                            }
                            // n accumulates w times side area over the processed layers. It was
                            // reset to 0 above, so the earlier sum of hi is not part of it.
                            n = n + w * x;
                            // ci remembers the last processed layer, whose properties feed rall
                            // after the loop. If no layer was processed, it stays 0 and s stays 0.
                            ci = il;
                            // The cells are filled in the same order as the column names built in
                            // OutputDt: depth, bl, bb, f, v, q, s, x, w, each rounded to five
                            // decimals except the depth.
                            DataRow row = dv.Table.NewRow();
                            row[0] = y;
                            row[1] = Math.Round(bl, 5);
                            row[2] = Math.Round(bb, 5);
                            row[3] = Math.Round(f, 5);
                            row[4] = Math.Round(v, 5);
                            row[5] = Math.Round(q, 5);
                            row[6] = Math.Round(s, 5);
                            row[7] = Math.Round(x, 5);
                            row[8] = Math.Round(w, 5);
                            dv.Table.Rows.Add(row);
                            y = y + hi[il];
                        }
                        else { break; }

                    }
                }

                //итоговый результат
                dto = dv.ToTable();
                m = rall(z, s, itot[ci], dsal[ci], type[ci], cb11, 0);
                // ffu0 returns t * d * (m * c + n). Example: t = 1, d = 1, m = 500, c = 1, n = 200
                // give 700.
                r = ffu0(t, d, m, c, n);
                zfu = r;
                // The verdict is "Да" when f0 does not exceed r / e. Example: r = 700 and e = 1.2
                // give 583.3, so f0 = 500 gives "Да".
                fif = ff0(f0, r / e);

            }

        }



        private void OutputDt()//вывод таблицы 
        {
            // Nine column names. The first comes from the App.Dict lookup, and appending "" turns
            // a null result into an empty string.
            string[] colnames = new string[] { App.Dict.GetValue("LBL_DEPTH", "", false) + "", "lf", "cf", "rz", "amze","k","tmze","aafi","rafi" };
            dv.Table = new DataTable("Data");
            // создаем столбцы для колонок таблицы
            for (int i = 0; i < colnames.Length; i++)
            {
                DataColumn column = new DataColumn(colnames[i], typeof(double));
                // ReadOnly only blocks changes after a row is added, so Calc can still fill cells
                // of a row created by NewRow before calling Rows.Add.
                column.ReadOnly = true;
                dv.Table.Columns.Add(column);
            }
            // dto starts as an empty copy with the same columns, so callers have a table even if
            // Calc computes nothing.
            dto = dv.ToTable();
        }
        //наружный или внутренний фундамент{1-наружный,0-вн.фунд}
        public int fkx(int cb)
        {
            // Values up to 1 map to 0 and all larger values to 1, so negative input also gives 0.
            if (cb <= 1)
            {
                return 0;
            }
            else
            {
                return 1;
            }           
        }
        //{тип фундамента}
        public int ftypf(int cb2)
        {
            if (cb2 < 2)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        //площадь теоретического подошвь
        public double ffa(double wdth, double lng, int typf)
        {
            // typf 0 gives a rectangle wdth * lng; any other value treats wdth as a diameter.
            // Example: wdth = 2 gives pi * 4 / 4 = 3.1416.
            if (typf == 0) { return wdth * lng; } else { return Math.PI * Math.Pow(wdth, 2) / 4; }
        }
        //формула (6.1)
        public double faafi(double h, double wdth, double lng, int k) //поверхность боковая фунда
        {
            // Side area over a layer of thickness h: rectangle perimeter times h when k is 0,
            // otherwise circumference pi * wdth times h. Example: lng = 3, wdth = 2, h = 0.5 give
            // 5.0.
            if (k == 0) { return 2 * (lng + wdth) * h; } else { return Math.PI * wdth * h; }
        }

        private double fyg(int k)
        {
            double result = 0;
            if (k == 0) { result = 0.9; }
            else if (k == 1) { result = 0.85; }
            else if (k == 2) { result = 0; }
            // Returns one minus the chosen value: 0.1 for k 0, 0.15 for k 1, and 1 for k 2 or any
            // other k.
            return 1 - result;
        }
        private int fcb(int cb3, int cb4)
        {
            if (cb3 == 0) { return cb4; }
            else return 3;
        }

        /// <summary>
        /// Every database row whose TC is at or below t overwrites zo, so the last such row wins.
        /// The column is 1 + i + k, where i is the first matching marker, and the second marker is
        /// skipped when the third is present. Without any match, 40 is returned.
        /// </summary>
        private double fraf(double t, string s, int k)//a2-rafi str.271,p21)
        {
            string[] typ = { "лин", "ес", "звест" };
            double zo = 40;
            DBUtil.ResultData result = App.db.OpenSQLP("select * from TABLEfdh_raf", null);
            foreach (DataRow row in result.Data.Rows)
            {
                if (t >= double.Parse(row["TC"].ToString()))
                {
                    for (int i = 0; i < typ.Length; i++)
                    {
                        if (s.Contains(typ[i]))
                        {
                            if (typ[i] == "ес")
                            {
                                if (s.Contains(typ[2]))
                                {

                                    continue;//выход из проверки условия на то, что ес и звест появляется раньше чем нужно
                                }
                            }
                            zo = System.Convert.ToDouble(row[1 + i + k]);
                            break;
                        }
                    }
                }

            }
            return zo;
        }

        /// <summary>
        /// h above 15 becomes 15, and h from 3 to 5 becomes 3.5. pc takes the last marker found;
        /// entries 3 and 4 are the same text, so that soil gets pc 4. Index 0 is never tested.
        /// </summary>
        private double fr0(int k, double itot, string s, double h, double t)
        {
            string[] typ = { "", "глин", "упес", "есок", "есок", "рупн" };//глина, супес,песок, гравелистый песок, ил+гл.
            double ac = 200;
            if (h > 15) { h = 15; }
            if (h >= 3 && h <= 5) { h = 3.5; }
            double[] zo = new double[] { -0.3, -0.5, -1, -1.5, -2, -2.5, -3, -3.5, -4, -6, -8, -10 };
            int time = 0;//отнесение к талом состоянию по влажности
            int pc = 0;
            for (int i = 1; i < typ.Length; i++)//отнесения к грунту
            {
                if (s.Contains(typ[i])) { pc = i; }
            }
            DBUtil.ResultData result = App.db.OpenSQLP("select * from TABLEfdh_r", null);
            foreach (DataRow row in result.Data.Rows)
            {
                if (k == int.Parse(row["BOOL"].ToString()))
                {
                    // When itot exceeds 0.2, the row must have ICE 1 and h is set to 0, so any row
                    // with H of 0 or more passes the depth test.
                    if (itot > 0.2) { time = 1; h = 0; }
                    if ((time == int.Parse(row["ICE"].ToString())) && (h <= double.Parse(row["H"].ToString()) && (pc == int.Parse(row["TYPE"].ToString()))))
                    {
                        // The column is 4 plus the index of the first temperature step at or below
                        // t. Example: t = -1.2 first passes at -1.5 (index 3), so column 7 is
                        // read. Later matching rows overwrite ac, and 200 is kept if nothing
                        // matches.
                        for (int i1 = 0; i1 < zo.Length; i1++)//пробег по темпратуре
                        {
                            if (t >= zo[i1])
                            {
                                ac = System.Convert.ToDouble(row[4 + i1]);
                                break;
                            }

                        }

                    }

                }
            }
            return ac;
        }

        /// <summary>
        /// Each row with z at or below its Z overwrites dme, so the last such row in query order
        /// wins. Column 1 + x is read, and 0 is returned if no row qualifies.
        /// </summary>
        private double fdme(double z, int x)
        {
            double dme = 0;
            DBUtil.ResultData result = App.db.OpenSQLP("select * from TABLEfdh_de", null);
            foreach (DataRow row in result.Data.Rows)
            {
                if (z <= double.Parse(row["Z"].ToString()))
                {
                    dme = double.Parse(row[1 + x].ToString());
                }

            }
            return dme;
        }

        private string ff0(double f, double fu)
        {
            if (f <= fu)
                return "Да";
            else
                return "Нет";
        }
        //НСМД
        private double fz(double z, double cf, double lf)//for dth and tab 7.3
        {
            // A zero lf is replaced by 1 to avoid a division by zero. Example: z = 1.5, cf = 800,
            // lf = 200 give 1.5 * 2 = 3.
            if (lf == 0) { lf = 1; }
            return z * Math.Sqrt(cf / lf);
        }
        //формула 4.1
        private double ffu0(double yt, double yc, double r, double a, double sum)
        {
            return yt * yc * (r * a + sum);

        }
        private double ffu(double yt, double fup, double fut, double fun, double yg)
        {
            // The result is yt times the ratio fup / fut times fun / yg; yg must not be 0.
            double fupr = fup / fut;
            return yt * fupr * (fun / yg);
        }
        //формула 4.15
        private double fcn(double cegn, double rcn, int c)
        {
            // c = 0 returns cegn unchanged, and any other c returns half of rcn.
            if (c == 0) { return cegn; }
            return 0.5 * rcn;
        }

        public double fti0(double tbf, double t0, double z, double b, int cb)
        {
            double result = 0;
            double[] tkf = new double[] { 1, 3, 5, 7, 10 };
            // z is clamped to the range 1 to 10 before the column search, and for cb 1 it is
            // raised to at least 7. Example: z = 4 reads column 4 for cb 0 and column 5 for cb 1.
            if (z < tkf[0]) { z = tkf[0]; }
            if (z > tkf[tkf.Length - 1]) { z = tkf[tkf.Length - 1]; }
            if (cb == 1 && z < tkf[tkf.Length - 2]) { z = tkf[tkf.Length - 2]; }
            DBUtil.ResultData data = App.db.OpenSQLP("select * from TABLEFDH_TIO", null);

            foreach (DataRow dr in data.Data.Rows)
            {
                // A row qualifies when t0 - tbf and b are both within its limits. Every qualifying
                // row overwrites result, so the last one in query order counts.
                if (t0 - tbf <= double.Parse(dr["TO_TBF"].ToString()) && b <= double.Parse(dr["B"].ToString()))
                {
                    for (int i = 0; i < tkf.Length; i++)
                    {
                        if (z <= tkf[i])
                        {
                            result = Convert.ToDouble(dr[2 + i]);
                            break;
                        }
                    }
                }

            }
            // The returned value is never below t0, so it is t0 when no row qualifies.
            if (t0 > result) { result = t0; }
            return result;
        }
        private double ftmze(double tbf, double t0, double ti0, double amze, double kts, double k, int cb)
        {
            // cb 0 to 3 select four forms, and any other value uses the plain form. kts only
            // enters the cb 3 form; k and amze mix the ti0 and t0 differences.
            if (cb == 0) { return ((ti0 - tbf) * amze + (t0 - ti0) * k + tbf) * 1; }
            else if (cb == 1) { return ((ti0 - tbf) * amze + (t0 - ti0) * (0.5 * amze + k) + tbf) * 1; }
            else if (cb == 2) { return ((ti0 - tbf) * amze + (t0 - ti0) * (0.75 * amze + k) + tbf) * 1; }
            else if (cb == 3) { return ((t0 - tbf) * amze * kts + tbf) * 1; }
            else return ((t0 - tbf) * amze + tbf) * 1;
        }
        private double famze(double z, int kx)
        {
            double ze = 0;
            DBUtil.ResultData data = App.db.OpenSQLP("select * from TABLEFDH_ZCFLF", null);
            foreach (DataRow dr in data.Data.Rows)
            {
                // The first row whose integer column 0 is at least z gives column 1 + kx.
                // int.Parse throws if that cell holds a fraction or text, and 0 is returned if no
                // row fits.
                if (z <= int.Parse(dr[0].ToString()))
                {
                    ze = Convert.ToDouble(dr[1 + kx]);
                    break;
                }

            }

            return ze;


        }

        //формула 4.13
        private double feab(double mab, double maf, double f)
        {
            return (mab - maf) / f;
        }
        //формула 4.5
        private double fmaf(double yt, double yc, double Raf, double hp, double a, double b, double eb)
        {
            // eb = 0 uses the area a * b; any other eb uses a * (b + 0.5 * a).
            if (eb == 0) { return yt * yc * Raf * hp * a * b; } else { return yt * yc * Raf * hp * a * (b + 0.5 * a); }
        }
        private double fyc(int k, int c)
        {
            int kol = 0;
            double[] yc2 = { 1, 0.9, 1.1, 1, 1, 1, 0.9 };
            // For c other than 0, k is shifted by 2, so k must stay from 0 to 4 there and from 0
            // to 6 when c is 0.
            if (c == 0) { kol = k; } else { kol = k + 2; }
            return yc2[kol];
        }
        private double fyn(int k)
        {
            double[] yn2 = { 1.2, 1.15, 1.1 };
            return yn2[k];
        }
        private double fkts(int c, double z)
        {
            int kol = 0;

            // z from 2 up to and including 6 gives kol 1.
            if (z < 2) { kol = 0; }
            else if (z >= 2 && z <= 6) { kol = 1; }
            else if (z > 6) { kol = 2; }
            double[,] kts = { { 0.7, 0.9, 1 }, { 0.9, 1, 1 } };
            // c picks the row and must be 0 or 1; the z band picks the column.
            return kts[c, kol];
        }
        private double fk(int cb5,double l, double b, double z, int kx)
        {
            double lb = l / b;
            // zb is compared with the database value by exact equality, so z / b must equal a
            // stored ratio exactly. lb above 5 finds no column, and the method then returns 0.
            double zb = z / b;
            double[] zbb = new double[] { 1, 2, 3, 5 };
            DBUtil.ResultData data = App.db.OpenSQLP("select * from TABLEfdh_k", null);
            foreach (DataRow dr in data.Data.Rows)
            {
                if (kx == int.Parse(dr["K"].ToString()) && zb == double.Parse(dr["zb"].ToString()))
                {
                    if (cb5 == 1)
                    {
                        return Convert.ToDouble(dr["circ"]);
                    }
                    else
                    {
                        for (int i = 0; i < zbb.Length; i++)
                        {
                            if (lb <= zbb[i])
                            {
                                // Column 3 + i belongs to the first ratio step at or above l / b.
                                // Example: l = 6, b = 2 give lb = 3 and column 5.
                                return Convert.ToDouble(dr[3 + i]);
                            }
                        }
                    }
                }
            }
            return 0;
        }
        private double fnt(double t)
        {
            int kn = 0;
            double[] t2 = new double[] { 0.1, 0.25, 0.5, 1, 2, 4, 8, 24 };
            double[] yt2 = new double[] { 1.7, 1.5, 1.35, 1.25, 1.2, 1.1, 1.05 };

            // kn is the first step not below t. A t above 24 finds no step and keeps kn 0, which
            // returns 1.7.
            for (int i = 0; i < t2.Length; i++)
            {
                if (t <= t2[i])
                {
                    kn = i;
                    break;
                }
            }
            return yt2[kn];
        }
        public double fcfc(string s, int fnd)//s-type fnd-forma
        {
            // fnd 1 returns 0.24 for any soil. Otherwise the marker checks run in order and the
            // first match decides.
            if (fnd == 1) { return 0.24; }
            else if (s.Contains("сок") || s.Contains("облом")) { return 0; }
            else if (s.Contains("упес")) { return 0.19; }
            else return 0.29;
        }
        public double fyt(double v, double ty)
        {
            // A non-positive limit is replaced by 0.07, and negative results are clipped to 0.
            // Example: v = 0.05, ty = 0.07 give about 1.1529 - 0.0467 = 1.1062.
            if (ty <= 0) { ty = 0.07; }
            double result = 1.15 * (1 + Math.Pow(v, 2)) - 1.61 * v * Math.Sqrt(Math.Log(ty / v));
            if (result < 0) { result = 0; }
            return result;
        }
        //формула 7.17
        private double fv(double tbf, double ti0, double am, double o, double dme, double tme, double c)
        {
            return 0.45 * Math.Pow(Math.Abs(tbf - ti0 / am), 0) * o * dme / Math.Abs(tbf - tme - c * Math.Pow(tbf - tme, 0));
        }
        private string fssu(double sd, double su)
        {
            if (sd <= su) { return "Да"; }
            else return "Нет";
        }
        private string fff(double ff, double ffd)
        {
            if (ff <=  ffd) { return "Да"; }
            else return "Нет";
        }
        private string fst(double f, double fu, double yk, double yp, double fneg)
        {
            // The check passes when f does not exceed fu / yk minus yp * fneg.
            if (f <= (fu / yk) - yp * fneg) { return "Да"; }
            else return "Нет";
        }
        private double ffu2(double rcn, double sa, double yg0, double ld, double dr0, int kl)
        {
            // k grows with ld / dr0 and is capped at 3. Example: ld = 4, dr0 = 0.5 give 4.2, which
            // is capped to 3. kl 0 ignores k.
            double k = 1 + 0.4 * ld / dr0;
            if (k > 3) { k = 3; }

            if (kl == 0) { return rcn * sa / yg0; }
            else { return (rcn * sa / yg0) * k; }
        }
        private double ffneg(double fni, double hi, double up)
        {
            return up * fni * hi;
        }
        //f<=(fu/yk)-yp*fneg формула 4.27
        private double fi(double sa, double sb, double b)
        {
            return (sa - sb) / b;
        }
        private double fsp(double p0, double b, double kh, double mthi, double kui, double ki, double kim1)
        {
            return p0 * b * kh * mthi * kui * (ki - kim1);
        }
        private double fs0(double sth, double sp)
        {
            return sth + sp;
        }
        private double fsth(double athi, double mthi, double ozgi, double hi)
        {
            return (athi + mthi * ozgi) * hi;
        }
        private double fozgi(double p, double z, double zi, double zi1)
        {
            // Example: p = 1.8, z = 1, zi = 0, zi1 = 1 give 9.81 * 1.8 * 1.5 * 0.001 = 0.0265. The
            // absolute value keeps the result non-negative for negative depths.
            return 9.81 * p * Math.Abs(z + 0.5 * (zi + zi1)) * Math.Pow(10, -3);
        }
        private double fp0(double pp, double p, double z)
        {
            return pp - 9.81 * p * z;
        }
        private double fkui(string s, double z, double b, int k)
        {
            double kui = 0;
            string[] st = { "рупнооблом", "ес", "углин", "лина" };
            DBUtil.ResultData data = App.db.OpenSQLP("select * from TABLEFDH_KUI", null);
            foreach (DataRow dr in data.Data.Rows)
            {
                // Only the first row with z / b at or below its ZB is used, because both branches
                // break. For k other than 0 the last marker found gives column 2 + i, and 0 stays
                // when no marker matches.
                if (z / b <= double.Parse(dr["ZB"].ToString()))
                {
                    if (k == 0) { kui = Convert.ToDouble(dr["KH"]); break; }
                    else
                    {
                        for (int i = 0; i < st.Length; i++)
                        {
                            if (s.Contains(st[i]))
                            {
                                kui = Convert.ToDouble(dr[2 + i]);
                            }
                        }
                        break;
                    }
                }

            }
            return kui;
        }
        private double fk2(double z, double b, double a)
        {
            double result = 0;
            double[] ab = { 1, 1.4, 1.8, 2.4, 3.2, 5, 10 };
            DBUtil.ResultData data = App.db.OpenSQLP("select * from TABLEFDH_KAB", null);
            foreach (DataRow dr in data.Data.Rows)
            {
                if (z / b <= double.Parse(dr["ZB"].ToString()))
                {
                    // Every ratio step at or above a / b overwrites result, so the value kept
                    // comes from the highest such step. Only the first row with z / b at or below
                    // its ZB is used.
                    for (int i = 0; i < ab.Length; i++)
                    {
                        if (a / b <= ab[i])
                        {
                            result = Convert.ToDouble(dr[1 + i]);
                        }
                    }
                    break;
                }

            }
            return result;
        }


        private double fyp(int c)
        {
            double[] yp2 = new double[] { 1.1, 1, 0.9 };
            return yp2[c];
        }
        private double ffni(double h, double il, string s)
        {
            double ffni = 0;
            double[] ili2 = new double[] { 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9, 1 };
            DBUtil.ResultData data = App.db.OpenSQLP("select * from TABLEfdh_fni", null);
            foreach (DataRow dr in data.Data.Rows)
            {
                // Each row with h at or below its H overwrites ffni, so the last such row wins.
                // The first marker reads column 1; the second reads column 1 + i for the first
                // step at or above il.
                if (h <= double.Parse(dr["H"].ToString()))
                {
                    if (s.Contains("есок")) { ffni = Convert.ToDouble(dr[1]); }
                    else if (s.Contains("лин"))
                    {
                        for (int i = 0; i < ili2.Length; i++)
                        {
                            if (il <= ili2[i])
                            {
                                ffni = Convert.ToDouble(dr[1 + i]); break;
                            }
                        }
                    }
                }
            }
            return ffni;
        }
        //р-р периметра поперечного сечения подошвы фундаментов
        private double fup(double a, double b)
        {
            // Example: a = 3 and b = 4 give d = 5 and a result of 2 * 3 * 5 = 30.
            double d = Math.Sqrt(Math.Pow(a, 2) + Math.Pow(b, 2));
            return 2 * a * d;
        }
        private double fyg0(int k)//gt
        {
            double[] yg = new double[] { 1, 1.4 };
            return yg[k];
        }
        private double fffd(double ffd, double yc, double yn)
        {
            double result;
            // ffd is divided by the product yc * yn, which must not be 0.
            return result = (ffd) / (yc * yn);
        }

        public double tab73(double zcflf, int k)
        {
            // Fitted curves are split at 1000. k 0 and 1 have their own curves and any other k
            // uses the third. zcflf of 0 or below returns 0. Example: k = 0, zcflf = 100 give -0.2
            // + 0.72 + 0.2676 = 0.7876.
            if (0 < zcflf && zcflf < 1000)
            {
                if (k == 0) { return -0.00002 * zcflf * zcflf + 0.0072 * zcflf + 0.2676; }
                else if (k == 1) { return -0.00002 * zcflf * zcflf + 0.0083 * zcflf + 0.2788; }
                else return -0.00002 * zcflf * zcflf + 0.0067 * zcflf + 0.0736;
            }
            else if (zcflf >= 1000)
            {
                if (k == 0) { return 0.257 * Math.Log(zcflf) - 1.4507; }
                else if (k == 1) { return -0.000000002 * zcflf * zcflf + 0.0001 * zcflf + 0.2946; }
                else return 0.2736 * Math.Log(zcflf) - 1.7835;
            } return 0;

        }

        public double tab76(double kn, int type)
        {
            // Each type has its own linear fit in kn, and type 1 returns a constant 1.35. Types
            // outside 0 to 3 return 0.
            if (type == 0) { return 0.2059 * kn + 1.0716; }
            if (type == 0) { return 0.2059 * kn + 1.0716; }
            else if (type == 1) { return 1.35; }
            else if (type == 2) { return -0.5412 * kn + 2.0924; }
            else if (type == 3) { return -0.1471 * kn + 4.4608; }
            else return 0;
        }

        public double tab77(double z, double b, double a)
        {
            double zb = z / b;
            double ab = a / b;
            double[] ab2 = new double[] { 1, 1.4, 1.8, 2.4, 3.2, 5, 10 };
            // The seven curves are values at a / b steps from 1 to 10, each a logarithm of z / b;
            // z / b must be positive for the logarithm to be finite.
            double[] fab = new double[] { 0.1775 * Math.Log(zb) + 0.4459, 0.2072 * Math.Log(zb) + 0.4944, 0.2575 * Math.Log(zb) + 0.5191, 0.2995 * Math.Log(zb) + 0.5421,
                                      0.3412 * Math.Log(zb) + 0.5591, 0.3973 * Math.Log(zb) + 0.5681, 0.4987 * Math.Log(zb) + 0.6033};


            if (zb < 1) { zb = 1; }
            if (zb > 10) { zb = 10; }
            // An exact step match returns that curve, and a ratio strictly between steps is
            // interpolated linearly. A ratio below 1 or above 10 falls through to the first curve.
            for (int i = 0; i < ab2.Length - 1; i++)
            {
                if (ab == ab2[i]) { return fab[i]; }
                if (ab == ab2[ab2.Length - 1]) { return fab[ab2.Length - 1]; }
                if (ab > ab2[i] && ab < ab2[i + 1])
                {
                    return intrpl(ab2[i], ab2[i + 1], ab, fab[i], fab[i + 1]);

                }
            }
            return fab[0];
        }

        public double tab74(double z, double l, double b, int k, int ktmze, int forma)
        {
            double a_b = l / b;// l\b
            double z_b = z / b;// z\b
            double x = z_b;


            double[] ab = { 1, 2, 3, 5 };
            double[] ab_tmze = { 1, 2, 3, 5 };

            // Each of q1 to q6 holds four curve values in x = z / b, one for each l / b step 1, 2,
            // 3 and 5. q1 and q2 serve k 1, q3 and q4 serve k 2, q5 and q6 serve k 3, and the
            // second of each pair is used when ktmze is 3 or more.
            double[] q1 = new double[] { -0.311 * Math.Pow(x, 2) + 0.9979 * x + 0.205, -0.2903 * Math.Pow(x, 2) + 0.9873 * x + 0.115,
                                     -0.2551 * Math.Pow(x, 2) + 0.9035 * x + 0.1217, -0.2525 * Math.Pow(x, 2) + 0.8732 * x + 0.1017 };

            double[] q2 = new double[] { 0.2611 * Math.Log(x) + 0.568, -0.1505 * Math.Pow(x, 2) + 0.6275 * x + 0.0267, -0.1368 * Math.Pow(x, 2) + 0.5831 * x + 0.03, -0.1282 * Math.Pow(x, 2) + 0.5594 * x + 0.0133 };

            double[] q3 = new double[] { 0.1457 * Math.Log(x) + 0.378, 0.1457 * Math.Log(x) + 0.358, -0.117 * Math.Pow(x, 2) + 0.4253 * x + 0.0567, -0.1157 * Math.Pow(x, 2) + 0.4101 * x + 0.0617 };

            double[] q4 = new double[] { -0.0718 * Math.Pow(x, 2) + 0.3026 * x + 0.0217, -0.0632 * Math.Pow(x, 2) + 0.2789 * x + 0.015, -0.0563 * Math.Pow(x, 2) + 0.2567 * x + 0.0217, 0.1111 * Math.Log(x) + 0.221 };

            double[] q5 = new double[] { -0.0546 * Math.Pow(x, 2) + 0.2152 * x + 0.0083, -0.0422 * Math.Pow(x, 2) + 0.1859 * x - 0.0033, -0.0353 * Math.Pow(x, 2) + 0.1637 * x + 0.0033, -0.0353 * Math.Pow(x, 2) + 0.1637 * x - 0.0067 };

            double[] q6 = new double[] { -0.0168 * Math.Pow(x, 2) + 0.1011 * x + 0.005, -0.0224 * Math.Pow(x, 2) + 0.1081 * x - 0.0067, -0.0099 * Math.Pow(x, 2) + 0.0789 * x + 0.0017, 0.0662 * Math.Pow(x, 0.8186) };


            double q1_1 = -0.3028 * Math.Pow(x, 2) + 0.9605 * x + 0.2567;
            double q1_2 = -0.2099 * Math.Pow(x, 2) + 0.7809 * x + 0.0567;
            double q2_1 = -0.1131 * Math.Pow(x, 2) + 0.3798 * x + 0.1417;
            double q2_2 = 0.1111 * Math.Log(x) + 0.281;


            // Starts as the plain step array, so for forma 0 with k outside 1 to 3 the method
            // returns values taken from the steps 1, 2, 3 and 5 themselves.
            double[] q = ab_tmze;

            if (a_b < 1) { a_b = 1; }
            if (a_b > 5) { a_b = 5; }

            // forma 0 interpolates over l / b. Any other forma returns single curves for k 1 and 2
            // without using l / b, and for other k it falls through to the plain steps.
            if (forma == 0)
            {
                if (k == 1)
                {
                    if (ktmze < 3) { q = q1; }
                    else { q = q2; }
                }

                if (k == 2)
                {
                    if (ktmze < 3) { q = q3; } else { q = q4; }
                }

                if (k == 3)
                {
                    if (ktmze < 3) { q = q5; } else { q = q6; }
                }
            }
            else
            {
                if (k == 1)
                {
                    if (ktmze < 3) { return q1_1; } else { return q1_2; }
                }
                if (k == 2)
                {
                    {
                        if (ktmze < 3) { return q2_1; } else { return q2_2; }
                    }
                }
            }

            // After clamping, l / b lies between 1 and 5. Example: l / b = 2.5 lies between steps
            // 2 and 3, so the result is the average of q[1] and q[2].
            for (int i = 0; i < ab.Length - 1; i++)
            {
                if (a_b == ab[i]) { return q[i]; }
                if (a_b == ab[ab.Length - 1]) { return q[ab.Length - 1]; }
                if (a_b > ab[i] && a_b < ab[i + 1])
                {
                    return intrpl(ab[i], ab[i + 1], a_b, q[i], q[i + 1]);

                }
            }
            return q[0];

        }

        public double tabb3b4(double t, string s, int k)
        {
            string[] RafType = { "лин", "ес", "звест" };
            int a = 0;
            double x = t;
            double[] Raff = {  -3.1736 * Math.Pow(x, 2) - 65.524 * x + 32.101, -3.8599 * Math.Pow(x, 2) - 82.786 * x + 43.112,
                                -3.9952 * Math.Pow(x, 2) - 83.84 * x + 63.895, -3.5081 * Math.Pow(x, 2) - 79.299 * x + 84.707,
                                -2.8346 * Math.Pow(x, 2) - 59.93 * x + 53.891, };
            // The last marker found wins, and k shifts the index by 3. Calc reaches this with k =
            // 0 through rafall, using indices 0 to 2.
            for (int i = 0; i < RafType.Length; i++)
            {
                if (s.Contains(RafType[i])) { a = i; }
            }
            a = a + 3 * (k);
            return Raff[a];
        }



        public double tabb1(double t, string s, double z, double itot)
        {
            // z is clamped to the range 3 to 15, and z1 picks the band. Example: z = 7 gives z1 =
            // 1. With itot of 0.2 or more, or no marker matched, the Raf6 curve is returned.
            if (z > 15) { z = 15; }
            if (z < 3) { z = 3; }
            double[] z2 = { 5, 10, 15 };
            string[] ss = new string[] { "блом", "сок", "сок", "песь", "лин" };
            int z1 = 0;
            double x = t;
            double Raf1 = -49.011 * Math.Pow(x, 2) - 955.07 * x + 2500.6;
            double Raf2 = -4.5881 * Math.Pow(x, 2) - 421.72 * x + 1617.8;
            double[] Raf3 = { -7.0881 * Math.Pow(x, 2) - 311.91 * x + 1028, -8.3571 * Math.Pow(x, 2) - 358.24 * x + 1207.9,
                                -10.104 * Math.Pow(x, 2) - 395.5 * x + 1317.3, };
            double[] Raf4 = { -7.6697 * Math.Pow(x, 2) - 307.09 * x + 711.33, -5.9816 * Math.Pow(x, 2) - 325.42 * x + 823.88,
                                -6.3722 * Math.Pow(x, 2) - 362.28 * x + 914.63, };
            double[] Raf5 = { 0.6199 * Math.Pow(x, 2) - 205.01 * x + 647.72,-1.2446 * Math.Pow(x, 2) - 237.29 * x + 743.76,
                                2.354 * Math.Pow(x, 2) - 235.13 * x + 871.9};
            double[] Raf6 = { -12.486 * Math.Pow(x, 2) - 258.03 * x + 360.02,-12.467 * Math.Pow(x, 2) - 263.43 * x + 411.45,
                                  -13.142 * Math.Pow(x, 2) - 275.29 * x + 462.93};

            // z1 is the first index with z <= limit.
            for (int i = 0; i < z2.Length; i++)
            {
                if (z <= z2[i]) { z1 = i; break; }
            }

            if (itot < 0.2)
            {
                if (s.Contains(ss[0])) { return Raf1; }
                else if (s.Contains(ss[1])) { return Raf2; }
                else if (s.Contains(ss[2])) { return Raf3[z1]; }
                else if (s.Contains(ss[3])) { return Raf4[z1]; } else if (s.Contains(ss[4])) { return Raf5[z1]; }

            }
            return Raf6[z1];

        }
        public double tabb8(double t, string s, double dsal)
        {

            // Markers are tested in order and a later match replaces an earlier one. Without any
            // match, Raf keeps the plain values 1, 2, 3, 4, 6.
            string[] ss = new string[] { "есок", "песь", "уг", "лина" };
            double salt = dsal;
            double[] s1 = new double[] { -1, -2, -3, -4, -6 };
            // The temperatures are negative and descending, so these clamps limit t to the range
            // -6..-1.
            if (t > s1[0]) { t = s1[0]; }
            if (t < s1[s1.Length - 1]) { t = s1[s1.Length - 1]; }
            double[] Raf = new double[] { 1, 2, 3, 4, 6 };

            double[] a = new double[] { 98537 * Math.Pow(salt, 2) - 23347 * salt + 1551.8, 39137 * Math.Pow(salt, 2) - 13982 * salt + 1491.9,
                                          19443 * Math.Pow(salt, 2) - 10573 * salt + 1566.7,12279 * Math.Pow(salt, 2) - 9202.4 * salt + 1716,
                                           16154 * Math.Pow(salt, 2) - 11954 * salt + 2185.8,};
            double[] b = new double[] { 4318.1 * Math.Pow(salt, 2) - 4799.1 * salt + 1235.4, 3502.1 * Math.Pow(salt, 2) - 4530.3 * salt + 1537.7,
                                          2478.9 * Math.Pow(salt, 2) - 4242.9 * salt + 1701.2,3164.1 * Math.Pow(salt, 2) - 4904.9 * salt + 1961.7,
                                           3324.4 * Math.Pow(salt, 2) - 5084.2 * salt + 2108.5,};
            double[] c = new double[] { 1427.1 * Math.Pow(salt, 2) - 2152.8 * salt + 626.48, 99.61 * Math.Pow(salt, 2) - 1581.7 * salt + 861.97,
                                          859.12 * Math.Pow(salt, 2) - 1879.7 * salt + 1119.8,1169.5 * Math.Pow(salt, 2) - 2503.8 * salt + 1527,
                                           827.56*Math.Pow(salt, 2)-2329.7*salt+1817.5 };
            double[] d = new double[] { 1477.4 * Math.Pow(salt, 2) - 1906 * salt + 659.6, 1341.3 * Math.Pow(salt, 2) - 2185.1 * salt + 934.28,
                                          668.33 * Math.Pow(salt, 2) - 1625.1 * salt + 1058.6,645.43 * Math.Pow(salt, 2) - 1625.7 * salt + 1230.2,
                                           649.89 * Math.Pow(salt, 2) - 1809.3 * salt + 1587,};
            if (s.Contains(ss[0])) { Raf = a; }
            if (s.Contains(ss[1])) { Raf = b; }
            if (s.Contains(ss[2])) { Raf = c; }
            if (s.Contains(ss[3])) { Raf = d; }
            // Example: t = -2.5 lies between -2 and -3, so the result is the midpoint of Raf[1]
            // and Raf[2]. An exact step returns that entry, and t = -6 returns the last entry.
            for (int i = 0; i < s1.Length - 1; i++)
            {
                if (t == s1[i]) { return Raf[i]; }
                if (t == s1[s1.Length - 1]) { return Raf[s1.Length - 1]; }
                if (t < s1[i] && t > s1[i + 1])
                {
                    return intrpl(s1[i], s1[i + 1], t, Raf[i], Raf[i + 1]);

                }
            }
            return a[0];

        }

        /// <summary>
        /// sal 0, 1 and 2 choose the table family, and any other sal returns 0. For sal 1 with k
        /// other than 0, depth 5 is used instead of z.
        /// </summary>
        public double rall(double z, double t, double itot, double dsal, string s, int sal, int k)
        {
            double result = 0;
            if (sal == 0)
            {
                if (k == 0) { result = tabb1(t, s, z, itot); }
                else { result = tabb2(t, s, itot); }

            }

            else if (sal == 1)
            {


                if (k == 0) { result = tabb5(t, s, dsal, z); }
                else { result = tabb5(t, s, dsal, 5); }
            }
            else if (sal == 2)
            {

                result = tabb8(t, s, dsal);

            }
            return result;
        }
        /// <summary>
        /// The same sal dispatch for the per-area values; sal outside 0 to 2 returns 0, which makes
        /// w zero in Calc.
        /// </summary>
        public double rafall(double t, double dsal, string s, int sal, int k)
        {
            double result = 0;
            if (sal == 0) { result = tabb3b4(t, s, k); }
            else if (sal == 1) { result = tabb6(t, s, dsal); }
            else if (sal == 2) { result = tabb9(t, s, dsal); }
            return result;
        }
        public double tabb5(double t, string s, double dsal, double z)
        {

            string[] ss = new string[] { "есок", "песь", "лин" };
            double salt = dsal;
            int a = 0;
            double[] s1 = new double[] { -1, -2, -3, -4 };
            double[] z2 = new double[] { 5, 10, 15 };
            if (t > s1[0]) { t = s1[0]; }
            if (t < s1[s1.Length - 1]) { t = s1[s1.Length - 1]; }
            // z at or below 3 becomes 5, and z at or above 15 becomes 15, so only the bands 5, 10
            // and 15 remain.
            if (z <= 3) { z = 5; }
            if (z >= 15) { z = 15; }
            double[] Raf = new double[0];
            // Each array has 12 entries: four temperature rows of three depth bands, indexed as a
            // * 3 + depth band.
            double[] a1 = new double[] { -3500 * salt + 850, -3500 * salt + 950, -5000 * salt + 1350,
                                           15000 * Math.Pow(salt, 2) - 8500 * salt + 1350, 17500 * Math.Pow(salt, 2) - 10250 * salt + 1700,
                                           17500 * Math.Pow(salt, 2) - 10250 * salt + 1800, 6704.5 * Math.Pow(salt, 2) - 5561.4 * salt + 1263.2,
                                           6931.8 * Math.Pow(salt, 2) - 5929.5 * salt + 1442.3, 6477.3 * Math.Pow(salt, 2) - 5693.2 * salt + 1534.1,
                                           6250 * Math.Pow(salt, 2) - 5325 * salt + 1355, 8068.2 * Math.Pow(salt, 2) - 6870.5 * salt + 1727.7,
                                           7613.6 * Math.Pow(salt, 2) - 6634.1 * salt + 1819.5};
            double[] b = new double[] { -1666.7 * salt + 800, -2000 * salt + 950, -2000 * salt + 1050,
                                           -1418.9 * salt + 999.32, -1702.7 * salt + 1189.2, -1716.2 * salt + 1310.1,
                                            1428.6 * Math.Pow(salt, 2) - 2642.9 * salt + 1414.3, 1449.9 * Math.Pow(salt, 2) - 2794.2 * salt + 1593.3,
                                            1584.4 * Math.Pow(salt, 2) - 3018.3 * salt + 1781.8, 1647.8 * Math.Pow(salt, 2) - 3071.2 * salt + 1773.4,
                                            1980.2 * Math.Pow(salt, 2) - 3572.3 * salt + 2042, 1867 * Math.Pow(salt, 2) - 3499.6 * salt + 2182.6};
            double[] c = new double[] { -666.67 * salt + 783.33, -833.33 * salt + 666.67, -666.67 * salt + 783.33,
                                           927.39 * Math.Pow(salt, 2) - 1796.7 * salt + 1021, 905 * Math.Pow(salt, 2) - 1844.5 * salt + 1135.7,
                                           1072.6 * Math.Pow(salt, 2) - 2103.3 * salt + 1329, 1072.6 * Math.Pow(salt, 2) - 2103.3 * salt + 1329,
                                           893.86 * Math.Pow(salt, 2) - 1944.9 * salt + 1402.3, 1061.5 * Math.Pow(salt, 2) - 2203.7 * salt + 1595.7,
                                           558.74 * Math.Pow(salt, 2) - 1580.2 * salt + 1434.1, 1039.1 * Math.Pow(salt, 2) - 2251.6 * salt + 1710.4,
                                           871.48 * Math.Pow(salt, 2) - 1992.8 * salt + 1767,};
            if (s.Contains(ss[0])) { Raf = a1; }
            if (s.Contains(ss[1])) { Raf = b; }
            if (s.Contains(ss[2])) { Raf = c; }
            if (Raf.Length == 0) { Raf = a1; }
            // a becomes the last step that t does not exceed. Example: t = -2.5 passes at -1 and
            // -2 but not -3, so a = 1. For z = 7 the interpolation then uses entries 3 and 4.
            for (int i = 0; i < s1.Length; i++)
            {
                if (t <= s1[i]) { a = i; }
            }

            for (int i = 0; i < z2.Length - 1; i++)
            {
                if (z == z2[i]) { return Raf[i]; }
                if (z == z2[z2.Length - 1]) { return Raf[z2.Length - 1]; }
                if (z > z2[i] && z < z2[i + 1])
                {
                    // Interpolation is along z, and the exact-match branches ignore a.
                    return intrpl(z2[i], z2[i + 1], z, Raf[a * 3 + i], Raf[a * 3 + i + 1]);

                }
            }
            return Raf[0];

        }
        public double tabb6(double t, string s, double dsal)
        {

            string[] ss = new string[] { "есок", "песь", "лин" };
            double salt = dsal;
            // delta starts at 1.21. The loop never returns early, so the last matching step or
            // interval sets the result.
            double delta = 1.21;
            double[] s1 = new double[] { -1, -2, -3, -4 };
            if (t > s1[0]) { t = s1[0]; }
            if (t < s1[s1.Length - 1]) { t = s1[s1.Length - 1]; }
            double[] Raf = new double[] { 1, 1, 1, 1 };
            double[] a1 = new double[] { 500 * Math.Pow(salt, 2) - 350 * salt + 100, 318.18 * Math.Pow(salt, 2) - 335.45 * salt + 138.73,
                                          659.09 * Math.Pow(salt, 2) - 567.73 * salt + 199.36, 704.55 * Math.Pow(salt, 2) - 641.36 * salt + 245.18,};
            double[] b = new double[] { -47.619 * Math.Pow(salt, 2) - 111.9 * salt + 97.857, 142.86 * Math.Pow(salt, 2) - 264.29 * salt + 156.43,
                                         86.273 * Math.Pow(salt, 2) - 227.92 * salt + 191.72, 152.75 * Math.Pow(salt, 2) - 328.14 * salt + 255.43 };
            double[] c = new double[] { 80.454 * Math.Pow(salt, 2) - 144.22 * salt + 84.822,147.5 * Math.Pow(salt, 2) - 247.73 * salt + 142.17,
                                        93.863 * Math.Pow(salt, 2) - 184.92 * salt + 162.29,160.91 * Math.Pow(salt, 2) - 288.43 * salt + 229.64 };
            if (s.Contains(ss[0])) { Raf = a1; }
            if (s.Contains(ss[1])) { Raf = b; }
            // A soil without the clay or second marker ends up with a1.
            if (s.Contains(ss[2])) { Raf = c; } else if (!s.Contains(ss[1])) { Raf = a1; }
            for (int i = 0; i < s1.Length - 1; i++)
            {
                // t = -4 is caught by the second branch on the first pass, giving Raf[3]; a t
                // inside an interval is interpolated.
                if (t == s1[i]) { delta = Raf[i]; }
                else if (t == s1[s1.Length - 1]) { delta = Raf[s1.Length - 1]; }
                else if (t < s1[i] && t > s1[i + 1])
                {
                    delta = intrpl(s1[i], s1[i + 1], t, Raf[i], Raf[i + 1]);

                }
            }
            return delta;

        }
        public double tabb9(double t, string s, double dsal)
        {
            string[] ss = new string[] { "есок", "песь", "лин" };
            double salt = dsal;
            // Works like tabb6 with five temperature steps down to -6 and a starting value of
            // 1.11.
            double delta = 1.11;
            double[] s1 = new double[] { -1, -2, -3, -4, -6 };
            if (t > s1[0]) { t = s1[0]; }
            if (t < s1[s1.Length - 1]) { t = s1[s1.Length - 1]; }
            double[] Raf = new double[0];
            double[] a1 = new double[] { 4410.8 * Math.Pow(salt, 2) - 1703.7 * salt + 179.64, 1450.6 * Math.Pow(salt, 2) - 1116.6 * salt + 215.97,
                                          1430 * Math.Pow(salt, 2) - 1207 * salt + 272.93, 1549.8 * Math.Pow(salt, 2) - 1350.6 * salt + 325.96,
                                          1995.1 * Math.Pow(salt, 2) - 1656.5 * salt + 394.06,};
            double[] b = new double[] { 653.25 * Math.Pow(salt, 2) - 533.54 * salt + 124.58, 739.29 * Math.Pow(salt, 2) - 646.04 * salt + 178.84,
                                         443.2 * Math.Pow(salt, 2) - 558.94 * salt + 213.03, 332.25 * Math.Pow(salt, 2) - 515.09 * salt + 251.12,
                                         382.35 * Math.Pow(salt, 2) - 609.27 * salt + 316.63 };
            double[] c = new double[] { 564.49 * Math.Pow(salt, 2) - 503.86 * salt + 121.58, 319.69 * Math.Pow(salt, 2) - 449.95 * salt + 171.22,
                                         242.93 * Math.Pow(salt, 2) - 428.2 * salt + 220.64, 139.85 * Math.Pow(salt, 2) - 339.99 * salt + 262.3,
                                         125.05 * Math.Pow(salt, 2) - 352 * salt + 324.25 };
            if (s.Contains(ss[0])) { Raf = a1; }
            if (s.Contains(ss[1])) { Raf = b; }
            if (s.Contains(ss[2])) { Raf = c; } else if (!s.Contains(ss[1])) { Raf = a1; }
            for (int i = 0; i < s1.Length - 1; i++)
            {
                if (t == s1[i]) { delta = Raf[i]; }
                else if (t == s1[s1.Length - 1]) { delta = Raf[s1.Length - 1]; }
                else if (t < s1[i] && t > s1[i + 1])
                {
                    delta = intrpl(s1[i], s1[i + 1], t, Raf[i], Raf[i + 1]);

                }
            }
            return delta;

        }

        public double tabb2(double t, string s, double itot)
        {
            string[] ss = new string[] { "блом", "есок", "песь", "лин" };
            double x = t;
            double[] Raf = { -21.049 * Math.Pow(x, 2) - 461.87 * x + 695.67, -17.436 * Math.Pow(x, 2) - 405.15 * x + 482.52,
                                -14.93 * Math.Pow(x, 2) - 365.85 * x + 301.95, -7.0855 * Math.Pow(x, 2) - 261.88 * x + 270.98,
                                -5.9167 * Math.Pow(x, 2) - 217.06 * x + 175.35, };
            // For itot below 0.2, the first marker in order picks its curve. itot from 0.2 to 0.4
            // gives the fifth curve, and anything else, or no marker, gives the first.
            if (itot < 0.2)
            {
                for (int i = 0; i < ss.Length; i++)
                {
                    if (s.Contains(ss[i])) { return Raf[i]; }
                }
            }
            if (0.2 <= itot && itot <= 0.4) { return Raf[4]; }
            return Raf[0];
        }

        public double fyaf(int cb)
        {
            // cb must be from 0 to 3; indices 0 and 1 both give 1.
            double[] yaf2 = new double[] { 1, 1, 0.9, 0.7 };
            return yaf2[cb];
        }

        private double intrpl(double x1, double x2, double x, double fx1, double fx2)
        {
            // Straight-line interpolation. Example: x1 = -2, x2 = -3, x = -2.5, fx1 = 100, fx2 =
            // 200 give 150. Equal x1 and x2 divide by zero, which for doubles gives infinity or
            // NaN, not an exception.
            return fx1 + (((fx2 - fx1) * (x - x1)) / (x2 - x1));
        }
    }
}
