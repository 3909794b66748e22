/*
 * Holds one pile's geometry and works out its bearing capacity against depth from the sounding
 * layers of a test place. Layers, test places and their calculation methods come from App.prj, and
 * the lookup tables from App. Each method fills four parallel lists: depths, base resistance
 * (Rlist), shaft resistance (Flist) and total capacity (capacitys). CorrelationMethod, SP24Method,
 * SP24Lab, APIMethod, FugroMethod and UWAMethod append a zero row at depth 0 and then one row per
 * computation depth, without clearing, so a second call adds a second series after the first.
 * LCPCMethod and ENMethod replace the lists with their routines' output, and SchmertmannMethod and
 * EuropeanMethod pass the whole object on. section picks the rectangular (0) or round formulas
 * where a method honours it, and R, f and capacity are working fields each stepping method
 * overwrites.
 */
using dorvatra.computing;
using System;
using System.Collections.Generic;
using System.Linq;
using static dorvatra.computing.API;

namespace dorvatra.models
{
    /// <summary>
    /// A pile with either a rectangular (width × height) or a round (diametr) section, plus the
    /// per-depth results of whichever capacity method was last run on it.
    /// </summary>
    public class Pile
    {
        //из pilebase
        public double width { get; set; }
        /// <summary>
        /// Pile length in metres of depth: the methods compare their computation depth with it to
        /// decide which capacity goes into capaform.
        /// </summary>
        public double lengthpile { get; set; }
        public double height { get; set; }

        //Диаметр для круглых свай
        public double diametr { get; set; }

        //Диаметры для бурокатной сваи
        public double lopdiametr { get; set; }
        public double innerdiametr { get; set; }

        //несущая способность
        public double capacity { get; set; }
        /// <summary>
        /// Capacity at the pile length. CorrelationMethod and SP24Lab copy it only when a step
        /// lands exactly on lengthpile, SP24Method interpolates it, and the other methods here
        /// leave it untouched.
        /// </summary>
        public double capaform { get; set; }

        //Параметры для расчёта
        public double CapCf_1, CapCf_2;

        //Ro
        public double R { get; set; }

        //ФI
        public double f { get; set; }

        //тип сваи
        public int PileTypeIndex;
        /// <summary>
        /// Pile type code that selects the branches in CorrelationMethod, SP24Method and SP24Lab.
        /// LCPCMethod maps PileTypeIndex instead.
        /// </summary>
        public int piletype;

        //секция
        public int section;

        //Списки расчётов
        public List<double> Flist { get; set; }
        /// <summary>
        /// Row k of depths, Rlist, Flist and capacitys describes the same computation depth, so the
        /// appending methods always add to all four together.
        /// </summary>
        public List<double> capacitys { get; set; }
        public List<double> Rlist { get; set; }
        public List<double> depths { get; set; }

        //Прямоугольная свая
        public Pile(double W, double L, double H, int pt, int st)
        {
            // Only the rectangular sizes are set, so diametr and lopdiametr stay 0. Any
            // round-section formula, and APIMethod, FugroMethod and UWAMethod, which always use
            // diametr, then see a zero section.
            width = W; lengthpile = L; height = H; f = 0; R = 0;
            piletype = pt; section = st;
            // The lists start empty; each computing method adds its own zero row or replaces the
            // lists.
            Flist = new List<double> {};
            Rlist = new List<double> {};
            capacitys = new List<double> {};
            depths = new List<double> {};
        }

        //Круглая свая
        public Pile(double D, double L, int pt, int st, double DL,double ID)
        {
            // width and height stay 0, so a rectangular formula on this pile gives zero.
            // lopdiametr is read by SP24Lab for the base area of piletype 9 and for the round
            // section of piletype 2.
            lengthpile = L; diametr =D;
            lopdiametr = DL;
            innerdiametr = ID;
            f = 0; R = 0;
            piletype = pt; section = st;
            Flist = new List<double> {};
            Rlist = new List<double> {};
            capacitys = new List<double> {};
            depths = new List<double> {};

        }

       

