using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DBUtil;

namespace dorvatra.models
{
    /// <summary>
    /// Liquefaction of the soils of one test place (row of table liquifaction: magnitude M and
    /// peak ground acceleration vmax as a fraction of g). Calc runs the simplified procedure
    /// layer by layer: stress reduction rd, magnitude scaling MSF, cyclic stress ratio CSR
    /// (Seed-Idriss), cyclic resistance ratio CRR from CPT (Robertson-Wride / Youd et al. 2001),
    /// SCPTU shear wave velocity (Andrus-Stokoe) or SPT (NCEER, Idriss-Boulanger), and the
    /// factor of safety FS = CRR / CSR; for dynamic probing after GOST it classifies the
    /// liquefaction probability of sands by the penetration pressure Pd. The chosen methods are
    /// the Calc* methods of Calculation; their results go to the layers' calculation plans and to
    /// outDataDT, one row per layer in layer order.
    /// </summary>
    public class Liquifaction
    {
        // Methods of Calculation, by the index of the constructor arguments.
        private static readonly string[] CSRMethods = { "CalcCSRIdriss1999", "CalcCSRRobertson1998" };
        private static readonly string[] RdMethods = { "CalcRDIdriss1999", "CalcRDRobertson1998" };
        private static readonly string[] PSandLiqMethods = { "CalcPSandLiqMin", "CalcPSandLiqAvg" };
        private static readonly string[] CRRMethodsCPT = { "CalcCRRYoud2001CPT", "CalcCRRNCEERCPT" };
        private static readonly string[] CRRMethodsSCPTU = { "CalcCRRAndrus1997SCPTU" };
        private static readonly string[] CRRMethodsSPT = { "CalcCRRNCEERSPT", "CalcCRRIdriss2004SPT", "CalcCRRNCEER75SPT" };

        /// <summary>
        /// Value given to FS of layers that cannot liquefy (soil class other than 2, or not below
        /// the groundwater table); FS of 2 or more means no strain in the horizontal move and
        /// settlement methods.
        /// </summary>
        public const double NonLiquefiableFS = 2.0;

        private enum ProbeKind { CPT, SCPTU, SPT, GOST }

        private ProbeKind kind;
        private int crrIndex;
        private Dictionary<string, CalcMethods> methodCache = new Dictionary<string, CalcMethods>();
        private List<int> calcCharTypes = new List<int>();

        public int id { get; set; }
        public int link_testplaces { get; set; }
        public int link_equipment { get; set; }
        /// <summary>
        /// Earthquake magnitude.
        /// </summary>
        public double M { get; set; }
        /// <summary>
        /// Peak horizontal ground acceleration as a fraction of g (column vmax).
        /// </summary>
        public double amax { get; set; }
        /// <summary>
        /// Static shear stress correction Kα passed to the CRR methods.
        /// </summary>
        public double Kalpha { get; set; }
        /// <summary>
        /// 0 = CSR and rd after Idriss (1999), 1 = after Robertson (1998).
        /// </summary>
        public int CSRMethod { get; set; }
        public int RdMethod { get; set; }
        /// <summary>
        /// 0 = probability from the minimum Pd of the layer, 1 = from the layer-average Pd.
        /// </summary>
        public int PSandLiqMethod { get; set; }
        /// <summary>
        /// Equipment type of the procedure: 1 and 3 CPT, 7 SCPTU, 5 SPT, 6 dynamic probing after
        /// GOST.
        /// </summary>
        public int etid { get; set; }
        public Test test { get; set; }
        /// <summary>
        /// CRR methods available for the equipment type; CRRCm is the one used.
        /// </summary>
        public List<CalcMethods> CRRMethods { get; set; }
        public CalcMethods CRRCm { get; set; }
        /// <summary>
        /// Lateral displacement from the last HorizontalMove calculation, m.
        /// </summary>
        public double HorizontalMove { get; set; }

