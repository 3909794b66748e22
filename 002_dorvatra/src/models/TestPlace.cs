using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using DBUtil;

namespace dorvatra.models
{
    /// <summary>
    /// A test place (probing point, borehole, plate test ...) of a building on the site plan: one
    /// row of testplaces with its test, lab samples, chosen calculation methods, results of the
    /// foundation calculations and its plan graphics.
    /// </summary>
    public class TestPlace
    {
        /// <summary>
        /// One enabled calculation method for the equipment type of this place.
        /// </summary>
        private class MethodRow
        {
            public int id;
            public int stc;
            public int ct;
            public string mnemo;
        }

        private List<MethodRow> methodRows;
        private int methodsEqType = -1;
        private Dictionary<long, int> assignedCM;
        private Dictionary<long, CalcMethods> cmCache = new Dictionary<long, CalcMethods>();
        private List<TPCalcMethodsList> tpcmLists;
        private List<DisperseLitColRow> litColList;
        private double gwdepth;

        #region Columns of testplaces

        public int id { get; set; }
        public string nm { get; set; }
        public int? link_buildings { get; set; }
        public int? link_gensoiltypes { get; set; }
        /// <summary>
        /// Plan coordinates in metres.
        /// </summary>
        public double x { get; set; }
        public double y { get; set; }
        /// <summary>
        /// Elevation of the start of the test: the mouth elevation less the lead-well depth.
        /// </summary>
        public double z { get; set; }
        public double leadwelldepth { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public double maxseisacc { get; set; }
        /// <summary>
        /// Marker colour as "A|R|G|B".
        /// </summary>
        public string color { get; set; }
        public string dsc { get; set; }
        /// <summary>
        /// "1" when the place is used in the final report, "0" when not, "-1" when not set.
        /// </summary>
        public string infinalrep { get; set; }
        public string guid { get; set; }
        /// <summary>
        /// A virtual place holds data interpolated from the real places around it.
        /// </summary>
        public bool isVirtual { get; set; }
        /// <summary>
        /// Depth of the compressible layer, from the last settlement calculation.
        /// </summary>
        public double Hc { get; set; }
        /// <summary>
        /// Depth of the zone of plastic deformation, from the last settlement calculation.
        /// </summary>
        public double Hct { get; set; }
        /// <summary>
        /// Settlement at this place.
        /// </summary>
        public double S { get; set; }
        /// <summary>
        /// Bed coefficient at this place.
        /// </summary>
        public double K { get; set; }
        /// <summary>
        /// Design soil resistance under the foundation at this place.
        /// </summary>
        public double R { get; set; }
        /// <summary>
        /// Engineering-geological elements marked on this place; kept as XML in testplaces.igelist.
        /// Made on first use.
        /// </summary>
        public TPIGEData IGEData
        {
            get
            {
                if (_IGEData == null)
                {
                    _IGEData = new TPIGEData();
                }
                return _IGEData;
            }
            set { _IGEData = value; }
        }
        private TPIGEData _IGEData;

        #endregion

        #region Values for the calculations

        /// <summary>
        /// Depth of the foundation base below the start of the test (z less the building
        /// embedment); the settlement calculations set it again.
        /// </summary>
        public double embedment { get; set; }
        /// <summary>
        /// Position in the local frame of the building, set by the settlement calculations.
        /// </summary>
        public double objX { get; set; }
        public double objY { get; set; }
        public Liquifaction LF { get; set; }
        /// <summary>
        /// Places in the final report take part in the settlement calculation.
        /// </summary>
        public bool isForSettlement
        {
            get { return infinalrep == "1"; }
        }

        #endregion

        #region Test of the place

        /// <summary>
        /// The test of this place (at most one); filled by GetTest.
        /// </summary>
        public List<Test> Tests { get; set; }
        public List<Sample> Samples { get; set; }
        /// <summary>
        /// True once AddData has loaded the test and the samples.
        /// </summary>
        public bool ParamsLoaded { get; set; }
        /// <summary>
        /// Test type id (testtypes: 1 static probing, 2 dynamic probing, 3 drilling, 4 plate
        /// test ...), 0 without a test.
        /// </summary>
        public int testtype { get; set; }
        public string stesttype { get; set; }
        public string testdate { get; set; }
        public double testdepth { get; set; }
        public int? link_equipment { get; set; }
        /// <summary>
        /// Equipment type id of the test's equipment, 0 without equipment.
        /// </summary>
        public int equiptype { get; set; }
        /// <summary>
        /// Code of the equipment type (equiptypes.nm, e.g. DRILL, TCPT).
        /// </summary>
        public string equipcode { get; set; }
        public string equipnm { get; set; }

        #endregion

        #region Plan graphics

        // The plan graphics are kept in fields of type object so that TestPlace also loads where
        // WPF does not run (the tests under Mono).
        private object _marker, _tb, _l1, _l2, _marker2, _tb2;

        public Shape marker { get { return (Shape)_marker; } set { _marker = value; } }
        public TextBlock tb { get { return (TextBlock)_tb; } set { _tb = value; } }
        /// <summary>
        /// The two diagonals that cross out the marker of a place in the final report; null
        /// otherwise.
        /// </summary>
        public Line l1 { get { return (Line)_l1; } set { _l1 = value; } }
        public Line l2 { get { return (Line)_l2; } set { _l2 = value; } }
        /// <summary>
        /// A second marker and label for the object plans of the calculation windows, since one
        /// element can have one parent only. Callers place them.
        /// </summary>
        public Shape marker2 { get { return (Shape)_marker2; } set { _marker2 = value; } }
        public TextBlock tb2 { get { return (TextBlock)_tb2; } set { _tb2 = value; } }

        #endregion

        public TestPlace()
        {
            nm = "";
            color = "255|255|255|255";
            dsc = "";
            infinalrep = "1";
            guid = "";
            testdate = "";
            stesttype = "";
            equipcode = "";
            equipnm = "";
            Tests = new List<Test>();
        }

        /// <summary>
        /// Loads the place; without litemode its test and samples are loaded as well.
        /// </summary>
        public TestPlace(int pid, bool litemode = false) : this()
        {
            Select(pid);
            BuildGraphics();
            if (!litemode)
            {
                AddData();
            }
        }

        #region Display texts

        /// <summary>
        /// Colour of the marker for System.Drawing pictures.
        /// </summary>
        public System.Drawing.Color clr
        {
            get
            {
                Color c = GetMediaColor();
                return System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);
            }
        }

