/*
 * Computes the bearing resistance of a shallow foundation from the soil layers of a test, and
 * writes the outcome to the SHALLOWFOUNDATION_REP table. Inputs arrive as strings through the
 * public properties and are held as doubles. Calc loads the test, test place and building for a
 * test-place id. It then dispatches on the selected method to one of four routines and saves a
 * report only when the routine left the message empty. Each of those routines averages soil values
 * over part of the layer list, fills calcresist and limitresist, and turns limitresist into
 * capacity with the two factors. All of this runs through shared fields, so t and tp must be set
 * before any routine runs.
 */
using dorvatra.forms;
using System;
using System.ComponentModel;
using System.Windows;

namespace dorvatra.models
{
    /// <summary>
    /// Works as a calculator object: inputs are set through the string properties, Calc runs one
    /// method, and the results stay on the instance for callers to read back.
    /// </summary>
    public class ShallowFoundation:INotifyPropertyChanged
    {
        /// <summary>
        /// Numeric inputs of the calculation; they are private and reachable only through the
        /// string properties further down.
        /// </summary>
        double width { get; set; }
        double length { get; set; }
        double depth { get; set; }
        double verticalangle { get; set; }
        double load { get; set; }
        double foundationangle { get; set; }
        /// <summary>
        /// Offsets subtracted twice from width and length in the Eurocode and SP22 routines to give
        /// the effective B and L; e.g. width 2 and eb 0.1 give B = 1.8.
        /// </summary>
        double eb { get; set; }
        double el { get; set; }
        /// <summary>
        /// Multiplier and divisor of the last step, capacity = cfactor·limitresist/sfactor; both
        /// start at 1 in the constructor, so by default capacity equals limitresist.
        /// </summary>
        double cfactor { get; set; }
        double sfactor { get; set; }
        /// <summary>
        /// Results written by the routines: calcresist is the resistance per unit of base,
        /// limitresist is calcresist times the base area (or width for Band), capacity is
        /// limitresist after the factors.
        /// </summary>
        double capacity { get; set; }
        double calcresist { get; set; }
        double limitresist { get; set; }
        /// <summary>
        /// Set by Calc from its arguments; SelectedType.method chooses the routine,
        /// SelectedSection.Type the area formula and SelectedDrain.Type the Eurocode branch.
        /// </summary>
        public ShallowType SelectedType{get;set;}
        public ShallowSection SelectedSection { get; set; }
        public ShallowDrain SelectedDrain { get; set; }