        public DataTable inpDataDT { get; set; }
        public DataTable outDataDT { get; set; }

        // Column indexes of outDataDT, null where the procedure has no such column.
        public int? qc1nNum { get; set; }
        public int? N160csNum { get; set; }
        public int? VsNum { get; set; }
        public int? PdNum { get; set; }
        public int? PSandLiqNum { get; set; }
        public int? FCNum { get; set; }
        public int? IcNum { get; set; }
        public int? IdNum { get; set; }
        public int? csrNum { get; set; }
        public int? crrNum { get; set; }
        public int? fssNum { get; set; }

        /// <summary>
        /// Liquefaction class (dictionary key PSANDLIQ_*) by the bottom depth of each layer;
        /// filled by Calc for dynamic probing after GOST, null otherwise.
        /// </summary>
        public Dictionary<double, string> liqData { get; set; }

        /// <summary>
        /// Chart label of the normalised penetration resistance column (qc1N or N1(60)cs), in the
        /// current language; it follows the column caption.
        /// </summary>
        public string q1n60Lbl
        {
            get
            {
                int? num = qc1nNum ?? N160csNum;
                if (num == null || outDataDT == null)
                    return "";
                return Convert.ToString(App.Dict.GetValue(outDataDT.Columns[num.Value].Caption, "", false));
            }
        }

        /// <summary>
        /// pid 0 takes the stored row of the test place when there is one (its id, M and vmax
        /// replace pM and pamax). pcsrMethod, prdMethod and ppsandliqMethod index the method
        /// lists above, pcrrMethod the CRR methods of the equipment type; petid null takes the
        /// type of the test's equipment.
        /// </summary>
        public Liquifaction(int pid, int plink_equipment, int pcsrMethod, int prdMethod, double pM, double pamax, Test ptest, int pcrrMethod, double pKalpha, int ppsandliqMethod, int? petid)
        {
            id = pid;
            link_equipment = plink_equipment;
            CSRMethod = pcsrMethod;
            RdMethod = prdMethod;
            M = pM;
            amax = pamax;
            test = ptest;
            crrIndex = pcrrMethod;
            Kalpha = pKalpha;
            PSandLiqMethod = ppsandliqMethod;
            HorizontalMove = 0;
            link_testplaces = test != null && test.link_testplaces != null ? test.link_testplaces.Value : 0;

            if (link_testplaces > 0)
            {
                ResultData rd = App.db.OpenSQLP("select id, m, vmax from liquifaction where link_testplaces = @p1", new object[] { link_testplaces }, false, true);
                if (rd != null && rd.Data != null && rd.Data.Rows.Count > 0)
                {
                    DataRow r = rd.Data.Rows[0];
                    if (id == 0)
                        id = Helper.getInt(r["id"].ToString());
                    if (r["m"].ToString() != "")
                        M = Helper.getDbl(r["m"].ToString());
                    if (r["vmax"].ToString() != "")
                        amax = Helper.getDbl(r["vmax"].ToString());
                }
            }

            SetEtId(petid);
        }

        /// <summary>
        /// Sets the procedure; null takes the equipment type of the test's equipment. When it
        /// changes, the CRR method list and both tables are rebuilt, and Calc is run if the layers
        /// already carry FS, so that outDataDT holds the results.
        /// </summary>
        public void SetEtId(int? petid)
        {
            int et = 0;
            if (petid != null)
                et = petid.Value;
            else if (link_equipment > 0)
            {
                Equipment eq = Equipment.Select(link_equipment.ToString(), false);
                if (eq != null)
                    et = Helper.getInt(eq.equiptype);
            }
            if (CRRMethods != null && et == etid)
                return;
            etid = et;

            switch (etid)
            {
                case 5:
                    kind = ProbeKind.SPT;
                    break;
                case 6:
                    kind = ProbeKind.GOST;
                    break;
                case 7:
                    kind = ProbeKind.SCPTU;
                    break;
                case 1:
                case 3:
                    kind = ProbeKind.CPT;
                    break;
                default:
                    // Other equipment: by the test type (2 = dynamic probing).
                    kind = test != null && test.link_testtypes == 2 ? ProbeKind.SPT : ProbeKind.CPT;
                    break;
            }

            LoadCRRMethods();
            LoadInpData();
            BuildOutTable();
            if (test != null && test.layers != null && test.layers.Count > 0 && test.layers[0].IsCharExists("FS"))
                Calc();
        }