        public string testdepthtxt
        {
            get { return App.Dict.GetValue("TPI_DEPTH", "Глубина") + " " + Helper.DblToSt(testdepth, 2) + " " + App.Dict.GetValue("UNT_M", "м"); }
        }

        public string gwtfound
        {
            get
            {
                double gw = Tests.Count > 0 ? Tests[0].GetGwLevel() : gwdepth;
                if (gw > 0)
                {
                    return App.Dict.GetValue("TPI_GWT", "УГВ") + " " + Helper.DblToSt(gw, 2) + " " + App.Dict.GetValue("UNT_M", "м");
                }
                return App.Dict.GetValue("TPI_NOGWT", "УГВ не встречен");
            }
        }

        public string inreport
        {
            get { return App.Dict.GetValue("TPI_INREPORT", "В отчете:") + " " + App.Dict.GetValue(infinalrep == "1" ? "SET_YES" : "SET_NO"); }
        }

        /// <summary>
        /// Depths of the layers of the test, to which sample depths are snapped.
        /// </summary>
        public List<double> depths
        {
            get { return GetTest().layers.Select(l => l.depth).ToList(); }
        }

        #endregion

        #region Database

        /// <summary>
        /// Reads the row, the building embedment and a summary of the test.
        /// </summary>
        public void Select(int pid)
        {
            id = pid;
            ResultData rd = App.db.OpenSQLP("select tp.*, b.embedment bembedment from testplaces tp left join buildings b on b.id = tp.link_buildings where tp.id = @p1", new object[] { id });
            if (rd.Data != null)
            {
                foreach (DataRow dr in rd.Data.Rows)
                {
                    nm = dr["nm"].ToString();
                    link_buildings = dr["link_buildings"].ToString() != "" ? Helper.getInt(dr["link_buildings"]) : (int?)null;
                    link_gensoiltypes = dr["link_gensoiltypes"].ToString() != "" ? Helper.getInt(dr["link_gensoiltypes"]) : (int?)null;
                    x = Helper.getDbl(dr["x"]);
                    y = Helper.getDbl(dr["y"]);
                    z = Helper.getDbl(dr["z"]);
                    leadwelldepth = Helper.getDbl(dr["leadwelldepth"]);
                    latitude = Helper.getDbl(dr["latitude"]);
                    longitude = Helper.getDbl(dr["longitude"]);
                    maxseisacc = Helper.getDbl(dr["maxseisacc"]);
                    color = dr["color"].ToString();
                    dsc = dr["dsc"].ToString();
                    infinalrep = dr["infinalrep"].ToString();
                    isVirtual = dr["isvirtual"].ToString() == "1";
                    Hc = Helper.getDbl(dr["hc"]);
                    Hct = Helper.getDbl(dr["hct"]);
                    S = Helper.getDbl(dr["s"]);
                    K = Helper.getDbl(dr["k"]);
                    R = Helper.getDbl(dr["r"]);
                    embedment = z - Helper.getDbl(dr["bembedment"]);
                    guid = dr["guid"].ToString();
                    // A place without a guid gets one, written back at once, so models can refer
                    // to it.
                    if (guid == "")
                    {
                        guid = Guid.NewGuid().ToString();
                        App.db.ExecSQLP("update testplaces set guid = @p1 where id = @p2", new object[] { guid, id });
                    }
                    _IGEData = null;
                    string xml = dr["igelist"].ToString();
                    if (xml != "")
                    {
                        try
                        {
                            IGEData.ParseIGEListXml(xml);
                        }
                        catch (Exception ex)
                        {
                            SYSTEM_Logging.ErrorLog("TestPlace " + id.ToString() + " igelist: " + ex.Message);
                        }
                    }
                }
            }
            LoadTestInfo();
        }