        /// <summary>
        /// Steps the computation depth down from 3 m and, at each step, sums shaft friction over
        /// all layers down to that depth and takes the base resistance from the layer whose bottom
        /// equals it. One row is appended per step that finds such a layer.
        /// </summary>
        public void CorrelationMethod(int TPId)
        {
            Test test = App.prj.GetTestByTestplace(TPId);
            TestPlace tp = App.prj.GetTestPlace(TPId);

            // kf and V are declared outside the loops, so for a soil type not listed below they
            // keep the values from the previous layer (0 before any is set).
            double kf = 0.0;
            double V = 0.0;

            // Zero row at depth 0, so an interpolation between rows has a starting point.
            capacitys.Add(0);
            Rlist.Add(0);
            Flist.Add(0);
            depths.Add(0);

            CalcMethods tempCM;
            double addDepth = 3;
            // The outer index is used only to pick the step size. A step is taken once the layer's
            // bottom reaches addDepth, so upper layers that end above 3 m are skipped.
            for (int i = 0; i < test.layers.Count; i++)
            {
                f = 0; R = 0;
                if (addDepth <= test.layers[i].depth)
                {
                    // Restarts from the top layer each step, so f is the full sum of thickness ×
                    // unit friction down to addDepth.
                    for (int j = 0; j < test.layers.Count; j++)
                    {
                        Dictionary<string, double> vals = test.layers[j].PrepareData();
                        // Soil type 3 takes both its unit friction and its base resistance from
                        // the test place's calc method 30 for that soil class.
                        if (test.layers[j].soiltype == 3)   //Для глин
                        {
                            tempCM = tp.GetTPCM(test.layers[j].soiltypeclass, 30);
                            // f is added before the depth check, so the layer whose bottom equals
                            // addDepth also contributes its own thickness.
                            f += test.layers[j].thickness * (test.layers[j].ProcessByMethod(tempCM) * 0.5);
                            // Layers above the current depth only add friction; the base is taken
                            // at the layer that ends exactly at addDepth.
                            if (addDepth != test.layers[j].depth)
                                continue;
                            R = test.layers[j].ProcessByMethod(tempCM) * 6;
                            if (section == 0)
                            {
                                // Base = area × R, shaft = f × perimeter 2(width + height).
                                // Example: 0.3 × 0.3 section, R = 1000, f = 50 gives 90 + 60 =
                                // 150.
                                capacity = Math.Round((width * height) * R + (f * 2 * (width + height)), 0);
                                Rlist.Add(Math.Round(width * height * R, 0));
                                Flist.Add(Math.Round((f * 2 * (width + height))));
                            }
                            else
                            {
                                // Round section: base over πD²/4, shaft over πD.
                                capacity = Math.Round((Math.PI * Math.Pow(diametr / 2, 2)) * R + (f * Math.PI * diametr), 0);
                                Rlist.Add(Math.Round(Math.PI * Math.Pow(diametr / 2, 2) * R));
                                Flist.Add(Math.Round(f * Math.PI * diametr));
                            }
                            capacitys.Add(capacity);
                            depths.Add(addDepth);
                            // Stops the sum at the current depth so deeper layers add no friction.
                            break;
                        }
                        else
                        {
                            // piletype 2 gets larger friction and base factors for soil types 4 to
                            // 7 than any other type. Both factors scale the layer's SigmaV2 value.
                            if (piletype == 2)
                            {
                                if (test.layers[j].soiltype == 4) { kf = 0.3; V = 20; }
                                else if (test.layers[j].soiltype == 6) { kf = 0.6; V = 50; }
                                else if (test.layers[j].soiltype == 7) { kf = 0.8; V = 100; }
                                else if (test.layers[j].soiltype == 5) { kf = 0.3; V = 30; }

                            }
                            else
                            {
                                if (test.layers[j].soiltype == 4) { kf = 0.2; V = 10; }
                                else if (test.layers[j].soiltype == 6) { kf = 0.3; V = 30; }
                                else if (test.layers[j].soiltype == 5) { kf = 0.2; V = 20; }
                                else if (test.layers[j].soiltype == 7) { kf = 0.4; V = 50; }
                            }
                            f += test.layers[j].thickness * vals["SigmaV2"] * kf;
                            // Exact equality with the layer bottom. If no layer ends exactly at
                            // addDepth, no row is added for this step.
                            if (addDepth == test.layers[j].depth)
                            {
                                R = vals["SigmaV2"] * V;
                                if (section == 0)
                                {
                                    capacity = Math.Round((width * height) * R + (f * 2 * (width + height)), 0);
                                    Rlist.Add(Math.Round(width * height * R));
                                    Flist.Add(Math.Round((f * 2 * (width + height))));
                                }
                                else
                                {
                                    capacity = Math.Round((Math.PI * Math.Pow(diametr / 2, 2)) * R + (f * Math.PI * diametr), 0);
                                    Rlist.Add(Math.Round(Math.PI * Math.Pow(diametr / 2, 2) * R));
                                    Flist.Add(Math.Round(f * Math.PI * diametr));
                                }

                                depths.Add(addDepth);
                                capacitys.Add(capacity);
                                break;
                            }
                        }
                    }
                    // Exact comparison: capaform changes only when a step lands on lengthpile
                    // itself.
                    if (addDepth == lengthpile)
                    {
                        capaform = capacity;
                    }
                    // Rounding to 2 decimals keeps repeated additions from drifting, so the exact
                    // comparisons with layer depths and lengthpile can still match. The step is
                    // the outer layer's thickness, which keeps addDepth on layer bottoms when
                    // layers share one thickness.
                    addDepth = Math.Round(addDepth + test.layers[i].thickness, 2);
                    
                }
            }
        }

        /// <summary>
        /// Builds the LCPC input from the sounding and the pile section, runs
        /// computing.LCPC.Compute and takes its four series as the result lists.
        /// </summary>
        public void LCPCMethod(int TPId)
        {
            var input = new computing.LCPC.Input();
            var test = App.prj.GetTestPlace(TPId).GetTest();

            var layersInfo = new List<computing.LCPC.Input.LayerInfo>(test.layers.Count);
            var sl = 0.0; // последняя граница слоя

            // Layers are sorted by depth here, so the input does not depend on the stored order.
            foreach (var l in test.layers.OrderBy(x => x.depth))
            {
                double depth = l.depth, delta = depth - sl;
                sl = depth;
                // qc is multiplied by 1000 to fill the kPa field, and the soil type index comes
                // from the LCPC mapping of the layer.
                var li = new computing.LCPC.Input.LayerInfo
                {
                    Depth_m = depth,
                    ConeResistance_kPa = 1000 * l.GetParamVal("qc"),
                    SoilTypeIndex = (int)computing.LCPC.SoilTypeIndexOf(l),
                };

                layersInfo.Add(li);
            }

            input.LayersInfo = layersInfo;

            // The base and shaft tables may class the same PileTypeIndex differently, so it is
            // mapped once for each.
            input.BasePileTypeIndex = computing.LCPC.MapPileTypeIndex_Base(PileTypeIndex);
            input.ShaftPileTypeIndex = computing.LCPC.MapPileTypeIndex_Shaft(PileTypeIndex);

            // Capacity factor passed on as numerator and denominator, as the API, Fugro and UWA
            // methods use CapCf_1 / CapCf_2.
            input.CfNumerator = CapCf_1;
            input.CfDenominator = CapCf_2;

            if (section == 0)
            {
                input.SectionArea = height * width;
                input.SectionPerimeter = height + height + width + width;
                // A rectangular section is given the smaller side as its shaft diameter.
                input.ShaftDiameter_m = Math.Min(width, height);
            }
            else
            {
                input.SectionArea = diametr * diametr * Math.PI / 4.0;
                input.SectionPerimeter = diametr * Math.PI;
                input.ShaftDiameter_m = diametr;
            }




            // The lists are replaced rather than appended to, so whatever rows they held before
            // are dropped, including any zero row.
            var o = computing.LCPC.Compute(ref input);
            depths = o.Depths;
            Rlist = o.Bases;
            Flist = o.Shafts;
            capacitys = o.Totals;
           
        }