        /// <summary>
        /// Outcome of the last Calc: empty means success and lets SaveReport run; only the
        /// undrained Eurocode branch with zero cu sets it.
        /// </summary>
        string msg = "";
        /// <summary>
        /// Filled by Calc; the routines read t.layers and call tp.GetTPCM, so when a routine is
        /// called on its own these must already be assigned.
        /// </summary>
        public Test t;
        public TestPlace tp;
        public Building bld;
        /// <summary>
        /// Each property exposes a double as text: the getter formats it with ToString and the
        /// setter parses with DBUtil.Helper.getDbl; none of them raises PropertyChanged.
        /// </summary>
        public string Width { get { return width.ToString(); } set { width = DBUtil.Helper.getDbl(value); } }
        public string Length { get { return length.ToString(); } set { length = DBUtil.Helper.getDbl(value); } }
        public string Depth { get { return depth.ToString(); } set { depth = DBUtil.Helper.getDbl(value); } }
        public string VerticalAngle { get { return verticalangle.ToString(); } set { verticalangle = DBUtil.Helper.getDbl(value); } }
        public string Load { get { return load.ToString(); } set { load = DBUtil.Helper.getDbl(value); } }
        public string FoundationAngle { get { return foundationangle.ToString(); } set { foundationangle = DBUtil.Helper.getDbl(value); } }
        public string Eb { get { return eb.ToString(); } set { eb = DBUtil.Helper.getDbl(value); } }
        public string El { get { return el.ToString(); } set { el = DBUtil.Helper.getDbl(value); } }
        public string Cfactor { get { return cfactor.ToString(); } set { cfactor = DBUtil.Helper.getDbl(value); } }
        public string Sfactor { get { return sfactor.ToString(); } set { sfactor = DBUtil.Helper.getDbl(value); } }
        /// <summary>
        /// Capacity, LimitResist and CalcResist are results, but they have setters too, so a value
        /// set here is overwritten by the next routine run.
        /// </summary>
        public string Capacity { get { return capacity.ToString(); } set { capacity = DBUtil.Helper.getDbl(value); } }
        public string LimitResist { get { return limitresist.ToString(); } set { limitresist = DBUtil.Helper.getDbl(value); } }
        public string CalcResist { get { return calcresist.ToString(); } set { calcresist = DBUtil.Helper.getDbl(value); } }
        /// <summary>
        /// Only the two factors get defaults; every other input starts at 0.
        /// </summary>
        public ShallowFoundation()
        {
            cfactor = 1.0;
            sfactor = 1.0;
        }
        /// <summary>
        /// Returns the message, empty on success. A method type outside the four cases runs
        /// nothing, so the fields keep their earlier results and the report is still saved.
        /// </summary>
        public String Calc(int TPId, ShallowSection pSelectedSection, ShallowDrain pSelectedDrain, ShallowType pSelectedType)
        {
            SelectedSection=pSelectedSection;
            SelectedDrain=pSelectedDrain;
            SelectedType=pSelectedType;
            
            t = App.prj.GetTestByTestplace(TPId);
            tp = App.prj.GetTestPlace(TPId);
            bld = App.prj.GetBuilding(Convert.ToInt32(tp.link_buildings));
            // Cleared before dispatch so a message from a previous run does not block saving.
            msg = "";
            switch (SelectedType.method)
            {
                case MethodType.SP22: SP22Method(); break;
                case MethodType.Eurocode: EurocodeMethod(); break;
                case MethodType.Terzaghi: TerzaghiMethod(); break;
                case MethodType.Meyerhof: MeyerhofMethod(); break;
            }
            if (msg == "")
            {
                SaveReport();
            }
            return msg;
             
        }
        void SaveReport()
        {
            App.db.ExecSQLP("insert into SHALLOWFOUNDATION_REP (METHOD, DRAIN, FORM, DEPTH, WIDTH, LEN, LOAD_ANGLE, FOUND_ANGLE, " +
            "EL, BL, K1, K2, FU, NU, " +
            "LINK_TESTPLACE, LINK_BUILDING) values (@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16)", 
            new object[] { SelectedType.name, SelectedDrain.Name, 
                SelectedSection.Name, depth, width, length, verticalangle, foundationangle, el, eb, cfactor, sfactor, 
                limitresist, capacity, tp.id, bld.id },true,true);
        }
        /// <summary>
        /// Averages unit weight over the layers above the base, and phi, the key-20 value and unit
        /// weight over the layers from the base down. It then applies the bearing formula with
        /// factors read from the Terzaghi table by phi.
        /// </summary>
        public void TerzaghiMethod()
        {
            CalcMethods d;
            double L = length;
            double B = width;
            double phi = 0;
            double n = 0;
            double phin = 0;
            double gi = 0;
            double cn = 0;
            double gn2 = 0;

            for (int i = 0; i < t.layers.Count; i++)
            {
                var ret = t.layers[i].PrepareData();
                // Layers shallower than the base feed gi and n; every other layer, including one
                // exactly at the base, feeds the lower sums.
                if (t.layers[i].depth < depth)
                {
                    gi += ret["Gamma"];
                    n++;
                }
                else
                {
                    d = tp.GetTPCM(t.layers[i].soiltypeclass, 17);
                    phi += t.layers[i].ProcessByMethod(d, null);
                    d = tp.GetTPCM(t.layers[i].soiltypeclass, 20);
                    cn += t.layers[i].ProcessByMethod(d, null);

                    gn2 += ret["Gamma"];
                    phin++;
                }
                // The check runs after accumulation, so the first layer below depth + width is
                // still counted. Example: depth 1.5, width 2, layers at 1, 2 and 3.6: 1 goes to
                // gi, 2 and 3.6 go to the lower sums, then the loop stops.
                if (t.layers[i].depth > depth + width)
                {
                    break;
                }
            }
            // With no layer above the base n is 0 and gi becomes NaN (0/0), as do the lower
            // averages when no layer lies at or below it; NaN then carries into every result.
            gi = gi / n;
            gn2 = gn2 / phin;
            phi = phi / phin;
            cn = cn / phin;
            double Nc = App.TableShallowTerzaghi.GetNc(phi);
            double Nq = App.TableShallowTerzaghi.GetNq(phi);
            double Ny = App.TableShallowTerzaghi.GetNy(phi);
            switch (SelectedSection.Type)
            {
                case dorvatra.forms.SectionType.Plate:
                    // Plate scales the cohesion term by 1 + 0.3·B/L and the weight term by 1 −
                    // 0.2·B/L, then multiplies by area B·L; B = 2, L = 4 gives factors 1.15 and
                    // 0.9.
                    calcresist = Math.Round(cn * Nc * (1 + 0.3 * (B / L)) + gi * depth * Nq + 0.5 * gn2 * B * Ny * (1-0.2*(B/L)));
                    limitresist = Math.Round(B *L * calcresist);
                    break;
                case dorvatra.forms.SectionType.Quad:
                    // Quad uses the fixed factors 1.3 and 0.4 and the square area B·B; length
                    // plays no part.
                    calcresist = Math.Round(1.3 * cn * Nc + gi * depth * Nq + 0.4 * gn2 * B * Ny);
                    limitresist = Math.Round(B * B * calcresist);
                    break;
                case dorvatra.forms.SectionType.Band:
                    // Band has no shape factors and multiplies by B alone, giving a result per
                    // unit of length.
                    calcresist = Math.Round(cn * Nc + gi * depth * Nq + 0.5 * gn2 * B * Ny);
                    limitresist = Math.Round(B * calcresist);
                    break;
                case dorvatra.forms.SectionType.Round:
                    calcresist = Math.Round(1.3 * cn * Nc + gi * depth * Nq + 0.3 * gn2 * B * Ny);
                    // Round treats B as the diameter: area π·(B/2)², e.g. B = 2 gives π.
                    limitresist = Math.Round(Math.PI*(B/2)*(B / 2) * calcresist);
                    break;
                // Other section types leave calcresist and limitresist at their earlier values,
                // which the capacity line then reuses.
                default: break;
            }
            // Example: limitresist 1000, cfactor 1, sfactor 1.25 gives capacity 800.
            capacity = Math.Round((cfactor * limitresist) / sfactor);
        }
        /// <summary>
        /// Uses only layers strictly below the base. The overburden term comes from the SigmaV2 of
        /// the first such layer instead of gi·depth, and the section type plays no part, since the
        /// area is B·L in every case.
        /// </summary>
        public void MeyerhofMethod()
        {
            CalcMethods d;
            double L = length;
            double B = width;
            double phi = 0;
            double phin = 0;
            double gn2 = 0;
            double cn=0;
            double sigmaq = 0;

            for (int i = 0; i < t.layers.Count; i++)
            {
                var ret = t.layers[i].PrepareData();
                // A layer exactly at depth is skipped here, unlike in the other routines.
                if (t.layers[i].depth > depth)
                {
                    // Keeps the first non-zero SigmaV2; a layer whose value is 0 lets the next one
                    // replace it.
                    if (sigmaq == 0) sigmaq = ret["SigmaV2"];
                    d = tp.GetTPCM(t.layers[i].soiltypeclass, 17);
                    phi += t.layers[i].ProcessByMethod(d, null);
                    d = tp.GetTPCM(t.layers[i].soiltypeclass, 20);
                    cn += t.layers[i].ProcessByMethod(d, null);
                    gn2 += ret["Gamma"];
                    phin++;
                }
                if (t.layers[i].depth > depth + width)
                {
                    break;
                }
            }
            gn2 = gn2 / phin;
            phi = phi / phin;
            cn = cn / phin;
            // Kp = tan²(45° + phi/2), with degrees converted to radians; phi = 30 gives tan 60° =
            // 1.732, so Kp = 3.
            double Kp = Math.Abs(Math.Pow(Math.Tan((45+phi/2)*(Math.PI/180)),2));
            // With Kp = 3, B = 2, L = 4 and depth 1: Sc = 1.3 and Sq = 1 + 0.2·1.732·0.5 ≈ 1.17.
            double Sc = 1+0.2*Kp*(B/L);
            double Sq = 1+0.2*Math.Sqrt(Kp)*(depth/B);
            // Sy falls from 1 at zero inclination to 0 at 90°; 9° gives 0.81.
            double Sy = Math.Pow(1-verticalangle / 90, 2);
            double Sqq = Sy;
            double Sqc = 1;
            double Sqq1 = 1;
            double Scc = 1;
            double Scq = 1;
            double Syq = 1;
            // Below phi 10 the secondary factors stay at 1. From 10 up they follow Kp and the
            // ratio of inclination to phi; verticalangle 5 with phi 20 gives Syq = 0.5625.
            if (phi >= 10)
            {
                Sqc = 1 + 0.1 * Kp * (B / L);
                Sqq1 = Sqc;
                Scc = 1 + 0.1 * Math.Sqrt(Kp) * (depth / B);
                Scq = Scc;
                Syq = Math.Pow(1 - verticalangle / phi, 2);
            }
            double Nq = App.TableShallowMeyerhof.GetNq(phi);
            double Nc = App.TableShallowMeyerhof.GetNc(phi);
            double Ny = App.TableShallowMeyerhof.GetNy(phi);
            // A vertical load uses the first set of factors; any inclination switches to the
            // products that include Sy, Sqq and Syq.
            if (verticalangle == 0)
            {
                calcresist = Math.Round(cn* Nc * Sc * Sq + sigmaq * Nq * Sqc * Scc + 0.5* gn2 * B * Ny * Sqq1 * Scq);
            }
            else
            {
                calcresist = Math.Round(cn * Nc * Sq * Sy + sigmaq * Nq * Scc * Sqq + 0.5 * gn2 * B * Ny * Scq * Syq);
            }
            limitresist = Math.Round(B * L * calcresist);
            capacity = Math.Round((cfactor * limitresist) / sfactor);
        }
        /// <summary>
        /// Works on effective B and L. It averages phi and the values under keys 20 and 30 over the
        /// layers from the base to the first one below depth + width/2. It then splits on the drain
        /// type: undrained uses cu, and any other type uses drained factors built from phi and
        /// delta.
        /// </summary>
        public void EurocodeMethod()
        {
            CalcMethods d;
            // Example: length 4 and el 0.2 give L = 3.6. The loop below still stops by the nominal
            // width.
            double L = length - 2 * el;
            double B = width - 2 * eb;
            double phi = 0;
            double delta = 0;
            double cu = 0;
            double n = 0;
            double n2 = 0;
            double gi = 0;
            double gn2 = 0;
            double sigmaq = 0;

            for (int i=0;i<t.layers.Count;i++)
            {
                var ret = t.layers[i].PrepareData();
                if (t.layers[i].depth < depth)
                {
                    gi += ret["Gamma"];
                    n++;
                }
                else
                {
                    // The overburden term is the first non-zero SigmaV2 at or below the base.
                    if (sigmaq == 0) sigmaq = ret["SigmaV2"];
                    d = tp.GetTPCM(t.layers[i].soiltypeclass, 17);
                    phi += t.layers[i].ProcessByMethod(d, null);
                    d = tp.GetTPCM(t.layers[i].soiltypeclass, 20);
                    delta += t.layers[i].ProcessByMethod(d, null);
                    d = tp.GetTPCM(t.layers[i].soiltypeclass, 30);
                    cu += t.layers[i].ProcessByMethod(d, null);
                    gn2 += ret["Gamma"];
                    n2++;
                }
                // The depth limit is half the nominal width here, not the full width as in
                // Terzaghi and Meyerhof.
                if (t.layers[i].depth > depth + width/2)
                {
                    break;
                }
            }
            gi = gi / n;
            gn2 = gn2 / n2;
            phi = phi / n2;
            delta = delta / n2;
            cu = cu / n2;
            // Splits the load by the inclination in degrees: 10° and load 100 give Eh ≈ 17.4 and
            // Ev ≈ 98.5.
            double Eh = Math.Sin(verticalangle * (Math.PI / 180)) * load;
            double Ev = Math.Cos(verticalangle * (Math.PI / 180)) * load;
            // Without a horizontal component the inclination factors are 1; Ev = 1 then keeps
            // 0/0 out of them when there is no load and no cohesion.
            if (Eh == 0) Ev = 1;
            double phirad = phi * (Math.PI / 180);
            
            // Band sections match none of the branches in either half, so calcresist and
            // limitresist keep their earlier values.
            if (SelectedDrain.Type == DrainType.Nondrain)
            {
                double Nq=0;
                double sq=1.2;
                // ic drops linearly with foundationangle in radians: 0 gives 1, and 30° gives
                // about 0.80.
                double ic=1-2*(foundationangle*(Math.PI/180))/(Math.PI+2);
                // sq starts at 1.2 for Quad and Round; Plate replaces it with 1 + 0.2·B/L.
                if (SelectedSection.Type == dorvatra.forms.SectionType.Plate)
                {
                    sq = 1 + 0.2 * (B / L);
                    if (cu == 0)
                    {
                        Nq = 0.5 + (1 + Math.Sqrt(1));
                        calcresist = Math.Round((Math.PI + 2) * ic * sq * Nq + sigmaq);
                    }
                    else
                    {
                        // Here Nq holds 0.5·(1 + √(1 − Eh/(B·L·cu))). Eh = 0 makes it 1, and Eh
                        // above B·L·cu makes the root NaN.
                        Nq = 0.5 * (1 + Math.Sqrt(1 - (Eh) / (B * L * cu)));
                        calcresist = Math.Round((Math.PI + 2) * cu * ic * sq * Nq + sigmaq);
                    }
                    limitresist = Math.Round(B * L * calcresist);
                }
                else if (SelectedSection.Type == dorvatra.forms.SectionType.Quad)
                {
                    if (cu == 0)
                    {
                        Nq = 0.5 + (1 + Math.Sqrt(1));
                        calcresist = Math.Round((Math.PI + 2) * ic * sq * Nq + sigmaq);
                    }
                    else
                    {
                        Nq = 0.5 * (1 + Math.Sqrt(1 - (Eh) / (B * L * cu)));
                        calcresist = Math.Round((Math.PI + 2) * cu * ic * sq * Nq + sigmaq);
                    }
                    limitresist = Math.Round(B * B * calcresist);
                }
                else if (SelectedSection.Type == dorvatra.forms.SectionType.Round)
                {
                    if (cu == 0)
                    {
                        Nq = 0.5 + (1 + Math.Sqrt(1));
                        calcresist = Math.Round(Math.PI * (B / 2) * (B / 2) * ((Math.PI + 2) * ic * sq * Nq + sigmaq));
                        
                    }
                    else
                    {
                        Nq = 0.5 * (1 + Math.Sqrt(1 - (Eh) / (B * L * cu)));
                        calcresist = Math.Round((Math.PI + 2) * cu * ic * sq * Nq + sigmaq);
                    }
                    limitresist = Math.Round(Math.PI * (B / 2) * (B / 2) * calcresist);
                }
                // Whatever the cu == 0 branches computed is replaced here: the message blocks
                // SaveReport and both results become 0, so capacity ends as 0.
                if (cu == 0)
                {
                    msg = "Расчет по недренированной схеме невозможен. Cu=0";
                    calcresist = 0;
                    limitresist=0;
                }
            }
            else
            {
                
                // Drained factors from phi: phi = 30 gives Nq ≈ 18.4, Nc ≈ 30.1 and Ny ≈ 20.1.
                // With phi 0, tan is zero, so Nc and the terms that divide by tan become NaN or
                // infinite.
                double Nq = Math.Exp(Math.PI * Math.Tan(phirad)) * Math.Pow(Math.Tan((45 + phi / 2) * (Math.PI / 180)), 2);
                double Nc = (1 / Math.Tan(phirad)) * (Nq - 1);
                double Ny = 2 * (Nq - 1) * Math.Tan(phirad);
                // iq is rounded to two decimals before iy and ic reuse it; phi 30 with
                // foundationangle 10° gives 1 − 0.577·0.1745 ≈ 0.90.
                double iq=Math.Round(1-Math.Tan( phirad)*(foundationangle*(Math.PI/180)),2);
                double iy = iq;
                double ic = iq-(1-iq)/(Nc*Math.Tan(phirad));
                double s = 0;
                double s1 = 0;
                double iqc;
                // m is 1.5 when B = L and rises toward 2 for a long base; B/L = 0.5 gives 1.67.
                double m = (2 + B / L) / (1 + B / L);
                // tg, tg1 and tgc reduce the terms for the horizontal component; Eh = 0 makes all
                // three exactly 1.
                double tg=Math.Pow(1-(Eh/(Ev+B*L*delta*(1/Math.Tan(phirad)))),m);
                double Nc1=1/Math.Tan(phirad);
                // cf repeats the denominator term of tg so that tg1 can raise it to m + 1.
                double cf=B*L*delta*Nc1;
                double tg1 = Math.Pow(1 - (Eh / (Ev + cf)), m + 1);
                double tgc = tg - (1 - tg) / (Nc * Math.Tan(phirad));
                if (SelectedSection.Type == dorvatra.forms.SectionType.Plate)
                {
                    // The Plate shape factors use B/L; the Quad and Round values below equal them
                    // at B/L = 1, that is 1 + sin phi and 0.7.
                    s = 1+(B/L)*Math.Sin(phirad);
                    s1 =  1 - 0.3* (B / L);
                    // iqc = (s·Nq − 1)/(Nq − 1) scales the cohesion term together with ic and tgc.
                    iqc = (s * Nq - 1) / (Nq - 1);
                    calcresist = Math.Round( delta * Nc * ic * iqc * tgc+ sigmaq * Nq * iq * s * tg+ 0.5 * gn2 * B * Ny * iy * s1 * tg1 );
                    limitresist = Math.Round(B * L * calcresist);
                }
                else if (SelectedSection.Type == dorvatra.forms.SectionType.Quad)
                {
                    s = 1 + Math.Sin(phirad);
                    s1 = 0.7;
                    iqc = (s * Nq - 1) / (Nq - 1);
                    calcresist = Math.Round(delta * Nc * ic * iqc * tgc + sigmaq * Nq * iq * s * tg + 0.5 * gn2 * B * Ny * iy * s1 * tg1);
                    limitresist = Math.Round(B * B * calcresist);
                }
                else if (SelectedSection.Type== dorvatra.forms.SectionType.Round)
                {
                    s = 1 + Math.Sin(phirad);
                    s1 = 0.7;
                    iqc = (s * Nq - 1) / (Nq - 1);
                    calcresist = Math.Round(delta * Nc * ic * iqc * tgc + sigmaq * Nq * iq * s * tg + 0.5 * gn2 * B * Ny * iy * s1 * tg1);
                    // Round again takes B as the diameter of the area.
                    limitresist = Math.Round(Math.PI * (B / 2) * (B / 2) * calcresist);
                }
            }
            capacity=Math.Round((cfactor * limitresist) / sfactor);
        }
        /// <summary>
        /// Averages N60 over the layers deeper than the length field, then picks or interpolates
        /// between curves in width tied to N60 values of 60, 50, 40, 30, 20, 10 and 5. The result
        /// goes to capacity only.
        /// </summary>
        public void SPTMethod()
        {
           
            double N60 = 0;
            double n = 0;
            double R = 0;
            double Ri = 0;
            for (int i=0;i<t.layers.Count;i++)
            {   
                var ret = t.layers[i].PrepareData();
                // If no layer is deeper, n is 0 and N60 becomes NaN; every comparison below is
                // then false and capacity stays as it was.
                if (length < t.layers[i].depth)
                {
                    N60 += ret["N60"];
                    n++;
                }
            }
            N60 = N60 / n;
            // From 60 up a single power curve applies, with no interpolation.
            if (N60>=60)
            {
                capacity= 731.94 * Math.Pow(width, -0.162);
            }else if (N60<60 && N60>=50)
            {
                Ri = -1.6952 * Math.Pow(width, 3) + 28.395 * Math.Pow(width, 2) - 166.57 * width + 795.79;
                R = 731.94 * Math.Pow(width, -0.162);
                // Between two curves, R belongs to the upper N60 and Ri to the lower one;
                // GetLinearInter blends them according to where N60 lies.
                capacity = GetLinearInter(60, N60, 50, R, Ri);
            }
            else if (N60<50 && N60>=40)
            {
                Ri = 516.81 * Math.Pow(width, -0.215);
                R = -1.6952 * Math.Pow(width, 3) + 28.395 * Math.Pow(width, 2) - 166.57 * width + 795.79;
                capacity = GetLinearInter(50, N60, 40, R, Ri);
            }
            else if (N60 < 40 && N60 >= 30)
            {
                Ri = -1.5072 * Math.Pow(width, 3) + 24.172 * Math.Pow(width, 2) - 130.03 * width + 511.89;
                R = 516.81 * Math.Pow(width, -0.215);
                capacity = GetLinearInter(40, N60, 30, R, Ri);
            }
            else if (N60 < 30 && N60 >= 20)
            {
                Ri = 4.6174 * Math.Pow(width, 2) - 47.428 * width + 287.37;
                R = -1.5072 * Math.Pow(width, 3) + 24.172 * Math.Pow(width, 2) - 130.03 * width + 511.89;
                capacity = GetLinearInter(30, N60, 20, R, Ri);
            }
            else if (N60 < 20 && N60 >= 10)
            {
                Ri = -1.1248 * Math.Pow(width, 3) + 15.288 * Math.Pow(width, 2) - 67.39 * width + 184.28;
                R = 4.6174 * Math.Pow(width, 2) - 47.428 * width + 287.37;
                capacity = GetLinearInter(20, N60, 10, R, Ri);
            }
            else if (N60 < 10 && N60 >= 5)
            {
                Ri = -0.6133 * Math.Pow(width, 3) + 9.5078 * Math.Pow(width, 2) - 47.747 * width + 103.89;
                R = -1.1248 * Math.Pow(width, 3) + 15.288 * Math.Pow(width, 2) - 67.39 * width + 184.28;
                capacity = GetLinearInter(10, N60, 5, R, Ri);
            }
            else if (N60<5)
            {
                Ri = -0.6133 * Math.Pow(width, 3) + 9.5078 * Math.Pow(width, 2) - 47.747 * width + 103.89;
            }
        }
        /// <summary>
        /// Averages unit weight above the base, and phi and the key-20 value from the base down to
        /// the first layer below depth + width/2. It reads the three factors from the SP22 table by
        /// phi and inclination, then applies shape factors from the side ratio. The area is B·L for
        /// every section type.
        /// </summary>
        public void SP22Method()
        {
            CalcMethods d;
            double L = length - 2 * el;
            double B = width - 2 * eb;
            double l_b = length/width;
            double phi = 0;
            double n = 0;
            double gi = 0;
            double cu = 0;
            double n2 = 0;
            // l_b uses the nominal sizes, but the ratio of the effective ones decides whether it
            // is raised to 1.
            if (L / B < 1) l_b = 1;
            double gn2=0;
            for (int i = 0; i < t.layers.Count; i++)
            {
                var ret = t.layers[i].PrepareData();
                if (t.layers[i].depth < depth)
                {
                    gi += ret["Gamma"];
                    n++;
                }
                else
                {
                    d = tp.GetTPCM(t.layers[i].soiltypeclass, 17);
                    phi += t.layers[i].ProcessByMethod(d, null);
                    
                    d = tp.GetTPCM(t.layers[i].soiltypeclass, 20);
                    cu += t.layers[i].ProcessByMethod(d, null);
                    gn2 += ret["Gamma"];
                    n2++;
                }
                if (t.layers[i].depth > depth + width / 2)
                {
                    break;
                }
            }
            gi = gi / n;
            gn2 = gn2 / n2;
            phi = phi / n2;
            cu = cu / n2;
            double Ngg = App.TableShallowSP22.GetNy(phi, verticalangle);
            double Nq = App.TableShallowSP22.GetNq(phi, verticalangle);
            double Ncg = App.TableShallowSP22.GetNc(phi, verticalangle);
            
            // Shape factors: l_b = 2 gives 0.875, 1.75 and 1.15; l_b = 1 gives 0.75, 2.5 and 1.3.
            double news = 1 - 0.25 / l_b;
            double neqs = 1 + 1.5 / l_b;
            double nes = 1 + 0.3 / l_b;
            // Adds the weight below the base times effective B, the weight above times depth, and
            // cu, each with its table factor and shape factor.
            calcresist = Math.Round(Ngg * news*B*gn2+Nq*neqs*gi*depth+Ncg*nes*cu);
            limitresist = Math.Round(B * L * calcresist);
            capacity =Math.Round((cfactor * limitresist) / sfactor);
        }
        /// <summary>
        /// Straight-line value at x2 through (x1, y1) and (x3, y3): x1 60, x2 55, x3 50, y1 700, y3
        /// 600 gives 650. Equal x1 and x3 divide by zero.
        /// </summary>
        public static double GetLinearInter(double x1, double x2, double x3, double y1, double y3) { return (((x2 - x1) * (y3 - y1)) / (x3 - x1)) + y1; }
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            // Copies the handler first so that a subscriber removed between the null check and the
            // call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(prop));
        }
    }
}
