/*
 * Estimates lateral ground displacement DH for one test place from the layers of its first test
 * and the per-layer values already stored in tp.LF.outDataDT. Methods 0 and 1 first fill ymax with
 * a maximum shear strain per layer, using either the Zhang chart interpolation or the Idriss and
 * Boulanger expression. CalcLDI then integrates those strains over the selected layers into LDI,
 * and CalcDh scales LDI by either the free-face ratio L/H or the slope S. Method 2 skips ymax and
 * LDI and evaluates a Youd regression on layer averages, estimating R with CalcR when it is passed
 * as zero. ymax, LDI and the two lists accumulate across calls on one instance, while a new
 * instance starts from empty lists and LDI = 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace dorvatra.models
{
    /// <summary>
    /// Row i of tp.LF.outDataDT is read for layer i of tp.Tests[0], so the table needs at least as
    /// many rows as that layer list.
    /// </summary>
    class HorizontalMove
    {
        //Метод Zhang et al. (2004)
        public double LDI;
        /// <summary>
        /// Result of the last calculation; it stays 0 on a new instance when MethCB matches no
        /// case.
        /// </summary>
        public double DH;
        /// <summary>
        /// Test place whose first test's layers and LF results every calculation reads, and into
        /// whose LF the result is written.
        /// </summary>
        public TestPlace tp;
        /// <summary>
        /// Per-layer maximum shear strains appended by the CalcGammaMax methods; CalcLDI divides
        /// the Zhang values by 100 and uses the Idriss and Boulanger values as they are.
        /// </summary>
        public List<double> ymax;
        /// <summary>
        /// Running LDI after each layer CalcLDI adds, paired by index with depthlist, which holds
        /// that layer's depth.
        /// </summary>
        public List<double> LDIlist;
        public List<double> depthlist;
        /// <summary>
        /// Конструктор. Создает списки и получает площадку из выбранного проекта
        /// </summary>
        /// <param name="TPId"></param>
        public HorizontalMove(int TPId)
        {
            ymax = new List<double>();
            LDI = 0;
            LDIlist = new List<double> { };
            depthlist = new List<double> { };
            tp = App.prj.GetTestPlace(TPId);
        }
        /// <summary>
        /// Метод расчета для всех слоев
        /// </summary>
        /// <param name="L"> Latural length of gravel deposit</param>
        /// <param name="H"> ground surface perpendicular distance between the gravel deposit and the unconfined, non-liquefiable free surface</param>
        /// <param name="MethCB">Method to calculate shear strain</param>
        /// <param name="g">Average surface slope</param>
        /// <param name="M">Earthquake magnitude</param>
        /// <param name="R">Closest distance to seismic energy source</param>
        /// <param name="maxdepth">Глубина имеется в ввиду в слое (если maxdepth=0, то берутся все слои)</param>
        /// <returns>Возвращает вычисленную строковую деформацию в %</returns>
        public double CalcHorizontalMove(double L, double H, int MethCB, double g, double M, double R, double maxdepth, double maxfs)
        {
            // MethCB selects the chain. Cases 0 and 1 need ymax filled before CalcLDI reads it,
            // and CalcLDI must run before CalcDh because CalcDh multiplies the finished LDI.
            switch (MethCB)
            {
                case 0:
                    CalcGammaMaxZhang();
                    // true makes CalcLDI divide each ymax value by 100.
                    CalcLDI(maxdepth, maxfs, true);
                    CalcDh(L, H);
                    break;
                case 1:
                    CalcGammaMaxIdrissAndBoulanger();
                    // false makes CalcLDI use ymax values unscaled.
                    CalcLDI(maxdepth, maxfs, false);
                    CalcDh(L, H);
                    break;
                case 2:
                    // Method 2 computes DH directly; g, M and R are read only on this path.
                    CalcDHYoud(L, H, g, M, R, maxdepth, maxfs);
                    break;
                // Any other MethCB leaves DH at its previous value.
                default:
                    break;
            }
            // The result is stored on the test place as well as returned.
            tp.LF.HorizontalMove = DH;
            return DH;
        }
        /// <summary>
        /// Метод расчета для 1 пограничного слоя и до глубины его залегания
        /// </summary>
        /// <param name="S">Слой грунта на границе песков и неразжижаемых грунтов, парелельный морю и склону </param>
        /// <param name="MethCB"></param>
        /// <param name="g"></param>
        /// <param name="M"></param>
        /// <param name="R"></param>
        /// <param name="maxdepth">Глубина имеется в ввиду в слое (если maxdepth=0, то берутся все слои)</param>
        /// <returns>Возвращает вычисленную строковую деформацию в %</returns>
        public double CalcHorizontalMove(double S, int MethCB, double g, double M, double R, double maxdepth, double maxfs)
        {
            // Same dispatch as the free-face overload, with the slope S replacing L and H in the
            // final step.
            switch (MethCB)
            {
                case 0:
                    CalcGammaMaxZhang();
                    CalcLDI(maxdepth, maxfs, true);
                    CalcDh(S);
                    break;
                case 1:
                    CalcGammaMaxIdrissAndBoulanger();
                    CalcLDI(maxdepth, maxfs, false);
                    CalcDh(S);
                    break;
                case 2:
                    CalcDHYoud(S, g, M, R, maxdepth, maxfs);
                    break;
                default:
                    break;
            }
            tp.LF.HorizontalMove = DH;
            return DH;
        }
        private void CalcDh(double S)
        {
            // Zhang et al. (2004), gently sloping ground: LD = (S + 0.2) LDI with S in %.
            DH = (S + 0.2) * LDI;
        }
        //Метод Zhang et al. (2004)
		/// <summary>
        /// Метод, который вычисляет DH. Смотри файл 4347 расстояния.txt
        /// </summary>
        /// <param name="L">Расстояние между прибрежным участком и твердым неразжижаемым грунтом</param>
        /// <param name="H">Расстояние между пограничным слоем и растягивающимся NL грунтом</param>
        private void CalcDh(double L, double H)
        {
            // Zhang et al. (2004), level ground with a free face: LD = 6 (L/H)^-0.8 LDI. Example:
            // L/H = 10 gives 10^-0.8 ≈ 0.158, so DH ≈ 0.95 * LDI.
            DH = 6 * Math.Pow((L / H), -0.8) * LDI;
        }
        /// <summary>
        /// Метод вычисляет LDI - потенциал разжижения
        /// </summary>
        private void CalcLDI(double maxdepth, double maxfs, bool b = true)
        {
            // Only layers whose soiltypeclass is 2 contribute, and the strain for layer i is read
            // from ymax[i], so ymax must hold an entry at each such index.
            for (int i = 0; i < tp.Tests[0].layers.Count; i++)
            {
                if (tp.Tests[0].layers[i].soiltypeclass == 2)
                {
                    // The first layer contributes its depth rather than its thickness, and the LDI
                    // == 0 test limits this to a fresh LDI. Example with b true: layer 0 at depth
                    // 2 with ymax 5 gives LDI = 2 × 0.05 = 0.1; a next layer 1.5 thick with ymax 4
                    // adds 0.06, so LDI = 0.16 and LDIlist holds 0.1, 0.16.
                    if (i == 0 && LDI == 0)
                    {
                        if (b)
                        {
                            LDI = tp.Tests[0].layers[i].depth * (ymax[i] / 100);
                            LDIlist.Add(LDI);
                            depthlist.Add(tp.Tests[0].layers[i].depth);
                        }
                        else
                        {
                            LDI = tp.Tests[0].layers[i].depth * (ymax[i]);
                            LDIlist.Add(LDI);
                            depthlist.Add(tp.Tests[0].layers[i].depth);
                        }
                    }
                    else
                    {
                        if (b)
                        {
                            LDI += tp.Tests[0].layers[i].thickness * (ymax[i] / 100);
                            LDIlist.Add(LDI);
                            depthlist.Add(tp.Tests[0].layers[i].depth);
                        }                            
                        else
                        {
                            LDI += tp.Tests[0].layers[i].thickness * (ymax[i]);
                            LDIlist.Add(LDI);
                            depthlist.Add(tp.Tests[0].layers[i].depth);
                        }
                            // The depth limit is tested after the layer is added, so the first
                            // layer deeper than maxdepth is still counted. maxdepth 0 means no
                            // limit, and layer 0 never triggers the break.
                            if (maxdepth != 0 && tp.Tests[0].layers[i].depth > maxdepth)
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Метод предложенный
        /// </summary>
        /// <param name="L"></param>
        /// <param name="H"></param>
        /// <param name="g"></param>
        /// <param name="M"></param>
        /// <param name="R"></param>
        /// <param name="maxdepth"></param>
        private void CalcDHYoud(double L, double H, double g, double M, double R, double maxdepth, double maxfs)
        {
            // Evaluates the Youd free-face regression for log10 DH from M, the distance terms, H/L
            // in percent, the summed thickness td of taken layers, the average column 4 value and
            // the average d50 derived from it.
            double a;
            double td = 0;
            double q1c, F15, F0;
            List<double> q1clist = new List<double> { };
            List<double> d50list = new List<double> { };
            // A zero R is replaced by CalcR's estimate from M and g; the absolute value then makes
            // a negative R count by its size.
            if (R == 0)
                R = CalcR(M, g);
            R = Math.Abs(R);
            // R* = R + R0, with R0 = 10^(0.89M - 5.64) as in Youd et al. (2002).
            a = R + (Math.Pow(10, (0.89 * M - 5.64)));
            //Вычисляем толщину неразжижаемого грунта и средний q1c и d50, берем только пески
            for (int i = 0; i < tp.Tests[0].layers.Count; i++)
            {
                if (tp.Tests[0].layers[i].soiltypeclass == 2)
                {
                    // Unlike CalcLDI, the depth limit here breaks before the deeper layer is used.
                    if (tp.Tests[0].layers[i].depth > maxdepth && maxdepth != 0)
                        break;
                    // For CPT data (testtype 1), F0 is column 3 divided by 8.5, further scaled by
                    // 1 − Ic/4.6 when Ic is at most 4.6.
                    if (tp.testtype == 1)
                    {
                        double Ic = tp.Tests[0].layers[i].GetParamVal("Ic");                   
                        // Above 4.6 the Ic factor is dropped and only 8.5 divides column 3.
                        if (Ic > 4.6)
                            F0 = Convert.ToDouble(tp.LF.outDataDT.Rows[i][3].ToString()) / 8.5;
                        else
                            F0 = Convert.ToDouble(tp.LF.outDataDT.Rows[i][3].ToString()) / (8.5 * (1 - (Ic / 4.6)));
                        if ((F0 < 15 && ((tp.Tests[0].layers[i].soiltype == 6 || tp.Tests[0].layers[i].soiltype == 7) && Convert.ToDouble(tp.LF.outDataDT.Rows[i][4].ToString()) != 0) && Convert.ToDouble(tp.LF.outDataDT.Rows[i][9].ToString()) <= maxfs) || Convert.ToDouble(tp.LF.outDataDT.Rows[i][9].ToString()) <= maxfs)
                        {
                            // Each taken layer adds its column 4 value, its thickness to td, and
                            // the d50 that CalcD50 maps from column 4.
                            q1clist.Add(Convert.ToDouble(tp.LF.outDataDT.Rows[i][4].ToString()));
                            td += tp.Tests[0].layers[i].thickness;
                            d50list.Add(CalcD50(Convert.ToDouble(tp.LF.outDataDT.Rows[i][4])));
                        }
                    }
                    // SPT data (testtype 2) takes layers with N ≤ 15 and soiltype 6 to 9, adding a
                    // fixed 0.05 to td per layer instead of the layer thickness.
                    if (tp.testtype == 2)
                    {
                        if (tp.Tests[0].layers[i].GetParamVal("N") <= 15)
                        {
                            if (tp.Tests[0].layers[i].soiltype == 6 || tp.Tests[0].layers[i].soiltype == 7 || tp.Tests[0].layers[i].soiltype == 8 || tp.Tests[0].layers[i].soiltype == 9)
                            {
                                q1clist.Add(Convert.ToDouble(tp.LF.outDataDT.Rows[i][4].ToString()));
                                td += 0.05;
                                d50list.Add(CalcD50(Convert.ToDouble(tp.LF.outDataDT.Rows[i][4].ToString())));
                            }
                        }
                    }
                }
                // The averages and DH are recomputed at every loop step, including layers outside
                // class 2, so the value left after the loop reflects everything gathered. If
                // layers exist but none is taken, the averages are 0/0, that is NaN, and so is DH.
                q1c = q1clist.Sum() / q1clist.Count;
                F15 = d50list.Sum() / d50list.Count;
                // Example of the free-face term: H = 2 and L = 20 give H / L × 100 = 10, adding
                // 0.592 × log10(10) = 0.592 to log10 DH.
                DH = -16.713 + 1.532 * M - 1.406 * Math.Log10(a) - 0.012 * R + 0.592 * Math.Log10(H / L * 100) + 0.54 * Math.Log10(td) + 3.413 * Math.Log10(100 - q1c) - 0.795 * Math.Log10(F15 + 0.1);
                // The regression yields log10 DH, so DH is 10 raised to it.
                DH = Math.Pow(10, DH);
            }
        }
        /// <summary>
        /// Метод Юда для пограничного слоя
        /// </summary>
        /// <param name="S"></param>
        /// <param name="g"></param>
        /// <param name="M"></param>
        /// <param name="R"></param>
        /// <param name="maxdepth"></param>
        /// <param name="maxfs"></param>
        private void CalcDHYoud(double S, double g, double M, double R, double maxdepth, double maxfs)
        {
            // Ground-slope form of the same regression: 0.338 log10(S) replaces the free-face term
            // and the constant is −16.213. Layers are chosen by N ≤ 15 and soiltype 6 to 9
            // whatever the test type, and td sums real thicknesses.
            double a;
            double td = 0;
            double q1c, F15;
            List<double> q1clist = new List<double> { };
            List<double> d50list = new List<double> { };
            if (R == 0)
                R = CalcR(M, g);
            R = Math.Abs(R);
            a = R + (Math.Pow(10, (0.89 * M - 5.64)));
            //Вычисляем среднее q1c и d50, предполагаем, что это пограничный слой SPL, глубина которого не была определена ранее
            // outDataDT has one row per layer, in layer order.
            int i = -1;
            foreach (Layer la in tp.Tests[0].layers)
            {
                // i is incremented before any filter, so it stays equal to the layer's position
                // even for skipped layers.
                i++;
                if (la.soiltypeclass == 2)
                {
                    // As in the free-face form, the loop stops before a layer deeper than a
                    // nonzero maxdepth is used.
                    if (la.depth > maxdepth && maxdepth != 0)
                        break;
                    if (la.GetParamVal("N") <= 15)
                    {
                        if (la.soiltype == 6 || la.soiltype == 7 || la.soiltype == 8 || la.soiltype == 9)
                        {
                            q1clist.Add(Convert.ToDouble(tp.LF.outDataDT.Rows[i][4].ToString()));
                            td += la.thickness;
                            d50list.Add(CalcD50(Convert.ToDouble(tp.LF.outDataDT.Rows[i][4].ToString())));
                        }
                    }
                }
            }
            // Computed once after the loop; with no qualifying layer the 0/0 averages make DH NaN.
            q1c = q1clist.Sum() / q1clist.Count;
            F15 = d50list.Sum() / d50list.Count;
            // Example: S = 2 adds 0.338 × log10(2) ≈ 0.102 to log10 DH.
            DH = -16.213 + 1.532 * M - 1.406 * Math.Log10(a) - 0.012 * R + 0.338 * Math.Log10(S) + 0.54 * Math.Log10(td) + 3.413 * Math.Log10(100 - q1c) - 0.795 * Math.Log10(F15 + 0.1);
            DH = Math.Pow(10, DH);
        }
        /// <summary>
        /// Метод вычисления коэффициента ymax - Idriss and Boulanger (2008), emperical equation
        /// </summary>
        private void CalcGammaMaxIdrissAndBoulanger()
        {
            // Appends exactly one strain to ymax for every layer, whatever its soiltypeclass, so
            // ymax[i] lines up with layer i for CalcLDI.
            double i_c;
            double CRR_7_5;
            double F0, F35;
            for (int i = 0; i < tp.Tests[0].layers.Count; i++)
            {
                // CPT rows use column 9 as CRR_7_5 and convert column 3 through Ic; other test
                // types use column 3 directly and column 8.
                if (tp.testtype == 1)
                {
                    double Ic = tp.Tests[0].layers[i].GetParamVal("Ic");
                    
                    if (Ic > 4.6)
                        F0 = Convert.ToDouble(tp.LF.outDataDT.Rows[i][3].ToString()) / 8.5;
                    else
                        F0 = Convert.ToDouble(tp.LF.outDataDT.Rows[i][3].ToString()) / (8.5 * (1 - (Ic / 4.6)));
                    CRR_7_5 = Convert.ToDouble(tp.LF.outDataDT.Rows[i][9].ToString());
                }
                else
                {
                    F0 = Convert.ToDouble(tp.LF.outDataDT.Rows[i][3].ToString());
                    CRR_7_5 = Convert.ToDouble(tp.LF.outDataDT.Rows[i][8].ToString());
                }
                // i_c is the limiting strain and falls as F0 rises; for example, F0 = 10 gives
                // 1.859 × (1.1 − 0.466)^3 ≈ 0.473.
                i_c = 1.859 * Math.Pow((1.1 - Math.Sqrt(F0 / 46)), 3);
                // F35 floors F0 at 5.6 before evaluating; F0 = 10 gives 0.535 + 0.398 × 3.162 −
                // 0.924 ≈ 0.870.
                F35 = (0.535 + (0.398 * Math.Sqrt(Math.Max(5.6, F0))) - 0.0924 * Math.Max(5.6, F0));
                // Result is evaluated before the branch checks. With F35 ≈ 0.870 and CRR_7_5 = 1.0
                // it is 0.035 × 0.130 × (1.0 / 0.130) = 0.035, and any CRR_7_5 of 1.0 gives 0.035
                // whatever F35 is.
                double Result = 0.035 * (1 - F35) * ((2.0 - CRR_7_5) / (CRR_7_5 - F35));                            //ymax

                // Order matters. CRR_7_5 ≥ 2 gives zero strain, and CRR_7_5 ≤ F35 takes i_c; this
                // also catches equality, where Result's divisor is zero. Only the range between
                // uses Result capped at i_c. The last else is reached only when every comparison
                // fails, as with NaN.
                if (CRR_7_5 >= 2.0)
                    ymax.Add(0);
                else if (CRR_7_5 <= F35)
                    ymax.Add(i_c);
                else if (F35 <= CRR_7_5 && CRR_7_5 <= 2)
                    ymax.Add(Math.Min(Result, i_c));
                else
                    ymax.Add(0);
            }
        }
        /// <summary>
        /// Метод вычисления коэффициента ymax : Zhang et al. (2004)
        /// q1c (90%) - mainly boundary-1
        /// </summary>
        /// <returns></returns>
        private void CalcGammaMaxZhang()
        {
            // Builds ymax in percent from a chart of strain against FS with one curve per column 6
            // level: 90, 80, 70, 60, 50 and 40. Each curve is flat at a cap (6, 10, 15, 23, 34,
            // 51) below its own FS threshold and falls linearly to 4 at FS = 1.0. Between two
            // levels, both curves are read at the layer's FS and interpolated by column 6.
            double yUpper = 0, yLower = 0;
            // FS is column 9 for CPT and 8 for SPT (Liquifaction.fssNum).
            int fsc = tp.LF.fssNum ?? 9;
            for (int i = 0; i < tp.Tests[0].layers.Count; i++)
            {
                // Column 6 at 90 or above uses the 90 curve alone, with no interpolation between
                // levels.
                if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][6].ToString()) >= 90)      //q1c = 90%
                {
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 0.7)                      //FS
                        ymax.Add(6);
                    // Between FS 0.7 and 1.0 the 90 curve falls linearly from 6 to 4. At FS of 1.0
                    // or above this block adds nothing, and the FS-only blocks below supply the
                    // strain.
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) >= 0.7 &&
                        Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 1.0)
                        ymax.Add(GetLinearInter(0.7, Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()), 1.0, 6, 4));
                }
                // In the 80–90 band, yUpper comes from the 90 curve and yLower from the 80 curve,
                // each read at the layer's FS.
                if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][6].ToString()) >= 80 && Convert.ToDouble(tp.LF.outDataDT.Rows[i][6].ToString()) < 90)
                {
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 0.7)
                        yUpper = 6;
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) >= 0.7 && Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 1.0)
                        yUpper = GetLinearInter(0.7, Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()), 1.0, 6, 4);
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 0.55)
                        yLower = 10;
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) >= 0.55 && Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 1.0)
                        yLower = GetLinearInter(0.55, Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()), 1.0, 10, 4);
                    // Example: column 6 = 85 and FS = 0.85 give yUpper = GetLinearInter(0.7, 0.85,
                    // 1.0, 6, 4) = 5 and yLower = GetLinearInter(0.55, 0.85, 1.0, 10, 4) = 6, so
                    // ymax = GetLinearInter(90, 85, 80, 5, 6) = 5.5.
                    ymax.Add(GetLinearInter(90, Convert.ToDouble(tp.LF.outDataDT.Rows[i][6].ToString()), 80, yUpper, yLower));
                }
                if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][6].ToString()) >= 70 && Convert.ToDouble(tp.LF.outDataDT.Rows[i][6].ToString()) < 80)
                {
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 0.55)
                        yUpper = 10;
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) >= 0.55 && Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 1.0)
                        yUpper = GetLinearInter(0.55, Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()), 1.0, 10, 4);
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 0.6)
                        yLower = 15;
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) >= 0.6 && Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 1.0)
                        yLower = GetLinearInter(0.6, Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()), 1.0, 15, 4);
                    ymax.Add(GetLinearInter(80, Convert.ToDouble(tp.LF.outDataDT.Rows[i][6].ToString()), 70, yUpper, yLower));
                }
                if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][6].ToString()) >= 60 && Convert.ToDouble(tp.LF.outDataDT.Rows[i][6].ToString()) < 70)
                {
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 0.6)
                        yUpper = 15;
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) >= 0.6 && Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 1.0)
                        yUpper = GetLinearInter(0.6, Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()), 1.0, 15, 4);
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 0.65)
                        yLower = 23;
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) >= 0.65 && Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 1.0)
                        yLower = GetLinearInter(0.65, Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()), 1.0, 23, 4);
                    ymax.Add(GetLinearInter(70, Convert.ToDouble(tp.LF.outDataDT.Rows[i][6].ToString()), 60, yUpper, yLower));
                }
                if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][6].ToString()) >= 50 && Convert.ToDouble(tp.LF.outDataDT.Rows[i][6].ToString()) < 60)
                {
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 0.65)
                        yUpper = 23;
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) >= 0.65 && Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 1.0)
                        yUpper = GetLinearInter(0.65, Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()), 1.0, 23, 4);
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 0.7)
                        yLower = 34;
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) >= 0.7 && Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 1.0)
                        yLower = GetLinearInter(0.7, Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()), 1.0, 34, 4);
                    ymax.Add(GetLinearInter(60, Convert.ToDouble(tp.LF.outDataDT.Rows[i][6].ToString()), 50, yUpper, yLower));
                }
                if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][6].ToString()) >= 40 && Convert.ToDouble(tp.LF.outDataDT.Rows[i][6].ToString()) < 50)
                {
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 0.7)
                        yUpper = 34;
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) >= 0.7 && Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 1.0)
                        yUpper = GetLinearInter(0.7, Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()), 1.0, 34, 4);
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 0.8)
                        yLower = 51;
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) >= 0.8 && Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 1.0)
                        yLower = GetLinearInter(0.8, Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()), 1.0, 51, 4);
                    ymax.Add(GetLinearInter(50, Convert.ToDouble(tp.LF.outDataDT.Rows[i][6].ToString()), 40, yUpper, yLower));
                }
                //q1c = 30%
                if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][6].ToString()) < 40)
                {
                    // Below 40 the 40 curve is used alone: 51 for FS under 0.8, then linearly down
                    // to 4 at FS = 1.0.
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 0.8)
                        ymax.Add(51);
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) >= 0.8 && Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 1.0)
                        ymax.Add(GetLinearInter(0.8, Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()), 1.0, 51, 4));
                }
                // From FS 1.0 to 2.0 all levels share one line from 4 down to 0, so column 6 no
                // longer matters; for example, FS = 1.5 gives 2.
                if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) >= 1.0 && Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) < 2.0)
                    ymax.Add(GetLinearInter(1.0, Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()), 2.0, 4, 0));
                // FS of 2 or more adds zero strain.
                if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc].ToString()) >= 2)
                    ymax.Add(0);
            }
        }
        /// <summary>
        /// Линейная интерполяция
        /// </summary>
        public static double GetLinearInter(double x1, double x2, double x3, double y1, double y3)
        {
            // Returns the y at x2 on the straight line through (x1, y1) and (x3, y3),
            // extrapolating when x2 lies outside that range. For example, (0.7, 0.85, 1.0, 6, 4)
            // gives 0.15 × (−2) / 0.3 + 6 = 5. x1 equal to x3 divides by zero.
            return ((x2 - x1) * (y3 - y1) / (x3 - x1)) + y1;
        }
        /// <summary>
        /// Вычисление R
        /// </summary>
        private double CalcR(double M, double g)
        {
            double D = 4 * g + 0.5 * M + 0.01;
            // 100 stays as the result when (g, M) lies beyond the last boundary line.
            double R = 100;
            double c1 = 0, c2 = 0, c3 = 0, c4 = 0;

            // On or below the first line R is 1; for example, g = 0 and M = 2 give 0.62 − 0.854 =
            // −0.234.
            if (((-2.4 * g) + (0.31 * M) - (0.854)) <= 0)
                R = 1;
            else
            {
                if (((-2.8 * g) + (0.41 * M) - (1.518)) < 0 && ((-2.4 * g) + (0.31 * M) - (0.854)) > 0)
                {
                    c3 = GetIntersectionX(-2.8, 0.41, -1.518, -4, -0.5, D);
                    c4 = GetIntersectionY(-2.8, 0.41, -1.518, -4, -0.5, D);
                    c1 = GetIntersectionX(-2.4, 0.31, -0.854, -4, -0.5, D);
                    c2 = GetIntersectionY(-2.4, 0.31, -0.854, -4, -0.5, D);
                    double r2 = dorvatra.common.GeoUtils.PointToPointDist(g, M, c3, c4);
                    double r1 = dorvatra.common.GeoUtils.PointToPointDist(g, M, c1, c2);
                    // R is interpolated by the share of the crossing segment. r1 is the distance
                    // to the lower boundary's intersection and r2 to the upper one's, so r1 = 1
                    // and r2 = 3 give GetLinearInter(0, 1, 4, 1, 5) = 2.
                    R = GetLinearInter(0, r1, r1 + r2, 1, 5);
                }
                else if (((-2.8 * g) + (0.41 * M) - (1.518)) == 0)
                    R = 5;
                else if (((-3.3 * g) + (0.49 * M) - (2.087)) < 0 && ((-2.8 * g) + (0.41 * M) - (1.518)) > 0)
                {
                    c3 = GetIntersectionX(-3.3, 0.49, -2.087, -4, -0.5, D);
                    c4 = GetIntersectionY(-3.3, 0.49, -2.087, -4, -0.5, D);
                    c1 = GetIntersectionX(-2.8, 0.41, -1.518, -4, -0.5, D);
                    c2 = GetIntersectionY(-2.8, 0.41, -1.518, -4, -0.5, D);
                    double r2 = dorvatra.common.GeoUtils.PointToPointDist(g, M, c3, c4);
                    double r1 = dorvatra.common.GeoUtils.PointToPointDist(g, M, c1, c2);
                    R = GetLinearInter(0, r1, r1 + r2, 5, 10);
                }
                else if (((-3.3 * g) + (0.49 * M) - (2.087)) == 0)
                    R = 10;
                else if (((-3.3 * g) + (0.43 * M) - (2.121)) <= 0 && ((-3.3 * g) + (0.49 * M) - (2.087)) > 0)
                {
                    c3 = GetIntersectionX(-3.3, 0.43, -2.121, -4, -0.5, D);
                    c4 = GetIntersectionY(-3.3, 0.43, -2.121, -4, -0.5, D);
                    c1 = GetIntersectionX(-3.3, 0.49, -2.087, -4, -0.5, D);
                    c2 = GetIntersectionY(-3.3, 0.49, -2.087, -4, -0.5, D);
                    double r2 = dorvatra.common.GeoUtils.PointToPointDist(g, M, c3, c4);
                    double r1 = dorvatra.common.GeoUtils.PointToPointDist(g, M, c1, c2);
                    R = GetLinearInter(0, r1, r1 + r2, 10, 20);
                }
                else if (((-3.3 * g) + (0.43 * M) - (2.121)) == 0)
                    R = 20;
                else if (((-2.3 * g) + (0.25 * M) - (1.445)) <= 0 && ((-3.3 * g) + (0.43 * M) - (2.121)) > 0)
                {
                    c3 = GetIntersectionX(-2.3, 0.25, -1.445, -4, -0.5, D);
                    c4 = GetIntersectionY(-2.3, 0.25, -1.445, -4, -0.5, D);
                    c1 = GetIntersectionX(-3.3, 0.43, -2.121, -4, -0.5, D);
                    c2 = GetIntersectionY(-3.3, 0.43, -2.121, -4, -0.5, D);
                    double r2 = dorvatra.common.GeoUtils.PointToPointDist(g, M, c3, c4);
                    double r1 = dorvatra.common.GeoUtils.PointToPointDist(g, M, c1, c2);
                    R = GetLinearInter(0, r1, r1 + r2, 20, 40);
                }
                else if (((-2.3 * g) + (0.25 * M) - (1.445)) == 0)
                    R = 40;
                else if (((-1.7 * g) + (0.13 * M) - (0.779)) <= 0 && ((-2.3 * g) + (0.25 * M) - (1.445)) > 0)
                {
                    c3 = GetIntersectionX(-1.7, 0.13, -0.779, -4, -0.5, D);
                    c4 = GetIntersectionY(-1.7, 0.13, -0.779, -4, -0.5, D);
                    c1 = GetIntersectionX(-2.3, 0.25, -1.445, -4, -0.5, D);
                    c2 = GetIntersectionY(-2.3, 0.25, -1.445, -4, -0.5, D);
                    double r2 = dorvatra.common.GeoUtils.PointToPointDist(g, M, c3, c4);
                    double r1 = dorvatra.common.GeoUtils.PointToPointDist(g, M, c1, c2);
                    R = GetLinearInter(0, r1, r1 + r2, 40, 60);
                }
                else if (((-1.7 * g) + (0.13 * M) - (0.779)) == 0)
                    R = 60;
                else if (((-1.2 * g) + (0.11 * M) - (0.738)) <= 0 && ((-1.7 * g) + (0.13 * M) - (0.779)) > 0)
                {
                    c3 = GetIntersectionX(-1.2, 0.11, -0.738, -4, -0.5, D);
                    c4 = GetIntersectionY(-1.2, 0.11, -0.738, -4, -0.5, D);
                    c1 = GetIntersectionX(-1.7, 0.13, -0.779, -4, -0.5, D);
                    c2 = GetIntersectionY(-1.7, 0.13, -0.779, -4, -0.5, D);
                    double r2 = dorvatra.common.GeoUtils.PointToPointDist(g, M, c3, c4);
                    double r1 = dorvatra.common.GeoUtils.PointToPointDist(g, M, c1, c2);
                    R = GetLinearInter(0, r1, r1 + r2, 60, 80);
                }
                else if (((-1.2 * g) + (0.11 * M) - (0.738)) == 0)
                    R = 80;
                else if (((-0.9 * g) + (0.07 * M) - (0.477)) <= 0 && ((-1.2 * g) + (0.11 * M) - (0.738)) > 0)
                {
                    c3 = GetIntersectionX(-0.9, 0.07, -0.477, -4, -0.5, D);
                    c4 = GetIntersectionY(-0.9, 0.07, -0.477, -4, -0.5, D);
                    c1 = GetIntersectionX(-1.2, 0.11, -0.738, -4, -0.5, D);
                    c2 = GetIntersectionY(-1.2, 0.11, -0.738, -4, -0.5, D);
                    double r2 = dorvatra.common.GeoUtils.PointToPointDist(g, M, c3, c4);
                    double r1 = dorvatra.common.GeoUtils.PointToPointDist(g, M, c1, c2);
                    R = GetLinearInter(0, r1, r1 + r2, 80, 100);
                }
                else if (((-0.9 * g) + (0.07 * M) - (0.477)) == 0)
                    R = 100;
            }
            return R;
        }
        /// <summary>
        /// Вычисляет d50 юда
        /// </summary>
        private double CalcD50(double F15)
        {
            // Maps the input to d50 piecewise-linearly: 0.18 at 0 or below, 0.09 at 20, 0.07 at
            // 40, and 0.06 from 70 up; for example, 10 gives 0.135. A NaN input matches no branch
            // and returns the initial 0.01.
            double d50 = 0.01;
            if (F15 <= 0)
                d50 = 0.18;
            else if (F15 > 0 && F15 <= 20)
                d50 = GetLinearInter(0, F15, 20, 0.18, 0.09);
            else if (F15 > 20 && F15 <= 40)
                d50 = GetLinearInter(20, F15, 40, 0.09, 0.07);
            else if (F15 > 40 && F15 <= 70)
                d50 = GetLinearInter(40, F15, 70, 0.07, 0.06);
            // Separate from the chain above, this also covers 70 itself, which gives 0.06 either
            // way.
            if (F15 >= 70)
                d50 = 0.06;
            return d50;
        }
        private double GetIntersectionX(double A1, double B1, double C1, double A2, double B2, double C2)
        {
            // Solves A1 x + B1 y + C1 = 0 and A2 x + B2 y + C2 = 0 by Cramer's rule, with x as the
            // g coordinate in CalcR; parallel lines make the determinant zero.
            return -(((C1 * B2) - (C2 * B1)) / ((A1 * B2) - (A2 * B1)));
        }
        private double GetIntersectionY(double A1, double B1, double C1, double A2, double B2, double C2)
        {
            // Returns y, the M coordinate, of the same intersection, using the same determinant.
            return -(((A1 * C2) - (A2 * C1)) / ((A1 * B2) - (A2 * B1)));
        }
    }
}