        /// <summary>
        /// Delegates to computing.Schmertmann, which fills this pile. When the method does not
        /// apply, the exception is kept in Exception instead of thrown.
        /// </summary>
        public void SchmertmannMethod(int TPId)
        {
            try
            {
                computing.Schmertmann.Compute(TPId, this);
            }
            catch (computing.MethodInapplicableException ex)
            {
                // Exception is only assigned on failure here and in APIMethod, so a later
                // successful run still leaves an earlier exception in place.
                this.Exception = ex;
            }
        }



        public void EuropeanMethod(int TPId)
        {
            // Any exception from this routine reaches the caller, unlike SchmertmannMethod.
            computing.DeRuiterAndBeringen.Compute(TPId, this);
        }

        /// <summary>
        /// Метод расчета согласно СП 24.13330.2021
        /// </summary>
        /// <param name="TPId">ID испытания</param>
        public void SP24Method(int TPId)
        {
            // Becomes true after capaform is set, so only the first step reaching the pile length
            // is used.
            bool calcStatus = false;

            Test test = App.prj.GetTestByTestplace(TPId);
            TestPlace tp = App.prj.GetTestPlace(TPId);

            double diametr;

            if (section == 0)
            {
                // A rectangular section uses the mean of its sides as an equivalent diameter for
                // the base averaging windows below. This local shadows the field for the rest of
                // the method.
                diametr = (width + height) / 2;
            }
            else
            {
                diametr = this.diametr;
            }
            f = 0f;
           
            // B1, n and isCohesive are reset at each depth step, so the base average and soil
            // type are found anew for every computation depth.
            double B1 = 0;
            bool isCohesive = true;

            double n = 0, k = 0;
            App.db.OpenSQLP("select Group_A, Category, Group_K from Piletypes where ID = @p1", new object[] { piletype });

            /// Значение глубины вычисления
            double addDepth = 6;

            // Zero row at depth 0: the interpolation below may read it as the previous row when
            // the pile length is within the first step.
            capacitys.Add(0);
            Rlist.Add(0);
            Flist.Add(0);
            depths.Add(0);

            // Unlike CorrelationMethod, every outer index yields a step starting at 6 m, so rows
            // are also produced for depths below the last layer.
            for (int i = 0; i < test.layers.Count; i++)
            {
                f = 0; R = 0; B1 = 0; n = 0; isCohesive = true;
                for (int j = 0; j < test.layers.Count; j++)
                {
                    Dictionary<string, double> vals = test.layers[j].PrepareData();
                    if (piletype == 2)
                    {
                        // Shaft friction sums fs × factor × thickness over every layer whose
                        // bottom is at or above addDepth. The factor comes from table 7.16 by fs,
                        // sand or not.
                        if (addDepth >= test.layers[j].depth)
                        {
                            // Soil types 5 to 9 are treated as sand, all others by the cohesive
                            // column.
                            if (test.layers[j].soiltype==6|| test.layers[j].soiltype == 5 || test.layers[j].soiltype == 7 || test.layers[j].soiltype == 8 || test.layers[j].soiltype == 9)//песок
                            {
                                f += vals["fs"] * App.TablePileSP24T716.GetBiS(vals["fs"]) * test.layers[j].thickness;
                            }
                            else
                            {
                                f += vals["fs"] * App.TablePileSP24T716.GetBiC(vals["fs"]) * test.layers[j].thickness;
                            }
                        }
                        // qc is averaged over layer bottoms from one diameter above to four
                        // diameters below the computation depth. Example: d = 0.4 at 6 m covers
                        // 5.6 to 7.6 m.
                        if ((addDepth - diametr) <= test.layers[j].depth && (addDepth + 4 * diametr) >= test.layers[j].depth)
                        {
                            B1 += vals["qc"];
                            n++;
                        }
                    }
                    if (piletype == 9)
                    {
                        if (addDepth >= test.layers[j].depth)
                        {
                            if (test.layers[j].soiltype == 6 || test.layers[j].soiltype == 5 || test.layers[j].soiltype == 7 || test.layers[j].soiltype == 8 || test.layers[j].soiltype == 9)//песок
                            {
                                f += vals["fs"] * App.TablePileSP24T716.GetBiS(vals["fs"]) * test.layers[j].thickness;
                            }
                            else
                            {
                                f += vals["fs"] * App.TablePileSP24T716.GetBiC(vals["fs"]) * test.layers[j].thickness;
                            }
                        }
                        if ((addDepth - diametr) <= test.layers[j].depth && (addDepth + 4 * diametr) >= test.layers[j].depth)
                        {
                            B1 += vals["qc"];
                            n++;
                        }

                    }
                    else if (piletype == 1)
                    {
                        // For piletype 1 the unit friction comes straight from table 7.17, looked
                        // up by qc × 1000.
                        if (addDepth >= test.layers[j].depth)
                        {
                            if (test.layers[j].soiltype == 6 || test.layers[j].soiltype == 5 || test.layers[j].soiltype == 7 || test.layers[j].soiltype == 8 || test.layers[j].soiltype == 9)//песок
                            {
                                f += App.TablePileSP24T717.GetFS(vals["qc"] * 1000) * test.layers[j].thickness;
                            }
                            else
                            {
                                f += App.TablePileSP24T717.GetFC(vals["qc"] * 1000) * test.layers[j].thickness;
                            }
                        }
                        // piletype 1 uses a shorter window: one diameter above to two below.
                        if ((addDepth - diametr) <= test.layers[j].depth && (addDepth + 2 * diametr) >= test.layers[j].depth)
                        {
                            B1 += vals["qc"];
                            n++;
                        }
                        // k takes the soil type of the first layer at or below addDepth. The flag
                        // is then cleared so deeper layers do not overwrite it.
                        if (addDepth <= test.layers[j].depth)
                        {
                            if (isCohesive)
                            {
                                k = test.layers[j].soiltype;
                                isCohesive = false;
                            }
                        }
                    }
                }

                // If no layer bottom fell inside the window, the window lies within one layer, and
                // that layer's qc is taken; past the sounding B1 stays NaN, and so do R and the
                // capacity.
                if (n == 0)
                {
                    Layer below = test.layers.FirstOrDefault(l => l.depth > addDepth);
                    if (below != null) { B1 = below.PrepareData()["qc"]; n = 1; }
                }
                if (piletype == 1)
                {
                    // Mean qc over the window. k decides whether the sand or the cohesive base
                    // table applies.
                    B1 = B1 / n;
                    if (k == 6 || k == 5 || k == 7 || k == 8 || k == 9)
                    {
                        R = App.TablePileSP24T717.GetRS(B1 * 1000);
                    }
                    else
                    {
                        R = App.TablePileSP24T717.GetRC(B1 * 1000);
                    }

                    if (section == 0)
                    {
                        this.capacity = Math.Round(width * height * R + f * 2 * (width + height), 0);
                        Rlist.Add(Math.Round(width * height * R));
                        Flist.Add(Math.Round((f * 2 * (width + height))));
                    }
                    else
                    {
                        this.capacity = Math.Round(Math.PI * Math.Pow(diametr / 2, 2) * R + f * Math.PI * diametr, 0);
                        Rlist.Add(Math.Round(Math.PI * Math.Pow(diametr / 2, 2) * R));
                        Flist.Add(Math.Round(f * Math.PI * diametr));
                    }
                }

                else if (piletype == 2)
                {
                    B1 = B1 / n;
                    // Base resistance is qc (× 1000) times a factor looked up from table 7.16 for
                    // the same qc. piletype 9 does the same with GetB1DR.
                    R = B1 * 1000 * App.TablePileSP24T716.GetB1SC(B1 * (double)1000);
                    if (section == 0)
                    {
                        this.capacity = Math.Round(width * height * R + f * 2 * (width + height), 0);
                        Rlist.Add(Math.Round(width * height * R));
                        Flist.Add(Math.Round((f * 2 * (width + height))));
                    }
                    else
                    {
                        this.capacity = Math.Round(Math.PI * Math.Pow(diametr / 2, 2) * R + f * Math.PI * diametr, 0);
                        Rlist.Add(Math.Round(Math.PI * Math.Pow(diametr / 2, 2) * R));
                        Flist.Add(Math.Round(f * Math.PI * diametr));
                    }

                }

                else if (piletype == 9)
                {
                    B1 = B1 / n;
                    R = B1 * 1000 * App.TablePileSP24T716.GetB1DR(B1 * (double)1000);
                    if (section == 0)
                    {
                        this.capacity = Math.Round(width * height * R + f * 2 * (width + height), 0);
                        Rlist.Add(Math.Round(width * height * R));
                        Flist.Add(Math.Round((f * 2 * (width + height))));
                    }
                    else
                    {
                        this.capacity = Math.Round(Math.PI * Math.Pow(diametr / 2, 2) * R + f * Math.PI * diametr, 0);
                        Rlist.Add(Math.Round(Math.PI * Math.Pow(diametr / 2, 2) * R));
                        Flist.Add(Math.Round(f * Math.PI * diametr));
                    }
                }

                // Linear interpolation between the previous row and this step. Example: previous
                // row 7.8 m / 900, this step 8.2 m / 1100, length 8.0 gives factor 0.5 and
                // capaform 1000. With a length under 6 m the zero row is the previous one.
                if (addDepth >= lengthpile && calcStatus == false)
                {
                    // Reads depths and capacitys before this step's Add below, so Last() is still
                    // the previous row.
                    double BeforeCalcDepth = depths.Last();
                    double AdditionalFactor = (lengthpile - BeforeCalcDepth) / (addDepth - BeforeCalcDepth);
                    double BeforeCalcUltimateCapacity = capacitys.Last();
                    capaform = BeforeCalcUltimateCapacity + (this.capacity - BeforeCalcUltimateCapacity) * AdditionalFactor;
                    calcStatus = true;
                }

                capacitys.Add(this.capacity);
                depths.Add(addDepth);

                // Rounded to 2 decimals so the depths compared with layer bottoms do not drift.
                addDepth = Math.Round(addDepth + test.layers[i].thickness, 2);
            }
        }