        /// <summary>
        /// CRR methods linked to the equipment type in the database, default ones first; without
        /// any, the Calculation methods of the procedure.
        /// </summary>
        private void LoadCRRMethods()
        {
            CRRMethods = new List<CalcMethods>();
            int crrType = CharTypeId("CRR");
            if (crrType > 0 && etid > 0)
            {
                ResultData rd = App.db.OpenSQLP("select cm.id from calcmethods cm where cm.link_chartypes = @p1 and cm.id in (select link_calcmethods from rmm_eqtypes_calcmethods where link_eqtypes = @p2) order by cm.isdefault desc, cm.id",
                    new object[] { crrType, etid }, false, true);
                if (rd != null && rd.Data != null)
                {
                    foreach (DataRow r in rd.Data.Rows)
                    {
                        var cm = new CalcMethods();
                        cm.Select(Helper.getInt(r["id"].ToString()));
                        if (cm.id > 0 && !string.IsNullOrEmpty(cm.method + cm.equation))
                        {
                            cm.nm = Convert.ToString(App.Dict.GetValue(cm.mnemo, cm.mnemo, false));
                            CRRMethods.Add(cm);
                        }
                    }
                }
            }
            if (CRRMethods.Count == 0)
            {
                string[] names = kind == ProbeKind.SPT ? CRRMethodsSPT : kind == ProbeKind.SCPTU ? CRRMethodsSCPTU : kind == ProbeKind.CPT ? CRRMethodsCPT : new string[0];
                foreach (string n in names)
                    CRRMethods.Add(FindMethod(n, "CRR"));
            }
            CRRCm = CRRMethods.Count == 0 ? null : CRRMethods[crrIndex >= 0 && crrIndex < CRRMethods.Count ? crrIndex : 0];
        }

        /// <summary>
        /// Fills inpDataDT with the layer data the procedure uses, one row per layer.
        /// </summary>
        public void LoadInpData()
        {
            var dt = new DataTable("LiqInput");
            AddColumn(dt, "ID", "ID", typeof(int));
            AddColumn(dt, "DEPTH", "LBL_DEPTH", typeof(double));
            AddColumn(dt, "SOILTYPE", "LBL_SOILTYPE", typeof(string));
            string[] prms;
            string[] captions;
            switch (kind)
            {
                case ProbeKind.SPT:
                    prms = new[] { "N60", "SigmaV", "SigmaV2" };
                    captions = new[] { "LBL_N60", "LBL_CHR_SIGMAV", "LBL_CHR_SIGMAV2" };
                    break;
                case ProbeKind.GOST:
                    prms = new[] { "Pd", "Pdavg", "SigmaV", "SigmaV2" };
                    captions = new[] { "LBL_PD", "LBL_PDAVG", "LBL_CHR_SIGMAV", "LBL_CHR_SIGMAV2" };
                    break;
                case ProbeKind.SCPTU:
                    prms = new[] { "qc", "fs", "SigmaV", "SigmaV2", "Ic", "Vs" };
                    captions = new[] { "LBL_CHR_QC", "LBL_CHR_FS", "LBL_CHR_SIGMAV", "LBL_CHR_SIGMAV2", "LBL_IC", "LBL_LFVS" };
                    break;
                default:
                    prms = new[] { "qc", "fs", "SigmaV", "SigmaV2", "Ic" };
                    captions = new[] { "LBL_CHR_QC", "LBL_CHR_FS", "LBL_CHR_SIGMAV", "LBL_CHR_SIGMAV2", "LBL_IC" };
                    break;
            }
            for (int k = 0; k < prms.Length; k++)
                AddColumn(dt, prms[k].ToUpper(), captions[k], typeof(double));

            if (test != null && test.layers != null)
            {
                foreach (Layer l in test.layers)
                {
                    DataRow r = dt.NewRow();
                    r[0] = l.id;
                    r[1] = Math.Round(l.depth, 2);
                    r[2] = l.soiltype_s ?? "";
                    for (int k = 0; k < prms.Length; k++)
                        r[3 + k] = Math.Round(ParamVal(l, prms[k]), 3);
                    dt.Rows.Add(r);
                }
            }
            inpDataDT = dt;
        }

