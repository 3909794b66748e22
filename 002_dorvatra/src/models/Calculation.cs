/*
 * Computes one derived characteristic for a calculation record and stores it with that record. The
 * record holds plan, type and method ids and a CalcChar that carries the numeric result and an
 * optional string code. Calculate stores the supplied named inputs in SrcData and then takes one
 * of two paths. If a method name is given, it calls the public parameterless method of that name
 * through reflection. Otherwise it substitutes up to ten named inputs into the method's equation
 * text and evaluates it with MathParser. Each Calc* method reads its inputs from SrcData by key
 * and writes calcchar.val, and sometimes calcchar.valstr; Save then persists the calculation row
 * and whatever calcchar holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using DBUtil;
using dorvatra.common;

namespace dorvatra.models
{
    /// <summary>
    /// Calculate reaches the Calc* methods by their exact names. Renaming one, making it non-public
    /// or giving it parameters breaks every CalcMethods entry that names it: a renamed or hidden
    /// method is no longer found, and one with parameters is found but then fails on invocation.
    /// </summary>
    public class Calculation
    {
        public int id { get; set; }
        public int calcplan { get; set; }
        public int chartype { get; set; }
        public int calcmethod { get; set; }
        public CalcChar calcchar { get; set; }
        /// <summary>
        /// Reference value used as a divisor or multiplier in many formulas. Calcqc1nCPT,
        /// CalcCRRYoud2001CPT and Calcqc1nMoss2006CPT declare a local Pa that hides this field, and
        /// GetKc uses its own Pa0.
        /// </summary>
        private double Pa = 100;
        /// <summary>
        /// Only Calculate assigns this field. Calling a Calc* method directly before any Calculate
        /// call reads a null dictionary and throws NullReferenceException. A key absent from the
        /// dictionary throws KeyNotFoundException unless the method checks ContainsKey first.
        /// </summary>
        public Dictionary<string, double> SrcData; // локально хранимые значения для вычислений/расчетов
        // параметры SrcData
        // Pd - пенетрационное давление
        public Calculation(int pid, int pcalcplan, int pchartype, int pcalcmethod, int charid, double pval, string pvalstr = "")
        {
            // A new calculation has id 0 here, so the CalcChar is built with 0 and Save rewrites
            // its link later. pval and pvalstr seed the result, and they remain wherever a Calc*
            // method leaves val or valstr untouched.
            id = pid;
            calcplan = pcalcplan;
            chartype = pchartype;
            calcmethod = pcalcmethod;
            calcchar = new CalcChar(charid, id, pval, pvalstr);
        }
        public void Save(bool commit = true)
        {
            // Id 0 marks an unsaved record. A fresh id is taken from the database before the
            // write, so the statement below always has a key.
            if (id == 0) // вставка
            {
                id = App.db.GetId("calculations", false, true);
            }
            // The update-or-insert statement updates the row matching id or inserts it, so one
            // statement serves new and existing records. The commit flag is passed straight
            // through.
            App.db.ExecSQLP("update or insert into calculations (id, link_calcplan, link_chartypes, link_calcmethods) values(@p1, @p2, @p3, @p4)",
                new Object[] { id, calcplan, chartype, calcmethod }, commit, true);
            // This link is set only after the id is final. For a new record the CalcChar still
            // carries the 0 it was built with.
            calcchar.calculation = id;
            // The result is written with the same commit flag.
            calcchar.Save(commit);
        }
        public void Delete(int pid)
        {
            // The method deletes the row for the pid argument rather than this instance's id. It
            // always passes true for commit and touches only the calculations table.
            App.db.ExecSQLP("delete from calculations where id = @p1", new Object[] { pid }, true, true);
        }
        /// <summary>
        /// Fills calcchar from pSrcData using cm. A non-empty cm.method selects reflection;
        /// otherwise cm.equation is rewritten with placeholder names and evaluated. Either way the
        /// result is left in calcchar and is not saved here.
        /// </summary>
        public void Calculate(Dictionary<string, double> pSrcData, CalcMethods cm)
        {
            // Replaced on every call, so the Calc* methods see the dictionary passed last. The
            // dictionary is held by reference, so the caller's later changes to it stay visible.
            SrcData = pSrcData;
            if (cm.method != "") // расчетный метод на к#
            {
                // GetMethod matches public members by exact, case-sensitive name on the runtime
                // type.
                System.Reflection.MethodInfo m = GetType().GetMethod(cm.method);
                if (m != null)
                {
                    try
                    {
                        // The method runs on this instance with no arguments. An exception it
                        // raises reaches the catch wrapped in a TargetInvocationException, so the
                        // logged text is the wrapper's message.
                        m.Invoke(this, null);
                    }
                    catch (Exception e) {
                        SYSTEM_Logging.ErrorLog(cm.method + " " + e.Message);
                        // After logging, the exception is rethrown, so the caller sees the
                        // failure. calcchar keeps whatever the method wrote before it failed.
                        throw;
                    }
                }
                else
                {
                    // An unknown name is only logged. No exception is raised, and calcchar.val
                    // keeps its previous value.
                    SYSTEM_Logging.ErrorLog("Не реализован метод " + cm.method);
                }
                // Returning here stops a named method from also being evaluated as an equation.
                return;
            }
            // cm.method == ""
            int i = 0;
            // Holds at most ten input values; slot i pairs with placeholder bi in the rewritten
            // equation. Slots that no name fills stay 0, because a new array starts zeroed.
            double[] a = new double[10];
            Dictionary<string, string> ptable = new Dictionary<string, string>();
            // Parameter types are scanned before characteristic types, so their names take the
            // lower slots. Because of the ContainsKey check, a name that appears in both lists
            // keeps its first slot.
            foreach (Paramtype t in App.ParamtypeList.items)
            {
                // A name matches only when it has a space on each side in the equation text. A
                // name at the very start or end of the string, or next to a bracket with no space,
                // is not picked up. Once ten names are collected, further names are ignored and
                // stay unreplaced.
                if ((t.nm != "") && (cm.equation.IndexOf(" " + t.nm + " ") > -1) && !ptable.ContainsKey(t.nm) && (i < 10))
                {
                    ptable.Add(t.nm, "b" + i);
                    // SrcData must hold every matched name; a missing one throws
                    // KeyNotFoundException out of Calculate.
                    a[i] = SrcData[t.nm];
                    i++;
                }
            }
            foreach (Chartype t in App.ChartypeList.items)
            {
                if ((t.nm != "") && (cm.equation.IndexOf(" " + t.nm + " ") > -1) && !ptable.ContainsKey(t.nm) && (i < 10))
                {
                    ptable.Add(t.nm, "b" + i);
                    a[i] = SrcData[t.nm];
                    i++;
                }
            }
            {
                // Example: suppose the first two matches are names X and Y and the equation is " X
                // * Y ". Then ptable maps X to b0 and Y to b1, a[0] and a[1] take their SrcData
                // values, and s becomes " b0 * b1 ".
                string s = cm.equation;
                foreach (KeyValuePair<string, string> kvp in ptable)
                {
                    // The bordering spaces are part of the search text, so a name that is only
                    // part of a longer token is not rewritten.
                    s = s.Replace(" " + kvp.Key + " ", " " + kvp.Value + " ");
                }
                // The ten values go to MathParser.Calculate in order, with a literal 0 as the
                // second argument and another between a[3] and a[4]. The parser's return value
                // becomes the result.
                calcchar.val = MathParser.Calculate(s, 0, a[0], a[1], a[2], a[3], 0, a[4], a[5], a[6], a[7], a[8], a[9]);
            }
        }
        public void CalcK0KulhawyMayne1990() //K0
        {
            // Example: qt 1000, SigmaV 100 and SigmaV2 50 give 0.1 × 900 / 50 = 1.8.
            calcchar.val = 0.1 * (SrcData["qt"] - SrcData["SigmaV"]) / SrcData["SigmaV2"];
        }
        public void CalcOCRSully1998() //OCR
        {
            // Only u1 is tested. u2 and u0 are then read directly and throw if absent; without u1
            // the result is 0.
            if (SrcData.ContainsKey("u1"))
            {
                calcchar.val = 0.66 + 1.43 * ((SrcData["u1"] - SrcData["u2"]) / SrcData["u0"]);
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcStRadLunne1986() //St-rad-Lunne-1986
        {
            // Rf of 0 gives positive infinity rather than an exception, because this is
            // floating-point division.
            calcchar.val = 7.5 / SrcData["Rf"];
        }
        public void CalcCuMayne2015()
        {
            // Example: qt 1000 and u2 200 give (1000 − 200) / 8 = 100. A missing u2 yields 0
            // instead of an exception.
            if (SrcData.ContainsKey("u2"))
            {
                calcchar.val = (SrcData["qt"] - SrcData["u2"]) / 8;
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcCuLow2010a() //Cu-Low-2010-a
        {
            if (SrcData.ContainsKey("u2") && SrcData.ContainsKey("u0")) {
                // The absolute value makes the order of u2 and u0 irrelevant here. The b and c
                // variants below keep the sign, so u2 below u0 gives them a negative result.
                calcchar.val = Math.Abs(SrcData["u2"] - SrcData["u0"]) / 5.9;
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcCuLow2010b() //Cu-Low-2010-b
        {
            if (SrcData.ContainsKey("u2") && SrcData.ContainsKey("u0"))
            {
                calcchar.val = (SrcData["u2"] - SrcData["u0"]) / 6.9;
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcCuLow2010c() //	Cu-Low-2010-c
        {
            if (SrcData.ContainsKey("u2") && SrcData.ContainsKey("u0"))
            {
                calcchar.val = (SrcData["u2"] - SrcData["u0"]) / 7.1;
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcCuLevesques2007() //Cu-Levesques-2007
        {
            // Vs equal to 7.93 gives exactly 1, and the result grows as Vs^1.59.
            calcchar.val = Math.Pow(SrcData["Vs"] / 7.93, 1.59);
        }
        public void CalcCuLunne1997() //Cu-Lunne-1997
        {
            // Same net term qt − SigmaV as CalcCuLunneKleven1981, divided by 17 instead of 15.
            // Example: qt 1000 and SigmaV 150 give 50 here and about 56.7 there.
            calcchar.val = (SrcData["qt"] - SrcData["SigmaV"]) / 17;
        }
        public void CalcCuLunneKleven1981() //Cu-Lunne-Kleven-1981
        {
            calcchar.val = (SrcData["qt"] - SrcData["SigmaV"]) / 15;
        }
        public void CalcCuSenneset1982() //Cu-Senneset-1982
        {
            if (SrcData.ContainsKey("u2"))
            {
                // Without u2 the result is 0 rather than an exception.
                calcchar.val = (SrcData["qt"] - SrcData["u2"]) / 15;
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcOCRMayne2017() //OCR-Mayne-2017
        {
            // CalcOCRLunne1977, CalcOCRDemersLeroueil2002, CalcOCRChenMayne1996 and
            // CalcK0KulhawyMayne1990 share this shape, k × (qt − SigmaV) / SigmaV2. Only k
            // differs: 0.3 here and there, 0.29, 0.305 and 0.1.
            calcchar.val = 0.3 * (SrcData["qt"] - SrcData["SigmaV"]) / SrcData["SigmaV2"];
        }
        public void CalcOCRDemersLeroueil2002() //OCR-DemersLeroueil-2002
        {
            calcchar.val = 0.29 * (SrcData["qt"] - SrcData["SigmaV"]) / SrcData["SigmaV2"];
        }
        public void CalcOCRMayne2001() //OCR-Mayne-2001
        {
            double phi = 0;

            // Class 2 takes phi from App.I3 using qc and depth, and class 1 takes it from App.I5
            // using soiltype and qc. For any other class phi stays 0.
            if (SrcData["soiltypeclass"] == 2) //грунт несвязный
            {   // сначала рассчитать phi
                phi = App.I3.Getphi(SrcData["qc"], SrcData["depth"]);
            }
            if (SrcData["soiltypeclass"] == 1) //грунт связный
            {
                phi = App.I5.GetPhi(SrcData["soiltype"], SrcData["qc"]);
            }
            // Example: phi 30 gives sin 0.5 and z = 1 / 0.23 ≈ 4.35. With qt 1000 and SigmaV2 100,
            // x ≈ 0.192 × 1.66 ≈ 0.319 and y = 0.5. So (x / y)^z ≈ 0.637^4.35 ≈ 0.141, which is
            // stored as about 14.1.
            double x = 0.192 * Math.Pow(SrcData["qt"] / Pa, 0.22);
            double y = (1 - Math.Sin(phi * Math.PI / 180)) * Math.Pow(SrcData["SigmaV2"] / Pa, 0.31);
            // z grows without bound as sin(phi) nears 0.27, at about 15.7 degrees. Phi 0 gives z =
            // −1 / 0.27 ≈ −3.70.
            double z = 1 / (Math.Sin(phi * Math.PI / 180) - 0.27);
            calcchar.val = Math.Pow(x / y, z) * 100; // ответ считается в процентах
            // Values above 100000 are replaced by 0, not by the limit.
            if (calcchar.val > 100000)
            {
                calcchar.val = 0;
            }
        }
        public void CalcOCRChenMayne1996() //OCR-ChenMayne1996
        {
            calcchar.val = 0.305 * (SrcData["qt"] - SrcData["SigmaV"]) / SrcData["SigmaV2"];
        }
        public void CalcSigmapMayne1994()//Sigmap-Mayne-1994
        {
            calcchar.val =  0.33 * (SrcData["qt"] - SrcData["SigmaV2"]);
        }
        public void CalcSigmapMayne1998() //Sigmap-Mayne1998
        {
            calcchar.val =  0.107 * Math.Pow(SrcData["Vs"], 1.47);
        }
        public void CalcIdJamiolkowski2001a()//	Id-Jamiolkowski-2001
        {// работает если грунт несвязный
            // Only class 2 computes a value. Math.Log is the natural logarithm, negative results
            // are raised to 0, and every other class gives 0.
            if (SrcData["soiltypeclass"] == 2)
            {
                // Example: qt 10000 and SigmaV2 100 give 100 / 17.74 ≈ 5.64, ln ≈ 1.729, times
                // 0.3448 ≈ 0.596, times 100 ≈ 59.6.
                calcchar.val = 0.3448275862068966 * Math.Log(SrcData["qt"] / Pa / (17.74 * Math.Pow(SrcData["SigmaV2"] / Pa, 0.55))) * 100;
                if (calcchar.val < 0)
                {
                    calcchar.val = 0;
                }
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcIdJamiolkowski2001b()//Id-Jamiolkowski-2001
        {// работает если грунт несвязный
            if (SrcData["soiltypeclass"] == 2)
            {
                // The 0.675 is subtracted inside the logarithm's argument. Example: qt 10000 and
                // SigmaV2 100 give ln(99.325) ≈ 4.598 and 100 × 1.232 ≈ 123.2. An argument of zero
                // or below makes Math.Log return −Infinity or NaN, and NaN is not caught by the <
                // 0 test.
                calcchar.val = 100 * (0.268 * Math.Log(SrcData["qt"] / Pa / Math.Sqrt(SrcData["SigmaV2"] / Pa) - 0.675));
                if (calcchar.val < 0)
                {
                    calcchar.val = 0; 
                }
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcIdJamiolkowski1985() //Id-Jamiolkowski-1985
        {// работает если грунт несвязный
            // Compared with the 2001 variants there is no ×100 and no lower clamp. For any class
            // other than 2, val keeps its previous value.
            if (SrcData["soiltypeclass"] == 2)
            {
                calcchar.val = 0.3448275862068966 * Math.Log(SrcData["qt"] / Pa / (17.4 * Math.Pow(SrcData["SigmaV2"] / Pa, 0.55)));
            }
        }
        public void CalcIdBaldi1986()//Id-Baldi-1986
        {// работает если грунт несвязный
            // qt and SigmaV2 enter unscaled rather than divided by Pa. For any class other than 2,
            // val keeps its previous value.
            if (SrcData["soiltypeclass"] == 2)
            {
                calcchar.val = 0.41493775933609955 * Math.Log(SrcData["qt"] / (157 * Math.Pow(SrcData["SigmaV2"], 0.55))) * 100;
            }
        }
        public void CalcEoedEN19972()//Eoed ,EN-1997-2
        {
            double E = 0;
            // Class 1 uses a log10 law in qc; every other class, including unknown ones, uses the
            // linear law.
            if (SrcData["soiltypeclass"] == 1)
            {   // грунт связный
                E = 167 * Math.Log10(SrcData["qc"]) + 113; // SrcData["qc"] - задано в барах
            }
            else
            {   // грунт несвязный
                E = 15.2 * SrcData["qc"] + 50; //кПа
            }
            // E is scaled linearly by (SigmaV2 + half of Gamma × thickness) / Pa. Example: class 1
            // with qc 10 gives E = 280; SigmaV2 100, Gamma 20 and thickness 2 give a ratio of 1.2,
            // so 280 × 100 × 1.2 / 1000 = 33.6.
            calcchar.val = E * Pa * ((SrcData["SigmaV2"] + 0.5 * (SrcData["Gamma"] * SrcData["thickness"])) / Pa) / 1000;
        }
        public void CalcEoedRobertsonCabal2010() //Eoed-Robertson-Cabal-2010
        {
            // Same expression as CalcEyRobertson2015. Example: Ic 2 gives 10^2.78 ≈ 602.6 and M ≈
            // 9.04, so a net qt − SigmaV of 1000 yields about 9.04.
            double M = 0.015 * Math.Pow(10, 0.55 * SrcData["Ic"] + 1.68);
            calcchar.val = M * (SrcData["qt"] - SrcData["SigmaV"]) / 1000;
        }
        public void CalcEoedRobertson2009()//Eoed-Robertson-2009
        {
            // Above Ic 2.2 the multiplier is Qt capped at 14; otherwise it follows the Ic power
            // law. Example: qc 5 gives 50 at Qt 10 and 70 at Qt 20. At Ic 2 the multiplier is
            // 0.0188 × 602.6 ≈ 11.3, giving about 56.6.
            if (SrcData["Ic"] > 2.2)
            {
                if (SrcData["Qt"] < 14)
                {
                    calcchar.val = SrcData["qc"] * SrcData["Qt"];
                }
                else
                {
                    calcchar.val = SrcData["qc"] * 14;
                }

            }
            else
            {
                calcchar.val = SrcData["qc"] * 0.0188 * Math.Pow(10, 0.55 * SrcData["Ic"] + 1.68);
            }
        }
        public void CalcEoedKulhawyMayne1990()
        {
            calcchar.val = 8.25 * (SrcData["qt"] - SrcData["SigmaV"]) / 1000;
        }
        public void CalcEoedSennesetetal1988()//Eoed-Sennesetetal-1988
        {
            // The two branches meet at the boundary. At qt 2500 both give 2 × 2.5 = 5 and 4 × 2.5
            // − 5 = 5, so the result has no jump.
            if (SrcData["qt"] <= 2500)
            {
                calcchar.val = 2 * SrcData["qt"] / 1000;
            }
            else
            {
                calcchar.val = 4 * SrcData["qt"] / 1000 - 5;
            }
        }
        public void CalcEoedSanglerat1972()//Eoed-Sanglerat-1972
        {
            // CalcKFRobertson2010 calls the same helper with band bounds in first and third place
            // and band values last. The value returned here multiplies qc.
            double A = HorizontalMove.GetLinearInter(0.7, SrcData["qc"], 2, 1, 8);
            calcchar.val = A * SrcData["qc"];
        }
        public void CalcEoedEN19782()//Eoed-EN-1997-2
        {
            if (SrcData["soiltypeclass"] == 1)
            {
                // Same E laws as CalcEoedEN19972, but the stress ratio enters as a square root for
                // class 1 and to the power 0.6 otherwise. Example for class 1 with qc 10, SigmaV2
                // 100, Gamma 20 and thickness 2: the ratio is 0.12 / 0.1 = 1.2, sqrt ≈ 1.095, so
                // 280 × 0.1 × 1.095 ≈ 30.7.
                calcchar.val = (167 * Math.Log10(SrcData["qc"]) + 113) * (Pa / 1000) * Math.Pow(((SrcData["SigmaV2"] / 1000) + 0.5 * (SrcData["Gamma"] * SrcData["thickness"]) / 1000) / (Pa / 1000), 0.5);
            }
            else
            {
                calcchar.val = (15.2 * SrcData["qc"] + 50) * (Pa / 1000) * Math.Pow(((SrcData["SigmaV2"] / 1000) + 0.5 * (SrcData["Gamma"] * SrcData["thickness"]) / 1000) / (Pa / 1000), 0.6);
            }
        }

        public void CalcEPNIIIS()//E-NIIIS-MGSN-2.02-99
        {
            calcchar.val = SrcData["vforce"] * SrcData["depth"] + SrcData["moment"] * 2 * Math.PI * SrcData["freq"] * (SrcData["thickness"] / SrcData["speed"]);
        }
        public void CalcETeale1965()//E-Teale-1965
        {
            // probediameter is divided by 1000 before squaring, so a value of 50 gives an area
            // factor of 0.0025 in both terms.
            calcchar.val = SrcData["vforce"] / Math.Pow(SrcData["probediameter"] / 1000, 2) + SrcData["moment"] * 2 * Math.PI * SrcData["freq"] / (Math.Pow(SrcData["probediameter"] / 1000, 2) * SrcData["speed"]);
        }
        public void CalcESP4713330()//E-SP47.13330
        {
            // Class 2 looks E up in App.I2 by gensoiltype, and class 1 in App.I5 by soiltype. Any
            // other class leaves val unchanged.
            if (SrcData["soiltypeclass"] == 2)
            {
                calcchar.val = App.I2.GetE(SrcData["gensoiltype"], SrcData["qc"]);
            }
            if (SrcData["soiltypeclass"] == 1)
            {
                calcchar.val = App.I5.GetE(SrcData["soiltype"], SrcData["qc"]);
            }
        }
        public void CalcEoedMGSN20701()//Eoed-MGSN2.07-01
        {
            // Only class 1 writes a value; other classes keep the previous val.
            if (SrcData["soiltypeclass"] == 1)
            {
                calcchar.val = 7.8 * SrcData["qc"] + 2; //по СП24.13330.2011 
                                                        //для ил	при qc<0,6	E = 0,6/IL * qс + 1//;	при 0,6 < qс < 2,5 E = (7,8 qс + 2)*φ(IL) E := f(qc)	МПа
            }
        }
        public void CalcECTTSN503042001AQ4()//E-CTT-SN503042001-AQ4
        {
            // Example: qc 5 gives 15 for class 2 and 35 for class 1. Any other class leaves val
            // unchanged.
            if (SrcData["soiltypeclass"] == 2)
            {
                calcchar.val = 3 * SrcData["qc"];
            }
            if (SrcData["soiltypeclass"] == 1)
            {
                calcchar.val = 7 * SrcData["qc"];
            }
        }
        public void CalcECTTSN503042001FQ2()//E-CTT-SN503042001-ФQ2
        {
            // Интерпретация CPT для связных грунтов
            // Fromm(1970)
            // E = 3*qc
            // Buismann, Sanglerat (1970)
            // E = 7*qc
            // Heiner(1965)
            // E = 22 * log(qc) - 13
            // Goldscheider, Gudehus(1984)
            // E = 6.4 * 2.5*qc
            // Butena(1953)
            // Mocii=(QQc)/(ρc/ρo)
            // Интерпретация CPT для несвязных грунтов
            // Strzezelevetski (1965)
            // E=(2.5*qc+10)*(м + R/C)
            // другие формулы
            // E = 7d * qc + 5
            // Heiner(1965)
            // E = 20 * log(qc) – 11
            // ECTT - Heiner
            // E=6.2 * 2.5 qc

            if (SrcData["soiltypeclass"] == 2)  // несвязный грунт
            {
                // Example: qc 4 gives 20 for class 2 and 20 for class 1 as well (12 + 8). Other
                // classes leave val unchanged.
                calcchar.val = 2.5 * SrcData["qc"] + 10;
            }
            if (SrcData["soiltypeclass"] == 1) // связный грунт
            {
                calcchar.val = 3 * SrcData["qc"] + 8;
            }
        }
        /// <summary>
        /// The soil class is ignored; every call writes 7 × qc + 5.
        /// </summary>
        public void CalcECTTSN503042001GQ2()//E-CTT-SN503042001-ФQ2
        {
            // E = 7d * qc + 5
            // Buismann, Sanglerat (1970)
            // E = 7*qc
            calcchar.val = 7 * SrcData["qc"] + 5;
        }
        public void CalcEMelnikov2015()//E-Melnikov-2015
        {
            // Интерпретация CPT
            if (SrcData["soiltypeclass"] == 2)  // несвязный грунт
            {
                calcchar.val = 14.85 + 1.221 * SrcData["qc"];
            }
            if (SrcData["soiltypeclass"] == 1)  // связный грунт
            {
                // For class 1 the intercept is negative, so qc below about 0.355 gives a negative
                // value, and it is kept.
                calcchar.val = -4.799 + 13.5 * SrcData["qc"];
            }
        }
        public void CalcEMelnikov2015b()//E-Melnikov-2015b
        {
            // Интерпретация CPT
            if (SrcData["soiltypeclass"] == 2)  // несвязный грунт
            {
                // Same class split as CalcEMelnikov2015 but driven by fs; other classes leave val
                // unchanged.
                calcchar.val = 11.86 + 0.3573 * SrcData["fs"];
            }
            if (SrcData["soiltypeclass"] == 1)  // связный грунт
            {
                calcchar.val = 3.244 + 0.2583 * SrcData["fs"];
            }
        }
        public void CalcEKashirskiy2004() //E-Kashirskiy-2004
        {
            calcchar.val = 8 * SrcData["qc"] + 7.5; //Каширский Г.
                                                    //По данным Каширского Г.E = 7, 5 + 8qc работает на всех видах суглинков и глин кроме мягких и для песков рыхлых, средней плотности и плотных
}
        public void CalcGRobertson2009()
        {
            // The same expression serves as Gmax in CalcChTehAndHoulsby1991 and as the fallback M
            // in CalcSigmapMayne2005.
            calcchar.val = (SrcData["qt"] - SrcData["SigmaV"]) * 0.0188 * (Math.Pow(10, 0.55 * SrcData["Ic"] + 1.68)) / 1000;
        }
        public void CalcGSchnaid2004a()
        {
            // The three Schnaid variants share the cube root of qt × SigmaV2 × 100 and differ only
            // in the factor 800, 280 or 110. Example: qt 10 and SigmaV2 100 give a cube root of
            // 100000 ≈ 46.4, so the results are about 37.1, 13.0 or 5.1.
            calcchar.val = 800 * Math.Pow(SrcData["qt"] * SrcData["SigmaV2"] * 100, 1.0 / 3.0) / 1000;
        }
        public void CalcGSchnaid2004b()
        {
            calcchar.val = 280 * Math.Pow(SrcData["qt"] * SrcData["SigmaV2"] * 100, 1.0 / 3.0) / 1000;
        }
        public void CalcGSchnaid2004c()
        {
            calcchar.val =  110 * Math.Pow(SrcData["qt"] * SrcData["SigmaV2"] * 100, 1.0 / 3.0) / 1000;
        }
        public void CalcGSchnaidetal2004()
        {
            // Example: Gamma 9.81 and Vs 100 give 1 × 10000 × 98.0665 ≈ 980665.
            calcchar.val = (SrcData["Gamma"] / 9.81) * Math.Pow(SrcData["Vs"], 2) * 98.0665;
        }
        public void CalcGRixStokoe1991()
        {
            // The second factor has exponent −0.75, so the result falls as qt grows relative to
            // the square root of SigmaV2.
            calcchar.val = 1634 * (SrcData["qt"] / 1000) * Math.Pow(SrcData["qt"] / Math.Sqrt(SrcData["SigmaV2"]), -0.75);
        }
        public void CalcSigmapKulhawyMayne1990()
        {
            // Example: N60 10 with Pa 100 gives 0.47 × 10 × 100 = 470.
            calcchar.val = 0.47 * SrcData["N60"] * Pa;
        }
        public void CalcNTarawneh2014()
        {
            // SigmaV2 and fs are divided by 1000 before weighting, while qc enters as read.
            calcchar.val = 1.590 + 0.993 * SrcData["qc"] + 0.069 * SrcData["SigmaV2"] / 1000 + 18.185 * SrcData["fs"] / 1000;
        }
        public void CalcIlSP4713330()
        {
            // The result is whatever App.I4 returns for this qc and fs.
            calcchar.val = App.I4.GetIl(SrcData["qc"], SrcData["fs"]);
        }
        public void CalcCSP4713330()
        {
            calcchar.val = App.I5.Getc(SrcData["soiltype"], SrcData["qc"]);
        }
        public void CalcESP4713330SPT()
        {
            // The four E variants and the three phi variants below differ only in the two leading
            // integers passed to App.I7. soiltypeclass is converted with Convert.ToInt32, which
            // rounds to the nearest integer and picks the even one at .5.
            calcchar.val = App.I7.GetE(18, 13, SrcData["Pd"], Convert.ToInt32(SrcData["soiltypeclass"]));
        }
        public void CalcESP4713330SPTFine()
        {
            calcchar.val = App.I7.GetE(17, 13, SrcData["Pd"], Convert.ToInt32(SrcData["soiltypeclass"]));
        }
        public void CalcESP4713330SPTDusty()
        {
            calcchar.val = App.I7.GetE(15, 13, SrcData["Pd"], Convert.ToInt32(SrcData["soiltypeclass"]));
        }
        public void CalcESP4713330SPTAF()
        {
            calcchar.val = App.I7.GetE(17, 12, SrcData["Pd"], Convert.ToInt32(SrcData["soiltypeclass"]));
        }
        public void CalcPhiSP4713330SPT()
        {
            calcchar.val = App.I7.GetPhi(18, 13, SrcData["Pd"], Convert.ToInt32(SrcData["soiltypeclass"]));
        }
        public void CalcPhiSP4713330SPTFine()
        {
            calcchar.val = App.I7.GetPhi(17, 13, SrcData["Pd"], Convert.ToInt32(SrcData["soiltypeclass"]));
        }
        public void CalcPhiSP4713330SPTDusty()
        {
            calcchar.val = App.I7.GetPhi(15, 13, SrcData["Pd"], Convert.ToInt32(SrcData["soiltypeclass"]));
        }
        public void CalcK0Mayne2005()
        {
            // If qt is below SigmaV, S is negative and S^0.27 is NaN, which then becomes the
            // result.
            double S = 0.3 * (SrcData["qt"] - SrcData["SigmaV"]);
            calcchar.val = 0.192 * Math.Pow(SrcData["qt"] / Pa, 0.22) * Math.Pow(SrcData["SigmaV2"] / Pa, -0.31) * Math.Pow(S, 0.27);
        }
        public void CalcGammaRobertson2010()
        {
            // Example: Fr 1 and qt 1000 give 0 + 0.36 × 1 + 1.236 = 1.596, times 10 = 15.96.
            // CalcGammaRobertson2015b uses the same bracket with a different multiplier.
            calcchar.val = (0.27 * Math.Log10(SrcData["Fr"]) + 0.36 * Math.Log10(SrcData["qt"] / Pa) + 1.236) * 10;
        }
        public void CalcGammaRobertson2015b()
        {
            calcchar.val = (0.27 * Math.Log10(SrcData["Fr"]) + 0.36 * Math.Log10(SrcData["qt"] / Pa) + 1.236) * 10.18867924528302;
        }
        public void CalcGammaMayne2010()
        {
            // fs 0 gives log10(1) = 0 and a result of 12. Larger fs shrinks the fraction, so the
            // result approaches 26 from below.
            calcchar.val = 26 - 14 / (1 + Math.Pow(0.65 * Math.Log10(SrcData["fs"] + 1), 2));
        }
        public void CalcGammaMayne2010b()
        {
            // fs and SigmaV2 are each divided by 100, so 100 and 100 give exactly 19.5.
            calcchar.val =  19.5 * Math.Pow(SrcData["fs"] / 100, 0.06) * Math.Pow(SrcData["SigmaV2"] / 100, 0.06);
        }
        public void CalcGammaMayne2010c()
        {
            // Natural logarithm; fs 0 gives 12.
            calcchar.val = 12.0 + 1.5 * Math.Log(SrcData["fs"] + 1);
        }
        public void CalcGammaMayne2010d()
        {
            // The +0.01 keeps the logarithm defined at fs 0, where the result is 10 × (1.22 −
            // 0.30) = 9.2.
            calcchar.val = 10 * (1.22 + 0.15 * Math.Log10(100 * (SrcData["fs"] / Pa) + 0.01));
        }
        public void CalcGammaMayne2006a()
        {
            // Same formula as CalcGamma2Mayne2007. Example: qt 1000 gives 1.89 × 3 + 11.8 = 17.47.
            calcchar.val = 1.89 * Math.Log10(SrcData["qt"]) + 11.8;
        }
        public void CalcGammaMayne2006b()
        {
            // At depth 1 the second term vanishes, and depths below 1 raise the result.
            calcchar.val = 8.32 * Math.Log10(SrcData["Vs"]) - 1.61 * Math.Log10(SrcData["depth"]);
        }
        public void CalcGammaBurnsMayne1988()// возможно формулы неправильные
        {
            calcchar.val = 6.87681 * (Math.Pow(SrcData["Vs"], 0.227) / Math.Pow(SrcData["SigmaV2"], 0.057));
        }
        public void CalcPhiRobertsonCamp1983()// Phi?
        {
            // Math.Atan returns radians, and the division by π times 180 converts to degrees.
            // CalcPhi1RobertsonCabal2012 evaluates the same expression.
            calcchar.val = Math.Atan(0.3731343283582089 * (Math.Log10((SrcData["qc"] * 1000) / SrcData["SigmaV2"]) + 0.29)) / Math.PI * 180;
        }
        public void CalcPhi1KulhawyMayne1990()
        {
            // Identical to CalcPhiKulhawyMayne. Example: qt 10000 and SigmaV2 100 give log10(100)
            // = 2, so 17.6 + 22 = 39.6.
            calcchar.val = 17.6 + 11 * Math.Log10(SrcData["qt"] / Pa / Math.Pow(SrcData["SigmaV2"] / Pa, 0.5));
        }
        public void CalcPhiSP471330()
        {
            // Same class-based lookup that CalcOCRMayne2001 uses for phi. Any other class leaves
            // val unchanged.
            if (SrcData["soiltypeclass"] == 2)
            {   // сначала рассчитать phi
                calcchar.val = App.I3.Getphi(SrcData["qc"], SrcData["depth"]);
            }
            if (SrcData["soiltypeclass"] == 1)
            {
                calcchar.val = App.I5.GetPhi(SrcData["soiltype"], SrcData["qc"]);
            }
        }
        public void CalcPhi1ENV19972()
        {
            // Example: qc 10 gives 13.5 + 23 = 36.5.
            calcchar.val = 13.5 * Math.Log10(SrcData["qc"]) + 23;
        }
        public void CalcPhiUzielli2013()
        {
            calcchar.val = 25 * Math.Pow(SrcData["qt"], 0.1);
        }
        public void CalcPhiUzielli2013b()
        {
            // Vs is normalised by the fourth root of SigmaV2 / Pa, so SigmaV2 equal to Pa leaves
            // Vs as is.
            double B = SrcData["Vs"] / Math.Pow(SrcData["SigmaV2"] / Pa, 0.25);
            calcchar.val = 3.9 * Math.Pow(B, 0.44);
        }
        public void CalcPhiMayne2010()
        {
            // This variant uses net qt and the square root of SigmaV2 × Pa rather than ratios to
            // Pa.
            calcchar.val = 17.6 + 11 * Math.Log10((SrcData["qt"] - SrcData["SigmaV"]) / Math.Pow(SrcData["SigmaV2"] * Pa, 0.5));
        }
        public void CalcPhi1RobertsonCabal2012()
        {
            calcchar.val = 180 / Math.PI * Math.Atan(0.3731343283582089 * (Math.Log10(SrcData["qc"] * 1000 / SrcData["SigmaV2"]) + 0.29));
        }
        public void CalcPhiRobertsonCabal2010b()
        {
            calcchar.val = 180 / Math.PI * Math.Atan(0.1 + 0.38 * Math.Log10(SrcData["qt"] / SrcData["SigmaV2"]));
        }
        public void CalcPhi1Mayne2005()
        {
            // A negative Bq makes Bq^0.121 NaN, and Bq 0 makes the whole product 0.
            calcchar.val = 29.5 * Math.Pow(SrcData["Bq"], 0.121) * (0.256 + 0.336 * SrcData["Bq"] + Math.Log10(SrcData["Qt"]));
        }
        public void CalcPhiKulhawyMayne()
        {
            calcchar.val = 17.6 + 11 * Math.Log10(SrcData["qt"] / Pa / Math.Pow(SrcData["SigmaV2"] / Pa, 0.5));
        }
        public void CalcPhiKulhawyMayne1990b()
        {
            // qc is multiplied by 1000 and SigmaV2 by 100 before the square root.
            calcchar.val = 17.6 + 11 * Math.Log10((SrcData["qc"] * 1000) / Math.Pow(SrcData["SigmaV2"]*100, 0.5));
        } //Phi-KulhawyMayne-1990
        public void CalcPhi1RobertsonCamp19831()
        {
            // Example: qc 3 and SigmaV2 100 give 3000 / 3000 = 1, log10 0, so exactly 35.
            calcchar.val = 35 + 11.5 * Math.Log10((SrcData["qc"] * 1000) / (30 * SrcData["SigmaV2"]));
        }
        public void CalcPhi1Schmertmann1978()
        {
            // Math.Log here is the natural logarithm; the inner term repeats CalcIdBaldi1986
            // without the ×100.
            calcchar.val = 28 + 0.15 * (0.41493775933609955 * Math.Log(SrcData["qt"] / (157 * Math.Pow(SrcData["SigmaV2"], 0.55))));
        }
        public void CalcPhi1RobertsonCamp19832()
        {
            calcchar.val = 180 / Math.PI * Math.Atan(0.1 + 0.38 * Math.Log10((SrcData["qc"] * 1000) / SrcData["SigmaV2"]));
        }
        public void CalcV()
        {
            // The key "Vₚ" contains a subscript character and must match it exactly. Example: a
            // Vₚ/Vs ratio of 2 gives (4 − 2) / (2 × 3) ≈ 0.333. The next lines clamp the result to
            // the range 0–0.5.
            double PoissonRatioValue = (Math.Pow(SrcData["Vₚ"] / SrcData["Vs"], 2) - 2) / (2 * (Math.Pow(SrcData["Vₚ"] / SrcData["Vs"], 2) - 1));
            calcchar.val = PoissonRatioValue;
            if (calcchar.val < 0) calcchar.val = 0;
            if (calcchar.val > 0.5) calcchar.val = 0.5;
        }
        public void CalcChTehAndHoulsby1991()
        {
            try
            {
                // Any exception in the block, such as a missing "t, %", "eqd" or "tproc" key or a
                // failure in App.Ch, is swallowed and gives 0.
                double T = App.Ch.GetT1(SrcData["t, %"]);
                double Dr = Math.Pow(SrcData["eqd"] / 20, 2);
                double Gmax = (SrcData["qt"] - SrcData["SigmaV"]) * 0.0188 * (Math.Pow(10, 0.55 * SrcData["Ic"] + 1.68)) / 1000;
                double x = 1.811 * Gmax / (Math.Pow(SrcData["qt"], 0.75) * Math.Pow(SrcData["SigmaV2"], 0.25)) * 100;
                // Division by a zero tproc is floating-point, so it yields infinity rather than
                // reaching the catch.
                calcchar.val = T * Dr / SrcData["tproc"] * Math.Sqrt(x);
            }
            catch
            {
                calcchar.val = 0;
            }
        }
        public void CalcEy()
        { // расходится полностью с данными из ЭкСПТ которые получены по gamma без учета kappa-гр, требуется обсуждение!
            // Both G and v must be present; otherwise the result is 0. Example: G 10 and v 0.3
            // give 2 × 1.3 × 10 = 26.
            if (SrcData.ContainsKey("G") && SrcData.ContainsKey("v"))
            {
                calcchar.val = 2 * (1 + SrcData["v"]) * SrcData["G"];
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcEyRobertson2015()
        { // результаты не совпадают, так как независят от SigmaV2 как в предложенном варианте, X-коэффициенты
            double M = 0.015 * Math.Pow(10, 0.55 * SrcData["Ic"] + 1.68);
            // Identical to CalcEoedRobertsonCabal2010.
            calcchar.val = M * (SrcData["qt"] - SrcData["SigmaV"]) / 1000; // <= kPa
        }
        public void CalcKF()
        {
            // Example: Ic 2 gives 10^(0.952 − 6.08) ≈ 7.45e-6, so about 7447 after the 10^9
            // scaling. At Ic 3.27 both branches give roughly 1, so the switch has no visible jump.
            if (SrcData["Ic"] <= 3.27)
            {
                calcchar.val = Math.Pow(10, 0.952 - 3.04 * SrcData["Ic"]) * Math.Pow(10, 9); // в 1e-9м/с
            }
            else
            {
                calcchar.val = Math.Pow(10, -4.52 - 1.37 * SrcData["Ic"]) * Math.Pow(10, 9);
            }
        }
        public void CalcKFRobertson2010()
        {
            // Each band interpolates between its two bounds and rounds to as many decimals as its
            // smaller end needs (3, 5, 7, 9, 10) before scaling by 10^9. Ic at or below 1.31,
            // including negative values, falls in the first band.
            if (SrcData["Ic"] <= 1.31)
            {
                calcchar.val = Math.Round(HorizontalMove.GetLinearInter(0, SrcData["Ic"], 1.31, 1, 0.001), 3) * Math.Pow(10, 9);
            }
            else if (SrcData["Ic"] > 1.31 && SrcData["Ic"] <= 2.05)
            {
                calcchar.val = Math.Round(HorizontalMove.GetLinearInter(1.31, SrcData["Ic"], 2.05, 0.001, 0.00001), 5) * Math.Pow(10, 9);
            }
            else if (SrcData["Ic"] > 2.05 && SrcData["Ic"] <= 2.6)
            {
                calcchar.val = Math.Round(HorizontalMove.GetLinearInter(2.05, SrcData["Ic"], 2.6, 0.00001, 0.0000001), 7) * Math.Pow(10, 9);
            }
            else if (SrcData["Ic"] > 2.6 && SrcData["Ic"] <= 2.95)
            {
                calcchar.val = Math.Round(HorizontalMove.GetLinearInter(2.6, SrcData["Ic"], 2.95, 0.0000001, 0.000000001), 9) * Math.Pow(10, 9);
            }
            else if (SrcData["Ic"] > 2.95 && SrcData["Ic"] <= 3.6)
            {
                calcchar.val = Math.Round(HorizontalMove.GetLinearInter(2.95, SrcData["Ic"], 3.6, 0.000000001, 0.0000000001), 10) * Math.Pow(10, 9);
            }
            else if (SrcData["Ic"] > 3.6)
            {
                // Above 3.6 the stored 0.1 is not scaled by 10^9. A NaN Ic matches no branch and
                // leaves val unchanged.
                calcchar.val = 0.1;
            }
        }
        public void CalcKFParezFauriel1988() //kF - Parez-Fauriel-1988
        {
            try
            {
                // Without tproc, val keeps its previous value. Example: tproc 1 gives (1/251)^1.25
                // ≈ 1.0e-3, times 10^7 ≈ 1.0e4.
                if(SrcData.ContainsKey("tproc")) calcchar.val = Math.Pow(1 / (251 * SrcData["tproc"]), 1.25) * Math.Pow(10, 7);
            }
            catch
            {
                calcchar.val = 0;
            }
        }
        public void CalcE0Archangelskya()
        {
            // Both Archangelsky variants fall linearly with qc. Example: qc 10 gives 0.625 here
            // and 0.635 in the b variant.
            calcchar.val = 0.775 - 0.015 * SrcData["qc"];
        }
        public void CalcE0Archangelskyb()
        {
            calcchar.val = 0.8225 - 0.01875 * SrcData["qc"];
        }
        public void CalcE0Mayne2005()
        {
            // Vs enters with a negative exponent, so the result falls as Vs rises.
            calcchar.val = 139.4 * Math.Pow(SrcData["Vs"], -1.08) * Math.Pow(SrcData["SigmaV2"], 0.181);
        }
        public void CalcBurnsMayne1996()
        {
            calcchar.val = 120.9 * Math.Pow(SrcData["Vs"], -1) * Math.Pow(SrcData["depth"], 0.22);
        }
        public void CalcE0MayneRix1995()
        {
            calcchar.val = 68 * Math.Pow(SrcData["qt"], 0.818) * Math.Pow(SrcData["Vs"], -1.88);
        }
        public void CalcOCRLunne1977() // OCR-Lunne-1977 - формула такая же как OCR-Mayne-2017
        {
            calcchar.val = 0.3 * (SrcData["qt"] - SrcData["SigmaV"]) / SrcData["SigmaV2"];
        }
        public void CalcSigmapMayne2017a()
        {
            // The three Mayne2017 variants use different inputs: net qt, u2 − u0, or qt − u2.
            calcchar.val = 0.3*(SrcData["qt"]- SrcData["SigmaV"]);
        }
        public void CalcSigmapMayne2017b()
        {
            if (SrcData.ContainsKey("u2"))
            {
                // Only u2 is checked; a missing u0 still throws.
                calcchar.val = 0.54 * (SrcData["u2"] - SrcData["u0"]);
            }
            else
            {
                calcchar.val = 0;
            }
               
        }
        public void CalcSigmapMayne2017c()
        {
            if (SrcData.ContainsKey("u2"))
            {
                calcchar.val =  0.6 * (SrcData["qt"] - SrcData["u2"]);
            }
            else
            {
                calcchar.val = 0;
            }

        }
        public void CalcSigmapHeureuxLong2017a()
        {
            calcchar.val = 0.0077 * Math.Pow(SrcData["Vs"],2.01);
        }
        public void CalcSigmapHeureuxLong2017b()
        {
            calcchar.val = 0.107 * Math.Pow(SrcData["Vs"], 1.47);
        }
        public void CalcSigmapMayne2010()//Sigmap-Mayne-2010
        {
            double k;
            // Above Ic 2.95 the exponent is 1; below that it is 0.6 + 0.04·e^(Ic − 0.7), which is
            // about 0.98 at Ic 2.95.
            if (SrcData["Ic"] > 2.95) { k = 1; }
            else { k = 0.6 + 0.04 * Math.Exp((SrcData["Ic"] - 0.7)); }
                calcchar.val = 0.305 * Math.Pow((SrcData["qt"] - SrcData["SigmaV"]),k);
        }
        public void CalcSigmapMayne2005()
        {
            // A supplied G is used directly; otherwise the same M expression as CalcGRobertson2009
            // stands in for it. Example: G 50 gives 0.33 × 1 = 0.33.
            if (SrcData.ContainsKey("G"))
            {
                calcchar.val = 0.33 * Math.Pow((SrcData["G"]/50), 0.8);
            }
            else
            {
                double M = (SrcData["qt"] - SrcData["SigmaV"]) * 0.0188 * (Math.Pow(10, 0.55 * SrcData["Ic"] + 1.68)) / 1000; // <= kPa
                calcchar.val = 0.33 * Math.Pow((M / 50), 0.8);
            }
        }
        public void CalcSigmapMayneBrown2003()
        {
            // k runs from about 0.72 for Ic well below 2.65 up to 1 for Ic well above it. With Pa
            // at 100 the final factor equals 1.
            double k = 1 - 0.28 / (1 + Math.Pow((SrcData["Ic"] / 2.65), 25));
            calcchar.val = 0.33 * Math.Pow(SrcData["qt"] - SrcData["SigmaV"], k) * Math.Pow(Pa / 100, 1 - k);
        }
        public void CalcSigmapDemersandLeroueil2002()
        {
            calcchar.val = (SrcData["qt"] - SrcData["SigmaV"]) /  3.4;
        }
        public void CalcSigmapChenMayne1996()
        {
            calcchar.val = 0.305 * (SrcData["qt"] - SrcData["SigmaV"]);
        }
        public void CalcVsRobertson2009()
        {
            // Example: Ic 2 and a net qt − SigmaV of 100 give sqrt(602.6 × 1) ≈ 24.5.
            calcchar.val = Math.Pow((Math.Pow(10, 0.55*SrcData["Ic"] + 1.68)) * (SrcData["qt"]-SrcData["SigmaV"])/ Pa, 0.5);
        }
        public void CalcVsMayne2006()
        {
            calcchar.val = 101.8 * Math.Log10(SrcData["fs"]) + 18.5;
        }
        public void CalcVsPhratheepan2002() //Vs-Phratheepan-2002
        {
        }
        public void CalcVsHolocene()
        {
            // ASF multiplies the power law as read from SrcData.
            calcchar.val = 2.27 * Math.Pow(SrcData["qt"], 0.412) * Math.Pow(SrcData["Ic"], 0.989) * Math.Pow(SrcData["depth"], 0.033) * SrcData["ASF"];
        }
        public void CalcVsAndrus2003()
        {
            // qc is multiplied by 1000 in both branches. Any class other than 1 or 2 leaves val
            // unchanged.
            if (SrcData["soiltypeclass"] == 2) // несвязный грунт
                calcchar.val = 26.3 * Math.Pow(SrcData["qc"] * 1000, 0.199) * Math.Pow(SrcData["fs"], 0.003) * SrcData["ASF"];
            if (SrcData["soiltypeclass"] == 1) // связный грунт
                calcchar.val = 14.3 * Math.Pow(SrcData["qc"] * 1000, 0.428) * Math.Pow(SrcData["fs"], 0.108) * SrcData["ASF"];
        }
        public void CalcVsHegazyMayne1995()
        {
            // The first base becomes negative when qc × 1000 is below about 13.4, and a negative
            // base to the power 1.67 gives NaN.
            calcchar.val = Math.Pow(10.1*Math.Log10(SrcData["qc"] * 1000)-11.4,1.67)* Math.Pow(100* SrcData["fs"] / (SrcData["qc"] * 1000), 0.3);
        }
        public void CalcVsHegazyMayne1995a()
        {
            calcchar.val = 13.8 * Math.Pow(SrcData["qc"] * 1000, 0.192) * Math.Pow(SrcData["SigmaV2"], 0.179);
        }
        public void CalcVsHegazyMayne1995b()
        {
            calcchar.val = 12.02 * Math.Pow(SrcData["qc"] * 1000, 0.319) * Math.Pow(SrcData["fs"], -0.0466);
        }
        public void CalcVsBaldi1989()
        {
            calcchar.val = 277* Math.Pow(SrcData["qt"]/1000, 0.13)*Math.Pow(SrcData["SigmaV2"] / 1000, 0.27);
        }
        public void CalcVsSikoraAndStokoe()//Vs-SikoraAndStokoe-
        {
            calcchar.val = 134.1 + 0.0052 * SrcData["qc"] * 1000;
        }
        public void CalcVsMAyneRix1995()//Vs-MayneRix-1995
        {// в статье не написана единица измерения Vs, но по результатм Vs выдается в м/с
            calcchar.val = 1.75 * Math.Pow(SrcData["qc"] * 1000, 0.627);
        }
        public void CalcVSP()
        {
            List<TableXY> TableData = new List<TableXY>();
            double a = 15.7, b = 20.5, A = 0, B = 0, IL = 0;
            // A missing IL defaults to 0, which selects the first IL band below.
            if (SrcData.ContainsKey("IL")) IL = SrcData["IL"];
            // For soiltype 2 or 3, IL picks one of three A/B pairs. The later checks for soiltype
            // 4 and class 2 run afterwards and override it. If nothing matches, A and B stay 0.
            if (SrcData["soiltype"] >= 2 && SrcData["soiltype"] <= 3)
            {// суглинок
                if (IL <= 0)
                {
                    A = 0.2; B = 0.3;
                }
                if (0 < IL && IL <= 0.25)
                {
                    A =0.3; B = 0.38;
                }
                if (IL > 0.25)
                {
                    A=0.38; B = 0.45; 
                }
            }
            if (SrcData["soiltype"] == 4)
            { // глина
                A=0.35; B = 0.37;
            }
            if (SrcData["soiltypeclass"] == 2)
            { // несвязный грунт
                A = 0.3; B = 0.35;
            }
            // The table holds two points, (15.7, B) and (20.5, A), and Gamma is looked up against
            // them.
            TableData.Add(new TableXY(a, B));
            TableData.Add(new TableXY(b, A));
            calcchar.val = GeoUtils.GetLinear(TableData, SrcData["Gamma"]);
        }
        public void CalcEyTerzagy1996()
        {
            // d is divided by 100 before being related to depth.
            calcchar.val = 9.4*Math.Pow(SrcData["N"], 0.87)* Math.Sqrt(SrcData["depth"])*(1+0.4*(SrcData["d"]/100)/SrcData["depth"]);
        }
        public void CalcEyCodutoDonald2001()
        {
            double A, B;
            // sig is computed before the soil type is tested, so missing N or SigmaV throws even
            // for types that end at 0.
            double sig = 0.193 * Math.Pow((SrcData["N"] / SrcData["SigmaV"]), 0.689);
            // Types 14–16 use A 2500 and B 600, and types 17 and above use 5000 and 1200. Both
            // results are divided by 1000; any other type gives 0.
            if (SrcData["soiltype"] >= 14 && SrcData["soiltype"] <= 16)
            { // суглинок
                A = 2500;
                B = 600;
                calcchar.val = (A * Math.Sqrt(sig) + B * SrcData["N60"]) / 1000;
                return;
            }
            if (SrcData["soiltype"] >= 17)
            { // песок
                A = 5000;
                B = 1200;
                calcchar.val = (A * Math.Sqrt(sig) + B * SrcData["N60"])/1000;
                return;
            }
            calcchar.val = 0;
        }
        public void CalcEyAlshibli2005()
        {
            calcchar.val = 755.2 * Math.Pow(SrcData["v"], -0.671);
        }
        public void CalcEyClaySPT()
        {
            // The key "ν" is a Greek letter and is a different key from the "v" read by CalcEy and
            // CalcEyAlshibli2005.
            double Ey = 2 * SrcData["Gamma"] * Math.Pow(SrcData["Vs2"], 2) * (1 + SrcData["ν"]) / 1000000;
            calcchar.val = Ey;
        }
        public void CalcPhiHatanakaUchida1996()
        {
            // Example: SigmaV2 95.76 gives s = 1, so N60 20 yields sqrt(400) + 20 = 40.
            double s = Math.Pow(95.76 / SrcData["SigmaV2"], 0.5);
            calcchar.val = Math.Sqrt(20 * s * SrcData["N60"]) + 20;
        }
        public void CalcPhiKulhawy1990()
        {
            // The arctangent result is converted from radians to degrees.
            calcchar.val = Math.Atan(Math.Pow(SrcData["N60"] / (12.2 + 20.3 * (SrcData["SigmaV2"] / Pa)), 0.34)) * 180 / Math.PI;
        }
        public void CalcPhiPeck1974a()
        {
            calcchar.val = 25 + 3.2 * Math.Sqrt((100 * SrcData["N"]) / (70 + SrcData["SigmaV2"]));
        }
        public void CalcPhiPeck1974b()
        {
            calcchar.val = 20 + Math.Sqrt(15.4 * SrcData["N60"]);
        }
        public void CalcPhiPeck1974c()
        {
            // CalcPhiWolf1989 has the same form with a quadratic coefficient of 0.00054 instead of
            // 0.0005.
            calcchar.val = 27.1 + 0.3 * SrcData["N60"] - 0.0005 * SrcData["N60"] * SrcData["N60"];
        }
        public void CalcPhiBowles1996() //корреляция Phi - N60
        {
            calcchar.val = 4.5 * SrcData["N60"] + 20;
        }
        public void CalcPhiJapanRA1996()//корреляция Phi - N60
        {
            calcchar.val = Math.Pow(SrcData["N"], 0.5) + 15;
        }
        public void CalcPhiHatanaka1996()//корреляция Phi - N60
        {
            calcchar.val = Math.Pow(15.4 * SrcData["N60"], 0.5) + 20;
        }
        public void CalcPhiOhsaki1959()//корреляция Phi - N60
        {
            calcchar.val = Math.Pow(20 * SrcData["N"], 0.5) + 15;
        }
        public void CalcPhiWolf1989()//корреляция Phi - N60
        {
            calcchar.val = 27.1 + 0.3 * SrcData["N60"] - 0.00054 * Math.Pow(SrcData["N60"], 2);
        }
        public void CalcPhiPeck1953() //корреляция Phi - N60
        { 
            // N is rounded to the nearest integer, even at .5, before the table lookup; the gamma
            // and ID lookups below do the same.
            calcchar.val = App.TablePeck57.GetPhi(Convert.ToInt32(SrcData["N"]));
        }
        public void CalcGammaPeck1953() //gamma
        {
            calcchar.val = App.TablePeck57.GetGamma(Convert.ToInt32(SrcData["N"]));
        }
        public void CalcGSeed1983() // корреляция G - N
        {
            // The G–N methods here and further down are single power laws a × N^b, differing only
            // in constants.
            calcchar.val = 6.22 * SrcData["N"];
        }
        public void CalcGOhsaki1973() // корреляция G - N
        {
            calcchar.val = 6.374 * Math.Pow(SrcData["N"], 0.94);
        }
        public void CalcGImai1982() // корреляция G - N
        {
            calcchar.val = 17.36 * Math.Pow(SrcData["N"], 0.631);
        }
        public void CalcGAnbazhagan2010() // корреляция G - N
        {
            calcchar.val = 24.98 * Math.Pow(SrcData["N"], 0.55);
        }
        public void CalcVsSeed1983()//Vs
        {
            calcchar.val = 185 * Math.Pow(SrcData["N"], 0.5);
        }
        public void CalcIdIdrissBoulanger2008()// корреляция между N и I_D
        { // работает только для песчаных грунтов
            // Example: N60 46 gives exactly 100.
            calcchar.val = 100 * Math.Sqrt(SrcData["N60"] / 46);
        }
        public void CalcIdTokimatsuSeed1987()// корреляция между N и I_D
        {
            // The polynomial in s = N60/50 gives 0.3 at s 0 and about 85.2 at s 1, i.e. N60 50.
            double s = SrcData["N60"] / 50d;
            calcchar.val = 100d * (-30.548 * Math.Pow(s, 6) + 92.162 * Math.Pow(s, 5) - 109.34 * Math.Pow(s, 4) + 65.226 * Math.Pow(s, 3) - 21.342 * Math.Pow(s, 2) + 4.6908 * s + 0.003);
        }
        public void CalcIdJaamiolkovski1988()// корреляция между N и I_D
        {// только для несвязных грунтов
            if (SrcData["soiltypeclass"] == 2)
            {
                // Example: N60 15 gives 100 × sqrt(0.25) = 50. Classes other than 2 give 0.
                calcchar.val = 100 * Math.Pow(SrcData["N60"] / 60, 0.5);
            }
            else 
            { 
                calcchar.val = 0;
            }
        }
        public void CalcIdGibsHoltz1957()// корреляция между N и I_D
        {
            if (SrcData["soiltypeclass"] == 2)
            {
                // SigmaV2 enters unscaled here, whereas CalcIdMeyerhof1957 divides it by 98.
                calcchar.val = 100 * Math.Pow(SrcData["N"] / (17 + 12 * SrcData["SigmaV2"]), 0.5);
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcIdMeyerhof1957()// корреляция между N и I_D
        {
            if (SrcData["soiltypeclass"] == 2) 
            {
                calcchar.val = 100 * Math.Sqrt((SrcData["N60"]) / (17 + 24 * SrcData["SigmaV2"] / 98));
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcIDPeck1953()// корреляция между N и I_D
        {
            calcchar.val = App.TablePeck57.GetID(Convert.ToInt32(SrcData["N"]));
        }
        public void CalcSchmertmann1975ClayHPl()
        {
            // The three Schmertmann multipliers 12.5, 7.5 and 3.75 are the same as in the three
            // Sowers methods.
            calcchar.val = 12.5 * SrcData["N"];
        }
        public void CalcSchmertmann1975ClayMPl()
        {
            calcchar.val = 7.5 * SrcData["N"];
        }
        public void CalcSchmertmann1975ClayLPl()
        {
            calcchar.val = 3.75 * SrcData["N"];
        }
        public void CalcCuWroth1979() // корреляция между Cu и N
        {
            // The power law in N is scaled by Pa; N 1 gives 24.3.
            calcchar.val = (0.243 * Math.Pow(SrcData["N"] ,0.761))*Pa;
        }
        public void CalcCuSivrikaya2006() // корреляция между Cu и N 
        {
            calcchar.val = 6.9 * SrcData["N60"];
        }
        public void CalcCuNassaji2011() // корреляция между Cu и N 
        {
            calcchar.val = 2.1 * SrcData["N60"] + 17.6;
        }
        public void CalcCuHettiarachchi2009() // корреляция между Cu и N 
        {
            calcchar.val = 4.1 * SrcData["N60"];
        }
        public void CalcCuSivrikayaTogrol2002a() // корреляция между Cu и N (нижняя граница)
        {
            calcchar.val = 4.32 * SrcData["N"];
        }
        public void CalcCuSivrikayaTogrol2002b() //корреляция между Cu и N (верхняя граница)
        {
            calcchar.val = 6.18 * SrcData["N"];
        }
        public void CalcCuDecourt1990()// корреляция между Cu и N 
        {
            calcchar.val =12.5 * SrcData["N"];
        }
        public void CalcCuDecourt1990b() // корреляция между Cu и N 
        {
            calcchar.val = 15 * SrcData["N60"];
        }
        public void CalcCuKulhawy1990() // корреляция между Cu и N 
        {
            // Example: N60 10 and Pa 100 give 60.
            calcchar.val = 0.06 * SrcData["N60"] * Pa; // 0.06*Sa
        }
        public void CalcCuAjayiBalogun1988() // корреляция между Cu и N 
        {
            calcchar.val = 1.39 * SrcData["N"] + 74.2;
        }
        public void CalcCuNixon1982() // корреляция между Cu и N 
        {
            calcchar.val = 12 * SrcData["N"];
        }
        public void CalcCuSowers1979ClayHPl() // корреляция между Cu и N (вязкий грунт)
        {
            calcchar.val = 12.5 * SrcData["N"];
        }
        public void CalcCuSowers1979ClayMPl() // корреляция между Cu и N (нормальный грунт)
        {
            calcchar.val = 7.5 * SrcData["N"];
        }
        public void CalcCuSowers1979ClayLPl() //корреляция между Cu и N (твердый грунт)
        {
            calcchar.val = 3.75 * SrcData["N"];
        }
        public void CalcCuHara1974() // корреляция между Cu и N 
        {
            calcchar.val = 29 * Math.Pow(SrcData["N"], 0.72);
        }
        public void CalcCuStroud1975() // корреляция между Cu и N 
        {
            calcchar.val = 4.2 * SrcData["N"];
        }
        public void CalcCuSanglerat1972Clay() // корреляция между Cu и N - глина
        {
            calcchar.val = 12.5 * SrcData["N"];
        }
        public void CalcCuSanglerat1972Loan() // корреляция между Cu и N - суглинок
        {
            calcchar.val = 10 * SrcData["N"];
        }
        public void CalcCuTerzaghi1967() // корреляция между Cu и N 
        {
            calcchar.val = 6.25 * SrcData["N"];
        }
        public void CalcCuPeck1553() // корреляция между Cu и N 
        {
            // N60 is rounded to an integer before the lookup in App.TablePeck58.
            calcchar.val = App.TablePeck58.GetCu(Convert.ToInt32(SrcData["N60"]));            
        }
        public void CalcCuSchultheiss1985() // корреляция между Cu и Vs
        {
            // The Cu–Vs methods read Vs2, not Vs.
            calcchar.val = 8.95 * Math.Pow(10, -2) * Math.Pow(SrcData["Vs2"], 1.12);
        }
        public void CalcCuDickenson1994() // корреляция между Cu и Vs
        {
            calcchar.val = 1.34 * Math.Pow(10, -3) * Math.Pow(SrcData["Vs2"], 2.11);
        }
        public void CalcCuYun2006() // корреляция хорошая Cu - Vs 
        {
            calcchar.val = 2.65 * Math.Pow(10, -4) * Math.Pow(SrcData["Vs2"], 2.80);
        }
        public void CalcCuKulkarni2010() // корреляция хорошая Cu - Vs 
        {
            calcchar.val = 5 * Math.Pow(10, -4) * Math.Pow(SrcData["Vs2"], 2.50);
        }
        public void CalcOCRBowles1996() // корреляция между OCR и N
        {
            // SigmaV is divided by 1000 before forming the ratio.
            calcchar.val = 0.193 * Math.Pow(SrcData["N"] / (SrcData["SigmaV"] / 1000), 0.689);
        }
        public void CalcVsWair2012()//	Vs 
        {
            calcchar.val = 30 * Math.Pow(SrcData["N60"], 0.215) * Math.Pow(SrcData["SigmaV2"], 0.275);
        } 
        /// <summary>
        /// The Vs methods from here on are power laws a × N^b or a × N60^b and differ only in
        /// constants and the key they read. N and N60 are separate keys, so supplying only one of
        /// them makes the others throw.
        /// </summary>
        public void CalcVsHasnecebi2007C()//	Vs 
        {
            calcchar.val =104.8 * Math.Pow(SrcData["N60"], 0.26);
        }
        public void CalcVsAndrus2004()//	Vs 
        {
            calcchar.val = 87.7 * Math.Pow(SrcData["N60"], 0.253);
        }
        public void CalcVsKiku2001()
        {
            calcchar.val = 66.1 * Math.Pow(SrcData["N60"], 0.29);
        }
        public void CalcVsJafari1997()//	Vs 
        {
            calcchar.val = 20 * Math.Pow(SrcData["N60"], 0.85);
        }
        public void CalcVsLyisan1996()//	Vs 
        {
            calcchar.val = 48.6 * Math.Pow(SrcData["N60"], 0.52);
        }
        public void CalcVsSisman1995()//	Vs 
        {
            calcchar.val = 31 * Math.Pow(SrcData["N60"], 0.51);
        }
        public void CalcVsLin1984()//	Vs 
        {
            calcchar.val = 62 * Math.Pow(SrcData["N60"], 0.5);
        }
        public void CalcVsImaiTonouchi1982HPTA() //	Vs - 	
        {
            calcchar.val = 93.7 * Math.Pow(SrcData["N60"], 0.31);
        }
        public void CalcVsImaiTonouchi1982T() //	Vs - 	
        {
            calcchar.val = 105.2 * Math.Pow(SrcData["N60"], 0.32);
        }
        public void CalcVsOhtaGoto1978QA() //	Vs - 	
        {

            calcchar.val = 82.1 * Math.Pow(SrcData["N60"], 0.35);
        }
        public void CalcVsOhtaGoto1978HA() //	Vs - 	
        {
            calcchar.val = 89.5 * Math.Pow(SrcData["N60"], 0.27);
        }
        public void CalcVsOhtaGoto1978PA() //	Vs - 		
        {
            calcchar.val = 130.3 * Math.Pow(SrcData["N60"], 0.27);
        }
        public void CalcVsOhsakiIwasaki1973() //	Vs - 	
        {
            calcchar.val = 78 * Math.Pow(SrcData["N60"], 0.39);
        }
        public void CalcVsOhba1970() //	Vs - 	
        { // E = 6.86 + 0.3 N60 
            // Identical to CalcVsOhbaToriuma1970.
            calcchar.val = 82.5 * Math.Pow(SrcData["N60"], 0.31);
        }
        public void CalcVsOhbaToriuma1970() //	Vs - 	
        {
            // E = 6.86 + 0.3 N60
            calcchar.val = 82.5 * Math.Pow(SrcData["N60"], 0.31);
        }
        public void CalcVsOhta1972() //	Vs - N  		
        {
            calcchar.val = 87 * Math.Pow(SrcData["N"], 0.36);
        }
        public void CalcVsShibata1970()//	Vs - N 	
        {
            calcchar.val = 32 * Math.Pow(SrcData["N"], 0.5);
        }
        public void CalcVsImai1977() //	Vs - N 		
        {
            calcchar.val = 80.6 * Math.Pow(SrcData["N"], 0.331);            
        }
        public void CalcVsJapanRA1980() //	Vs - N 		
        {
            calcchar.val = 80 * Math.Pow(SrcData["N"], 0.33);
        }
        public void CalcVsSykora() //	Vs - N 	
        {
            calcchar.val = 100.5 * Math.Pow(SrcData["N"], 0.29);
        }
        public void CalcVsLee1990()
        {
            calcchar.val = 54.7 * Math.Pow(SrcData["N"], 0.49);
        }
        public void CalcVsPitilakis1989() //	Vs - N(60) 		
        {
            calcchar.val = 145 * Math.Pow(SrcData["N60"], 0.178);
        }
        public void CalcVsHasancebi2007() //	Vs - N(60) 		
        {
            calcchar.val = 104.8 * Math.Pow(SrcData["N60"], 0.26);
        }
        public void CalcVSMaheshwari2010() 
        {
            calcchar.val = 96.29 * Math.Pow(SrcData["N60"], 0.266);
        }
        public void CalcVsBranderberg2010() //	Vs - N(60) 	
        {
            // The SigmaV2 correction raises Pa / SigmaV2 to −0.124, so SigmaV2 equal to Pa leaves
            // the N60 term as is.
            calcchar.val = 87.8 * Math.Pow(SrcData["N60"], 0.253) * Math.Pow((Pa / SrcData["SigmaV2"]), -0.124);
        }
        public void CalcVsTsiambaos2011() //	Vs - N(60) 		
        {
            calcchar.val = 79.7 * Math.Pow(SrcData["N"], 0.365);
        }
        public void CalcVsOhta1978C() //	Vs - N(60) 		
        {
            calcchar.val = 130.3 * Math.Pow(SrcData["N60"], 0.27);
        }
        public void CalcVsDas2015() //	Vs - N(60) 		
        {
            calcchar.val = 74.24 * Math.Pow(SrcData["N"], 0.376);
        }
        public void CalcVsMaheshwari2008() //	Vs - N(60) 		
        {
            calcchar.val = 95.64 * Math.Pow(SrcData["N"], 0.301);
        }
        public void CalcVsImai1982() //	Vs - N(60) 		
        {
            calcchar.val = 97 * Math.Pow(SrcData["N"], 0.314);
        }
        public void CalcVsDickenson1989() //	Vs - Cu 	
        {
            // Reads the key "Cu" rather than any N value.
            calcchar.val = 18*Math.Pow(SrcData["Cu"], 0.475);
        }
        public void CalcVsSil2014() //	Vs - N(60) 		
        {
            calcchar.val = 68.96 * Math.Pow(SrcData["N"], 0.51);
        }
        public void CalcVsMarto2013() //	Vs - N(60) 		
        {
            calcchar.val = 69.79 * Math.Pow(SrcData["N"], 0.401);
        }
        public void CalcVsOhsaki1962() //	Vs - N(60) 		
        {
            calcchar.val = 267 * Math.Pow(SrcData["N"], 0.39);
        }
        public void CalcVsImai1977C() //	Vs - N 		
        {
            calcchar.val = 80.2 * Math.Pow(SrcData["N"], 0.292);
        }
        public void CalcVsJapanRA1980C() //	Vs - N 		
        {
            calcchar.val = 100 * Math.Pow(SrcData["N"], 0.33);
        }
        public void CalcVSLee1990C() //	Vs - N 		
        {
            calcchar.val = 144.43 * Math.Pow(SrcData["N"], 0.31);
        }
        public void CalcVsPitilakis1999C() //	Vs - N(60) 	
        {
            calcchar.val = 132 * Math.Pow(SrcData["N60"], 0.271);
        }
        public void CalcVsHasancebi2007C() //	Vs - N(60) 		
        {
            calcchar.val = 97.9 * Math.Pow(SrcData["N"], 0.269);
        }
        public void CalcVsMaheshwari2010C() //	Vs - N(60) 		
        {
            calcchar.val = 89.31 * Math.Pow(SrcData["N"], 0.358);
        }
        public void CalcVsTisamboas2011() //	Vs - N(60) 		
        {
            calcchar.val = 112.2 * Math.Pow(SrcData["N60"], 0.324);
        }
        public void CalcGOhsaki1973C() //	G - N 		
        {
            calcchar.val = 13.73*Math.Pow(SrcData["N"], 0.71);
        }
        public void CalcGOhta1970() // 	G - N 		
        {
            calcchar.val = 13.63 * Math.Pow(SrcData["N"], 0.72);
        }
        public void CalcGImai1982C() // 	G - N 		
        {
            calcchar.val = 24.61 * Math.Pow(SrcData["N"], 0.555);
        }
        public void CalcGamma2Mayne2007() //	gamma/gw - qt 		
        {
            // Same formula as CalcGammaMayne2006a.
            calcchar.val = 1.89*Math.Log10(SrcData["qt"]) +11.8;
        }
        public void CalcGammaAnbazhang2016() // gamma/gw	- N 		
        {
            calcchar.val = 12.57 * Math.Pow(SrcData["N"], 0.111);
        }
        public void CalcGammaAnbazhang2016C() // gamma/gw	- N 		
        {
            calcchar.val = 16.7 * Math.Pow(SrcData["N"], 0.06);
        }
        public void CalcEMariupolskiy1989Fl() //E - PD - 	
        {
            // The three Mariupolskiy E methods are straight lines in Pd with different slopes and
            // intercepts.
            calcchar.val = 2.99 * SrcData["Pd"] + 9.96;
        }
        public void CalcEMariupolskiy1989Al() //E - PD - 	
        {
            calcchar.val = 3.71 * SrcData["Pd"] + 3.56;
        }
        public void CalcEMariupolskiy1989Clay() //E - PD - Глина
        {
            calcchar.val = 3.13 * SrcData["Pd"] + 6.84;
        }
        public void CalcIlClay()
        {
            // Pd at or below 0 gives 0 instead of the logarithm of a non-positive number. Example:
            // Pd 10 gives −0.45 + 0.4 = −0.05.
            if (SrcData["Pd"] > 0)
            {
                calcchar.val = -0.45 * Math.Log10(SrcData["Pd"]) + 0.4; // pd в кПа
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcPSandLiqMin()
        {
            // Bands: below 0.5 is 0.9 HIGH, 0.5–1.1 is 0.6 POSSIBLE, 1.1–1.6 is 0.2 LOW, and 1.6
            // and above is 0.1 IMPOSSIBLE. valstr is not reset, so a NaN Pd leaves val 0 and the
            // old valstr.
            calcchar.val = 0;
            if (SrcData["Pd"] < 0.5)
            {
                calcchar.valstr = "PSANDLIQ_HIGH";
                calcchar.val = 0.9;
            }
            else if ((SrcData["Pd"] >= 0.5) && (SrcData["Pd"] < 1.1))
            {
                calcchar.valstr = "PSANDLIQ_POSSIBLE";
                calcchar.val = 0.6;
            }
            else if ((SrcData["Pd"] >= 1.1) && (SrcData["Pd"] < 1.6))
            {
                calcchar.valstr = "PSANDLIQ_LOW";
                calcchar.val = 0.2;
            }
            else if (SrcData["Pd"] >= 1.6)
            {
                calcchar.valstr = "PSANDLIQ_IMPOSSIBLE";
                calcchar.val = 0.1;
            }
        }
        public void CalcPSandLiqAvg()
        {
            // Both outputs are reset first, so a missing Pdavg key yields 0 and an empty string.
            calcchar.val = 0;
            calcchar.valstr = "";
            if (SrcData.ContainsKey("Pdavg"))
            {
                if (SrcData["Pdavg"] > 0)
                {
                    // Bands: below 1.5 is HIGH, 1.5–2.7 is POSSIBLE, 2.7–3.8 is LOW, and 3.8 and
                    // above is IMPOSSIBLE, with the same values as CalcPSandLiqMin.
                    if (SrcData["Pdavg"] < 1.5)
                    {
                        calcchar.valstr = "PSANDLIQ_HIGH";
                        calcchar.val = 0.9;
                    }
                    else if ((SrcData["Pdavg"] >= 1.5) && (SrcData["Pdavg"] < 2.7))
                    {
                        calcchar.valstr = "PSANDLIQ_POSSIBLE";
                        calcchar.val = 0.6;
                    }
                    else if ((SrcData["Pdavg"] >= 2.7) && (SrcData["Pdavg"] < 3.8))
                    {
                        calcchar.valstr = "PSANDLIQ_LOW";
                        calcchar.val = 0.2;
                    }
                    else if (SrcData["Pdavg"] >= 3.8)
                    {
                        calcchar.valstr = "PSANDLIQ_IMPOSSIBLE";
                        calcchar.val = 0.1;
                    }
                }
                else
                {
                    // Pdavg of 0 or below gets its own code with value 0.1.
                    calcchar.valstr = "PSANDLIQ_IMPOSSIBLE_CLAY";
                    calcchar.val = 0.1;
                }
            }
        }
        public void CalcSanDensCoarse()  // P-Density - Class
        {
            // Each density method maps Pd to code 1, 2 or 3 with a matching valstr. Here the
            // bounds are 2.7 and 9.4. val is reset to 0 first, so a NaN Pd yields 0 with valstr
            // unchanged.
            calcchar.val = 0;
            if (SrcData["Pd"] < 2.7)
            {
                calcchar.valstr = "DENSITY_LOW";
                calcchar.val = 1;
            }
            else if ((SrcData["Pd"] >= 2.7) && (SrcData["Pd"] < 9.4))
            {
                calcchar.valstr = "DENSITY_MEDIUM";
                calcchar.val = 2;
            }
            else if (SrcData["Pd"] >= 9.4)
            {
                calcchar.valstr = "DENSITY_HIGH";
                calcchar.val = 3;
            }
        }
        public void CalcSanDensFine()  //	P-Density - Class
        {
            // Same three bands with bounds 2.3 and 8.6.
            calcchar.val = 0;
            if (SrcData["Pd"] < 2.3)
            {
                calcchar.valstr = "DENSITY_LOW";
                calcchar.val = 1;
            }
            else if ((SrcData["Pd"] >= 2.3) && (SrcData["Pd"] < 8.6))
            {
                calcchar.valstr = "DENSITY_MEDIUM";
                calcchar.val = 2;
            }
            else if (SrcData["Pd"] >= 8.6)
            {
                calcchar.valstr = "DENSITY_HIGH";
                calcchar.val = 3;
            }
        }
        public void CalcSanDensFineWet()  //	P-Density - Class
        {
            // Bounds 1.6 and 6.6, the same as CalcSanDensDusty.
            calcchar.val = 0;
            if (SrcData["Pd"] < 1.6)
            {
                calcchar.valstr = "DENSITY_LOW";
                calcchar.val = 1;
            }
            else if ((SrcData["Pd"] >= 1.6) && (SrcData["Pd"] < 6.6))
            {
                calcchar.valstr = "DENSITY_MEDIUM";
                calcchar.val = 2;
            }
            else if (SrcData["Pd"] >= 6.6)
            {
                calcchar.valstr = "DENSITY_HIGH";
                calcchar.val = 3;
            }
        }
        public void CalcSanDensVorbokovCoarse()  //	P-Density - Class
        {
            // Bounds 0.35 and 1.25.
            calcchar.val = 0;
            if (SrcData["Pd"] < 0.35)
            {
                calcchar.valstr = "DENSITY_LOW";
                calcchar.val = 1;
            }
            else if ((SrcData["Pd"] >= 0.35) && (SrcData["Pd"] < 1.25))
            {
                calcchar.valstr = "DENSITY_MEDIUM";
                calcchar.val = 2;
            }
            else if (SrcData["Pd"] >= 1.25)
            {
                calcchar.valstr = "DENSITY_HIGH";
                calcchar.val = 3;
            }
        }
        public void CalcSanDensVorbokovFine()  //	P-Density - Class
        {
            // Bounds 0.3 and 1.1.
            calcchar.val = 0;
            if (SrcData["Pd"] < 0.3)
            {
                calcchar.valstr = "DENSITY_LOW";
                calcchar.val = 1;
            }
            else if ((SrcData["Pd"] >= 0.3) && (SrcData["Pd"] < 1.1))
            {
                calcchar.valstr = "DENSITY_MEDIUM";
                calcchar.val = 2;
            }
            else if (SrcData["Pd"] >= 1.1)
            {
                calcchar.valstr = "DENSITY_HIGH";
                calcchar.val = 3;
            }
        }
        public void CalcSanDensVorbokovFineWet()  //P-Density - Class
        {
            // Bounds 0.2 and 0.85.
            calcchar.val = 0;
            if (SrcData["Pd"] < 0.2)
            {
                calcchar.valstr = "DENSITY_LOW";
                calcchar.val = 1;
            }
            else if ((SrcData["Pd"] >= 0.2) && (SrcData["Pd"] < 0.85))
            {
                calcchar.valstr = "DENSITY_MEDIUM";
                calcchar.val = 2;
            }
            else if (SrcData["Pd"] >= 0.85)
            {
                calcchar.valstr = "DENSITY_HIGH";
                calcchar.val = 3;
            }
        }
        public void CalcSanDensDusty()  //	P-Density - Class
        {
            calcchar.val = 0;
            if (SrcData["Pd"] < 1.6)
            {
                calcchar.valstr = "DENSITY_LOW";
                calcchar.val = 1;
            }
            else if ((SrcData["Pd"] >= 1.6) && (SrcData["Pd"] < 6.6))
            {
                calcchar.valstr = "DENSITY_MEDIUM";
                calcchar.val = 2;
            }
            else if (SrcData["Pd"] >= 6.6)
            {
                calcchar.valstr = "DENSITY_HIGH";
                calcchar.val = 3;
            }
        }
        public void CalcERegionalSand()  //E - PD
        {
            // The coefficients come from App.regOptions keyed by this calculation's calcmethod.
            // When no entry exists, the result is 0.
            RegOption ro = App.regOptions.GetRegOption(calcmethod);
            if (ro != null)
            {
                double a = ro.a;
                double b = ro.b;
                calcchar.val = a * SrcData["Pd"] + b;
            }
            else
            {
                calcchar.val = 0;
            }
        }
        /// <summary>
        /// Same linear form a × Pd + b and same lookup as CalcERegionalSand; only the method name
        /// selects a different calcmethod.
        /// </summary>
        public void CalcERegionalClay()  //	E - PD
        {
            RegOption ro = App.regOptions.GetRegOption(calcmethod);
            if (ro != null)
            {
                double a = ro.a;
                double b = ro.b;
                calcchar.val = a * SrcData["Pd"] + b;
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcPhiRegionalSand()  //	Phi - PD
        {
            RegOption ro = App.regOptions.GetRegOption(calcmethod);
            if (ro != null)
            {
                double a = ro.a;
                double b = ro.b;
                calcchar.val = a * SrcData["Pd"] + b;
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcPhiRegionalClay()  //	Phi-PD способы получения разные (a, b доб из справочника)
        {
            RegOption ro = App.regOptions.GetRegOption(calcmethod);
            if (ro != null)
            {
                double a = ro.a;
                double b = ro.b;
                calcchar.val = a * SrcData["Pd"] + b;
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcGammaRegionalClay()  //	gammad-PD
        {
            RegOption ro = App.regOptions.GetRegOption(calcmethod);
            if (ro != null)
            {
                double a = ro.a;
                double b = ro.b;
                calcchar.val = a * SrcData["Pd"] + b;
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcIlRegional()  //	IL - PD
        {
            RegOption ro = App.regOptions.GetRegOption(calcmethod);
            if (ro != null)
            {
                double a = ro.a;
                double b = ro.b;
                // Dividing by 1 leaves Pd unchanged. Pd at or below 0 makes Log10 return −Infinity
                // or NaN, which flows into the result.
                calcchar.val = -a * Math.Log10(SrcData["Pd"] / 1) + b;
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcKeRegional()  //	Ke - IL
        {
            RegOption ro = App.regOptions.GetRegOption(calcmethod);
            if (ro != null)
            {
                double a = ro.a;
                double b = ro.b;
                // Same b − a × log10(Pd) form as CalcIlRegional.
                calcchar.val = b - a * Math.Log10(SrcData["Pd"] / 1);
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcKeMariupolsky1989()  //	Ke - IL
        {
            // Example: Pd 10 gives 0.8 − 0.22 = 0.58.
            calcchar.val = 0.8 - 0.22 * Math.Log10(SrcData["Pd"] / 1);
        }
        public void CalcGammaRegionalSand()  //gammad - PD
        {
            RegOption ro = App.regOptions.GetRegOption(calcmethod);
            if (ro != null)
            {
                double a = ro.a;
                double b = ro.b;
                double w = ro.w;
                double F = ro.gammaz;
                // Example: F 2, w 0.1, b 0.8, a 0.1 and Pd 10 give 2.2 / 0.7 ≈ 3.14.
                calcchar.val = (F * (1 + w)) / (b - a * Math.Log10(SrcData["Pd"] / 1));
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcCSRRobertson1998()
        {
            double g = 9.8;
            // g multiplies and divides, so amax enters as given. Example: amax 0.2, SigmaV 100,
            // SigmaV2 60 and rd 0.95 give 0.65 × 0.2 × 1.667 × 0.95 ≈ 0.206. CalcCSRIdriss1999 is
            // identical.
            double z = (0.65 * (SrcData["amax"] * g/g) * (SrcData["SigmaV"]/ SrcData["SigmaV2"]) * SrcData["rd"]);
            calcchar.val = z;
        }
        public void CalcCSRIdriss1999()
        {
            double g = 9.8;
            double z = (0.65 * (SrcData["amax"] * g / g) * (SrcData["SigmaV"] / SrcData["SigmaV2"]) * SrcData["rd"]);
            calcchar.val = z;
        }
        public void CalcCRRNCEERSPT()
        {
            double z = 100.0;
            double N160cs = SrcData["N160cs"];
            // Capping at 33 keeps 34 − N160cs at 1 or more.
            if (N160cs > 33)
            {
                N160cs = 33;
            }
            // Example: N160cs 20 gives 1/14 + 20/135 + 50/60025 ≈ 0.0714 + 0.1481 + 0.0008 ≈
            // 0.220.
            double t = (((1 / (34 - N160cs)) + (N160cs / 135)) + (50 / Math.Pow(10 * N160cs + 45, 2)) - 0.0);
            double id = SrcData["Id"];
            double h = 0.7;
            // Id from 40 to 60 moves h from 0.7 to 0.8, and Id from 60 to 80 moves it from 0.8 to
            // 0.9. Any Id outside 40–80 leaves h at 0.7.
            if (id >= 40 && id <= 60)
            {
                h = 0.7 + (((id - 40) / (60 - 40)) * (0.8 - 0.7));
            }
            if (id >= 60 && id <= 80)
            {
                h = 0.8 + (((id - 60) / (80 - 60)) * (0.9 - 0.8));
            }
            // Because h − 1 is negative, SigmaV2 below 100 would give more than 1, and the cap
            // holds it at 1. Example: SigmaV2 200 with h 0.75 gives 2^−0.25 ≈ 0.841.
            double g1 = Math.Pow(SrcData["SigmaV2"] / z, h - 1);
            if (1.0 < g1)
            {
                g1 = 1.0;
            }
            double g11 = t * g1;
            double MSF = SrcData["MSF"];
            // Only class 2 gets a value, scaled by MSF and Kalpha; other classes give 0.
            if (SrcData["soiltypeclass"] == 2)
            {   // работает только для достаточно плотных грунтов пиведены ограничения на N60
                calcchar.val = g11 * MSF * SrcData["Kalpha"];
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcCRRIdriss2004SPT()
        {
            double z = 100.0;
            double N160cs = SrcData["N160cs"];
            if (N160cs > 37)
            {
                N160cs = 37;
            }
            // Example: N160cs 20 gives an exponent of 1.418 + 0.025 − 0.612 + 0.384 − 2.8 ≈
            // −1.584, so t ≈ 0.205.
            double t = Math.Exp(((((N160cs / 14.1) 
                    + Math.Pow((N160cs / 126), 2))
                    - Math.Pow((N160cs / 23.56), 3)) 
                    + Math.Pow((N160cs / 25.4), 4))
                    - 2.8);
            // With N160cs capped at 37, the denominator stays positive: 18.9 − 2.55 × √37 ≈ 3.39.
            double g = 1 /  (18.9 - 2.55 * Math.Sqrt(N160cs));
            // Example: N160cs 20 gives g ≈ 1/7.50 ≈ 0.133, and SigmaV2 200 then gives g1 ≈ 1 −
            // 0.133 × 0.693 ≈ 0.908.
            double g1 = 1 - g * Math.Log(SrcData["SigmaV2"] / z);
            if (1.0 < g1) {
                g1 = 1.0;
            }
            double js = SrcData["MSF"];
            if (SrcData["soiltypeclass"] == 2)
            {   // работает только для достаточно плотных грунтов
                calcchar.val = t * g1 * js * SrcData["Kalpha"];
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcCRRNCEER75SPT()
        {
            // N160cs is capped at 30, and this variant has no SigmaV2 term.
            double z = SrcData["N160cs"];
            if (z > 30)
            {
                z = 30;
            }
            double t = (((1 / (34 - z)) + (z / 135)) + (50 / Math.Pow(10 * z + 45, 2))) - 0.0;
            double js = SrcData["MSF"];
            if (SrcData["soiltypeclass"] == 2)
            {   // работает только для достаточно плотных грунтов
                calcchar.val = t * js * SrcData["Kalpha"];
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcCRRNCEERCPT()
        {
            double z = 100.0;
            double qc1ncs = SrcData["qc1n"];
            // Reads "qc1n" as computed by one of the qc1n methods. Example: qc1n 100 gives an
            // exponent of 0.185 + 2.228 − 1.953 + 0.592 − 3 ≈ −1.948, so t ≈ 0.143.
            double t = Math.Exp(((qc1ncs / 540) 
                        + Math.Pow((qc1ncs / 67.0), 2))
                        - Math.Pow((qc1ncs / 80), 3) 
                        + Math.Pow((qc1ncs / 114.0), 4)
                        - 3.0);
            double g = 1.0 / ((37.3 - (8.27 * (Math.Pow(qc1ncs, 0.264)))));
            double g1 = 1 - g * Math.Log(SrcData["SigmaV2"] / z);
            // The overburden factor is forced to 1 both when it exceeds 1 and whenever SigmaV2 is
            // below 96.
            if ((1.0 < g1) || (SrcData["SigmaV2"] < 96))
            {
                g1 = 1.0;
            }
            double d = t * g1;
            double js = SrcData["MSF"] ;
            if (SrcData["soiltypeclass"] == 2)
            {
                calcchar.val = d * js * SrcData["Kalpha"];
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcCRRAndrus1997SCPTU()
        {
            // Vs1 = Vs (Pa / SigmaV2)^0.25.
            double z1 = SrcData["Vs"] * Math.Pow(Pa / SrcData["SigmaV2"], 0.25);
            double b = SrcData["FC"];
            double z2;
            // The Vs1 limit is 215 up to FC 5, falls by 0.5 per FC unit to 200 at FC 35, and stays
            // at 200 beyond.
            if (b <= 5) z2 = 215;
            else if (b <= 35) z2 = 215 - 0.5 * (b - 5);
            else z2 = 200;
            // Keeping z1 at least 10 below z2 keeps the 1 / (z2 − z1) term finite.
            if (z1 >= z2) z1 = z2 - 10.0;
            double d = 0.022 ;
            double e =2.8;
            // Example: Vs 180, SigmaV2 100 and FC 5 give 0.022 × 3.24 + 2.8 × (1/35 − 1/215) ≈
            // 0.071 + 0.067 ≈ 0.138. For class 2 the result is then scaled by MSF and Kalpha and
            // capped at 1.
            double z = d * Math.Pow((z1 / 100),2) + e *((1 / (z2 - z1)) - (1 / z2));
            if (z < 0) 
                z = 0.0;
            double js = SrcData["MSF"];
            if (SrcData["soiltypeclass"] == 2)
            {
                calcchar.val = z * js * SrcData["Kalpha"];
                if (calcchar.val > 1.0) calcchar.val = 1.0; 
            }
            else
            {
                calcchar.val = 0;
            }
        }
        /// <summary>
        /// Returns a correction factor from its arguments alone, without reading SrcData.
        /// </summary>
        public double GetKc(double qt, double fs, double SigmaV, double SigmaV2)
        {
            // определение типа грунта
            double I_c = 0;
            double Rs = 0;
            double n = 1;
            double Delta = 1;
            double Pa0 = 100;
            // n starts at 1 and is recomputed from I_c until it changes by 0.01 or less; it is
            // capped at 1 with no lower bound and no iteration limit. A NaN Delta also ends the
            // loop, because NaN > 0.01 is false.
            while (Delta > 0.01)
            {
                double z = Math.Pow(Pa0 / SigmaV2, n);
                double gs = ((qt - SigmaV) / Pa0) * z;
                Rs = (fs / (qt - SigmaV)) * 100.0;
                I_c = Math.Sqrt(Math.Pow((3.47 - Math.Log10(gs)), 2) + Math.Pow((Math.Log10(Rs) + 1.22), 2));
                double z2 = 0.381 * I_c + 0.05 * (SigmaV2 / Pa0) - 0.15;
                if (z2 > 1.0)
                    z2 = 1;
                Delta = Math.Abs(n - z2);
                n = z2;
            }
            double KC = 0d;
            // Below 1.64, or below 2.36 with Rs under 0.5, the factor is 1. Up to 2.6 the
            // polynomial applies, so I_c 2 gives about 1.29. Below 2.7 the power law applies, and
            // beyond that the factor is 1 again.
            if (I_c < 1.64 || (I_c < 2.36 && Rs < 0.5)) {
                KC = 1.0;
            } else {
                if (I_c <= 2.6)
                {
                    KC = (5.58 * Math.Pow(I_c, 3)) - ((0.403 * Math.Pow(I_c, 4))) - ((21.63 * Math.Pow(I_c, 2))) + (33.75 * I_c) - 17.88;
                }
                else
                {
                    if (I_c < 2.7)
                    {
                        KC = 0.0000006 * Math.Pow(I_c, 16.76);
                    }
                    else
                    { 
                        KC = 1.0; 
                    }
                }
            }
            return KC;
        }
        public void Calcqc1nCPT()
        {
            double qc = SrcData["qc"] * 1000;
            double qc1n = qc;
            double m = 2.0;
            double Pa = 100.0;
            int i;
            // The loop stops as soon as m is 1.7 or less, or after ten passes. Example: SigmaV2
            // 100 makes the base 1, so the first pass gives m = 1 and qc 5 yields kq = 5000 / 100
            // = 50.
            for (i = 0; !(m <= 1.70) && (i < 10); i++)
            {
                m = Math.Pow(Pa / SrcData["SigmaV2"], 1.338 - 0.249 * Math.Pow((qc1n / Pa), 0.264));
                qc1n = qc * m;
            }
            // If ten passes still leave m above 1.7, it is fixed at 1.7.
            if (m > 1.7) {
                m = 1.7;
                qc1n = qc * m;
            }
            double kq = qc1n / Pa;
            // The normalised value is capped at 211.
            if (kq > 211.0) kq = 211.0;
            calcchar.val = kq;
        }
        public void CalcCRRYoud2001CPT()
        {
            double sigmav = SrcData["SigmaV"];
            double sigmav2 = SrcData["SigmaV2"];
            double qt = SrcData["qt"]; 
            double fs = SrcData["fs"];
            double kc = 0.0;
            double n = 1.0;
            double Delta = 1.0;
            double Pa = 100.0;
            double Qs = 0.0;
            double Rs = 0.0;
            double I_c = 0.0;
            // Same fixed-point iteration for n as GetKc.
            while (Delta > 0.01)
            {
                double g = Math.Pow(Pa / sigmav2, n);
                Qs = ((qt - sigmav) / Pa) * g;
                Rs = (fs / (qt - sigmav)) * 100.0;
                I_c = Math.Sqrt(Math.Pow((3.47 - Math.Log10(Qs)), 2) + Math.Pow((Math.Log10(Rs) + 1.22), 2));
                double z = 0.381 * I_c + 0.05 * (sigmav2 / Pa) - 0.15;
                if (z > 1.0) z = 1.0;
                Delta = Math.Abs(n - z);
                n = z;
            }
            if (I_c < 1.64 || (I_c < 2.36 && Rs < 0.5))
            {
                kc = 1.0;
            }
            else
            {
                if (I_c <= 2.6)
                {
                    kc = (5.58 * Math.Pow(I_c, 3)) - ((0.403 * Math.Pow(I_c, 4))) - ((21.63 * Math.Pow(I_c, 2))) + (33.75 * I_c) - 17.88;
                }
                else
                {
                    if (I_c < 2.7)
                    {
                        kc = 0.0000006 * Math.Pow(I_c, 16.76);
                    }
                    else
                    {
                        // Unlike GetKc, I_c of 2.7 and above gives kc 0 here, which sends the
                        // calculation to the second formula below.
                        kc = 0.0;
                    }
                }
            }
            double z2;
            if (kc > 0)
            {
                // The product kc × Qs is clamped to 50–160. Example: kc 1.29 and Qs 60 give about
                // 77.5, so z2 = 93 × 0.0775³ + 0.08 ≈ 0.123.
                double kqc1nc = kc * Qs;
                if (kqc1nc < 50) kqc1nc = 50.0;
                if (kqc1nc > 160) kqc1nc = 160.0;
                z2 = 93 * Math.Pow(((kqc1nc) / 1000.0), 3) + 0.08;
            }
            else
            {
                // Kalpha enters only on this path.
                z2 = 0.053 * Qs * SrcData["Kalpha"];
            }
            if (z2 < 0) z2 = 0.0;
            double MSF = SrcData["MSF"];
            if (SrcData["soiltypeclass"] == 2)
            {
                // For class 2 the value is scaled by MSF and capped at 1; other classes give 0.
                calcchar.val = z2 * MSF;
                if (calcchar.val > 1.0) calcchar.val = 1.0;
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void CalcN60csSPT()
        {
            double a, b;
            double FC = SrcData["FC"];
            // FC is fines content in percent. The three bands meet at 5 and 35. Example: FC = 20
            // gives a = exp(1.76 − 0.475) ≈ 3.62 and b = 0.99 + 0.0894 ≈ 1.08.
            if (FC <= 5.0)
            {
                a = 0.0;
                b = 1.0;
            }
            else
            {
                if (FC < 35.0)
                {
                    a = Math.Exp(1.76 - (190 / Math.Pow(FC, 2)));
                    b = 0.99 + Math.Pow(FC, 1.5) / 1000;
                }
                else
                {
                    a = 5.0;
                    b = 1.2;
                }
            }
            // Example: FC 20 and N60 10 give about 3.62 + 1.08 × 10 ≈ 14.4.
            calcchar.val= a + b * SrcData["N60"];
        }
        public void CalcN60csIdriss2004SPT()
        {
            double delta;
            double FC = SrcData["FC"];
            if (FC <= 5.0)
            {
                delta = 0.0;
            }
            else
            {
                if (FC < 35.0)
                {
                    // Example: FC 20 gives exp(1.63 + 0.485 − 0.616) ≈ 4.48, so this is added to
                    // N60. The three FC ranges give 0, this curve, or 7.
                    delta = Math.Exp(1.63 + 9.7 / FC - Math.Pow((15.7 / FC), 2));
                }
                else
                    delta = 7.0;
            }
            calcchar.val = SrcData["N60"] + delta;
        }
        public void Calcqc1nMoss2006CPT()
        {
            double qc = SrcData["qc"] * 1000;
            double qc1n = qc;
            double Pa = 100.0;
            int i;
            // Unlike Calcqc1nCPT, the loop always runs ten passes, with no early exit and no cap
            // on m.
            for (i = 0; i < 10; i++)
            {
                double n = 0.78 * Math.Pow(qc1n, -0.33) * Math.Pow((SrcData["Rf"] * Math.Pow(Math.Log10(10 + qc), -1.21)), (0.32 * Math.Pow(qc, -0.35) - 0.49));
                double m = Math.Pow(SrcData["SigmaV2"] / Pa, -n);
                // Each pass recomputes n from the previous qc1n, so the result depends on this
                // fixed pass count.
                qc1n = qc * m;
            }
            double kq = qc1n / Pa;
            if (kq > 211.0) kq = 211.0;
            calcchar.val= kq;
        }
        public void CalcFS()
        {
            // A CSR of exactly 0 gives 0 instead of infinity.
            if (SrcData["CSR"] != 0)
            {
                calcchar.val = SrcData["CRR"] / (SrcData["CSR"]);
            }
            else
            {
                calcchar.val = 0;
            }
        }
        public void Calcqc1nBI2014CPT()
        {
            calcchar.val = 0;
        }
        public void CalcMSF()
        {
            // Example: M 7.5 gives 6.9 × e^−1.875 − 0.058 ≈ 1.00.
            double z = (6.9 * Math.Exp(-SrcData["M"] / 4.0)) - 0.058;
            calcchar.val = z;
        }
        public void CalcRDRobertson1998()
        {
            double z = 0.0;
            double depth = SrcData["depth"];
            // Four depth bands that meet nearly continuously: about 0.930 on both sides of 9.15
            // and 0.560 at 23. At 30 the value steps from about 0.504 to the fixed 0.5.
            if (depth < 9.15)
            {
                z = 1.0 - 0.00765 * depth;
            }
            else
            {
                if (depth < 23.0)
                {
                    z = 1.174 - 0.0267 * depth;
                }
                else
                {
                    if (depth < 30.0)
                    {
                        z = 0.744 - 0.008 * depth;
                    }
                    else
                        z = 0.5;
                }
            }
            calcchar.val = z;
        }
        public void CalcRDIdriss1999()
        {
            double depth = SrcData["depth"];
            // Math.Sin takes radians. At depth 0 and M 7.5, alpha ≈ 0.016 and beta ≈ −0.0013,
            // giving rd ≈ 1.01.
            double alpha = -1.012 - 1.126 * Math.Sin(depth / 11.73 + 5.133);
            double beta = 0.106 + 0.118 * Math.Sin(depth / 11.28 + 5.142);
            double z = Math.Exp(alpha + beta * SrcData["M"]);
            calcchar.val = z;
        }
        public void CalcEfSP25()
        {
            // Example: qc 4 gives 7.39 × 4^0.49 ≈ 14.5.
            double z = 7.39 * Math.Pow(SrcData["qc"], 0.49);
            calcchar.val = z;
        }
        public void CalcCeqSP25()
        {
            // Example: qc 4 gives 3.1 × 4^1.49 ≈ 24.6.
            double z = 3.1 * Math.Pow(SrcData["qc"], 1.49);
            calcchar.val = z;
        }
}
}