        // Метод расчета согласно СП 24.13330 по лабораторным данным
        public void SP24Lab(int TPId)
        {
            // Laboratory-data variant of the SP 24 method. From 6 m it steps by layer thickness
            // and, for each depth, builds base and shaft resistance from lab parameters and
            // tables.
            Test test = App.prj.GetTestByTestplace(TPId);
            TestPlace tp = App.prj.GetTestPlace(TPId);

            double baseResist, sideResist;
            double fi = 0;
            double gammaC = 0;
            double gammaCf = 0;
            double IL = 0;
            double fSum = 0;
            double gamma = 0;
            double cohesion = 0;
            double frictionAngle = 0;
            CalcMethods tempCM;
            // Only steps that land on a layer bottom (addDepth == depth) find a base layer. The
            // friction angle, gamma and the factors then keep their last values otherwise.
            double addDepth = 6;

            capacitys.Add(0);
            Rlist.Add(0);
            Flist.Add(0);
            depths.Add(0);

            for (int i = 0; i < test.layers.Count; i++)
            {
                fSum = 0; R = 0;
                // A step is taken once the outer layer's bottom reaches addDepth.
                if (addDepth <= test.layers[i].depth)
                {
                    // piletype 9 runs through all layers without stopping, so cohesion and IL used
                    // after the loop come from the last layer in the list.
                    if (piletype == 9)
                    {
                        for (int j = 0; j < test.layers.Count; j++)
                        {
                            Dictionary<string, double> vals = test.layers[j].PrepareData();
                            // Soil types 5, 6 and 7 get fixed cohesion and IL. Other soils use
                            // calc method 20 for cohesion and labIL when present, else calc method
                            // 26.
                            if (test.layers[j].soiltype == 5) { cohesion = 3; IL = 0.4; }
                            else if (test.layers[j].soiltype == 6) { cohesion = 3; IL = 0.3; }
                            else if (test.layers[j].soiltype == 7) { cohesion = 2; IL = 0.2; }
                            else
                            {
                                tempCM = tp.GetTPCM(test.layers[j].soiltypeclass, 20);
                                cohesion = test.layers[j].ProcessByMethod(tempCM);
                                if (vals.ContainsKey("labIL"))
                                {
                                    IL = vals["labIL"];
                                }
                                else
                                {
                                    tempCM = tp.GetTPCM(test.layers[j].soiltypeclass, 26);
                                    IL = test.layers[j].ProcessByMethod(tempCM);
                                }
                            }
                            // The layer ending exactly at addDepth provides the friction angle
                            // (calc method 17), unit weight and gammaC.
                            if (addDepth == test.layers[j].depth)
                            {
                                tempCM = tp.GetTPCM(test.layers[j].soiltypeclass, 17);
                                frictionAngle = test.layers[j].ProcessByMethod(tempCM);
                                gamma = vals["Gamma"];
                                if (test.layers[j].soiltype == 6 || test.layers[j].soiltype == 5)
                                {
                                    if (test.groundwaters.Count == 0)
                                        gammaC = 0.7;
                                    // Each groundwater interval overwrites gammaC, so the last
                                    // interval in the list decides between 0.6 (inside) and 0.8
                                    // (outside).
                                    for (int w = 0; w < test.groundwaters.Count; w++)
                                    {
                                        if (test.layers[j].depth > test.groundwaters[w].initdepth && test.layers[j].depth < test.groundwaters[w].finaldepth)
                                            gammaC = 0.6;
                                        else
                                            gammaC = 0.8;
                                    }
                                }
                                if (test.layers[j].soiltype == 3 || test.layers[j].soiltype == 4)
                                {
                                    // IL above 1 leaves gammaC at whatever it held before.
                                    if (IL <= 0.75)
                                        gammaC = 0.8;
                                    else if (IL > 0.75 && IL <= 1)
                                        gammaC = 0.7;
                                }
                            }
                        }
                        // Base resistance (A1·c + A2·γ·depth) is taken over the lopdiametr circle,
                        // with both factors read from table 7.10 by friction angle.
                        baseResist = (App.TablePileSP24710Lab.GetA1(frictionAngle) * cohesion + App.TablePileSP24710Lab.GetA2(frictionAngle) * gamma * addDepth) * Math.PI * Math.Pow(lopdiametr / 2, 2);
                        // Shaft friction acts over πD times the depth less lopdiametr, with unit
                        // friction from table 7.3 at the computation depth and the last layer's
                        // IL.
                        sideResist = Math.PI * diametr * App.TablePileSP2473Lab.GetFi(addDepth, IL) * (addDepth - lopdiametr);
                        capacity = gammaC * (baseResist + sideResist);
                        capacitys.Add(capacity);
                        // Rlist and Flist store each part already multiplied by gammaC, matching
                        // capacity.
                        Rlist.Add(Math.Round(gammaC * baseResist));
                        Flist.Add(Math.Round(gammaC * sideResist));
                        depths.Add(addDepth);
                    }
                    // piletype 1 sums layer thickness × unit friction down to the layer ending at
                    // addDepth and then stops.
                    if (piletype == 1)
                    {
                        for (int j = 0; j < test.layers.Count; j++)
                        {
                            Dictionary<string, double> vals = test.layers[j].PrepareData();
                            // gammaCf is recomputed per layer, so the value that counts is the one
                            // for the base layer where the loop breaks.
                            if (test.layers[j].soiltype == 3)
                                gammaCf = 0.6;
                            else
                                gammaCf = 0.7;

                            // Unit friction from table 7.3 by the layer's own depth. Types 5 to 7
                            // use fixed indices, and other soils use IL, which this branch never
                            // sets, so it stays 0.
                            if (test.layers[j].soiltype == 5)
                                fi = App.TablePileSP2473Lab.GetFi(test.layers[j].depth, 0.4);
                            else if (test.layers[j].soiltype == 6)
                                fi = App.TablePileSP2473Lab.GetFi(test.layers[j].depth, 0.2);
                            else if (test.layers[j].soiltype == 7)
                                fi = App.TablePileSP2473Lab.GetFi(test.layers[j].depth, 0.3);
                            else
                                fi = App.TablePileSP2473Lab.GetFi(test.layers[j].depth, IL);

                            if (addDepth == test.layers[j].depth)
                            {
                                gamma = vals["Gamma"];
                                tempCM = tp.GetTPCM(test.layers[j].soiltypeclass, 17);
                                frictionAngle = test.layers[j].ProcessByMethod(tempCM);
                                if (test.layers[j].soiltype == 3 || test.layers[j].soiltype == 4)
                                {
                                    gammaC = 0.8;
                                    // For cohesive soils gammaC is 1 only when the layer lies
                                    // inside a groundwater interval. Otherwise it is 0.8.
                                    for (int w = 0; w < test.groundwaters.Count; w++)
                                    {
                                        if (test.layers[j].depth > test.groundwaters[w].initdepth && test.layers[j].depth < test.groundwaters[w].finaldepth)
                                            gammaC = 1;
                                    }
                                }
                                else
                                {
                                    gammaC = 1;
                                }
                                // The base layer's own thickness is added before the break, as
                                // every layer above it is at the end of its iteration.
                                fSum += test.layers[j].thickness * fi;
                                break;
                            }
                            fSum += test.layers[j].thickness * fi;
                        }
                        // Base pressure from table 7.7 factors: 0.75·A4·γ·(A1·d + A2·A3·depth),
                        // all read by friction angle.
                        R = 0.75 * App.TablePileSP2477Lab.GetA4(frictionAngle, diametr) * gamma * (App.TablePileSP2477Lab.GetA1(frictionAngle) * diametr + App.TablePileSP2477Lab.GetA2(frictionAngle) * App.TablePileSP2477Lab.GetA3(frictionAngle, diametr, addDepth) * addDepth);
                        // gammaC multiplies the whole sum, but Rlist and Flist below store the
                        // parts without it.
                        capacity = gammaC * (R * Math.PI * Math.Pow(diametr / 2, 2) + gammaCf * Math.PI * diametr * fSum);
                        capacitys.Add(capacity);
                        Rlist.Add(Math.Round(R * Math.PI * Math.Pow(diametr / 2, 2)));
                        Flist.Add(Math.Round(gammaCf * Math.PI * diametr * fSum));
                        depths.Add(addDepth);
                    }
                    // piletype 2 takes R from table 7.2 by depth, an IL-like index and soil type.
                    // It sums table 7.3 friction until the layer ending at addDepth.
                    if (piletype == 2)
                    {
                        for (int j = 0; j < test.layers.Count; j++)
                        {
                            Dictionary<string, double> vals = test.layers[j].PrepareData();
                            if (vals.ContainsKey("labIL"))
                            {
                                IL = vals["labIL"];
                            }
                            else
                            {
                                tempCM = tp.GetTPCM(test.layers[j].soiltypeclass, 26);
                                IL = test.layers[j].ProcessByMethod(tempCM);
                            }

                            // Types 5, 6 and 7 use fixed indices: 0.5, 0.3 and 0.4 for the base
                            // table and 0.4, 0.2 and 0.3 for friction. Other soils use their IL.
                            if (test.layers[j].soiltype == 5)
                            {
                                R = App.TablePileSP2472Lab.GetR(addDepth, 0.5, test.layers[j].soiltype);
                                fi = App.TablePileSP2473Lab.GetFi(test.layers[j].depth, 0.4);
                            }
                            else if (test.layers[j].soiltype == 6)
                            {
                                R = App.TablePileSP2472Lab.GetR(addDepth, 0.3, test.layers[j].soiltype);
                                fi = App.TablePileSP2473Lab.GetFi(test.layers[j].depth, 0.2);
                            }
                            else if (test.layers[j].soiltype == 7)
                            {
                                R = App.TablePileSP2472Lab.GetR(addDepth, 0.4, test.layers[j].soiltype);
                                fi = App.TablePileSP2473Lab.GetFi(test.layers[j].depth, 0.3);
                            }
                            else
                            {
                                R = App.TablePileSP2472Lab.GetR(addDepth, IL, test.layers[j].soiltype);
                                fi = App.TablePileSP2473Lab.GetFi(test.layers[j].depth, IL);
                            }

                            // R is reassigned for every layer, so after the break it holds the
                            // value for the base layer.
                            if (addDepth == test.layers[j].depth)
                            {
                                gamma = vals["Gamma"];
                                if (test.layers[j].soiltype == 3)
                                    gammaCf = 0.6;
                                else
                                    gammaCf = 0.7;
                                fSum += test.layers[j].thickness * fi;
                                break;
                            }
                            fSum += test.layers[j].thickness * fi;
                        }
                        if (section == 0)
                        {
                            Rlist.Add(Math.Round(R * width * height));
                            Flist.Add(Math.Round(2 * (width + height) * fSum));
                            capacity = R * width * height + 2 * (width + height) * fSum;
                        }
                        else
                        {
                            // A round section uses lopdiametr for both the base area and the shaft
                            // perimeter.
                            Rlist.Add(Math.Round(R * Math.PI * Math.Pow(lopdiametr / 2, 2)));
                            Flist.Add(Math.Round(Math.PI * lopdiametr * fSum));
                            capacity = R * Math.PI * Math.Pow(lopdiametr / 2, 2) + Math.PI * lopdiametr * fSum;
                        }
                        capacitys.Add(capacity);
                        depths.Add(addDepth);
                    }
                    // capaform is set only when a step lands exactly on lengthpile.
                    if (addDepth == lengthpile)
                    {
                        capaform = capacity;
                    }
                    addDepth = Math.Round(addDepth + test.layers[i].thickness, 2);
                }
            }
        }