        /// <summary>
        /// Creates the empty output table of the procedure and sets the column indexes. The first
        /// columns are fixed, other code reads them by position: 3 qc1N (CPT) or N1(60)cs (SPT),
        /// 4 FC, 6 relative density, 7 CSR; FS is column 9 for CPT and 8 for SPT.
        /// </summary>
        private void BuildOutTable()
        {
            qc1nNum = null; N160csNum = null; VsNum = null; PdNum = null; PSandLiqNum = null;
            FCNum = null; IcNum = null; IdNum = null; csrNum = null; crrNum = null; fssNum = null;
            liqData = null;

            var dt = new DataTable("LiqOutput");
            AddColumn(dt, "ID", "ID", typeof(int));
            AddColumn(dt, "DEPTH", "LBL_DEPTH", typeof(double));
            AddColumn(dt, "SOILTYPE", "LBL_SOILTYPE", typeof(string));
            switch (kind)
            {
                case ProbeKind.GOST:
                    AddColumn(dt, "PD", "LBL_PD", typeof(double));
                    AddColumn(dt, "PDAVG", "LBL_PDAVG", typeof(double));
                    AddColumn(dt, "PSANDLIQ", "LBL_PSANDLIQ", typeof(string));
                    PdNum = 3;
                    PSandLiqNum = 5;
                    break;
                case ProbeKind.SPT:
                    AddColumn(dt, "N160CS", "LBL_N160CS", typeof(double));
                    AddColumn(dt, "FC", "LBL_FC", typeof(double));
                    AddColumn(dt, "N60", "LBL_N60", typeof(double));
                    AddColumn(dt, "DR", "LBL_ID", typeof(double));
                    AddColumn(dt, "CSR", "LGD_CSR", typeof(double));
                    AddColumn(dt, "FS", "LBL_LFFS", typeof(double));
                    AddColumn(dt, "CRR", "LBL_CRR", typeof(double));
                    AddColumn(dt, "RD", "LBL_RD", typeof(double));
                    AddColumn(dt, "MSF", "LBL_MSF", typeof(double));
                    N160csNum = 3; FCNum = 4; IdNum = 6; csrNum = 7; fssNum = 8; crrNum = 9;
                    break;
                default:
                    AddColumn(dt, "QC1N", "LBL_QC1N", typeof(double));
                    AddColumn(dt, "FC", "LBL_FC", typeof(double));
                    AddColumn(dt, "IC", "LBL_IC", typeof(double));
                    AddColumn(dt, "DR", "LBL_ID", typeof(double));
                    AddColumn(dt, "CSR", "LGD_CSR", typeof(double));
                    AddColumn(dt, "CRR", "LBL_CRR", typeof(double));
                    AddColumn(dt, "FS", "LBL_LFFS", typeof(double));
                    AddColumn(dt, "RD", "LBL_RD", typeof(double));
                    AddColumn(dt, "MSF", "LBL_MSF", typeof(double));
                    qc1nNum = 3; FCNum = 4; IcNum = 5; IdNum = 6; csrNum = 7; crrNum = 8; fssNum = 9;
                    if (kind == ProbeKind.SCPTU)
                    {
                        AddColumn(dt, "VS", "LBL_LFVS", typeof(double));
                        VsNum = 12;
                    }
                    break;
            }
            // The sand captions of the CRR method with id 263 (see Liquifaction_Form).
            if (CRRCm != null && CRRCm.id == 263 && crrNum != null)
            {
                dt.Columns[crrNum.Value].Caption = "LBL_CRR_SAND";
                if (qc1nNum != null)
                    dt.Columns[qc1nNum.Value].Caption = "LBL_QC1N_SAND";
            }
            outDataDT = dt;
        }