        /// <summary>
        /// Reads type, date, equipment, depth and groundwater of the test of this place.
        /// </summary>
        private void LoadTestInfo()
        {
            testtype = 0;
            stesttype = "";
            testdate = "";
            link_equipment = null;
            equiptype = 0;
            equipcode = "";
            equipnm = "";
            ResultData rd = App.db.OpenSQLP("select first 1 t.id, t.link_testtypes, t.link_equipment, t.dt, tt.mnemo ttnm, eq.nm eqnm, eq.link_equiptypes, et.nm etnm " +
                "from tests t " +
                "left join v_testtypes tt on tt.id = t.link_testtypes and tt.lng = @p2 " +
                "left join equipment eq on eq.id = t.link_equipment " +
                "left join equiptypes et on et.id = eq.link_equiptypes " +
                "where t.link_testplaces = @p1", new object[] { id, App.idLng });
            if (rd.Data != null && rd.Data.Rows.Count > 0)
            {
                DataRow dr = rd.Data.Rows[0];
                testtype = Helper.getInt(dr["link_testtypes"]);
                stesttype = dr["ttnm"].ToString();
                if (dr["dt"] != DBNull.Value)
                {
                    testdate = Convert.ToDateTime(dr["dt"]).ToString();
                }
                if (dr["link_equipment"].ToString() != "")
                {
                    link_equipment = Helper.getInt(dr["link_equipment"]);
                }
                equiptype = Helper.getInt(dr["link_equiptypes"]);
                equipcode = dr["etnm"].ToString();
                equipnm = dr["eqnm"].ToString();
            }
            rd = App.db.OpenSQLP("select max(l.depth) maxdepth from layers l join tests t on t.id = l.link_tests where t.link_testplaces = @p1", new object[] { id });
            testdepth = rd.Data != null && rd.Data.Rows.Count > 0 ? Helper.getDbl(rd.Data.Rows[0]["maxdepth"]) : 0;
            rd = App.db.OpenSQLP("select min(g.initdepth) gwdepth from groundwaters g where g.link_testplaces = @p1 and g.initdepth > 0", new object[] { id });
            gwdepth = rd.Data != null && rd.Data.Rows.Count > 0 ? Helper.getDbl(rd.Data.Rows[0]["gwdepth"]) : 0;
        }