        //EuroCode
        private static EN_1997_2.SoilType GetSoilType(Layer layer)
        {
            // Maps the project soil type, through its mnemonic from App.soiltypes, onto the EN
            // 1997-2 soil class. Several mnemonics share the sand class.
            var t = layer.soiltype;
            var stdt = App.soiltypes.GetSoilType(t);
            switch (stdt.mnemo)
            {
                case "ST_SAND_MIXTURE":
                case "ST_SENSITIVE_FINE_GRAINED":
                case "ST_VERY_STIFF_FINE_GRAINED_SOIL":
                case "ST_SAND":
                    return EN_1997_2.SoilType.FineOrCoarseSand;
                case "ST_DENSE_TO_GRAVELLY_SAND":
                    return EN_1997_2.SoilType.VeryCoarseSand;
                case "ST_VERY_DENSE_STIFF_SOIL":
                    return EN_1997_2.SoilType.Gravel;
                case "ST_CLAY":
                    return EN_1997_2.SoilType.Clay;
                case "ST_SILT_MIXTURE":
                    return EN_1997_2.SoilType.Silt;
                case "ST_ORGANIC_SOIL_TO_CLAY":
                    return EN_1997_2.SoilType.Peat;

                default:
                    // Unmapped soil types throw, and ENMethod does not catch this, so the whole
                    // run fails on one such layer.
                    throw new System.ArgumentException();
            }
        }