        /// <summary>
        /// Runs the procedure for every layer of the test, stores the results in the layers'
        /// plans (in memory; Save writes them) and refills outDataDT.
        /// </summary>
        public void Calc()
        {
            BuildOutTable();
            calcCharTypes.Clear();
            if (test == null || test.layers == null)
                return;

            if (kind == ProbeKind.GOST)
            {
                CalcGost();
                return;
            }

            CalcMethods rdCm = FindMethod(RdMethods[Index(RdMethod, RdMethods.Length)], "rd");
            CalcMethods msfCm = FindMethod("CalcMSF", "MSF");
            CalcMethods csrCm = FindMethod(CSRMethods[Index(CSRMethod, CSRMethods.Length)], "CSR");
            CalcMethods fsCm = FindMethod("CalcFS", "FS");
            CalcMethods qc1nCm = FindMethod("Calcqc1nCPT", "qc1n");
            // The fines correction of the CRR curve: Idriss-Boulanger (2004) for their curve,
            // Idriss-Seed (Youd et al. 2001) otherwise.
            CalcMethods n160csCm = CRRCm != null && CRRCm.method == "CalcCRRIdriss2004SPT"
                ? FindMethod("CalcN60csIdriss2004SPT", "N160cs") : FindMethod("CalcN60csSPT", "N160cs");
            double gwl = test.GetGwLevel();

            foreach (Layer l in test.layers)
            {
                Dictionary<string, double> data = PrepareData(l);
                data["M"] = M;
                data["amax"] = amax;
                data["Kalpha"] = Kalpha;
                int stclass = (int)Get(data, "soiltypeclass");

                double rd = Run(l, rdCm, data);
                data["rd"] = rd;
                double msf = Run(l, msfCm, data);
                data["MSF"] = msf;
                double csr = Run(l, csrCm, data);
                data["CSR"] = csr;

                double fc = FinesContent(data);
                data["FC"] = fc;
                double penetration, dr, ic = 0, vs = 0, n60 = 0;
                if (kind == ProbeKind.SPT)
                {
                    // Liao-Whitman overburden correction, CN at most 1.7.
                    n60 = Get(data, "N60");
                    double sv2 = Get(data, "SigmaV2");
                    double cn = sv2 > 0 ? Math.Min(1.7, Math.Sqrt(100.0 / sv2)) : 1.7;
                    double n160 = cn * n60;
                    // CalcN60csSPT applies the fines correction to "N60": it is given N1(60) here.
                    var spt = new Dictionary<string, double>(data);
                    spt["N60"] = n160;
                    penetration = Run(l, n160csCm, spt);
                    data["N160cs"] = penetration;
                    // Relative density after Idriss-Boulanger (2008), Dr = sqrt(N1(60) / 46).
                    dr = 100 * Math.Min(1, Math.Sqrt(Math.Max(0, n160) / 46.0));
                }
                else
                {
                    ic = Get(data, "Ic");
                    // Without a pore pressure reading qt equals qc (kPa).
                    if (!data.ContainsKey("qt"))
                        data["qt"] = Get(data, "qc") * 1000;
                    penetration = Run(l, qc1nCm, data);
                    data["qc1n"] = penetration;
                    // Relative density after Idriss-Boulanger (2008), Dr = 0.478 qc1N^0.264 - 1.063.
                    dr = penetration > 0 ? 100 * Math.Max(0, Math.Min(1, 0.478 * Math.Pow(penetration, 0.264) - 1.063)) : 0;
                    if (kind == ProbeKind.SCPTU)
                    {
                        vs = ShearWaveVelocity(data);
                        data["Vs"] = vs;
                    }
                }
                data["Id"] = dr;

                double crr = CRRCm != null ? Run(l, CRRCm, data) : 0;
                data["CRR"] = crr;
                // Only saturated sands liquefy: a layer whose bottom lies at or above the
                // groundwater table, or any layer where no groundwater was met, keeps the FS
                // of non-liquefiable soil.
                bool saturated = gwl > 0 && l.depth > gwl;
                double fs = Run(l, fsCm, data, stclass == 2 && saturated ? (double?)null : NonLiquefiableFS);

                DataRow r = outDataDT.NewRow();
                r[0] = l.id;
                r[1] = Math.Round(l.depth, 2);
                r[2] = l.soiltype_s ?? "";
                r[3] = Num(penetration, 2);
                r[4] = Num(fc, 1);
                if (kind == ProbeKind.SPT)
                {
                    r[5] = Num(n60, 1);
                    r[6] = Num(dr, 1);
                    r[7] = Num(csr, 3);
                    r[8] = Num(fs, 3);
                    r[9] = Num(crr, 3);
                }
                else
                {
                    r[5] = Num(ic, 3);
                    r[6] = Num(dr, 1);
                    r[7] = Num(csr, 3);
                    r[8] = Num(crr, 3);
                    r[9] = Num(fs, 3);
                }
                r[10] = Num(rd, 3);
                r[11] = Num(msf, 3);
                if (kind == ProbeKind.SCPTU)
                    r[12] = Num(vs, 1);
                outDataDT.Rows.Add(r);
            }
        }