        /// <summary>
        /// Takes a new id and guid and writes the place as a new row.
        /// </summary>
        public void Create()
        {
            id = App.db.GetId("testplaces");
            guid = Guid.NewGuid().ToString();
            Save();
        }

        public void Save()
        {
            // Zero links are stored as NULL so the foreign keys hold.
            object bld = null;
            if (link_buildings != null && link_buildings != 0)
            {
                bld = link_buildings;
            }
            object gst = null;
            if (link_gensoiltypes != null && link_gensoiltypes != 0)
            {
                gst = link_gensoiltypes;
            }
            App.db.ExecSQLP("update or insert into testplaces (id, nm, link_buildings, link_gensoiltypes, x, y, z, leadwelldepth, latitude, longitude, maxseisacc, color, dsc, infinalrep, guid, isvirtual, hc, hct, s, k, r, igelist) " +
                "values (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16, @p17, @p18, @p19, @p20, @p21, @p22)",
                new object[] { id, nm, bld, gst, x, y, z, leadwelldepth, latitude, longitude, maxseisacc, color, dsc, infinalrep, guid, isVirtual ? "1" : "0", Hc, Hct, S, K, R, _IGEData != null ? _IGEData.IGEListXml : null });
        }

        /// <summary>
        /// Deletes the place; its tests, samples and other rows go with it by cascade.
        /// </summary>
        public void Delete(int pid)
        {
            App.db.ExecSQLP("delete from testplaces where id = @p1", new object[] { pid });
        }

        /// <summary>
        /// Loads the test and the samples of the place.
        /// </summary>
        public void AddData()
        {
            GetTest();
            AddSamples();
            ParamsLoaded = true;
        }

        /// <summary>
        /// The test of the place, loaded on first use. A place without a stored test gets a new
        /// one (id reserved, written by Test.Save).
        /// </summary>
        public Test GetTest()
        {
            if (Tests.Count == 0)
            {
                ResultData rd = App.db.OpenSQLP("select first 1 id from tests where link_testplaces = @p1", new object[] { id });
                Test t;
                if (rd.Data != null && rd.Data.Rows.Count > 0)
                {
                    t = new Test(Helper.getInt(rd.Data.Rows[0]["id"]), id);
                }
                else
                {
                    t = new Test(0, id);
                }
                Tests.Add(t);
            }
            return Tests[0];
        }

        /// <summary>
        /// Removes the values of one parameter (by its paramtypes name) from every layer of the
        /// test, in memory and in the database.
        /// </summary>
        public void ClearParam(string pnm)
        {
            if (!App.ParamTypes.ContainsKey(pnm))
            {
                return;
            }
            int ptid = App.ParamTypes[pnm];
            Test t = GetTest();
            App.db.ExecSQLP("delete from testparams where link_paramtypes = @p1 and link_layers in (select id from layers where link_tests = @p2)", new object[] { ptid, t.id });
            foreach (Layer l in t.layers)
            {
                l.TestParams.RemoveAll(p => p.paramtype == ptid);
            }
        }

        #endregion

        #region Samples

        /// <summary>
        /// Loads the lab samples of the place.
        /// </summary>
        public void AddSamples()
        {
            Samples = new List<Sample>();
            ResultData rd = App.db.OpenSQLP("select id, link_chartypes, nm, color, inrep from samples where link_testplaces = @p1 order by id", new object[] { id });
            if (rd.Data == null)
            {
                return;
            }
            List<double> tpdepths = depths;
            foreach (DataRow dr in rd.Data.Rows)
            {
                int ctid = Helper.getInt(dr["link_chartypes"]);
                Chartype ct = App.ChartypeList.GetChartype(ctid);
                Samples.Add(new Sample(Helper.getInt(dr["id"]), id, ctid, dr["nm"].ToString(), dr["color"].ToString(),
                    ct != null ? ct.charnm : "", ct != null ? ct.unitsNm : "", dr["inrep"].ToString(), tpdepths));
            }
        }