        // На вход: ID места опыта, тип сваи согласно типизации СТО , ширина уширения
        public void ENMethod(int testPlaceId, EN_1997_2.PileType pileType, double wideD, double cf1, double cf2)
        {
            // Builds the EN 1997-2 probing input from the sounding and the pile parameters,
            // computes and replaces the result lists with the per-layer output.
            var test = App.prj.GetTestPlace(testPlaceId).GetTest();
            var probingData = new List<EN_1997_2.ProbingDataElement>(test.layers.Count + 1);
            // Leading default element stands for the surface. The array therefore has one entry
            // more than the layer count.
            probingData.Add(new EN_1997_2.ProbingDataElement());
            var input = new EN_1997_2.Input(); // без new в структуре здесь требуется явный конструктор по умолчанию


            var sl = 0.0; // последняя граница слоя
            // Layers are sorted by depth, and each thickness is the gap to the previous bottom,
            // the first measured from 0.
            foreach (var l in test.layers.OrderBy(x => x.depth))
            {
                var depth = l.depth;
                double delta = depth - sl;
                sl = depth;
                // qc is multiplied by 1000 to fill the kPa field.
                probingData.Add(new EN_1997_2.ProbingDataElement { Depth_m = depth, Thickness_m = delta, /* MPa -> kPa */ ConeResistance_kPa = 1000 * l.GetParamVal("qc"), SoilType = GetSoilType(l) });
            }
            input.ProbingData = probingData.ToArray();
            // The shaft diameter is always diametr here, so section is ignored.
            input.PileParameters.ShaftDiameter_m = diametr;
            input.PileParameters.WideShaftDiameter_m = wideD;
            input.PileParameters.PileType = pileType;
            input.CfInNumerator = cf1;
            input.CfInDenominator = cf2;
            // Runs on the input before Compute, so the computation works on the clipped cone
            // resistances.
            input.ClipConeResistance();
            var o = EN_1997_2.Compute(ref input);
            // The four lists are replaced by the output rows, one entry per layer datum.
            depths = o.LayersData.Select(x => x.Depth_m).ToList();
            Rlist = o.LayersData.Select(x => x.MaxBaseResistance_kN).ToList();
            Flist = o.LayersData.Select(x => x.MaxShaftResistance_kN).ToList();
            capacitys = o.LayersData.Select(x => x.BearingCapacity_kN).ToList();
        }