        /// <summary>
        /// Dynamic probing after GOST: the liquefaction class of the sands from Pd (classes and
        /// bands of Calculation.CalcPSandLiqMin / CalcPSandLiqAvg); other soils get
        /// PSANDLIQ_IMPOSSIBLE_CLAY.
        /// </summary>
        private void CalcGost()
        {
            liqData = new Dictionary<double, string>();
            try
            {
                test.GetPdavg();
            }
            catch (Exception e)
            {
                SYSTEM_Logging.ErrorLog("Liquifaction Pdavg " + e.Message);
            }
            CalcMethods cm = FindMethod(PSandLiqMethods[Index(PSandLiqMethod, PSandLiqMethods.Length)], "PSandLiq");
            foreach (Layer l in test.layers)
            {
                Dictionary<string, double> data = PrepareData(l);
                string cls = "PSANDLIQ_IMPOSSIBLE_CLAY";
                if ((int)Get(data, "soiltypeclass") == 2)
                    Run(l, cm, data, null, out cls);
                if (!string.IsNullOrEmpty(cls))
                    liqData[l.depth] = cls;
                DataRow r = outDataDT.NewRow();
                r[0] = l.id;
                r[1] = Math.Round(l.depth, 2);
                r[2] = l.soiltype_s ?? "";
                r[3] = Num(Get(data, "Pd"), 2);
                r[4] = Num(Get(data, "Pdavg"), 2);
                r[5] = cls == "" ? "" : Convert.ToString(App.Dict.GetValue(cls, cls, false));
                outDataDT.Rows.Add(r);
            }
        }

