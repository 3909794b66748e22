/*
 * Models one soil layer of a test at a given depth, together with its measured parameters
 * (TestParams) and its calculation plan. Parameters are matched by numeric type id, and
 * App.ParamTypes maps a parameter name to that id. PrepareData gathers the layer's fields,
 * parameters, earlier calculation results, dissipation-test, test-place and lab-sample values into
 * one name-to-value dictionary. Process and ProcessByMethod pass that dictionary to
 * Calculation.Calculate. The Get and IsCharExists members then read results back from calcplan.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace dorvatra.models
{
    public class Layer
    {
        public int id { get; set; }
        public int test { get; set; }
        public int tpid { get; set; }

        public double depth { get; set; }
        public int soiltype { get; set; }
        public int soiltype2010 { get; set; }
        public string soiltype_s { get; set; }
        public string color { get { return App.soiltypes.GetSoilTypeColor(this.soiltype); } }
        /// <summary>
        /// Finds the layer of the same test with the largest depth still above this one and returns
        /// the gap. For layers at 1.5 and 4.0 the thickness of the 4.0 layer is 2.5, and the top
        /// layer at 1.5 gets its own depth, 1.5. The test is looked up by tpid.
        /// </summary>
        public double thickness { get { Test tst = App.prj.GetTestByTestplace(tpid); foreach (Layer l in tst.layers.Where(x => x.depth < this.depth).OrderByDescending(x => x.depth)) { return (this.depth - l.depth); } return this.depth; } }
        public string color2010 { get; set; }
        public int gensoiltype { get; set; }
        public int num { get; set; }
        public int num2010 { get; set; }
        public List<TestParam> TestParams { get; set; }
        public CalcPlan calcplan { get; set; }

        public int soiltypeclass
        {
            get { return App.soiltypes.GetSoilTypeClass(this.soiltype); }
        }

        /// <summary>
        /// Loads the layer row for the current language from v_layers, then each test parameter by
        /// id, then the calculation plan. If several calcplan rows exist the last one read is kept,
        /// and with none calcplan stays null. tpid is not read here, so it must be assigned before
        /// thickness or PrepareData are used.
        /// </summary>
        public Layer(int pid)
        {
            this.id = pid;
            DBUtil.ResultData res = App.db.OpenSQLP("select * from v_layers where id = @p1 and lng=@p2",new object[] {this.id, App.idLng},false,true);
            foreach(System.Data.DataRow r in res.Data.Rows) 
            {                
                this.test = DBUtil.Helper.getInt(r["link_tests"].ToString());
               
                this.depth = DBUtil.Helper.getDbl(r["depth"].ToString());
                this.soiltype = DBUtil.Helper.getInt(r["link_soiltypes"].ToString());
                this.gensoiltype = DBUtil.Helper.getInt(r["link_gensoiltypes"].ToString());
                this.num = DBUtil.Helper.getInt(r["num"].ToString());
                this.soiltype_s = r["soiltype"].ToString();
                this.soiltype2010 = DBUtil.Helper.getInt(r["link_soiltypes2010"].ToString());
                this.num2010 = DBUtil.Helper.getInt(r["num2010"].ToString());
                this.color2010 = r["color2010"].ToString();
            }
            this.TestParams = new List<TestParam>();
            DBUtil.ResultData res2 = App.db.OpenSQLP("select id from testparams where link_layers = @p1", new object[] {this.id },false,true);
            foreach (System.Data.DataRow r2 in res2.Data.Rows)
            {
                TestParam tp = new TestParam(Int32.Parse(r2["id"].ToString()));
                this.TestParams.Add(tp);
            }

            DBUtil.ResultData res3 = App.db.OpenSQLP("select id from calcplan where link_layers = @p1", new object[] { this.id }, false, true);
            foreach (System.Data.DataRow r2 in res3.Data.Rows)
            {
                this.calcplan = new CalcPlan(Int32.Parse(r2["id"].ToString()));
            }
        }
        /// <summary>
        /// Takes a fresh id from the layers generator immediately, so parameters added later are
        /// linked to a real id.
        /// </summary>
        public Layer(int ptpid, int ptest, double pdepth, int pnum = 0, int psoiltype = 0, int pgensoiltype = 0)
        {
            this.id = App.db.GetId("layers");
            this.tpid = ptpid;
            this.test = ptest;
            this.depth = pdepth;
            this.soiltype = psoiltype;
            this.gensoiltype = pgensoiltype;
            this.num = pnum;
            this.TestParams = new List<TestParam>();
            this.calcplan = new CalcPlan(this.id, true);
        }
        public Layer(int pid, int ptpid, int ptest, double pdepth, int pnum = 0, int psoiltype = 0, int pgensoiltype = 0, string psoiltype_s = "", string pcolor = "")
        {
            this.id = pid;
            this.tpid = ptpid;
            this.test = ptest;
            this.depth = pdepth;
            this.soiltype = psoiltype;
            this.soiltype_s = psoiltype_s;
            this.gensoiltype = pgensoiltype;
            this.num = pnum;
            this.TestParams = new List<TestParam>();
            this.calcplan = new CalcPlan(0, this.id);
        }
        /// <summary>
        /// Inserts or updates the layer, then saves each parameter and the plan. A zero id gets a
        /// new one first, and the parameters and the plan are repointed to it before they are saved.
        /// </summary>
        public void Save(bool commit = true)
        {
            // The new id is pushed into every parameter and the plan before anything is written,
            // so their link columns point at the new layer row.
            if (this.id == 0)
            {
                this.id = App.db.GetId("layers");
                foreach (TestParam tp in TestParams)
                    tp.layer = this.id;
                if (calcplan != null)
                    calcplan.layer = this.id;
            }
            object soiltype = new object();
            soiltype = null;
            object soiltype2010 = new object();
            soiltype2010 = null;
            object gensoiltype = new object();
            gensoiltype = null;
            // Zero ids are sent as null, so the link columns get SQL NULL instead of a reference
            // to a nonexistent row 0.
            if (this.soiltype != 0) soiltype = this.soiltype;
            if (this.soiltype2010 != 0) soiltype2010 = this.soiltype2010;
            if (this.gensoiltype != 0) gensoiltype = this.gensoiltype;
            // The commit flag is passed to the layer, its parameters and its plan alike, so a
            // caller can group all of them in one transaction.
            App.db.ExecSQLP("update or insert into layers (id, link_tests, depth, link_soiltypes, link_gensoiltypes, num, link_soiltypes2010, num2010) values(@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)", new object[] { this.id, this.test, this.depth, soiltype, gensoiltype, this.num, soiltype2010, this.num2010 }, commit);
            foreach (TestParam tp in TestParams)
                tp.Save(commit);
            if (calcplan != null)
                calcplan.Save(commit);
        }
        /// <summary>
        /// Deletes the row with the given id, which need not be this layer's, and touches only the
        /// layers table.
        /// </summary>
        public void Delete(int pid)
        {
            App.db.ExecSQLP("delete from layers where id = @p1", new object[] {pid}
            );
        }
        /// <summary>
        /// Appends without checking for an existing parameter of the same type, unlike the
        /// name-based overload.
        /// </summary>
        public void AddParam(int plink_paramtypes, double pval)
        {
            TestParam tp = new TestParam(plink_paramtypes, this.id, pval);
            this.TestParams.Add(tp);
        }
        public void AddParam(int pid, int plink_paramtypes, double pval)
        {
            TestParam tp = new TestParam(pid, plink_paramtypes, this.id, pval);
            this.TestParams.Add(tp);
        }
        public bool isParamExists(int pid)
        {
            foreach (TestParam tp in TestParams)
                if (tp.paramtype == pid)
                    return true;
            return false;
        }
        /// <summary>
        /// When the type already exists its value is overwritten through SetParamVal and pid is
        /// ignored.
        /// </summary>
        public void AddParam(int pid, string pnm, double pval)
        {
            int tpid = App.ParamTypes[pnm];
            if (!isParamExists(tpid))
            {
                TestParam tp = new TestParam(pid, tpid, this.id, pval);
                this.TestParams.Add(tp);
            }
            else
            {
                SetParamVal(pnm, pval);
            }
        }
        /// <summary>
        /// Returns the first matching parameter's value. A missing parameter gives 0, the same as a
        /// stored zero.
        /// </summary>
        public double GetParamVal(string pnm)
        {
            int tpid = App.ParamTypes[pnm];
            foreach (TestParam tp in TestParams)
                if (tp.paramtype == tpid)
                    return tp.val;
            return 0;
        }
        /// <summary>
        /// Updates the first parameter of that type, or appends a new one with no id when none
        /// exists.
        /// </summary>
        public void SetParamVal(string pnm, double val)
        {
            int tpid = App.ParamTypes[pnm];
            foreach (TestParam tp in TestParams)            
                if (tp.paramtype == tpid)
                {
                    tp.val = val;
                    return;
                }
            TestParams.Add(new TestParam(tpid, this.id, val));
        }

        /// <summary>
        /// Keys are added with Dictionary.Add, so AddPrm or a parameter name that repeats an
        /// earlier key throws. Later steps check ContainsKey and keep the first value. calcplan
        /// must not be null here.
        /// </summary>
        public Dictionary<string,double> PrepareData(string AddPrm ="", double AddVal = 0)
        {
            Dictionary<string,double> iv = new Dictionary<string,double>();
            iv.Add("soiltype", this.soiltype);
            iv.Add("gensoiltype", this.gensoiltype);
            iv.Add("soiltypeclass", App.soiltypes.GetSoilTypeClass(this.soiltype));

            iv.Add("depth", this.depth);
            iv.Add("thickness", this.thickness);
            if (AddPrm != null && AddPrm != "")
            {
                iv.Add(AddPrm, AddVal);
            }
            foreach (TestParam tp in this.TestParams)
            {
                iv.Add(App.ParamTypes2[tp.paramtype], tp.val);
            }
            foreach (Calculation c in calcplan.calculations)
            {
                // cm is the method set at the test place for this soil class and characteristic.
                // If it is 0, the first calculation of that characteristic wins. Otherwise only a
                // calculation made with method cm is taken, so a characteristic with no such
                // calculation stays absent.
                int cm = App.prj.GetTestPlace(tpid).GetTPCMid(App.soiltypes.GetSoilTypeClass(this.soiltype), c.chartype);
                if (cm == 0)
                {
                    if (!iv.ContainsKey(App.CharTypes2[c.chartype]))
                    {
                        iv.Add(App.CharTypes2[c.chartype], c.calcchar.val);
                    }
                }
                else
                {
                    if (!iv.ContainsKey(App.CharTypes2[c.chartype]) && c.calcmethod == cm)
                        iv.Add(App.CharTypes2[c.chartype], c.calcchar.val);
                }
            }
            // Gamma falls back to 18 when neither a parameter nor a calculation supplied it.
            if (!iv.ContainsKey("Gamma")) iv.Add("Gamma", 18);
            //Дисперсионный тест.
            if (iv.ContainsKey("t, %"))
            {
                // When "t, %" is present, each dissipation test whose depth equals this layer's
                // depth exactly adds "tproc". GetT receives that percentage and the test's U0 at
                // this depth.
                Test t = App.prj.GetTestByTestplace(this.tpid);
                List<DissipationTest> dtests = DissipationTest.getByTestPlace(this.tpid);
                // Only the first dissipation test's data is checked before all of them are
                // scanned.
                if (dtests.Count >=1) 
                {
                    if (dtests[0].testData.Data != null)
                    {
                        foreach (DissipationTest dt in dtests)
                        {
                            if (dt.depth == this.depth)
                                iv.Add("tproc", dt.GetT(iv["t, %"], t.GetU0(this.depth, 10)));
                        }
                    }
                }
            }
            // eqd and probediameter come from the first test of the test place, so Tests must not
            // be empty.
            TestPlace tplace = App.prj.GetTestPlace(tpid);
            iv.Add("eqd", tplace.Tests[0].eqd);
            iv.Add("probediameter", tplace.Tests[0].probediameter);
 
            // For each sample, the record nearest this layer's depth is used, and on equal
            // distance the earlier record wins. With the layer at 3.0 and records at 2.0 and 3.5,
            // the value at 3.5 is taken. A sample with no records gives 0, and only the first
            // sample per characteristic is stored under "lab" plus its name.
            if (tplace.Samples != null)
                foreach (Sample smpl in tplace.Samples)
                {
                    string chartypestr = App.CharTypes2[smpl.link_chartype];
                    double mindpth = 9.999999999999e+12;
                    double val = 0;
                    foreach (SampleData sd in smpl.recs)
                    {
                        if (Math.Abs(sd.depth - this.depth) < mindpth)
                        {
                            mindpth = Math.Abs(sd.depth - this.depth);
                            val = sd.val;
                        }
                    }
                    if (!iv.ContainsKey("lab" + chartypestr))
                        iv.Add("lab" + chartypestr, val);
                }
            return iv;
        }

        /// <summary>
        /// For each method id in res whose mnemo appears in nameslist, runs the method without
        /// adding it to the plan. Each nonzero result, rounded to two decimals, goes into slot i.
        /// The last slot holds their mean, so results 10.12 and 12 give 11.06. Zero results are
        /// left out of the mean, and if none remain the mean is 0.
        /// </summary>
        public double[] GetNormativeParamValues(int idCharType, int eqtype, DBUtil.ResultData res, List<string> nameslist)
        {
            CalcMethods cm;
            double norm = 0;
            CalcPlan cpl = null;
            int num = 0;
            double? res2 = 0;
            double[] rez = new double[nameslist.Count + 1];
            for (int i = 0; i < res.Data.Rows.Count; i++)
            {
                cm = new CalcMethods();
                cm.Select(DBUtil.Helper.getInt(res.Data.Rows[i]["id"].ToString()));
                for (int j = 0; j < nameslist.Count; j++)
                {
                    if (nameslist[j] == cm.mnemo)
                    {
                        res2 = ProcessByMethod(cm, cpl, false);
                        if (res2 != 0 && res2 != null)
                        {
                            rez[i] = Math.Round(Convert.ToDouble(res2), 2);
                            norm = norm + Math.Round(Convert.ToDouble(res2), 2);
                            num++;
                            break;
                        }
                    }
                }
            }
            if (num > 0)
                rez[rez.Length - 1] = Math.Round(norm / num, 2);
            else
                rez[rez.Length - 1] = 0;

            return rez;
        }

        /// <summary>
        /// Same selection and rounding as GetNormativeParamValues, but only the mean is returned.
        /// </summary>
        public double GetNormativeParamValue(int idCharType, int eqtype, DBUtil.ResultData res, List<string> nameslist)
        {
            CalcMethods cm;
            double norm = 0;
            CalcPlan cpl = null;
            int num = 0;
            double? res2 = 0;
            double[] rez = new double[nameslist.Count + 1];
            for (int i = 0; i < res.Data.Rows.Count; i++)
            {
                cm = new CalcMethods();
                cm.Select(DBUtil.Helper.getInt(res.Data.Rows[i]["id"].ToString()));
                for (int j = 0; j < nameslist.Count; j++)
                {
                    if (nameslist[j] == cm.mnemo)
                    {
                        res2 = ProcessByMethod(cm, cpl, false);
                        if (res2 != 0 && res2 != null)
                        {
                            rez[i] = Math.Round(Convert.ToDouble(res2), 2);
                            norm = norm + Math.Round(Convert.ToDouble(res2), 2);
                            num++;
                            break;
                        }
                    }
                }
            }
            return num > 0 ? Math.Round(norm / num, 2) : 0;
        }

        public void Process(List<CalcMethods> CMList)
        {
            // The plan is replaced before running, so earlier results are dropped. Each result is
            // added before the next method's PrepareData, so later methods of the run see earlier
            // ones.
            this.calcplan = new CalcPlan(0, this.id);
            foreach (CalcMethods CM in CMList)
            {
                if (CM.stclass == App.soiltypes.GetSoilTypeClass(this.soiltype))
                {
                    Calculation cl = new Calculation(0, this.calcplan.id, CM.chartype, CM.id, 0, 0, "");
                    cl.Calculate(this.PrepareData(CM.addprmnm, CM.addprmval), CM);
                    calcplan.calculations.Add(cl);
                }
            }
        }
        /// <summary>
        /// The value -1000000 means "calculate"; any other pval is stored as the result without
        /// calculating.
        /// </summary>
        public double ProcessByMethod(CalcMethods cm, CalcPlan ppl=null, bool addtoplan = false, double pval = -1000000)
        {
            string valstrvar;
            return ProcessByMethod(cm,out valstrvar, ppl, addtoplan, pval);
        }
        public double ProcessByMethod(CalcMethods cm, out string valstr, CalcPlan ppl = null, bool addtoplan = false, double pval = -1000000)
        {
            if (cm == null)
            {
                valstr = "";
                return 0;
            }
            // With no plan given a temporary one is created, so addtoplan then affects only that
            // throwaway plan and not calcplan.
            CalcPlan cp;
            if (ppl == null)
                cp = new CalcPlan(0, this.id);
            else
                cp = ppl;
            Calculation cl = new Calculation(0, cp.id, cm.chartype, cm.id, 0, 0, "");
            if (pval == -1000000)
                cl.Calculate(this.PrepareData(cm.addprmnm, cm.addprmval), cm);
            else
                cl.calcchar.val = pval;
            // AddOrReplaceCalc is used, so repeated runs do not pile up calculations in the plan.
            if (addtoplan)
                cp.AddOrReplaceCalc(cl);
            valstr = cl.calcchar.valstr;
            return cl.calcchar.val;
        }

        public void DelCharData(int CharType)
        {
            if (calcplan != null)
            {
                // Ids are gathered first and deleted in a second pass, so the calculations
                // collection is not changed while it is enumerated.
                List<int> lids = new List<int> { };
                foreach (Calculation cl in calcplan.calculations)
                    if (cl.chartype == CharType)
                        lids.Add(cl.id);               
                foreach (int c in lids)
                    calcplan.DelCalc(c);
            }
        }

        /// <summary>
        /// Looks for a calculation by method id first. Only if none matches and pCharId is positive
        /// does it fall back to the first calculation of that characteristic. With neither it
        /// returns 0.
        /// </summary>
        public double GetCharValByCM(int pCMid, int pCharId = 0)
        {
            double res = 0;
            if (calcplan != null)
            {
                foreach (Calculation cl in calcplan.calculations)
                    if (cl.calcmethod == pCMid)
                        return cl.calcchar.val;
                if (pCharId > 0)
                {
                    Calculation cl = calcplan.calculations.FirstOrDefault(x => x.chartype == pCharId);
                    if (cl != null)
                        return cl.calcchar.val;
                }
            }
            return res;
        }
        /// <summary>
        /// An unknown characteristic name leaves charId at 0, so only calculations with
        /// characteristic type 0 would match.
        /// </summary>
        public bool IsCharExists(string pcharType)
        {
            bool res = false;
            int charId = 0;
            if (App.CharTypes.ContainsKey(pcharType))
                charId = App.CharTypes[pcharType];
            if (calcplan != null)
            {
                foreach (Calculation cl in calcplan.calculations.Where( x => x.chartype == charId))
                        return true;  
            }
            return res;
        }

        /// <summary>
        /// Returns the first calculation's value for the named characteristic, or 0 when there is
        /// none or calcplan is null.
        /// </summary>
        public double GetCharValByName(string pcharType)
        {
            double res = 0;
            int charId = 0;
            if(App.CharTypes.ContainsKey(pcharType))
                charId = App.CharTypes[pcharType];
            if (calcplan != null)
            {
                foreach (Calculation cl in calcplan.calculations.Where(x => x.chartype == charId))
                    return cl.calcchar.val;                
            }
            return res;
        }

        /// <summary>
        /// Returns the text form of the first result made with that method, or an empty string.
        /// </summary>
        public string GetCharStrValByCM(int pCMid)
        {
            string res = "";
            if (calcplan != null)
            {
                foreach (Calculation cl in calcplan.calculations)
                    if (cl.calcmethod == pCMid)
                        return cl.calcchar.valstr;
            }
            return res;
        }
    }
}