        // Поле, содержащее последнюю ошибку класса
        public Exception Exception { get; private set; }

        //API . Проектирование и строительство морских стационарных платформ с опорным основанием
        public void APIMethod(int TPId)
        {
            // Zero row first, then one row per layer. Friction accumulates from the top, and each
            // row's base uses that layer's own SigmaV2.
            AddZerothLayer();

            var testLayers = App.prj.GetTestByTestplace(TPId).layers;
            // Always a circular section of diametr, whatever section holds.
            double sectionArea = diametr * diametr * Math.PI * 0.25;
            double sectionPerimeter = diametr * Math.PI;

            double cumulativeFriction = 0.0;

            for (var layerIndex = 0; layerIndex < testLayers.Count; layerIndex++)
            {
                var layer = testLayers[layerIndex];
                // The depth is added before the table lookup, so when the lookup fails depths
                // already holds this layer while the other lists do not.
                depths.Add(layer.depth);
                var overburdenPressure_Mpa = testLayers[layerIndex].GetParamVal("SigmaV2");

                var thinkness_m = layer.thickness;
                TableRow row;
                try
                {
                    // The table row (friction angle, limit friction, N factor, limit end bearing)
                    // is chosen from the layer's data. A layer it cannot classify ends the method
                    // with the lists as filled so far.
                    row = FetchTableRowByInfoFromInternalRepresentation(TPId, layer);
                }
                catch (MethodInapplicableException ex)
                {
                    Exception = ex;
                    return;
                }


                var tangFriction = Math.Tan(row.SoilPileFrictionAngle_rad);


                double reductionFactor = 1.0; // Расчет цельной свай
                double skinFrictionMax = row.MaxSkinFriction_kPa;
                // Unit friction is SigmaV2 × tan(friction angle), capped at the row's maximum.
                // reductionFactor 1.0 leaves it unchanged.
                var skinFrictionLayer = Math.Min(skinFrictionMax, overburdenPressure_Mpa * tangFriction * reductionFactor);

                // Each layer adds unit friction × its thickness, so Flist holds the running shaft
                // resistance down to this depth.
                cumulativeFriction += skinFrictionLayer * thinkness_m;
                Flist.Add(cumulativeFriction * sectionPerimeter);

                var qcNCoefficient = row.CoefficientN;
                var ultiateCapacityMax = row.MaxEndBearing_kPa;
                // Unit end bearing is N × SigmaV2, capped at the row's maximum, then taken over
                // the section area.
                var ultiateCapacityLayer = Math.Min(ultiateCapacityMax, qcNCoefficient * overburdenPressure_Mpa);
                Rlist.Add(ultiateCapacityLayer * sectionArea);

                var toeBearingResistance = Rlist.Last();
                var shaftFrictionResistance = Flist.Last();

                // Capacity is the total resistance scaled by CapCf_1 / CapCf_2. Example: 1400 with
                // factors 1 and 1.4 gives 1000.
                var ultimateCapacity = CapCf_1 * (toeBearingResistance + shaftFrictionResistance) / CapCf_2;
                capacitys.Add(ultimateCapacity);
            }
        }

        //Фугро
        public void FugroMethod(int TPId)
        {
            // Zero row first, then per layer a running shaft friction and a base from qc averaged
            // around the layer's depth.
            AddZerothLayer();

            double midsection = diametr * 0.5;
            double perimeter = diametr * Math.PI;
            double sectionArea = diametr * diametr * Math.PI * 0.25;

            double cumulativeSkinFriction = 0.0;

            var layers = App.prj.GetTestByTestplace(TPId).layers;
            for (var layerIndex = 0; layerIndex < layers.Count; layerIndex++)
            {
                var layer = layers[layerIndex];

                var layerProps = layer.PrepareData();
                var tipResistance_kPa = 1000 * layerProps["qc"];
                var sigmaV2 = layerProps["SigmaV2"];

                var thickness = layer.thickness;
                // Layer thickness in half-diameters, used for the correction factor below.
                var nominalCoeffB = thickness / midsection;
                // Stress factor (SigmaV2 / 100)^0.05. Example: SigmaV2 = 100 gives exactly 1.
                var valCoeffB = Math.Pow(sigmaV2 / 100.0, 0.05);
                // Расчет сопротивления по поверхности взаимодействия на основе значения конуса сопротивления qc для всех видов грунтов
                var skinFriction = 0.08 * tipResistance_kPa * valCoeffB * thickness;

                // At 4 both branches give about 0.287, so the factor has no jump there. Below 4 it
                // falls linearly to 0.
                var correctionFactorN = nominalCoeffB >= 4.0 ? Math.Pow(nominalCoeffB, -0.9) : 0.07179364718 * nominalCoeffB;

                var depth = layer.depth;
                depths.Add(depth);

                // The corrected layer friction accumulates, so Flist is the shaft resistance from
                // the surface down to this layer.
                cumulativeSkinFriction += skinFriction * correctionFactorN;
                double shaftFriction = cumulativeSkinFriction * perimeter;
                Flist.Add(shaftFriction);

                const double fugroRadius = 1.5; // hardcoded
                var fugroAmplitude = fugroRadius * diametr;
                // qc window of 1.5 diameters on each side, open at the top and closed at the
                // bottom. With diametr above 0 it always holds the current layer, so the average
                // below never divides by zero.
                var qcAroundThisLayer = layers.Where(x => x.depth > depth - fugroAmplitude && x.depth <= depth + fugroAmplitude)
                                 .Select(x => 1000 * x.GetParamVal("qc")) // Конус сопротивления
                                 .ToArray();
                var qcAverage = qcAroundThisLayer.Sum() / qcAroundThisLayer.Length;
                // Unit base resistance is 850·√(qc/100). Example: an average qc of 10000 kPa gives
                // 8500 kPa.
                double ultimateBearingUnitResistance = 850 * Math.Sqrt(qcAverage / 100);

                var ultimateBearingResistance = ultimateBearingUnitResistance * sectionArea;
                Rlist.Add(ultimateBearingResistance);
                var breakingLoad = ultimateBearingResistance + shaftFriction;
                // Scaled by CapCf_1 / CapCf_2 as in APIMethod.
                var capacity = CapCf_1 * breakingLoad / CapCf_2;
                capacitys.Add(capacity);
            }
        }