        /// <summary>
        /// Writes the sample list: samples taken out of the list are deleted, the others are
        /// rewritten with their current records.
        /// </summary>
        public void SaveSamples()
        {
            if (Samples == null)
            {
                return;
            }
            ResultData rd = App.db.OpenSQLP("select id from samples where link_testplaces = @p1", new object[] { id });
            if (rd.Data != null)
            {
                foreach (DataRow dr in rd.Data.Rows)
                {
                    int sid = Helper.getInt(dr["id"]);
                    if (!Samples.Any(s => s.id == sid))
                    {
                        App.db.ExecSQLP("delete from samples where id = @p1", new object[] { sid });
                    }
                }
            }
            foreach (Sample s in Samples)
            {
                // Records removed from the sample must go too, so they are written anew.
                App.db.ExecSQLP("delete from sampledata where link_samples = @p1", new object[] { s.id });
                s.link_testplace = id;
                s.Save();
            }
        }

        public void SetSampleColor(int psampleid, Color pclr)
        {
            if (Samples == null)
            {
                return;
            }
            foreach (Sample s in Samples.Where(x => x.id == psampleid))
            {
                s.clr = pclr;
            }
        }

        /// <summary>
        /// Samples of the given characteristic that are marked for the report.
        /// </summary>
        public List<Sample> GetSmpList(int pchartype)
        {
            if (Samples == null)
            {
                AddSamples();
            }
            return Samples.Where(s => s.link_chartype == pchartype && s.inrep).ToList();
        }

        #endregion

        #region Lithologic column

        /// <summary>
        /// Rows of the lithologic column of the place (table litologic_column), loaded on first
        /// use.
        /// </summary>
        public List<DisperseLitColRow> LitColList0
        {
            get
            {
                if (litColList == null)
                {
                    litColList = new List<DisperseLitColRow>();
                    ResultData rd = App.db.OpenSQLP("select id, depth, z, h, link_ige from litologic_column where link_testplaces = @p1 order by depth", new object[] { id });
                    if (rd.Data != null)
                    {
                        foreach (DataRow dr in rd.Data.Rows)
                        {
                            DisperseLitColRow row = new DisperseLitColRow(dr);
                            row.tp = this;
                            litColList.Add(row);
                        }
                    }
                }
                return litColList;
            }
            set { litColList = value; }
        }

        #endregion

        #region Calculation methods

        private static long CMKey(int pstc, int pct)
        {
            return ((long)pstc << 32) | (uint)pct;
        }

        /// <summary>
        /// Equipment type whose methods apply; without equipment the test type decides, as in
        /// Test.Process.
        /// </summary>
        private int GetEqType()
        {
            // The loaded test may have got other equipment or another type since the summary
            // was read.
            if (Tests.Count > 0)
            {
                Test t = Tests[0];
                if (t.link_testtypes != null)
                {
                    testtype = t.link_testtypes.Value;
                }
                if (t.link_equipment != link_equipment)
                {
                    link_equipment = t.link_equipment;
                    equiptype = 0;
                    if (link_equipment != null)
                    {
                        ResultData rd = App.db.OpenSQLP("select link_equiptypes from equipment where id = @p1", new object[] { link_equipment });
                        if (rd.Data != null && rd.Data.Rows.Count > 0)
                        {
                            equiptype = Helper.getInt(rd.Data.Rows[0]["link_equiptypes"]);
                        }
                    }
                }
            }
            if (equiptype != 0)
            {
                return equiptype;
            }
            if (testtype == 1)
            {
                return 1;
            }
            if (testtype == 2)
            {
                return 5;
            }
            return 0;
        }

        private void LoadMethods()
        {
            int eqtype = GetEqType();
            if (methodRows != null && methodsEqType == eqtype)
            {
                return;
            }
            methodRows = new List<MethodRow>();
            methodsEqType = eqtype;
            ResultData rd = App.db.OpenSQLP("select cm.id, cm.mnemo, cm.isdefault, cm.soiltypeclass, cm.chartype from v_calcmethods cm where cm.eqtype = @p1 order by cm.ord", new object[] { eqtype });
            if (rd.Data == null)
            {
                return;
            }
            foreach (DataRow dr in rd.Data.Rows)
            {
                // Only methods switched on for the equipment type can be chosen.
                if (dr["isdefault"].ToString() == "1")
                {
                    methodRows.Add(new MethodRow { id = Helper.getInt(dr["id"]), stc = Helper.getInt(dr["soiltypeclass"]), ct = Helper.getInt(dr["chartype"]), mnemo = dr["mnemo"].ToString() });
                }
            }
        }

