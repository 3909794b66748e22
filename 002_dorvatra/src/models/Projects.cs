/*
 * Maps one row of the projects table and the records that hang off it (geo-radar plans, models,
 * raster images, buildings, geological sections, surface TIN faces and IGE rows) onto an in-memory
 * object graph through App.db. Select builds that graph in dependency order, and Create, Save,
 * Delete, SaveGeosections and SaveSurface write parts of it back. Export dumps the project's rows
 * as XML files into a temporary folder and zips them into one archive. Open unpacks such an
 * archive and reinserts every row under freshly allocated ids, rewriting link columns through
 * old-to-new id maps, with most tables inside one Firebird transaction. Export and Open share the
 * same temporary folder and both wipe it first. The remaining methods hit-test or search nearest
 * buildings, test places, geoplans and height marks, and render a building plan bitmap.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Text;
using System.Data;
using FirebirdSql.Data.FirebirdClient;
using System.IO.Compression;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Media;
using System.Collections;
using DBUtil;
using dorvatra.common;

namespace dorvatra.models
{
    /// <summary>
    /// Mixes the columns of the projects table with collections of child objects. ReadResultData
    /// creates only GeoPlans, GeoModels and IgeTable. Rasterimgs, Buildings, GeoSections and
    /// PrjSurface are filled only by Select, so an instance built by a constructor has them null.
    /// </summary>
    public class Projects
    {
        // атрибуты
        public int id { get; set; }
        public string nm { get; set; }
        public string FileName { get; set; }
        public string adress { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public string foremanname { get; set; }
        public string ordernum { get; set; }
        public string commentary { get; set; }
        public DateTime date_create { get; set; }
        public DateTime date_update { get; set; }
        /// <summary>
        /// Stored in the currx and curry columns: ReadResultData reads them and Save writes them,
        /// but Create does not insert them.
        /// </summary>
        public double CurrX { get; set; }
        public double CurrY { get; set; }
        /// <summary>
        /// Used as the key for id allocation in Create and as the table name handed to LoadXML in
        /// Import.
        /// </summary>
        public string TableName = "Projects";
        /// <summary>
        /// Built in ReadResultData from latitude and longitude after both are parsed.
        /// </summary>
        public Coordinates coords;
        public List<Rasterimg> Rasterimgs;
        public ObservableCollection<GeoRadarPlan> GeoPlans { get; set; }
        public ObservableCollection<GeoModel> GeoModels { get; set; }
        public ObservableCollection<Building> Buildings { get; set; }
        public ObservableCollection<GeoSection> GeoSections { get; set; }
        /// <summary>
        /// Held in column k. An empty or NULL column reads back as 0.
        /// </summary>
        public double k { get; set; }
        /// <summary>
        /// Identifies the project across databases: Open first matches an imported project to an
        /// existing one by this value, and only then by order number or id.
        /// </summary>
        public Guid guid { get; set; }
        public ObservableCollection<Ige> IgeTable { get; set; }
        /// <summary>
        /// Triangulated surface of the project. Select fills it from surface_faces and SaveSurface
        /// writes its TINFaceList back to the same table.
        /// </summary>
        public PlanSurface PrjSurface;


        // конструкторы
        public Projects()
        {
        }

        /// <summary>
        /// Sets only the id. Every collection stays null until Select or ReadResultData supplies
        /// one.
        /// </summary>
        public Projects(int pid)
        {
            id = pid;
        }

        /// <summary>
        /// Reads only the first row of the result. Any exception, such as no rows, an unparsable id
        /// or a malformed GUID string, is swallowed and yields a blank Projects with id 0, so
        /// callers can tell a failed read only by that id.
        /// </summary>
        private static Projects ReadResultData(ResultData res)
        {
            try
            {
                Projects obj = new Projects();
                // Int32.Parse throws on an empty string, which is what a NULL column gives after
                // ToString, so a missing id lands in the catch below.
                obj.id = Int32.Parse(res.Data.Rows[0]["id"].ToString());
                obj.nm = res.Data.Rows[0]["nm"].ToString();
                obj.adress = res.Data.Rows[0]["adress"].ToString();
                // Helper.getDbl converts the text form of the coordinate columns; both values feed
                // coords further down.
                obj.latitude = Helper.getDbl(res.Data.Rows[0]["latitude"].ToString());
                obj.longitude = Helper.getDbl(res.Data.Rows[0]["longitude"].ToString());
                obj.CurrX = Helper.getDbl(res.Data.Rows[0]["currx"].ToString());
                obj.CurrY = Helper.getDbl(res.Data.Rows[0]["curry"].ToString());
                obj.foremanname = res.Data.Rows[0]["foremanname"].ToString();
                obj.ordernum = res.Data.Rows[0]["ordernum"].ToString();
                obj.commentary = res.Data.Rows[0]["commentary"].ToString();
                obj.GeoPlans = new ObservableCollection<GeoRadarPlan>();
                obj.GeoModels = new ObservableCollection<GeoModel>();
                obj.IgeTable = new ObservableCollection<Ige>();
                // A DBNull cell turns into "" through ToString, so this test covers both NULL and
                // empty text.
                if (res.Data.Rows[0]["k"].ToString() != "")
                {
                    obj.k = Helper.getDbl(res.Data.Rows[0]["k"].ToString());
                }
                else
                {
                    obj.k = 0;
                }
                obj.coords = new Coordinates(obj.latitude, obj.longitude);
                // A row without a GUID gets a new one in memory only; it reaches the database only
                // if Save later writes the guid column.
                if (res.Data.Rows[0]["guid"].ToString() != "")
                {
                    obj.guid = new Guid(res.Data.Rows[0]["guid"].ToString());
                }
                else
                {
                    obj.guid = Guid.NewGuid();
                }
                return (obj);
            }
            catch
            {
                // The fallback object has id 0 and null collections, so Select goes on to run its
                // child queries with id 0.
                return (new Projects());
            }
        }

        // выборка из базы
        public static Projects Select(int id, bool litemode = false)
        {
            // Loads the project row first, because every later query filters on its id; litemode
            // is passed only to the Building constructor.
            ResultData res = App.db.OpenSQLP("select * from projects where id = @p1", new object[] { id }, false);
            Projects _new_proj = ReadResultData(res);

            // Replaces the GeoPlans collection ReadResultData created. Here the id is passed as a
            // string parameter, while the project and geosection queries pass it as an object.
            res = App.db.OpenSQLP("select id, guid from geoplans where link_projects = @p1", new string[] { _new_proj.id.ToString() }, false);
            _new_proj.GeoPlans = new ObservableCollection<GeoRadarPlan>();
            foreach (DataRow row in res.Data.Rows)
            {
                _new_proj.GeoPlans.Add(new GeoRadarPlan(Int32.Parse(row["id"].ToString()), row["guid"].ToString()));
            }
            // Each GeoModel and Rasterimg is built from its id alone; what the constructors load
            // is up to those classes.
            res = App.db.OpenSQLP("select id from geomodels where link_projects = @p1", new string[] { _new_proj.id.ToString() }, false);
            _new_proj.GeoModels = new ObservableCollection<GeoModel>();
            foreach (DataRow row in res.Data.Rows)
            {
                _new_proj.GeoModels.Add(new GeoModel(Int32.Parse(row["id"].ToString())));
            }
            res = App.db.OpenSQLP("select id from rasterimg where link_projects = @p1", new string[] { _new_proj.id.ToString() }, false);
            _new_proj.Rasterimgs = new List<Rasterimg>();
            foreach (DataRow row in res.Data.Rows)
            {
                _new_proj.Rasterimgs.Add(new Rasterimg(Int32.Parse(row["id"].ToString())));
            }

            // Buildings must be loaded before the geosection loop below, because a section point
            // linked to a test place is resolved through GetTestPlace, which searches Buildings.
            res = App.db.OpenSQLP("select id from buildings where link_projects = @p1", new string[] { _new_proj.id.ToString() }, false);
            _new_proj.Buildings = new ObservableCollection<Building>();
            // Created here so the collection is non-null even when the project has no sections.
            _new_proj.GeoSections = new ObservableCollection<GeoSection>();
            foreach (DataRow row in res.Data.Rows)
            {
                _new_proj.Buildings.Add(new Building(Int32.Parse(row["id"].ToString()), litemode));
            }
            res = App.db.OpenSQLP("select * from geosection where link_projects = @p1", new object[] { _new_proj.id }, false);
            foreach (DataRow row in res.Data.Rows)
            {
                // An empty purpose, or one Enum.Parse rejects, falls back to gsCommon. Enum.Parse
                // also accepts a numeric string such as "1" as well as a member name.
                GeoSectionPurpose pu = GeoSectionPurpose.gsCommon;
                string spurpose = row["purpose"].ToString();
                if (spurpose != "")
                {
                    try
                    {
                        pu = (GeoSectionPurpose)Enum.Parse(typeof(GeoSectionPurpose), spurpose);
                    }
                    catch
                    {
                        pu = GeoSectionPurpose.gsCommon;
                    }
                }
                // The section gets a reference to the project under construction, not a copy.
                GeoSection sc = new GeoSection(Int32.Parse(row["id"].ToString()), row["nm"].ToString(), _new_proj, row["guid"].ToString(), pu);
                // Points come back ordered by num, the 1-based position SaveGeosections writes, so
                // the polyline keeps its order.
                ResultData rs_section = App.db.OpenSQLP("select * from geosection_tp_info where link_geosection = @p1 order by num", new object[] { sc.id }, false);
                foreach (DataRow row_section in rs_section.Data.Rows)
                {
                    // A point linked to a test place takes the test place's current x and y, not
                    // the stored x and y. The test place must be found among the loaded buildings,
                    // because tp is used without a null check.
                    if (row_section["link_testplaces"].ToString() != "")
                    {
                        TestPlace tp = _new_proj.GetTestPlace(Int32.Parse(row_section["link_testplaces"].ToString()));
                        sc.section.Add(new GeoSectionTPInfo(new System.Windows.Point(tp.x, tp.y), tp.id, tp.nm));
                    }
                    else
                    {
                        // Free points carry tpid 0 and an empty name; SaveGeosections writes tpid
                        // 0 as a NULL link, so they come back through this branch again.
                        sc.section.Add(new GeoSectionTPInfo(new System.Windows.Point(Helper.getDbl(row_section["x"].ToString()), Helper.getDbl(row_section["y"].ToString())), 0, ""));
                    }
                }
                ResultData rs_buildings = App.db.OpenSQLP("select * from rmm_geosection_buildings where link_geosection = @p1 ", new object[] { sc.id }, false);
                foreach (DataRow row_section in rs_buildings.Data.Rows)
                {
                    // Only ids are kept; the section resolves them to buildings on its own.
                    sc.bldIds.Add(Helper.getInt(row_section["link_buildings"].ToString()));
                }
                ResultData rs_geoplans = App.db.OpenSQLP("select * from rmm_geosection_geoplans where link_geosection = @p1 ", new object[] { sc.id }, false);
                foreach (DataRow row_section in rs_geoplans.Data.Rows)
                {
                    int grId = Helper.getInt(row_section["link_geoplans"].ToString());
                    sc.grIds.Add(grId);
                    // Ids with no matching entry in sc.Geoplans are still added to grIds; only
                    // matching entries are marked checked.
                    GeoplanInfo gpInfo = sc.Geoplans.FirstOrDefault(x => x.Id == grId);
                    if (gpInfo != null) gpInfo.IsChecked = true;
                }
                _new_proj.GeoSections.Add(sc);
            }
            // Faces are added between Init and Update, so the surface is assembled only after all
            // rows are in.
            _new_proj.PrjSurface = new PlanSurface(_new_proj);
            res = App.db.OpenSQLP("select * from surface_faces where link_projects = @p1", new object[] { _new_proj.id }, false);
            _new_proj.PrjSurface.Init();
            foreach (DataRow row in res.Data.Rows)
            {
                // Direct double casts: a NULL or non-double column throws InvalidCastException.
                // DataRow lookup ignores case here, so X1 matches the lower-case column written by
                // SaveSurface.
                _new_proj.PrjSurface.AddTINFace(new TINFace(
                    (double)row["X1"],
                    (double)row["Y1"],
                    (double)row["Z1"],
                    (double)row["X2"],
                    (double)row["Y2"],
                    (double)row["Z2"],
                    (double)row["X3"],
                    (double)row["Y3"],
                    (double)row["Z3"],
                    true
                    ));
            }
            // Runs after the last face, including when there are no faces at all.
            _new_proj.PrjSurface.Update();
            res = App.db.OpenSQLP("select * from ige_table where link_projects = @p1", new object[] { _new_proj.id }, false);
            _new_proj.IgeTable = new ObservableCollection<Ige>();
            foreach (DataRow row in res.Data.Rows)
            {
                // IGE rows are created from their id only.
                _new_proj.IgeTable.Add(new Ige(Convert.ToInt32(row["id"])));
            }
            return (_new_proj);
        }

        // создание новой записи в базе
        public int Create()
        {
            // Allocates the id through App.db.GetId, keyed by TableName, and always makes a new
            // GUID, so every call inserts a separate row. currx and curry are left out of the
            // insert.
            id = App.db.GetId(TableName);
            guid = Guid.NewGuid();
            App.db.ExecSQLP("insert into projects (id, nm, adress, latitude, longitude, foremanname, ordernum, commentary, k, guid) values(@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)", new object[] { id, nm, adress, latitude, longitude, foremanname, ordernum, commentary, k, guid.ToString() });

            // Returns the allocated id, which is also stored in the id field.
            return (id);
        }

        // сохранение записи в базе
        public void Save()
        {
            // Updates by id, so a project whose id is not in the table is not affected; this is
            // the only statement that stores CurrX and CurrY.
            App.db.ExecSQLP("update projects set nm = @p1, adress = @p2, latitude = @p3, longitude = @p4, foremanname = @p5, ordernum = @p6, commentary = @p7, k = @p8, guid = @p9, currx = @p10, curry = @p11 where id = @p12", new object[] { nm, adress, latitude, longitude, foremanname, ordernum, commentary, k, guid.ToString(), CurrX, CurrY, id });
        }

        // удаление записи в базе
        public void Delete()
        {
            // Addresses only the projects row with this id.
            App.db.ExecSQLP("delete from projects where id = @p1", new object[] { id }, true);
        }

        /// <summary>
        /// Returns false after logging the message on any exception. Files already written to the
        /// temporary folder stay there, and s_File may be missing if the failure comes after its
        /// deletion.
        /// </summary>
        public bool Export(string s_File)
        {
            bool e_result = true;
            try
            {
                // GetTempPath returns a path ending in a separator, so plain concatenation gives a
                // folder directly inside the temp directory. Open uses the same folder.
                string tmpPath = System.IO.Path.GetTempPath() + "JalrovanTmp";
                if (!Directory.Exists(tmpPath))
                {
                    Directory.CreateDirectory(tmpPath);
                }
                else
                {
                    // Wiping and recreating the folder ensures the archive holds only this
                    // export's files.
                    Directory.Delete(tmpPath, true);
                    Directory.CreateDirectory(tmpPath);
                }

                // Tables that carry link_projects themselves are exported directly. Each file's
                // element name equals the table name, which is what Open searches for.
                App.db.SaveXML("select * from projects where id = @p1", new object[] { id }, "projects", tmpPath + "\\projects.xml");
                App.db.SaveXML("select * from buildings where link_projects = @p1", new object[] { id }, "buildings", tmpPath + "\\buildings.xml");
                App.db.SaveXML("select * from rasterimg where link_projects = @p1", new object[] { id }, "rasterimg", tmpPath + "\\rasterimg.xml");
                App.db.SaveXML("select * from geosection where link_projects = @p1", new object[] { id }, "geosection", tmpPath + "\\geosection.xml");
                App.db.SaveXML("select * from surface_faces where link_projects = @p1", new object[] { id }, "surface_faces", tmpPath + "\\surface_faces.xml");
                App.db.SaveXML("select * from geoplans where link_projects = @p1", new object[] { id }, "geoplans", tmpPath + "\\geoplans.xml");
                App.db.SaveXML("select * from geomodels where link_projects = @p1", new object[] { id }, "geomodels", tmpPath + "\\geomodels.xml");
                App.db.SaveXML("select * from ige_table where link_projects = @p1", new object[] { id }, "ige_table", tmpPath + "\\ige_table.xml");
                // The remaining tables are reached only through v_exp_ views. Each view must
                // expose link_projects for the filter, and each name here must have a matching
                // entry in Open's table list to be read back.
                string[] tbls = new string[] {
                    "buildings_plan",    
                    "buildings_relief",    
                    "settlements",  
                    "bedcoefficientcolor",    
                    "testplaces",    
                    "rmm_tp_calcmethods",    
                    "samples",    
                    "sampledata",    
                    "depthint",   
                    "groundwaters",    
                    "liquifaction",    
                    "equipment", 
                    "equipparams",    
                    "tests",    
                    "dissipationtests", 
                    "dissipationtestdata",
                    "layers",   
                    "testparams",    
                    "geosection_tp_info",    
                    "rmm_geosection_buildings",    
                    "rmm_geosection_geoplans",    
                    "geometrization",    
                    "geometrizationcolor" ,  
                    "ige_chars",
                    "litologic_column"
                };
                foreach (string tbl in tbls)
                {
                    // The table name is concatenated into the SQL text, so only names from this
                    // fixed array ever reach the query.
                    App.db.SaveXML("select * from v_exp_" + tbl + " where link_projects = @p1", new object[] { id }, tbl, tmpPath + "\\" + tbl + ".xml");
                }
                // File.Delete does nothing when the file is absent; the removal matters because
                // ZipFile.CreateFromDirectory throws if the destination file exists.
                File.Delete(s_File);
                ZipFile.CreateFromDirectory(tmpPath, s_File);
            }
            catch (Exception ex)
            {
                SYSTEM_Logging.ErrorLog(ex.Message);
                e_result = false;
            }
            return e_result;
        }

        /// <summary>
        /// Reads only the projects table from s_File and then calls Save, which issues an update.
        /// It changes an existing row with the id from the file and adds none. If ReadResultData
        /// fails, the blank object with id 0 is what gets saved.
        /// </summary>
        public bool Import(string s_File)
        {
            bool res = true;
            try
            {
                ResultData rs = App.db.LoadXML(TableName, s_File);
                Projects new_proj = ReadResultData(rs);
                new_proj.Save();
            }
            catch (Exception ex)
            {
                SYSTEM_Logging.ErrorLog(ex.Message);
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Resolves an imported project to a local id in priority order: GUID, then order number,
        /// then raw id. For example, with pguid "" and pnum "A-12" only the ordernum lookup runs.
        /// If the chosen lookup finds nothing, a fresh id from GetId is returned instead of trying
        /// the other keys.
        /// </summary>
        public string GetProjectByNum(string pid, string pnum, string pguid)
        {
            object o1 = null;
            if (pguid != "") o1 = App.db.GetOneIdP("select id from projects where guid = @p1", new string[] { pguid }, false);
            else if (pnum != "") o1 = App.db.GetOneIdP("select id from projects where ordernum = @p1", new string[] { pnum }, false);
            else o1 = App.db.GetOneIdP("select id from projects where id = @p1", new string[] { pid }, false);
            if (o1 != null)
            {
                return (o1.ToString());
            }
            return (App.db.GetId("projects").ToString());
        }

        /// <summary>
        /// Element names become column names inside concatenated SQL, so only names in no
        /// namespace, built from ASCII letters, digits and underscores and not starting with a
        /// digit, pass. For example, LINK_PROJECTS passes, while 1X or A-B throws
        /// InvalidDataException, which aborts Open.
        /// </summary>
        private static string ColumnName(XElement el)
        {
            string name = el.Name.LocalName;
            if (el.Name.Namespace != XNamespace.None || name.Length == 0 || (name[0] >= '0' && name[0] <= '9')
                || !name.All(c => (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '_'))
            {
                throw new InvalidDataException("Invalid column name: " + name);
            }
            return name;
        }

        /// <summary>
        /// Imports a project archive made by Export. The projects row is replaced by one with the
        /// resolved id, and equipment is matched by GUID or inserted. Every other table is then
        /// inserted under new ids in a single transaction, with link columns rewritten through the
        /// old-to-new maps. Returns the project id on success or 0 after showing a message box.
        /// </summary>
        public int Open(string fn)
        {
            // Number of testparams rows batched into one statement. Each row binds four
            // parameters, so a full batch binds 120.
            int len = 30;
            // Wiping the folder ensures ExtractToDirectory does not hit files left by an earlier
            // export or import.
            string tmpPath = System.IO.Path.GetTempPath() + "JalrovanTmp";
            if (!Directory.Exists(tmpPath))
            {
                Directory.CreateDirectory(tmpPath);
            }
            else
            {
                Directory.Delete(tmpPath, true);
                Directory.CreateDirectory(tmpPath);
            }
            // Declared outside the try so the catch can roll back whatever the transaction managed
            // to do.
            FbTransaction tran = null;
            try
            {

                // таблица соответствия ID проектов
                Dictionary<string, string> tbl_projects = new Dictionary<string, string>();
                // таблица соответствия ID приборов
                Dictionary<string, string> tbl_equipment = new Dictionary<string, string>();
                // таблица соответствия ID зданий
                Dictionary<string, string> tbl_buildings = new Dictionary<string, string>();
                // таблица соответствия ID георадарных планов
                Dictionary<string, string> tbl_geoplans = new Dictionary<string, string>();
                // таблица соответствия ID населенных пунктов
                Dictionary<string, string> tbl_settlements = new Dictionary<string, string>();
                // таблица соответствия ID точек-зондирвоания
                Dictionary<string, string> tbl_testplaces = new Dictionary<string, string>();
                // таблица соответствия ID исследований
                Dictionary<string, string> tbl_tests = new Dictionary<string, string>();
                // таблица соответствия ID опытов рассеивания
                Dictionary<string, string> tbl_dissipationtests = new Dictionary<string, string>();
                // таблица соответствия ID слоев
                Dictionary<string, string> tbl_layers = new Dictionary<string, string>();
                // таблица соответствия ID для таблицы вычислений
                Dictionary<string, string> tbl_calcplan = new Dictionary<string, string>();
                // таблица соответствия ID для таблицы вычислений
                Dictionary<string, string> tbl_calculations = new Dictionary<string, string>();
                // таблица соответствия ID образцов
                Dictionary<string, string> tbl_samples = new Dictionary<string, string>();
                // таблица соответствия ID для геологических разрезов
                Dictionary<string, string> tbl_geosection = new Dictionary<string, string>();
                // таблица соответствия ID для геометризации
                Dictionary<string, string> tbl_geometrization = new Dictionary<string, string>();
                // таблица соответствия ID для ИГЭ
                Dictionary<string, string> tbl_ige_table = new Dictionary<string, string>();


                // Each map above turns an id as written in the file into the id allocated here,
                // both kept as strings, because XML values and the generated ids are handled as
                // text.
                ZipFile.ExtractToDirectory(fn, tmpPath);

                // projects.xml is required: if it is missing, the exception goes to the catch, a
                // message box is shown and 0 is returned.
                XDocument xdoc = XDocument.Parse(File.ReadAllText(tmpPath + "\\projects.xml"));
                var prs = xdoc.Descendants().Where(x => x.Name == "projects");
                string prj_id = "";
                string prj_num = "";
                string prj_guid = "";
                // If the file holds several project elements, the last one's values win. GUID and
                // ORDERNUM stay empty when their elements are absent, but ID must exist, or .Value
                // throws on null.
                foreach (XElement pr in prs)
                {
                    prj_id = pr.Descendants().FirstOrDefault(x => x.Name == "ID").Value;
                    if (pr.Descendants().FirstOrDefault(x => x.Name == "GUID") != null)
                    {
                        prj_guid = pr.Descendants().FirstOrDefault(x => x.Name == "GUID").Value;
                    }
                    if (pr.Descendants().FirstOrDefault(x => x.Name == "ORDERNUM") != null)
                    {
                        prj_num = pr.Descendants().FirstOrDefault(x => x.Name == "ORDERNUM").Value;
                    }
                }
                // Either an existing local project matched by GUID, order number or id, or a newly
                // allocated id.
                string prjid = GetProjectByNum(prj_id, prj_num, prj_guid);
                // The matched row is removed and reinserted under the same id, so the project
                // keeps its local id across repeated imports. This runs before the transaction
                // below begins.
                App.db.ExecSQLP("delete from projects where id = @p1", new object[] { prjid }, true);

                // Every LINK_PROJECTS value in later tables is looked up in this map, so the
                // file's project id must equal the one the exported rows carry.
                tbl_projects.Add(prj_id, prjid);

                // Builds the insert from whatever elements the row has. For example, elements ID,
                // NM and GUID give "insert into projects (ID, NM, GUID) values (@p1, @p2, @p3)".
                // Every value is passed as text except ID, which is replaced by the resolved id.
                foreach (XElement pr in prs)
                {
                    string query = "insert into projects (";
                    string values = "values (";
                    List<object> params1 = new List<object>();
                    int i = 0;
                    IEnumerable<XElement> xcoll = pr.Descendants();
                    foreach (XElement dtel in xcoll)
                    {
                        query = query + ColumnName(dtel) + ", ";
                        i = i + 1;
                        values = values + "@p" + i.ToString() + ", ";

                        // ColumnName has already rejected namespaced elements, so the full name
                        // compared here equals the local name.
                        if (dtel.Name.ToString() != "ID")
                        {
                            params1.Add(dtel.Value);

                        }
                        else
                        {
                            params1.Add(prjid);
                        }
                    }
                    // Removes the trailing ", " left by the loop.
                    query = query.TrimEnd(',', ' ');
                    values = values.TrimEnd(',', ' ');

                    string query1 = query + ") " + values + ")";
                    object[] params2 = new object[params1.Count];
                    for (int j = 0; j < params1.Count; j++)
                    {
                        params2[j] = params1[j];
                    }
                    // The same concatenate-and-bind pattern is repeated below for equipment,
                    // equipparams and each remaining table.
                    App.db.ExecSQLP(query1, params2, true);
                }

                // равнения приборов
                if (File.Exists(tmpPath + "\\equipment.xml"))
                {
                    // equipment.xml is optional. Instruments are matched by GUID, so an instrument
                    // already present locally is reused instead of duplicated.
                    xdoc = XDocument.Parse(File.ReadAllText(tmpPath + "\\equipment.xml"));
                    var eqs = xdoc.Descendants().Where(x => x.Name == "equipment");
                    string eq_id = "";
                    string eq_guid = "";
                    foreach (XElement eq in eqs)
                    {
                        eq_id = eq.Descendants().FirstOrDefault(x => x.Name == "ID").Value;
                        if (eq.Descendants().FirstOrDefault(x => x.Name == "GUID") != null)
                        {
                            eq_guid = eq.Descendants().FirstOrDefault(x => x.Name == "GUID").Value;
                        }
                        object v_eqid = App.db.GetOneIdP("select id from equipment where guid = @p1", new object[] { eq_guid });
                        string eqid = v_eqid != null ? v_eqid.ToString() : "";
                        // True only when no local equipment has this GUID; then a new id is
                        // allocated and the row and its parameters are inserted. A matched
                        // instrument keeps its id, and its parameters are not touched.
                        bool flg_addeq = (eqid == "");
                        if (flg_addeq)
                        {
                            eqid = App.db.GetId("equipment").ToString();
                        }

                        // Lets LINK_EQUIPMENT values in later tables be rewritten. Dictionary.Add
                        // throws if the file lists the same equipment id twice.
                        tbl_equipment.Add(eq_id, eqid);

                        if (flg_addeq)
                        {
                            {
                                string query = "insert into equipment (";
                                string values = "values (";
                                List<object> params1 = new List<object>();
                                int i = 0;
                                IEnumerable<XElement> xcoll = eq.Descendants();
                                // link_projects is dropped, so imported equipment is not tied to
                                // the project.
                                foreach (XElement dtel in xcoll.Where(x => x.Name != "LINK_PROJECTS"))
                                {
                                    query = query + ColumnName(dtel) + ", ";
                                    i = i + 1;
                                    values = values + "@p" + i.ToString() + ", ";
                                    if (dtel.Name.ToString() != "ID")
                                    {
                                        if (dtel.Name.ToString() != "IMG")
                                        {
                                            params1.Add(dtel.Value);
                                        }
                                        else
                                        {
                                            // The IMG element's text is passed through
                                            // GeoUtils.GetBytes instead of being bound as a
                                            // string.
                                            params1.Add((GeoUtils.GetBytes(dtel.Value)));
                                        }
                                    }
                                    else
                                    {
                                        params1.Add(eqid);
                                    }
                                }
                                query = query.TrimEnd(',', ' ');
                                values = values.TrimEnd(',', ' ');

                                string query1 = query + ") " + values + ")";
                                object[] params2 = new object[params1.Count];
                                for (int j = 0; j < params1.Count; j++)
                                {
                                    params2[j] = params1[j];
                                }
                                App.db.ExecSQLP(query1, params2, true);

                            }

                            // equipparams.xml is read again for every newly inserted instrument
                            // and must exist whenever at least one instrument is new.
                            xdoc = XDocument.Parse(File.ReadAllText(tmpPath + "\\equipparams.xml"));
                            var eps = xdoc.Descendants().Where(x => x.Name == "equipparams");

                            foreach (XElement ep in eps)
                            {
                                string e1 = ep.Descendants().FirstOrDefault(x => x.Name == "LINK_EQUIPMENT").Value;
                                // Only parameter rows whose LINK_EQUIPMENT equals the file's id of
                                // the current instrument are copied.
                                if (e1.ToString() == eq_id)
                                {
                                    string query = "insert into equipparams (";
                                    string values = "values (";
                                    List<object> params1 = new List<object>();
                                    int i = 0;
                                    IEnumerable<XElement> xcoll = ep.Descendants();
                                    // ID and GUID are not copied, and LINK_EQUIPMENT is bound to
                                    // the local equipment id.
                                    foreach (XElement dtel in xcoll.Where(x => x.Name != "LINK_PROJECTS" && x.Name.ToString() != "GUID" && x.Name.ToString() != "ID"))
                                    {
                                        query = query + ColumnName(dtel) + ", ";
                                        i = i + 1;
                                        values = values + "@p" + i.ToString() + ", ";

                                        if (dtel.Name.ToString() != "LINK_EQUIPMENT")
                                        {
                                            params1.Add(dtel.Value);
                                        }
                                        else
                                        {
                                            params1.Add(eqid);
                                        }
                                    }
                                    query = query.TrimEnd(',', ' ');
                                    values = values.TrimEnd(',', ' ');

                                    string query1 = query + ") " + values + ")";
                                    object[] params2 = new object[params1.Count];
                                    for (int j = 0; j < params1.Count; j++)
                                    {
                                        params2[j] = params1[j];
                                    }
                                    App.db.ExecSQLP(query1, params2, true);
                                }
                            }
                        }
                    }
                    // Called once after all equipment elements are handled, and only when
                    // equipment.xml exists.
                    App.update_eqtypes();
                }

                // Everything from here runs on one transaction on the shared connection. The
                // projects and equipment statements above were issued before it began.
                FbCommand cmd = new FbCommand("", App.db.conn.getConnection());
                tran = App.db.conn.getConnection().BeginTransaction();
                cmd.Transaction = tran;
                // Holds the SQL text of the current cmd, so the command is rebuilt only when the
                // text changes.
                string last_insert = "";

                // прочие таблицы
                string[] tbls = new string[] { 
                    "rasterimg", 
                    "surface_faces",
                    "buildings", 
                    "buildings_plan", 
                    "buildings_relief", 
                    "settlements", 
                    "bedcoefficientcolor", 
                    "testplaces", 
                    "geoplans", 
                    "geomodels", 
                    "rmm_tp_calcmethods", 
                    "depthint", 
                    "samples", 
                    "sampledata", 
                    "groundwaters", 
                    "liquifaction", 
                    "tests", 
                    "dissipationtests", 
                    "dissipationtestdata", 
                    "layers", 
                    "testparams",
                    "geosection",                    
                    "geosection_tp_info",
                    "rmm_geosection_buildings",
                    "rmm_geosection_geoplans",
                    "geometrization",
                    "geometrizationcolor",
                    "ige_table",
                    "ige_chars",
                    "litologic_column"
                    };
                // The order of tbls matters. A link column is looked up in a map filled by an
                // earlier table, so buildings precede testplaces, testplaces precede tests,
                // geosection precedes geosection_tp_info, geometrization precedes
                // geometrizationcolor and ige_table precedes ige_chars. A missing key throws
                // KeyNotFoundException and rolls back the whole transaction.
                foreach (string tbl in tbls)
                {
                    try
                    {
                        // A missing or unreadable file skips just that table.
                        xdoc = XDocument.Parse(File.ReadAllText(tmpPath + "\\" + tbl + ".xml"));
                    }
                    catch
                    {
                        continue;
                    }
                    // The first id comes from GetIdT within the transaction and is incremented
                    // locally per row. ids counts how many were handed out and is passed back to
                    // GetIdT when the table is done.
                    int id = App.db.GetIdT(tbl, tran);
                    int ids = 0;
                    bool ifstop = false;
                    List<object> params1 = new List<object>();
                    int j = 0;
                    string last_insert1 = "";

                    // Rows are the elements named after the table, matching the element name
                    // Export wrote.
                    IEnumerable<XElement> prs1 = xdoc.Descendants().Where(x => x.Name == tbl);
                    foreach (XElement pr in prs1)
                    {
                        string query = "";
                        query = "insert into " + tbl + " (";

                        // testparams rows are inserted in batches; every other table gets one
                        // insert per row.
                        ifstop = tbl == "testparams";

                        string values = "values (";
                        // In row mode the parameter list restarts with each row. In batch mode it
                        // restarts only at the start of a batch (j == 0), so the values of up to
                        // len rows accumulate in params1.
                        if ((!ifstop) || (j == 0))
                        {
                            last_insert1 = "";
                            params1.Clear();
                        }
                        int i = 0;
                        IEnumerable<XElement> xcoll = pr.Descendants();
                        foreach (XElement dtel in xcoll)
                        {
                            // LINK_PROJECTS is kept only for the listed tables, whose files came
                            // straight from their tables. For every other table the element is
                            // dropped and does not reach the insert.
                            if ((dtel.Name.ToString() != "LINK_PROJECTS") || (tbl == "buildings") || (tbl == "geoplans") || (tbl == "geomodels") || (tbl == "rasterimg") || (tbl == "geosection") || (tbl == "surface_faces") || (tbl == "ige_table"))
                            {
                                query = query + ColumnName(dtel) + ", ";
                                i = i + 1;
                                values = values + "@p" + i.ToString() + ", ";

                                // The file's id is replaced by the next local id and the pair is
                                // recorded for child tables. For example, with a starting id of
                                // 500 and building rows 7 and 9, the map becomes 7 to 500 and 9 to
                                // 501. The continue skips the link switch for this element.
                                if (dtel.Name.ToString() == "ID")
                                {
                                    string ne_id = id.ToString();

                                    id = id + 1;
                                    ids = ids + 1;

                                    params1.Add(ne_id);

                                    // Only tables that other tables link to keep a map.
                                    // Dictionary.Add throws if a file repeats an id.
                                    switch (tbl)
                                    {
                                        case "buildings":
                                            tbl_buildings.Add(dtel.Value, ne_id);
                                            break;
                                        case "geoplans":
                                            tbl_geoplans.Add(dtel.Value, ne_id);
                                            break;
                                        case "settlements":
                                            tbl_settlements.Add(dtel.Value, ne_id);
                                            break;
                                        case "testplaces":
                                            tbl_testplaces.Add(dtel.Value, ne_id);
                                            break;
                                        case "tests":
                                            tbl_tests.Add(dtel.Value, ne_id);
                                            break;
                                        case "dissipationtests":
                                            tbl_dissipationtests.Add(dtel.Value, ne_id);
                                            break;
                                        case "layers":
                                            tbl_layers.Add(dtel.Value, ne_id);
                                            break;
                                        case "calcplan":
                                            tbl_calcplan.Add(dtel.Value, ne_id);
                                            break;
                                        case "calculations":
                                            tbl_calculations.Add(dtel.Value, ne_id);
                                            break;
                                        case "samples":
                                            tbl_samples.Add(dtel.Value, ne_id);
                                            break;
                                        case "geosection":
                                            tbl_geosection.Add(dtel.Value, ne_id);
                                            break;
                                        case "geometrization":
                                            tbl_geometrization.Add(dtel.Value, ne_id);
                                            break;
                                        case "ige_table":
                                            tbl_ige_table.Add(dtel.Value, ne_id);
                                            break;
                                    }

                                    continue;
                                }

                                // Link columns are bound to the new id of their parent. The
                                // indexer throws when the parent row was not imported earlier in
                                // this run.
                                switch (dtel.Name.ToString())
                                {
                                    case "LINK_PROJECTS":
                                        params1.Add(tbl_projects[dtel.Value.ToString()]);
                                        break;
                                    case "LINK_BUILDINGS":
                                        params1.Add(tbl_buildings[dtel.Value.ToString()]);
                                        break;
                                    case "LINK_GEOPLANS":
                                        params1.Add(tbl_geoplans[dtel.Value.ToString()]);
                                        break;
                                    case "LINK_SETTLEMENTS":
                                        params1.Add(tbl_settlements[dtel.Value.ToString()]);
                                        break;
                                    case "LINK_TESTPLACES":
                                        params1.Add(tbl_testplaces[dtel.Value.ToString()]);
                                        break;
                                    case "LINK_TESTS":
                                        params1.Add(tbl_tests[dtel.Value.ToString()]);
                                        break;
                                    case "LINK_DISSIPATIONTESTS":
                                        params1.Add(tbl_dissipationtests[dtel.Value.ToString()]);
                                        break;
                                    case "LINK_LAYERS":
                                        params1.Add(tbl_layers[dtel.Value.ToString()]);
                                        break;
                                    case "LINK_CALCPLAN":
                                        params1.Add(tbl_calcplan[dtel.Value.ToString()]);
                                        break;
                                    case "LINK_CALCULATIONS":
                                        params1.Add(tbl_calculations[dtel.Value.ToString()]);
                                        break;
                                    case "LINK_SAMPLES":
                                        params1.Add(tbl_samples[dtel.Value.ToString()]);
                                        break;
                                    case "LINK_GEOSECTION":
                                        params1.Add(tbl_geosection[dtel.Value.ToString()]);
                                        break;
                                    case "LINK_GEOMETRIZATION":
                                        params1.Add(tbl_geometrization[dtel.Value.ToString()]);
                                        break;
                                    case "LINK_IGE":
                                        params1.Add(tbl_ige_table[dtel.Value.ToString()]);
                                        break;
                                    case "LINK_EQUIPMENT":
                                        // Unlike the other links, an unmapped equipment id passes
                                        // through unchanged, for example when the archive had no
                                        // equipment.xml.
                                        if (tbl_equipment.ContainsKey(dtel.Value.ToString()))
                                        {
                                            params1.Add(tbl_equipment[dtel.Value.ToString()]);
                                        }
                                        else
                                        {
                                            params1.Add(dtel.Value.ToString()); ;
                                        }
                                        break;
                                    // FILEDATA is bound as bytes from GeoUtils.GetBytes, except
                                    // for geoplans, where the text is bound as it is.
                                    case "FILEDATA":
                                        if (tbl != "geoplans")
                                        {
                                            params1.Add(GeoUtils.GetBytes(dtel.Value));
                                        }
                                        else
                                        {
                                            params1.Add(dtel.Value);
                                        }
                                        break;
                                    default:
                                        params1.Add(dtel.Value);
                                        break;
                                }

                            }
                        }
                        query = query.TrimEnd(',', ' ');
                        values = values.TrimEnd(',', ' ');

                        // One statement per row, with the column list and @p placeholders built
                        // above.
                        if (!ifstop)
                        {
                            last_insert1 = query + ") " + values + ")";
                        }
                        else
                        {
                            // A batch is one insert fed by a UNION ALL of single-row selects from
                            // RDB$DATABASE, with four typed parameters per row. Row j uses
                            // @p(4j+1) to @p(4j+4), so the first row binds @p1 to @p4 and the
                            // second @p5 to @p8. Every testparams row must therefore yield exactly
                            // four values, ID included, in the order integer, integer, integer,
                            // double.
                            if (j == 0)
                            {
                                last_insert1 = query + ") select cast (@p" + (j * 4 + 1).ToString() + " as integer), cast (@p" + (j * 4 + 2).ToString() + " as integer), cast (@p" + (j * 4 + 3).ToString() + " as integer), cast (@p" + (j * 4 + 4).ToString() + " as double precision) from RDB$DATABASE";
                            }
                            else
                            {
                                last_insert1 = last_insert1 + " union all select cast (@p" + (j * 4 + 1).ToString() + " as integer), cast (@p" + (j * 4 + 2).ToString() + " as integer), cast (@p" + (j * 4 + 3).ToString() + " as integer), cast (@p" + (j * 4 + 4).ToString() + " as double precision) from RDB$DATABASE";
                            }
                            // j counts rows in the current batch.
                            j = j + 1;
                        }

                        // In row mode every row is executed. In batch mode the statement runs each
                        // time len rows have accumulated: with 75 rows it runs after rows 30 and
                        // 60, and the last 15 go through the tail block below.
                        if ((!ifstop) || (j >= len))
                        {
                            // When consecutive statements have identical text, which happens for
                            // full batches and for same-shaped rows, the existing FbCommand is
                            // reused and only its parameters are replaced.
                            if (last_insert1 != last_insert)
                            {
                                cmd.Dispose();
                                cmd = new FbCommand(last_insert1, App.db.conn.getConnection());
                                cmd.Transaction = tran;
                                last_insert = last_insert1;
                            }
                            cmd.Parameters.Clear();
                            int n = 1;
                            foreach (object obj_par in params1)
                            {
                                // Parameter names follow the order of params1, matching the @p
                                // numbering in the SQL text.
                                cmd.Parameters.AddWithValue("@p" + n.ToString(), obj_par);
                                n++;
                            }
                            cmd.ExecuteNonQuery();

                            j = 0;
                        }

                    }
                    // Runs only for an unfinished testparams batch; in row mode j never leaves 0.
                    if (j > 0)
                    {
                        if (last_insert1 != last_insert)
                        {
                            cmd.Dispose();
                            cmd = new FbCommand(last_insert1, App.db.conn.getConnection());
                            cmd.Transaction = tran;
                            last_insert = last_insert1;
                        }
                        cmd.Parameters.Clear();
                        int n = 1;
                        foreach (object obj_par in params1)
                        {
                            cmd.Parameters.AddWithValue("@p" + n.ToString(), obj_par);
                            n++;
                        }
                        cmd.ExecuteNonQuery();

                        j = 0;
                    }
                    // Hands the count of ids used back to GetIdT after the table's rows are
                    // inserted.
                    id = App.db.GetIdT(tbl, tran, ids);
                }
                // A failed commit is logged and handled as a failed insert below.
                try
                {
                    tran.Commit();
                }
                catch (Exception ex1)
                {
                    SYSTEM_Logging.ErrorLog(ex1.Message);
                    throw;
                }
                // Reached only after a successful commit; the last opened file name is recorded
                // only then.
                cmd.Dispose();
                tran.Dispose();
                // запоминаем последний открытый файл проекта
                App.ini.Write("Common", "ProjectFileName", fn);

                // prjid came from GetProjectByNum as text; a successful import returns it as a
                // number.
                return (Int32.Parse(prjid));
            }
            catch (Exception ex)
            {
                // A failed insert leaves the transaction open; it is rolled back so that later
                // transactions on the shared connection can start.
                try { if (tran != null) tran.Rollback(); } catch { }
                // The error is shown to the user but not logged here; 0 tells callers the import
                // did not finish.
                MessageBox.Show(ex.Message);
                return (0);
            }
        }

        /// <summary>
        /// The new Rasterimg is added to Rasterimgs before it loads its file, and the list must
        /// already exist, which Select ensures.
        /// </summary>
        public void AddRasterFromFile(string filename)
        {
            Rasterimg obj = new Rasterimg();
            Rasterimgs.Add(obj);
            obj.AddFromFile(this.id, filename);
        }

        /// <summary>
        /// Transforms the point into each building's rotated frame with ConvertToAngle, using
        /// bld.angle, then shifts it by x0l and y0l before the polygon test. The first building
        /// containing the point wins; null means none does.
        /// </summary>
        public Building GetBuilding(double pX, double pY)
        {
            foreach (Building bld in this.Buildings)
            {
                var v1 = dorvatra.common.GeoUtils.ConvertToAngle(pX, pY, bld.angle);
                if (bld.polygon.PointInPolygon(v1.X - bld.x0l, v1.Y - bld.y0l))
                {
                    return (bld);
                }
            }
            return (null);
        }

        /// <summary>
        /// A building containing the point is returned with distance 0. Otherwise the nearest wall
        /// segment or relief mark across all buildings decides. For example, a point 5 units from
        /// one building's wall and 3 from another's relief mark returns the second with pDest 3.
        /// Anything 1000 or more away is ignored, giving null with pDest 1000.
        /// </summary>
        public Building GetClosestBuilding(double pX, double pY, out double pDest)
        {
            Building blda = this.GetBuilding(pX, pY);
            if (blda == null)
            {
                // здания не найдены   
                double mindest = 1000;
                foreach (Building bld in this.Buildings)
                {
                    foreach (BuildingPlan bpl in bld.Lines)
                    {
                        double tmpdist = dorvatra.common.GeoUtils.PointToLineDist(pX, pY, bpl.x1, bpl.y1, bpl.x2, bpl.y2);
                        if (tmpdist < mindest)
                        {
                            mindest = tmpdist;
                            blda = bld;
                        }
                    }
                    foreach (BuildingRelief bpl in bld.Relief)
                    {
                        double tmpdist = dorvatra.common.GeoUtils.PointToPointDist(pX, pY, bpl.X, bpl.Y);
                        if (tmpdist < mindest)
                        {
                            mindest = tmpdist;
                            blda = bld;
                        }
                    }

                }
                pDest = mindest;
            }
            else pDest = 0;
            return (blda);
        }

        /// <summary>
        /// Searches only non-virtual test places of every building, by straight distance. With none
        /// closer than 1000, it returns null and pDest is 1000.
        /// </summary>
        public TestPlace GetClosestTestPlace(double pX, double pY, out double pDest)
        {
            TestPlace ptp = null;
            pDest = 0;
            if (ptp == null)
            {
                double mindest = 1000;
                foreach (Building bld in this.Buildings)
                {
                    foreach (TestPlace tf in bld.TestPlaces.Where(x => x.isVirtual == false))
                    {
                        double tp1 = dorvatra.common.GeoUtils.PointToPointDist(pX, pY, tf.x, tf.y);
                        if (tp1 < mindest)
                        {
                            mindest = tp1;
                            ptp = tf;
                        }
                    }
                }
                pDest = mindest;
            }
            return (ptp);
        }


        /// <summary>
        /// Same search, with the distance discarded.
        /// </summary>
        public Building GetClosestBuilding(double pX, double pY)
        {
            double dest;
            return (GetClosestBuilding(pX, pY, out dest));
        }

        public TestPlace GetClosestTestPlace(double pX, double pY)
        {
            double dest;
            return (GetClosestTestPlace(pX, pY, out dest));
        }

        /// <summary>
        /// Linear search by id; null when no loaded building has it.
        /// </summary>
        public Building GetBuilding(int pid)
        {
            foreach (Building bld in this.Buildings)
            {
                if (bld.id == pid)
                {
                    return (bld);
                }
            }
            return (null);
        }

        /// <summary>
        /// Hit test in canvas coordinates: both the click and each test place are converted with
        /// Coordinates(..., "L"), and a place matches if the click falls in a square of side
        /// App.TestPlaceSize centred on it. The first match in building order wins, and buildings
        /// whose TestPlaces is null are skipped.
        /// </summary>
        public TestPlace GetTestPlace(double pX, double pY)
        {
            Coordinates c1 = new Coordinates(pX, pY, "L");
            foreach (Building bld in this.Buildings)
            {
                if ((bld.TestPlaces != null))
                {
                    foreach (TestPlace tp in bld.TestPlaces)
                    {

                        Coordinates c2 = new Coordinates(tp.x, tp.y, "L");
                        if ((c1.CanvX >= c2.CanvX - Helper.getDbl(App.TestPlaceSize) / 2)
                            && (c1.CanvX <= c2.CanvX + Helper.getDbl(App.TestPlaceSize) / 2)
                            && (c1.CanvY >= c2.CanvY - Helper.getDbl(App.TestPlaceSize) / 2)
                            && (c1.CanvY <= c2.CanvY + Helper.getDbl(App.TestPlaceSize) / 2))
                        {
                            return (tp);
                        }
                    }
                }
            }
            return (null);
        }

        /// <summary>
        /// Same square hit test as GetTestPlace, applied to geo-radar plan positions.
        /// </summary>
        public GeoRadarPlan GetGeoRadarPlan(double pX, double pY)
        {
            Coordinates c1 = new Coordinates(pX, pY, "L");
            foreach (GeoRadarPlan grp in this.GeoPlans)
            {
                Coordinates c2 = new Coordinates(grp.X, grp.Y, "L");
                if ((c1.CanvX >= c2.CanvX - Helper.getDbl(App.TestPlaceSize) / 2)
                    && (c1.CanvX <= c2.CanvX + Helper.getDbl(App.TestPlaceSize) / 2)
                    && (c1.CanvY >= c2.CanvY - Helper.getDbl(App.TestPlaceSize) / 2)
                    && (c1.CanvY <= c2.CanvY + Helper.getDbl(App.TestPlaceSize) / 2))
                {
                    return (grp);
                }
            }
            return (null);
        }

        /// <summary>
        /// Returns null when no plan has that Id.
        /// </summary>
        public GeoRadarPlan GetGeoRadarPlan(int pid)
        {
            return GeoPlans.FirstOrDefault(x => x.Id == pid);
        }

        /// <summary>
        /// Same square hit test, over every building's relief height marks.
        /// </summary>
        public BuildingRelief GetHeightMark(double pX, double pY)
        {
            Coordinates c1 = new Coordinates(pX, pY, "L");
            foreach (Building bld in this.Buildings)
            {
                if (bld.Relief != null)
                {
                    foreach (BuildingRelief tp in bld.Relief)
                    {
                        Coordinates c2 = new Coordinates(tp.X, tp.Y, "L");
                        if ((c1.CanvX >= c2.CanvX - Helper.getDbl(App.TestPlaceSize) / 2) && (c1.CanvX <= c2.CanvX + Helper.getDbl(App.TestPlaceSize) / 2) && (c1.CanvY >= c2.CanvY - Helper.getDbl(App.TestPlaceSize) / 2) && (c1.CanvY <= c2.CanvY + Helper.getDbl(App.TestPlaceSize) / 2))
                        {
                            return (tp);
                        }
                    }
                }
            }
            return (null);
        }

        /// <summary>
        /// Ids of 0 or below return null without searching; otherwise each building's own lookup is
        /// tried in order.
        /// </summary>
        public TestPlace GetTestPlace(int pid)
        {
            TestPlace res = null;
            if (pid > 0)
            {
                foreach (Building bld in this.Buildings)
                {
                    res = bld.GetTestPlace(pid);
                    if (res != null)
                    {
                        return (res);
                    }
                }
            }
            return (null);
        }

        /// <summary>
        /// Same guard and delegation as GetTestPlace(int), for height marks.
        /// </summary>
        public BuildingRelief GetHeightMark(int pid)
        {
            BuildingRelief res = null;
            if (pid > 0)
            {
                foreach (Building bld in this.Buildings)
                {
                    res = bld.GetHeightMark(pid);
                    if (res != null)
                    {
                        return (res);
                    }
                }
            }
            return (null);
        }

        /// <summary>
        /// Expects the test place to exist and its link_buildings to name a loaded building,
        /// because tp and bld are used without null checks.
        /// </summary>
        public Test GetTestByTestplace(int pid)
        {
            if (pid == 0) return (null);
            TestPlace tp = GetTestPlace(pid);
            Building bld = GetBuilding((int)tp.link_buildings);
            return (bld.GetTestByTestplace(pid));
        }

        /// <summary>
        /// Pastes every raster into one bitmap at pixel scale, cuts out the building's area and
        /// scales it to a fixed width. It then draws the plan lines, test place markers, labels and
        /// crosses over it.
        /// </summary>
        public Bitmap GetObjectPlan(Building bld)
        {
            // определим маштаб и наибольший размер
            int width = 0x800;
            Bitmap objbmp = null;
            double scale = 1;
            // The bounds start at 90000 for the minimums and 0 for the maximums, so every raster
            // inside that range widens them.
            var minx = 90000d;
            var maxx = 0d;
            var miny = 90000d;
            var maxy = 0d;
            double h_scale = 1;
            foreach (Rasterimg ri in Rasterimgs)
            {
                // scale is pixels per world unit: a 4000 px wide raster whose scale field is 200
                // gives 20. h_scale is height over width, so 3000/4000 = 0.75 makes that raster
                // 150 units tall. After the loop, scale holds the last raster's value.
                scale = ri.bmpimg.Width / ri.scale;
                h_scale = Convert.ToDouble(ri.bmpimg.Height) / Convert.ToDouble(ri.bmpimg.Width);
                double d1 = ri.x;
                double d2 = ri.x + ri.scale;
                double d3 = ri.y;
                double d4 = ri.y + h_scale * ri.scale;
                if (d1 < minx) minx = d1;
                if (d3 < miny) miny = d3;
                if (d2 > maxx) maxx = d2;
                if (d4 > maxy) maxy = d4;
            }
            // фоновый план
            var width1 = maxx - minx;
            var height1 = maxy - miny;

            // Canvas size is the world extent times scale; for example, 200 by 150 units at 20 px
            // per unit gives 4000 by 3000.
            int bwidth = Convert.ToInt32(width1 * scale);
            int bheight = Convert.ToInt32(height1 * scale);

            Bitmap bmp = new Bitmap(bwidth, bheight);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(System.Drawing.Color.Transparent);
                foreach (Rasterimg ri in Rasterimgs)
                {
                    scale = ri.bmpimg.Width / ri.scale;
                    h_scale = Convert.ToDouble(ri.bmpimg.Height) / Convert.ToDouble(ri.bmpimg.Width);
                    // Bitmap y grows downward and world y upward, so the top edge is placed at
                    // bheight minus the raster's bottom in pixels minus its height.
                    int x00 = Convert.ToInt32(ri.x * scale);
                    int y00 = Convert.ToInt32(bheight - ri.y * scale - ri.bmpimg.Height);
                    var destRect = new Rectangle(x00, y00, ri.bmpimg.Width, ri.bmpimg.Height);
                    g.DrawImage(ri.bmpimg, destRect);
                }
            }

            // геометрия здания
            var bldarea = bld.GetBldArea();
            // The building area from GetBldArea is converted to pixels with the same flip and
            // cropped out of the composite.
            Rectangle recsrc = new Rectangle(Convert.ToInt32(bldarea.X * scale), Convert.ToInt32(bheight - bldarea.Height * scale - bldarea.Y * scale), Convert.ToInt32(bldarea.Width * scale), Convert.ToInt32(bldarea.Height * scale));
            Bitmap bldbmp = bmp.Clone(recsrc, bmp.PixelFormat);

            // копируем часть в битмап подходящего размера
            h_scale = bldarea.Height / bldarea.Width;
            // For an area 40 by 20 units this gives a height of 1024 and scale1 = 51.2 px per
            // unit.
            int objheight = Convert.ToInt32(width * h_scale);
            objbmp = new Bitmap(width, objheight);
            double scale1 = width / bldarea.Width;
            // Integer division happens before the conversion to float: 2048/200 = 10 and 2048/400
            // = 5, and plsize is 2048/30 = 68.
            float penwidth = width / 200;
            float penwidth1 = width / 400;
            int plsize = Convert.ToInt32(width / 30);
            using (Graphics objg = Graphics.FromImage(objbmp))
            {
                objg.InterpolationMode = InterpolationMode.HighQualityBicubic;
                objg.Clear(System.Drawing.Color.Transparent);
                var destRect = new Rectangle(0, 0, width, objheight);
                objg.DrawImage(bldbmp, destRect);
                System.Drawing.Pen bldpen = new System.Drawing.Pen(System.Drawing.Color.Black, penwidth);
                System.Drawing.Pen plpen = new System.Drawing.Pen(System.Drawing.Color.Black, penwidth1);
                foreach (BuildingPlan pl in bld.Lines)
                {
                    // Plan line ends are measured from the area origin and flipped vertically into
                    // the output image.
                    var x1 = Convert.ToInt32((pl.x1 - bldarea.X) * scale1);
                    var y1 = Convert.ToInt32(objbmp.Height - (pl.y1 - bldarea.Y) * scale1);
                    var x2 = Convert.ToInt32((pl.x2 - bldarea.X) * scale1);
                    var y2 = Convert.ToInt32(objbmp.Height - (pl.y2 - bldarea.Y) * scale1);
                    objg.DrawLine(bldpen, x1, y1, x2, y2);
                }
                foreach (TestPlace pl in bld.TestPlaces)
                {
                    SolidBrush plbr = new SolidBrush(pl.clr);
                    // Marker position is its top-left corner: the centre minus half the marker
                    // size.
                    var objcenterx = Convert.ToInt32((pl.x - bldarea.X) * scale1 - plsize / 2);
                    var objcentery = Convert.ToInt32(objbmp.Height - (pl.y - bldarea.Y) * scale1 - plsize / 2);
                    // Type 1 draws a circle and type 2 a square; any other type draws no marker,
                    // though the label is still drawn.
                    if (pl.testtype == 1)
                    {
                        objg.FillEllipse(plbr, objcenterx, objcentery, plsize, plsize);
                        objg.DrawEllipse(plpen, objcenterx, objcentery, plsize, plsize);
                    }
                    if (pl.testtype == 2)
                    {
                        objg.FillRectangle(plbr, objcenterx, objcentery, plsize, plsize);
                        objg.DrawRectangle(plpen, objcenterx, objcentery, plsize, plsize);
                    }
                    string drawString = pl.nm;
                    // Font size is width/64, that is 32.
                    System.Drawing.Font drawFont = new System.Drawing.Font("Arial", width / 64);
                    System.Drawing.SolidBrush drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                    // The label starts 1.5 marker sizes to the right of the marker's left edge.
                    System.Drawing.PointF drawPoint = new System.Drawing.PointF(objcenterx + 1.5f * plsize, objcentery);
                    System.Drawing.StringFormat drawFormat = new System.Drawing.StringFormat();
                    objg.DrawString(drawString, drawFont, drawBrush, drawPoint, drawFormat);
                    // Places flagged "1" get an X that extends a quarter of the marker size beyond
                    // each side.
                    if (pl.infinalrep == "1")
                    {
                        var x1 = Convert.ToInt32(objcenterx - plsize * 0.25);
                        var y1 = Convert.ToInt32(objcentery - plsize * 0.25);
                        var x2 = Convert.ToInt32(objcenterx + plsize * 1.25);
                        var y2 = Convert.ToInt32(objcentery + plsize * 1.25);
                        objg.DrawLine(plpen, x1, y1, x2, y2);
                        objg.DrawLine(plpen, x1, y2, x2, y1);
                    }
                }
            }
            return (objbmp);
        }
        /// <summary>
        /// Deletes the project's geosection rows and reinserts every section from memory under its
        /// existing id, with link_buildings left NULL. Points get num from 1 in collection order,
        /// which Select reads back with order by num.
        /// </summary>
        public void SaveGeosections()
        {
            App.db.ExecSQLP("delete from geosection where link_projects = @p1", new object[] { id }, true);
            foreach (GeoSection sc in this.GeoSections)
            {
                App.db.ExecSQLP("insert into geosection (id, link_buildings, nm, link_projects, guid, purpose) values (@p1, @p2, @p3, @p4, @p5, @p6)", new object[] { sc.id, null, sc.nm, id, sc.guid, sc.purpose }, true);
                int i = 1;
                foreach (dorvatra.models.GeoSectionTPInfo sctp in sc.section)
                {
                    int? link_tp = null;
                    // A tpid of 0 or below is stored as a NULL link; x and y are stored either
                    // way, so free points survive the round trip.
                    if (sctp.tpid > 0) link_tp = sctp.tpid;
                    App.db.ExecSQLP("insert into geosection_tp_info (link_geosection, num, link_testplaces, x, y) values (@p1, @p2, @p3, @p4, @p5)", new object[] { sc.id, i, link_tp, sctp.planPoint.X, sctp.planPoint.Y }, true);
                    i++;
                }
                foreach (int bldId in sc.bldIds)
                {
                    App.db.ExecSQLP("insert into rmm_geosection_buildings (link_geosection, link_buildings) values (@p1, @p2)  ", new object[] { sc.id, bldId }, true);
                }
                foreach (int grId in sc.grIds)
                {
                    App.db.ExecSQLP("insert into rmm_geosection_geoplans (link_geosection, link_geoplans) values (@p1, @p2)  ", new object[] { sc.id, grId }, true);
                }
                foreach (Geometrization geo in sc.geometrizations)
                {
                    // A missing parameter type, characteristic type or unit is stored as NULL.
                    int? paramTypeId = null;
                    int? charTypeId = null;
                    int? unitId = null;
                    if (geo.paramType != null)paramTypeId = geo.paramType.id;
                    if (geo.charType != null)charTypeId = geo.charType.id;
                    if (geo.unit != null)unitId = geo.unit.id;
                    int var_type = 0;
                    double var_c0 = 0;
                    double var_c1 = 0;
                    double var_a = 0;
                    double var_k = 0;
                    double var_m = 0;
                    // Without a variogram type, the type code and the five coefficients are stored
                    // as 0.
                    if (geo.apprType.variogramType != null)
                    {
                        var_type = geo.apprType.variogramType.Code;
                        var_c0 = geo.apprType.variogramType.C0;
                        var_c1 = geo.apprType.variogramType.C1;
                        var_a = geo.apprType.variogramType.a;
                        var_k = geo.apprType.variogramType.k;
                        var_m = geo.apprType.variogramType.m;
                    }
                    App.db.ExecSQLP("insert into geometrization (id, link_geosection, link_paramtypes, link_chartypes, appr_type, colors_num, resolution, nm, shepardn, link_units, variogram_type, c0, c1, a, k, m) values (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16)", new object[] { geo.id, sc.id, paramTypeId, charTypeId, geo.apprType.code, geo.colorsNum, geo.resolution, geo.nm, geo.shepardN, unitId, var_type, var_c0, var_c1, var_a, var_k, var_m}, true);
                    // Colour rows are tied to the geometrization by geo.id, with their own num
                    // order.
                    foreach (GeometrizationColor gc in geo.GeometrizationColors)
                    {
                        App.db.ExecSQLP("insert into geometrizationcolor (link_geometrization, num, minval, maxval, color) values (@p1, @p2, @p3, @p4, @p5)", new object[] { geo.id, gc.num, gc.minval, gc.maxval, gc.color }, true);
                    }
                }
            }
        }

        // поверхность, сохраняем в БД
        public void SaveSurface()
        {
            // Replaces the whole surface: every stored face of the project is deleted, then each
            // face in TINFaceList is inserted with its three vertices.
            App.db.ExecSQLP("delete from surface_faces where link_projects = @p1", new object[] { id });
            foreach(TINFace tnf in PrjSurface.TINFaceList)
            {
                App.db.ExecSQLP("insert into surface_faces (link_projects, x1, y1, z1, x2, y2, z2, x3, y3, z3) values (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)", new object[] { id, tnf.X1, tnf.Y1, tnf.Z1, tnf.X2, tnf.Y2, tnf.Z2, tnf.X3, tnf.Y3, tnf.Z3 });
            }
        }


    }
}