        public void UWAMethod(int TPId)
        {
            // Zero row first. Per layer, friction from qc, SigmaV2 and the friction angle
            // accumulates down the shaft, and the base comes from Schmertmann.QcTip.
            AddZerothLayer();

            var testLayers = App.prj.GetTestByTestplace(TPId).layers;
            double sectionArea = diametr * diametr * Math.PI * 0.25;
            double sectionPerimeter = diametr * Math.PI;

            double cumulativeFriction = 0.0;

            for (var layerIndex = 0; layerIndex < testLayers.Count; layerIndex++)
            {
                var layer = testLayers[layerIndex];
                depths.Add(layer.depth);
                double tipResistance_kPa = 1000 * testLayers[layerIndex].GetParamVal("qc");
                double thinkness_m = layer.thickness;

                var correctionFactorD = thinkness_m / diametr;
                // Layer thickness in diameters, never taken below 2, so the square root below is
                // at least √2.
                double penetrationFactor = Math.Max(2, correctionFactorD);

                // Вычисляем коэффициент относительной плотности грунта
                double soilDensity = 0.03 * tipResistance_kPa / Math.Sqrt(penetrationFactor);

                // Вычисляем сопротивление конуса от удельного сопротивления трению
                double konusFriction;

                var overburdenPressure = testLayers[layerIndex].GetParamVal("SigmaV2");
                // qc over SigmaV2, divided by 10, raised to −0.7 in the next line, so a larger
                // ratio lowers that term.
                double relativeQc = tipResistance_kPa / overburdenPressure / 10.0;
                double constQuartz = tipResistance_kPa * 185 * Math.Pow(relativeQc, -0.7);
                konusFriction = 8e-05 * constQuartz / diametr;

                // Вычисляем предельное сопротивление на единицу площади
                double skinFriction;
                // The calc-method value is treated as degrees and converted. Dividing by 1.5
                // before tan uses two thirds of the angle.
                var frictionAngleDegreesValue = CalcFrictionAngle(TPId, layer);
                var frictionAngleRadians = DegToRad(frictionAngleDegreesValue);
                var frictionAngleFactor = frictionAngleRadians / 1.5;
                var skinFactor = Math.Tan(frictionAngleFactor);
                // Unit friction is tan(angle / 1.5) times the sum of both qc-based terms, then
                // accumulated over thickness and perimeter.
                skinFriction = skinFactor * (soilDensity + konusFriction);

                cumulativeFriction += skinFriction * thinkness_m;
                double shaftFriction = cumulativeFriction * sectionPerimeter;
                Flist.Add(shaftFriction);

                const double uwaRadius = 0.6; // hardcoded
                // Base qc from the Schmertmann routine for this layer index, taken over the
                // section area and scaled by 0.6.
                var qc0 = computing.Schmertmann.QcTip(layerIndex, diametr, testLayers);

                var toeBearing = qc0 * sectionArea * uwaRadius;
                Rlist.Add(toeBearing);

                var toeBearingResistance = Rlist.Last();
                var shaftFrictionResistance = Flist.Last();

                var ultimateCapacity = CapCf_1 * (toeBearingResistance + shaftFrictionResistance) / CapCf_2;
                capacitys.Add(ultimateCapacity);
            }
        }

        /// <summary>
        /// Finds the first depth at or beyond pileLength and interpolates linearly from the entry
        /// before it. Example: depths 0, 6, 6.2 with strengths 0, 900, 1000 and length 6.1 gives
        /// factor 0.5 and 950.
        /// </summary>
        public static double InterpolateUltimateStrength(double pileLength, IReadOnlyList<double> depths, IReadOnlyList<double> strengths)
        {
            int count = depths.Count;
            // Starts at 1 because each match also reads entry i − 1. The lists must be in
            // ascending depth and of matching length.
            for (int i = 1; i < count; ++i)
            {
                double depthNext = depths[i];
                if (depthNext >= pileLength)
                {
                    int prevIndex = i - 1;
                    double depthPrev = depths[prevIndex];
                    double factor = Normalize(depthPrev, depthNext, pileLength);
                    double strengthPrev = strengths[prevIndex];
                    double strengthNext = strengths[i];
                    return Lerp(strengthPrev, strengthNext, factor);
                }
            }
            // NaN when pileLength lies beyond the last depth or the series has fewer than two
            // entries.
            return double.NaN;
        }

        /// <summary>
        /// Общие подготовки для всех расчетных методов
        /// </summary>
        public void AddZerothLayer()
        {
            // The depth-0 row with zero resistance. The appending methods need it as the first
            // interpolation point.
            capacitys.Add(0);
            Rlist.Add(0);
            Flist.Add(0);
            depths.Add(0);
        }

        private static double Normalize(double min, double max, double value)
        {
            // 0 at min and 1 at max. Values outside that range give factors below 0 or above 1.
            return (value - min) / (max - min);
        }

        private static double Lerp(double min, double max, double factor)
        {
            // Inverse of Normalize: factor 0 returns min and 1 returns max.
            return min + (max - min) * factor;
        }

        private static double DegToRad(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        private static double CalcFrictionAngle(int testPlaceId, Layer layer)
        {
            TestPlace tp = App.prj.GetTestPlace(testPlaceId);
            // Uses calc method 17, the same id SP24Lab reads for the friction angle. UWAMethod
            // treats the result as degrees.
            CalcMethods tempCM = tp.GetTPCM(layer.soiltypeclass, 17);
            var angle = layer.ProcessByMethod(tempCM);
            return angle;
        }
    }
}