        private void LoadAssigned()
        {
            if (assignedCM != null)
            {
                return;
            }
            assignedCM = new Dictionary<long, int>();
            ResultData rd = App.db.OpenSQLP("select link_soiltypeclasses, link_chartypes, link_calcmethods from rmm_tp_calcmethods where link_testplaces = @p1", new object[] { id });
            if (rd.Data == null)
            {
                return;
            }
            foreach (DataRow dr in rd.Data.Rows)
            {
                assignedCM[CMKey(Helper.getInt(dr["link_soiltypeclasses"]), Helper.getInt(dr["link_chartypes"]))] = Helper.getInt(dr["link_calcmethods"]);
            }
        }

        /// <summary>
        /// Forgets the loaded method choices, so they are read again on next use.
        /// </summary>
        public void ReloadTPCM()
        {
            assignedCM = null;
            cmCache.Clear();
            tpcmLists = null;
        }

        /// <summary>
        /// Methods that can be chosen for a soil class and characteristic: id and translated name.
        /// </summary>
        internal List<KeyValuePair<int, string>> GetCMChoices(int pstc, int pct)
        {
            LoadMethods();
            return methodRows.Where(r => r.stc == pstc && r.ct == pct)
                .Select(r => new KeyValuePair<int, string>(r.id, App.Dict.GetValue(r.mnemo, r.mnemo, false))).ToList();
        }

        /// <summary>
        /// Method chosen for this place, soil class and characteristic; 0 when none is chosen.
        /// </summary>
        public int GetTPCMid(int pstc, int pct)
        {
            LoadAssigned();
            int cmid;
            if (assignedCM.TryGetValue(CMKey(pstc, pct), out cmid))
            {
                return cmid;
            }
            return 0;
        }

        /// <summary>
        /// First enabled method of the equipment type for the soil class and characteristic.
        /// </summary>
        private int GetDefaultCMid(int pstc, int pct)
        {
            LoadMethods();
            MethodRow r = methodRows.FirstOrDefault(m => m.stc == pstc && m.ct == pct);
            return r != null ? r.id : 0;
        }

        /// <summary>
        /// The method to use for the soil class and characteristic: the chosen one, else the
        /// first enabled one; null when there is none.
        /// </summary>
        public CalcMethods GetTPCM(int pstc, int pct)
        {
            int cmid = GetTPCMid(pstc, pct);
            if (cmid == 0)
            {
                cmid = GetDefaultCMid(pstc, pct);
            }
            if (cmid == 0)
            {
                return null;
            }
            long key = CMKey(pstc, cmid);
            CalcMethods cm;
            if (!cmCache.TryGetValue(key, out cm))
            {
                cm = new CalcMethods();
                cm.Select(cmid);
                if (cm.id == 0)
                {
                    return null;
                }
                cm.stclass = pstc;
                cmCache[key] = cm;
            }
            return cm;
        }

        /// <summary>
        /// Chooses a method for its characteristic and the soil class and stores the choice.
        /// </summary>
        public bool DefineTPCMid(int pcmid, int pstc)
        {
            LoadMethods();
            MethodRow r = methodRows.FirstOrDefault(m => m.id == pcmid);
            int ct = 0;
            if (r != null)
            {
                ct = r.ct;
            }
            else
            {
                ResultData rd = App.db.OpenSQLP("select link_chartypes from calcmethods where id = @p1", new object[] { pcmid });
                if (rd.Data != null && rd.Data.Rows.Count > 0)
                {
                    ct = Helper.getInt(rd.Data.Rows[0]["link_chartypes"]);
                }
            }
            if (ct == 0)
            {
                return false;
            }
            ResultQuery res = App.db.ExecSQLP("delete from rmm_tp_calcmethods where link_testplaces = @p1 and link_soiltypeclasses = @p2 and link_chartypes = @p3", new object[] { id, pstc, ct });
            if (!res.bError)
            {
                res = App.db.ExecSQLP("insert into rmm_tp_calcmethods (id, link_testplaces, link_soiltypeclasses, link_chartypes, link_calcmethods) values (@p1, @p2, @p3, @p4, @p5)",
                    new object[] { App.db.GetId("rmm_tp_calcmethods"), id, pstc, ct, pcmid });
            }
            ReloadTPCM();
            return !res.bError;
        }