        /// <summary>
        /// Writes M and vmax to table liquifaction and the calculated characteristics of the
        /// layers.
        /// </summary>
        public void Save()
        {
            if (id == 0)
                id = App.db.GetId("liquifaction");
            App.db.ExecSQLP("update or insert into liquifaction (id, link_testplaces, m, vmax) values (@p1, @p2, @p3, @p4)",
                new object[] { id, link_testplaces, M, amax });
            if (test != null && test.layers != null && calcCharTypes.Count > 0)
            {
                foreach (Layer l in test.layers)
                {
                    if (l.calcplan == null)
                        l.calcplan = new CalcPlan(l.id, true);
                }
                test.GetAllIds(true);
                test.SaveChars(calcCharTypes.ToArray());
            }
        }

        /// <summary>
        /// Runs one method for the layer. A method of a known characteristic type replaces the
        /// layer's calculation of that type, keeping its ids so that Save overwrites the stored
        /// row. A method that fails gives 0. pval, when given, is stored instead of running.
        /// </summary>
        private double Run(Layer l, CalcMethods cm, Dictionary<string, double> data, double? pval = null)
        {
            string valstr;
            return Run(l, cm, data, pval, out valstr);
        }

        private double Run(Layer l, CalcMethods cm, Dictionary<string, double> data, double? pval, out string valstr)
        {
            valstr = "";
            if (cm == null)
                return 0;
            if (l.calcplan == null)
                l.calcplan = new CalcPlan(0, l.id);
            Calculation old = cm.chartype > 0 ? l.calcplan.calculations.FirstOrDefault(x => x.chartype == cm.chartype) : null;
            var cl = new Calculation(old != null ? old.id : 0, old != null ? old.calcplan : l.calcplan.id, cm.chartype, cm.id,
                old != null && old.calcchar != null ? old.calcchar.id : 0, 0, "");
            if (pval != null)
                cl.calcchar.val = pval.Value;
            else
            {
                try
                {
                    cl.Calculate(data, cm);
                }
                catch (Exception e)
                {
                    SYSTEM_Logging.ErrorLog("Liquifaction " + cm.method + " layer " + l.id + ": " + e.Message);
                    cl.calcchar.val = 0;
                }
            }
            if (double.IsNaN(cl.calcchar.val) || double.IsInfinity(cl.calcchar.val))
                cl.calcchar.val = 0;
            valstr = cl.calcchar.valstr ?? "";
            if (cm.chartype > 0)
            {
                if (old != null)
                    l.calcplan.calculations[l.calcplan.calculations.IndexOf(old)] = cl;
                else
                    l.calcplan.calculations.Add(cl);
                if (!calcCharTypes.Contains(cm.chartype))
                    calcCharTypes.Add(cm.chartype);
            }
            return cl.calcchar.val;
        }

        /// <summary>
        /// The calculation method with this Calculation method name from table calcmethods; when
        /// the table has none, a method object of that name whose characteristic type is looked
        /// up by charName.
        /// </summary>
        private CalcMethods FindMethod(string method, string charName)
        {
            CalcMethods cm;
            if (methodCache.TryGetValue(method, out cm))
                return cm;
            cm = null;
            ResultData rd = App.db.OpenSQLP("select cm.id from calcmethods cm where cm.method = @p1 order by cm.id", new object[] { method }, false, true);
            if (rd != null && rd.Data != null && rd.Data.Rows.Count > 0)
            {
                cm = new CalcMethods();
                cm.Select(Helper.getInt(rd.Data.Rows[0]["id"].ToString()));
                if (cm.id == 0)
                    cm = null;
            }
            if (cm == null)
            {
                cm = new CalcMethods();
                cm.mnemo = method;
                cm.method = method;
                cm.addprmnm = "";
                cm.equation = "";
                cm.chartype = CharTypeId(charName);
            }
            cm.nm = Convert.ToString(App.Dict.GetValue(cm.mnemo, cm.mnemo, false));
            methodCache[method] = cm;
            return cm;
        }

        private static int CharTypeId(string name)
        {
            if (App.CharTypes != null && App.CharTypes.ContainsKey(name))
                return App.CharTypes[name];
            return 0;
        }