        /// <summary>
        /// One method list per soil class, with the chosen method of each characteristic (or the
        /// first enabled one when nothing is chosen yet).
        /// </summary>
        public List<TPCalcMethodsList> TPCalcMethodsLists
        {
            get
            {
                if (tpcmLists == null)
                {
                    tpcmLists = BuildTPCalcMethodsLists();
                }
                return tpcmLists;
            }
        }

        private List<TPCalcMethodsList> BuildTPCalcMethodsLists()
        {
            List<TPCalcMethodsList> res = new List<TPCalcMethodsList>();
            LoadMethods();
            int eqtype = GetEqType();
            foreach (SoilTypeClass stc in App.STCList.items)
            {
                TPCalcMethodsList list = new TPCalcMethodsList(this, stc);
                foreach (int ct in methodRows.Where(r => r.stc == stc.id).Select(r => r.ct).Distinct())
                {
                    Chartype cht = App.ChartypeList.GetChartype(ct);
                    if (cht == null)
                    {
                        continue;
                    }
                    int cmid = GetTPCMid(stc.id, ct);
                    if (cmid == 0)
                    {
                        cmid = GetDefaultCMid(stc.id, ct);
                    }
                    TPCalcMethod m = new TPCalcMethod(id, eqtype, stc, cht, cmid, cht.mnemo);
                    m.SetChoices(GetCMChoices(stc.id, ct));
                    list.TPCalcMethods.Add(m);
                }
                res.Add(list);
            }
            return res;
        }

        /// <summary>
        /// A fresh method list of the soil class, read from the database.
        /// </summary>
        public TPCalcMethodsList GetTPCalcMethodList(int psoiltypeclass)
        {
            ReloadTPCM();
            TPCalcMethodsList res = TPCalcMethodsLists.FirstOrDefault(l => l.soiltypeclass != null && l.soiltypeclass.id == psoiltypeclass);
            if (res == null)
            {
                SoilTypeClass stc = App.STCList.items.FirstOrDefault(s => s.id == psoiltypeclass) ?? new SoilTypeClass(psoiltypeclass, "");
                res = new TPCalcMethodsList(this, stc);
            }
            return res;
        }

        /// <summary>
        /// Stores a method for every characteristic and soil class that has none chosen yet, so
        /// imported data is processed with the default methods.
        /// </summary>
        public void AddTPCalcMethods()
        {
            ReloadTPCM();
            foreach (TPCalcMethodsList list in TPCalcMethodsLists.ToList())
            {
                if (list.TPCalcMethods.Count > 0)
                {
                    list.Save();
                }
            }
        }

        #endregion

        #region Plan graphics

        private Color GetMediaColor()
        {
            if (string.IsNullOrEmpty(color))
            {
                return Colors.White;
            }
            return Helper.getColor(color);
        }

        private static double MarkerSize()
        {
            double size = Helper.getDbl(App.TestPlaceSize);
            return size > 0 ? size : 10;
        }

        /// <summary>
        /// A marker of the shape of the test type (square for dynamic probing, circle otherwise),
        /// reusing the given one when its shape fits.
        /// </summary>
        private Shape FitShape(Shape old)
        {
            bool square = testtype == 2;
            if (old != null && (old is Rectangle) == square)
            {
                return old;
            }
            Shape res;
            if (square)
            {
                res = new Rectangle();
            }
            else
            {
                res = new Ellipse();
            }
            // A marker already on a canvas is replaced there by the new one.
            Panel parent = old != null ? old.Parent as Panel : null;
            if (parent != null)
            {
                int idx = parent.Children.IndexOf(old);
                parent.Children.RemoveAt(idx);
                parent.Children.Insert(idx, res);
            }
            return res;
        }

        private void StyleMarker(Shape m, double size)
        {
            m.Width = size;
            m.Height = size;
            m.Fill = new SolidColorBrush(GetMediaColor());
            m.Stroke = Brushes.Black;
            m.StrokeThickness = App.LineThickness;
            // Virtual places are outlined with a dashed line.
            m.StrokeDashArray = isVirtual ? new DoubleCollection { 2, 2 } : null;
            m.SetValue(Panel.ZIndexProperty, 1002);
        }

        private static void RemoveFromParent(System.Windows.FrameworkElement e)
        {
            if (e != null)
            {
                Panel parent = e.Parent as Panel;
                if (parent != null)
                {
                    parent.Children.Remove(e);
                }
            }
        }

        /// <summary>
        /// Builds the marker, label and crossing lines from the current values.
        /// </summary>
        private void BuildGraphics()
        {
            double size = MarkerSize();

            marker = FitShape(marker);
            StyleMarker(marker, size);
            if (tb == null)
            {
                tb = new TextBlock();
            }
            tb.Text = nm;
            tb.SetValue(Panel.ZIndexProperty, 1002);

            if (infinalrep == "1")
            {
                Panel parent = marker.Parent as Panel;
                if (l1 == null)
                {
                    l1 = new Line();
                    if (parent != null) parent.Children.Add(l1);
                }
                if (l2 == null)
                {
                    l2 = new Line();
                    if (parent != null) parent.Children.Add(l2);
                }
                foreach (Line l in new[] { l1, l2 })
                {
                    l.Stroke = Brushes.Black;
                    l.StrokeThickness = App.LineThickness;
                    l.SetValue(Panel.ZIndexProperty, 1003);
                }
            }
            else
            {
                RemoveFromParent(l1);
                RemoveFromParent(l2);
                l1 = null;
                l2 = null;
            }

            marker2 = FitShape(marker2);
            StyleMarker(marker2, size);
            if (tb2 == null)
            {
                tb2 = new TextBlock();
            }
            tb2.Text = nm;
            tb2.SetValue(Panel.ZIndexProperty, 1002);

            MoveTP();
        }

        /// <summary>
        /// Refreshes the test summary and rebuilds the plan graphics, e.g. after the place or
        /// its test was edited.
        /// </summary>
        public void PrepareTP()
        {
            LoadTestInfo();
            BuildGraphics();
        }

        /// <summary>
        /// Puts marker, label and lines at the current x, y.
        /// </summary>
        public void MoveTP()
        {
            double size = MarkerSize();
            Coordinates crd = new Coordinates(x, y, "L");
            if (marker != null)
            {
                marker.SetValue(Canvas.LeftProperty, crd.CanvX - size / 2);
                marker.SetValue(Canvas.TopProperty, crd.CanvY - size / 2);
            }
            if (tb != null)
            {
                tb.SetValue(Canvas.LeftProperty, crd.CanvX + size / 2 + 1);
                tb.SetValue(Canvas.TopProperty, crd.CanvY - size / 2);
            }
            // The diagonals reach a quarter of the marker beyond each side.
            double d = size * 0.75;
            if (l1 != null)
            {
                l1.X1 = crd.CanvX - d;
                l1.Y1 = crd.CanvY - d;
                l1.X2 = crd.CanvX + d;
                l1.Y2 = crd.CanvY + d;
            }
            if (l2 != null)
            {
                l2.X1 = crd.CanvX - d;
                l2.Y1 = crd.CanvY + d;
                l2.X2 = crd.CanvX + d;
                l2.Y2 = crd.CanvY - d;
            }
        }

        /// <summary>
        /// A frame around the marker to show the place is selected.
        /// </summary>
        public Shape GetFrame()
        {
            double size = MarkerSize() + 6;
            Coordinates crd = new Coordinates(x, y, "L");
            Rectangle r = new Rectangle();
            r.Stroke = new SolidColorBrush(App.PlanLineColor);
            r.StrokeThickness = Helper.getDbl(App.PlanLineThickness);
            r.Width = size;
            r.Height = size;
            r.SetValue(Canvas.LeftProperty, crd.CanvX - size / 2);
            r.SetValue(Canvas.TopProperty, crd.CanvY - size / 2);
            r.SetValue(Canvas.ZIndexProperty, 1004);
            return r;
        }

        #endregion
    }
}