        /// <summary>
        /// The layer's inputs (Layer.PrepareData); when those cannot be gathered, its soil class,
        /// depth and measured parameters.
        /// </summary>
        private Dictionary<string, double> PrepareData(Layer l)
        {
            try
            {
                return l.PrepareData();
            }
            catch (Exception e)
            {
                SYSTEM_Logging.ErrorLog("Liquifaction PrepareData layer " + l.id + ": " + e.Message);
            }
            var data = new Dictionary<string, double>();
            data["soiltype"] = l.soiltype;
            data["soiltypeclass"] = App.soiltypes.GetSoilTypeClass(l.soiltype);
            data["depth"] = l.depth;
            foreach (TestParam p in l.TestParams)
            {
                if (App.ParamTypes2.ContainsKey(p.paramtype))
                    data[App.ParamTypes2[p.paramtype]] = p.val;
            }
            if (!data.ContainsKey("Gamma"))
                data["Gamma"] = 18;
            return data;
        }

        /// <summary>
        /// Fines content, %: the laboratory value, else a stored FC, else for CPT Robertson-Wride
        /// (1998) FC = 1.75 Ic^3.25 - 3.7 (0 below Ic 1.26, 100 above 3.5); 0 when unknown.
        /// </summary>
        private double FinesContent(Dictionary<string, double> data)
        {
            if (Get(data, "labFC") > 0)
                return Get(data, "labFC");
            if (Get(data, "FC") > 0)
                return Get(data, "FC");
            if (kind == ProbeKind.SPT)
                return 0;
            double ic = Get(data, "Ic");
            if (ic < 1.26)
                return 0;
            if (ic > 3.5)
                return 100;
            return Math.Max(0, Math.Min(100, 1.75 * Math.Pow(ic, 3.25) - 3.7));
        }

        /// <summary>
        /// Measured Vs, m/s; without one, the estimate from qc and fs used by Test when it
        /// processes CPT data.
        /// </summary>
        private static double ShearWaveVelocity(Dictionary<string, double> data)
        {
            double vs = Get(data, "Vs");
            if (vs > 0)
                return vs;
            double qc = Get(data, "qc");
            double fs = Get(data, "fs");
            double qt = Get(data, "qt");
            if (qt <= 0)
                qt = qc * 1000;
            if (qc <= 0 || fs <= 0 || qt <= 0)
                return 0;
            double b = 10.1 * Math.Log10(qc * 1000d) - 11.4;
            if (b <= 0)
                return 0;
            return Math.Pow(b, 1.67) * Math.Pow(100d * fs / qt, 0.3);
        }

        private double ParamVal(Layer l, string name)
        {
            if (name == "Vs" && kind == ProbeKind.SCPTU)
            {
                var data = new Dictionary<string, double>();
                data["Vs"] = Get(l, "Vs");
                data["qc"] = Get(l, "qc");
                data["fs"] = Get(l, "fs");
                data["qt"] = Get(l, "qt");
                return ShearWaveVelocity(data);
            }
            return Get(l, name);
        }

        private static double Get(Layer l, string name)
        {
            if (App.ParamTypes == null || !App.ParamTypes.ContainsKey(name))
                return 0;
            return l.GetParamVal(name);
        }

        private static double Get(Dictionary<string, double> data, string key)
        {
            double v;
            return data.TryGetValue(key, out v) ? v : 0;
        }

        private static int Index(int i, int count)
        {
            return i >= 0 && i < count ? i : 0;
        }

        private static double Num(double v, int digits)
        {
            if (double.IsNaN(v) || double.IsInfinity(v))
                return 0;
            return Math.Round(v, digits);
        }

        private static void AddColumn(DataTable dt, string name, string caption, Type type)
        {
            var c = new DataColumn(name, type);
            c.Caption = caption;
            dt.Columns.Add(c);
        }
    }
}
