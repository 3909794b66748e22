using DBUtil;
using dorvatra.common;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace dorvatra.models
{
    /// <summary>
    /// A statistic project (regression of soil properties): columns, input data rows, filters,
    /// layers (IGEs), criterion and predictor variables, dependencies and regression models,
    /// stored in the STAT_* tables.
    /// The input rows are grouped into layers by the values of their area (A), test place (T)
    /// and IGE (I) columns. The layer matrix (MatrixIGE) has one row per checked, enabled layer
    /// with rows left after the filters, ordered by depth, holding the mean of every number (F)
    /// and depth (D) column over those rows, NaN where the layer has no value; each layer's
    /// MatrixRowNums holds its one row number and rowcount is 1 (0 for layers left out), so
    /// StatModel regresses over layers.
    /// </summary>
    public class StatProject
    {
        /// <summary>
        /// The five hidden system columns in front of the data columns of inpDataDT: row id
        /// (stat_row), order, layer id, layer key and source file.
        /// </summary>
        public const string DT_ROWID = "ROWID";
        public const string DT_ORD = "ORD";
        public const string DT_IGEID = "IGEID";
        public const string DT_IGEUID = "IGEUID";
        public const string DT_SRCFILE = "SRCFILE";

        public int id { get; set; }
        public string nm { get; set; }
        public string dsc { get; set; }

        public ObservableCollection<StatColumn> columns { get; set; }
        public ObservableCollection<StatFilter> filters { get; set; }
        public ObservableCollection<StatInpMapping> inpMappings { get; set; }
        /// <summary>
        /// The mapping LoadInpData reads the file with.
        /// </summary>
        public StatInpMapping mapping { get; set; }
        /// <summary>
        /// The file LoadInpData reads.
        /// </summary>
        public string fileName { get; set; }
        public StatIGEs IGEs { get; set; }
        /// <summary>
        /// The input rows: the five system columns, then one column per project column (double
        /// for number, depth and soil type number columns, text otherwise).
        /// </summary>
        public DataTable inpDataDT { get; set; }
        public ObservableCollection<StatVarCrit> varsCrit { get; set; }
        public ObservableCollection<StatModel> models { get; set; }
        /// <summary>
        /// The group of models made by the last GetModelGroup.
        /// </summary>
        public StatModelGroup modelGroup { get; set; }
        public List<StatLinearDependencyType> depTypes { get; set; }
        public StatTcrit95 tcrit { get; set; }

        public StatVarCrit selVarCrit { get; set; }
        public StatVarPredict selVarPredict { get; set; }
        public StatModel selModel { get; set; }

        /// <summary>
        /// GetModelGroup: the least number of layers of one model of the group.
        /// </summary>
        public int minIGECount { get; set; }
        /// <summary>
        /// GetModelGroup: the number of models (layer groups) to split into.
        /// </summary>
        public int modelNum { get; set; }

        private double[][] matrix;
        private List<StatColumn> matrixCols = new List<StatColumn>();
        private List<StatIGE> matrixIGEs = new List<StatIGE>();
        private Dictionary<StatIGE, List<DataRow>> activeRows = new Dictionary<StatIGE, List<DataRow>>();
        private Dictionary<int, string> dtColNames = new Dictionary<int, string>();

        /// <summary>
        /// The number and depth columns, the ones variables can use.
        /// </summary>
        public ObservableCollection<StatColumn> fcolumns
        {
            get
            {
                ObservableCollection<StatColumn> res = new ObservableCollection<StatColumn>();
                foreach (StatColumn col in columns.OrderBy(x => x.ord))
                {
                    if (IsMatrixCol(col))
                    {
                        res.Add(col);
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Reading it builds the layer matrix again from the current input rows, filters and
        /// layers, and refreshes the variables' columns.
        /// </summary>
        public double[][] MatrixIGE
        {
            get
            {
                BuildMatrix();
                return matrix;
            }
        }

        /// <summary>
        /// The layer matrix as a table for viewing: layer, depth, number of input rows averaged,
        /// then the matrix columns; captions hold the headers.
        /// </summary>
        public DataTable MatrixDT
        {
            get
            {
                if (matrix == null)
                {
                    BuildMatrix();
                }
                DataTable dt = new DataTable("matrix");
                dt.Columns.Add("IGE", typeof(string)).Caption = Txt("LBL_IGE", "IGE");
                dt.Columns.Add("DEPTH", typeof(double)).Caption = Txt("LBL_DEPTH", "Depth");
                dt.Columns.Add("NROWS", typeof(int)).Caption = Txt("LBL_ROWCOUNT", "Rows");
                for (int k = 0; k < matrixCols.Count; k++)
                {
                    dt.Columns.Add("C" + k.ToString(), typeof(double)).Caption = ColCaption(matrixCols[k]);
                }
                for (int i = 0; i < matrix.Length; i++)
                {
                    DataRow dr = dt.NewRow();
                    dr[0] = matrixIGEs[i].nm;
                    dr[1] = matrixIGEs[i].depth;
                    dr[2] = activeRows[matrixIGEs[i]].Count;
                    for (int k = 0; k < matrixCols.Count; k++)
                    {
                        dr[3 + k] = IsValue(matrix[i][k]) ? (object)matrix[i][k] : DBNull.Value;
                    }
                    dt.Rows.Add(dr);
                }
                return dt;
            }
        }

        /// <summary>
        /// Descriptive statistics of every matrix column over the input rows of the layers in the
        /// matrix: column id (key), name, count, min, mean, max, standard deviation, coefficient of
        /// variation, quartiles 1, 2 (median) and 3, as StatUtils.GetDispGraph works them out.
        /// Columns 3 and 5 (min, max) are what GetDispGraph takes back as the range.
        /// </summary>
        public DataTable StatDesc
        {
            get
            {
                if (matrix == null)
                {
                    BuildMatrix();
                }
                DataTable dt = new DataTable("statdesc");
                dt.Columns.Add("ID", typeof(int)).Caption = "ID";
                dt.Columns.Add("NM", typeof(string)).Caption = Txt("LBL_PARAM", "Parameter");
                dt.Columns.Add("N", typeof(int)).Caption = "n";
                dt.Columns.Add("MIN", typeof(double)).Caption = "min";
                dt.Columns.Add("AVG", typeof(double)).Caption = Txt("LBL_AVG", "mean");
                dt.Columns.Add("MAX", typeof(double)).Caption = "max";
                dt.Columns.Add("SIGMA", typeof(double)).Caption = "σ";
                dt.Columns.Add("CV", typeof(double)).Caption = "V";
                dt.Columns.Add("Q1", typeof(double)).Caption = "Q1";
                dt.Columns.Add("MEDIAN", typeof(double)).Caption = Txt("LBL_MEDIAN", "median");
                dt.Columns.Add("Q3", typeof(double)).Caption = "Q3";
                foreach (StatColumn col in matrixCols)
                {
                    double[] vals = RawValues(col);
                    DataRow dr = dt.NewRow();
                    dr[0] = col.id;
                    dr[1] = ColCaption(col);
                    dr[2] = vals.Length;
                    if (vals.Length > 0)
                    {
                        double[] x, y, y2;
                        double avg, sigma, cv, min, max, q1, q2, q3;
                        StatUtils.GetDispGraph(vals, out x, out y, out y2, out avg, out sigma, out cv, out min, out max, out q1, out q2, out q3);
                        dr[3] = min;
                        dr[4] = avg;
                        dr[5] = max;
                        dr[6] = sigma;
                        dr[7] = IsValue(cv) ? (object)cv : DBNull.Value;
                        dr[8] = q1;
                        dr[9] = q2;
                        dr[10] = q3;
                    }
                    dt.Rows.Add(dr);
                }
                return dt;
            }
        }

        /// <summary>
        /// Depth of every row StatModel_Form plots, in its order: the layers of the selected
        /// model's criterion (all matrix layers without one) by depth, one entry per matrix row.
        /// </summary>
        public double[] depthCol
        {
            get
            {
                if (matrix == null)
                {
                    BuildMatrix();
                }
                StatIGEs src = (selModel != null && selModel.varCrit != null) ? selModel.varCrit.IGEs : IGEs;
                List<double> res = new List<double>();
                foreach (StatIGE ige in src.IGEs.OrderBy(x => x.depth))
                {
                    foreach (int k in ige.MatrixRowNums)
                    {
                        res.Add(ige.depth);
                    }
                }
                return res.ToArray();
            }
        }

        /// <summary>
        /// Loads the stored project pid with everything it holds; 0 gives an empty project
        /// without an id (Open gives it one).
        /// </summary>
        public StatProject(int pid)
        {
            Init();
            id = pid;
            if (id > 0)
            {
                LoadObjects();
            }
        }

        /// <summary>
        /// A project with only its name and description (lists, new projects); an id of 0 takes
        /// a new one from the stat_project sequence. Nothing is read from the database.
        /// </summary>
        public StatProject(int pid, string pnm, string pdsc)
        {
            Init();
            id = pid;
            if (id == 0)
            {
                id = App.db.GetId("stat_project");
            }
            nm = pnm;
            dsc = pdsc;
        }

        private void Init()
        {
            nm = "";
            dsc = "";
            fileName = "";
            columns = new ObservableCollection<StatColumn>();
            filters = new ObservableCollection<StatFilter>();
            inpMappings = new ObservableCollection<StatInpMapping>();
            IGEs = new StatIGEs();
            varsCrit = new ObservableCollection<StatVarCrit>();
            models = new ObservableCollection<StatModel>();
            depTypes = StatLinearDependencyType.GetList();
            tcrit = new StatTcrit95();
            minIGECount = 1;
            modelNum = 1;
            NewDT();
        }

        #region project

        /// <summary>
        /// Reads the project row and everything of the project, then builds the layer matrix.
        /// </summary>
        public void LoadObjects()
        {
            ResultData rd = App.db.OpenSQLP("select nm, dsc from stat_project where id = @p1", new object[] { id }, false, true);
            foreach (DataRow row in Rows(rd))
            {
                nm = row["nm"].ToString();
                dsc = row["dsc"].ToString();
            }
            selVarCrit = null;
            selVarPredict = null;
            selModel = null;
            mapping = null;
            LoadColumnsFromDb();
            LoadMappingsFromDb();
            LoadFiltersFromDb();
            LoadIGEsFromDb();
            LoadDTFromDb();
            BuildMatrix();
            LoadVars();
            LoadModels();
        }

        /// <summary>
        /// Writes the project row (insert or update) with the current time as upddt, which
        /// decides the project opened next time.
        /// </summary>
        public void Save()
        {
            if (id == 0)
            {
                id = App.db.GetId("stat_project");
            }
            App.db.ExecSQLP("update or insert into stat_project (id, nm, dsc, upddt) values (@p1, @p2, @p3, @p4)",
                new object[] { id, nm, dsc, DateTime.Now }, true, true);
        }

        /// <summary>
        /// Deletes the project and all its rows, children first.
        /// </summary>
        public void Delete()
        {
            object[] p = new object[] { id };
            App.db.ExecSQLP("delete from stat_modelmember where link_stat_model in (select id from stat_model where link_stat_project = @p1)", p, true, true);
            App.db.ExecSQLP("delete from stat_model where link_stat_project = @p1", p, true, true);
            App.db.ExecSQLP("delete from stat_dependency where link_stat_varpredict in (select vp.id from stat_varpredict vp " +
                "join stat_varcrit vc on vc.id = vp.link_stat_varcrit where vc.link_stat_project = @p1)", p, true, true);
            App.db.ExecSQLP("delete from stat_varpredict where link_stat_varcrit in (select id from stat_varcrit where link_stat_project = @p1)", p, true, true);
            App.db.ExecSQLP("delete from stat_varcrit where link_stat_project = @p1", p, true, true);
            App.db.ExecSQLP("delete from stat_filter where link_stat_column in (select id from stat_column where link_stat_project = @p1)", p, true, true);
            App.db.ExecSQLP("delete from stat_inpdata where link_stat_row in (select id from stat_row where link_stat_project = @p1)", p, true, true);
            App.db.ExecSQLP("delete from stat_row where link_stat_project = @p1", p, true, true);
            App.db.ExecSQLP("delete from stat_ige where link_stat_project = @p1", p, true, true);
            App.db.ExecSQLP("delete from stat_inpmappingdetl where link_stat_inpmapping in (select id from stat_inpmapping where link_stat_project = @p1)", p, true, true);
            App.db.ExecSQLP("delete from stat_inpmapping where link_stat_project = @p1", p, true, true);
            App.db.ExecSQLP("delete from stat_column where link_stat_project = @p1", p, true, true);
            App.db.ExecSQLP("delete from stat_project where id = @p1", p, true, true);
        }

        /// <summary>
        /// The stored rows of the project, table by table, as Export writes them and Open reads
        /// them back (parents before children).
        /// </summary>
        private static readonly string[][] ExportQueries = new string[][]
        {
            new string[] { "stat_project", "select * from stat_project where id = @p1" },
            new string[] { "stat_column", "select * from stat_column where link_stat_project = @p1" },
            new string[] { "stat_filter", "select f.* from stat_filter f join stat_column c on c.id = f.link_stat_column where c.link_stat_project = @p1" },
            new string[] { "stat_inpmapping", "select * from stat_inpmapping where link_stat_project = @p1" },
            new string[] { "stat_inpmappingdetl", "select d.* from stat_inpmappingdetl d join stat_inpmapping m on m.id = d.link_stat_inpmapping where m.link_stat_project = @p1" },
            new string[] { "stat_ige", "select * from stat_ige where link_stat_project = @p1" },
            new string[] { "stat_row", "select * from stat_row where link_stat_project = @p1" },
            new string[] { "stat_inpdata", "select d.* from stat_inpdata d join stat_row r on r.id = d.link_stat_row where r.link_stat_project = @p1" },
            new string[] { "stat_varcrit", "select * from stat_varcrit where link_stat_project = @p1" },
            new string[] { "stat_varpredict", "select vp.* from stat_varpredict vp join stat_varcrit vc on vc.id = vp.link_stat_varcrit where vc.link_stat_project = @p1" },
            new string[] { "stat_dependency", "select d.* from stat_dependency d join stat_varpredict vp on vp.id = d.link_stat_varpredict " +
                "join stat_varcrit vc on vc.id = vp.link_stat_varcrit where vc.link_stat_project = @p1" },
            new string[] { "stat_model", "select * from stat_model where link_stat_project = @p1" },
            new string[] { "stat_modelmember", "select mm.* from stat_modelmember mm join stat_model m on m.id = mm.link_stat_model where m.link_stat_project = @p1" }
        };

        private static string TmpPath()
        {
            string tmpPath = Path.Combine(Path.GetTempPath(), "JalrovanStatTmp");
            // The folder is emptied first so files of an earlier export or open do not get in.
            if (Directory.Exists(tmpPath))
            {
                Directory.Delete(tmpPath, true);
            }
            Directory.CreateDirectory(tmpPath);
            return tmpPath;
        }

        /// <summary>
        /// Writes the stored project (not unsaved edits) to a .gfds file: one XML file per STAT_*
        /// table, zipped. Returns false and logs on any error.
        /// </summary>
        public bool Export(string pfileName)
        {
            try
            {
                string tmpPath = TmpPath();
                foreach (string[] q in ExportQueries)
                {
                    App.db.SaveXML(q[1], new object[] { id }, q[0], Path.Combine(tmpPath, q[0] + ".xml"));
                }
                if (File.Exists(pfileName))
                {
                    File.Delete(pfileName);
                }
                ZipFile.CreateFromDirectory(tmpPath, pfileName);
                return true;
            }
            catch (Exception ex)
            {
                SYSTEM_Logging.ErrorLog("StatProject.Export: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads a .gfds file into the database as a new project (every id is new, links are
        /// mapped to the new ids, all in one transaction) and makes this object that project:
        /// returns its id, or 0 when the file cannot be read (nothing is then changed). Links to
        /// characteristic, parameter or soil types unknown here are dropped. LoadObjects loads
        /// the rest.
        /// </summary>
        public int Open(string pfileName)
        {
            Dictionary<string, DataTable> t = new Dictionary<string, DataTable>();
            try
            {
                string tmpPath = TmpPath();
                ZipFile.ExtractToDirectory(pfileName, tmpPath);
                foreach (string[] q in ExportQueries)
                {
                    DataTable dt = App.db.LoadXML(q[0], Path.Combine(tmpPath, q[0] + ".xml")).Data;
                    t.Add(q[0], dt ?? new DataTable(q[0]));
                }
            }
            catch (Exception ex)
            {
                SYSTEM_Logging.ErrorLog("StatProject.Open: " + ex.Message);
                return 0;
            }
            if (t["stat_project"].Rows.Count == 0)
            {
                return 0;
            }

            FbTransaction tran = App.db.conn.getConnection().BeginTransaction();
            try
            {
                DataRow pr = t["stat_project"].Rows[0];
                int newId = ReserveIds("stat_project", tran, 1);
                string newNm = V(pr, "NM").ToString();
                string newDsc = V(pr, "DSC").ToString();
                ExecT(tran, "insert into stat_project (id, nm, dsc, upddt) values (@p1, @p2, @p3, @p4)", newId, V(pr, "NM"), V(pr, "DSC"), DateTime.Now);

                Dictionary<int, int> mCol = ImportRows(tran, t["stat_column"], "stat_column", null,
                    "insert into stat_column (id, link_stat_project, col_ltr, col_dsc, col_datatype, link_chartypes, link_paramtypes, ord, col_unit, equation) " +
                    "values (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)",
                    r => new object[] { newId, V(r, "COL_LTR"), V(r, "COL_DSC"), V(r, "COL_DATATYPE"), KnownChartype(V(r, "LINK_CHARTYPES")),
                        KnownParamtype(V(r, "LINK_PARAMTYPES")), V(r, "ORD"), V(r, "COL_UNIT"), V(r, "EQUATION") });
                ImportRows(tran, t["stat_filter"], "stat_filter", r => MapId(mCol, V(r, "LINK_STAT_COLUMN")) != DBNull.Value,
                    "insert into stat_filter (id, link_stat_column, minval, maxval) values (@p1, @p2, @p3, @p4)",
                    r => new object[] { MapId(mCol, V(r, "LINK_STAT_COLUMN")), V(r, "MINVAL"), V(r, "MAXVAL") });
                Dictionary<int, int> mMap = ImportRows(tran, t["stat_inpmapping"], "stat_inpmapping", null,
                    "insert into stat_inpmapping (id, link_stat_project, headerlines, delimiter, nm, filemask, sheetnum) values (@p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                    r => new object[] { newId, V(r, "HEADERLINES"), V(r, "DELIMITER"), V(r, "NM"), V(r, "FILEMASK"), V(r, "SHEETNUM") });
                ImportRows(tran, t["stat_inpmappingdetl"], "stat_inpmappingdetl", r => MapId(mMap, V(r, "LINK_STAT_INPMAPPING")) != DBNull.Value,
                    "insert into stat_inpmappingdetl (id, link_stat_inpmapping, link_stat_column, inpcolnum, inpcolname, srcunit) values (@p1, @p2, @p3, @p4, @p5, @p6)",
                    r => new object[] { MapId(mMap, V(r, "LINK_STAT_INPMAPPING")), MapId(mCol, V(r, "LINK_STAT_COLUMN")), V(r, "INPCOLNUM"), V(r, "INPCOLNAME"), V(r, "SRCUNIT") });
                Dictionary<int, int> mIge = ImportRows(tran, t["stat_ige"], "stat_ige", null,
                    "insert into stat_ige (id, link_stat_project, nm, uid, depth, classidx, classtxt, link_soiltypes, rowcount, disabled, chkd) " +
                    "values (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11)",
                    r => new object[] { newId, V(r, "NM"), V(r, "UID"), V(r, "DEPTH"), V(r, "CLASSIDX"), V(r, "CLASSTXT"), KnownSoiltype(V(r, "LINK_SOILTYPES")),
                        V(r, "ROWCOUNT"), V(r, "DISABLED"), V(r, "CHKD") });
                Dictionary<int, int> mRow = ImportRows(tran, t["stat_row"], "stat_row", null,
                    "insert into stat_row (id, link_stat_project, ord, link_stat_ige, srcfile) values (@p1, @p2, @p3, @p4, @p5)",
                    r => new object[] { newId, V(r, "ORD"), MapId(mIge, V(r, "LINK_STAT_IGE")), V(r, "SRCFILE") });
                ImportRows(tran, t["stat_inpdata"], "stat_inpdata",
                    r => MapId(mRow, V(r, "LINK_STAT_ROW")) != DBNull.Value && MapId(mCol, V(r, "LINK_STAT_COLUMN")) != DBNull.Value,
                    "insert into stat_inpdata (id, link_stat_row, link_stat_column, val, valstr) values (@p1, @p2, @p3, @p4, @p5)",
                    r => new object[] { MapId(mRow, V(r, "LINK_STAT_ROW")), MapId(mCol, V(r, "LINK_STAT_COLUMN")), V(r, "VAL"), V(r, "VALSTR") });
                Dictionary<int, int> mCrit = ImportRows(tran, t["stat_varcrit"], "stat_varcrit", null,
                    "insert into stat_varcrit (id, link_stat_project, link_stat_column, ord) values (@p1, @p2, @p3, @p4)",
                    r => new object[] { newId, MapId(mCol, V(r, "LINK_STAT_COLUMN")), V(r, "ORD") });
                Dictionary<int, int> mPred = ImportRows(tran, t["stat_varpredict"], "stat_varpredict", r => MapId(mCrit, V(r, "LINK_STAT_VARCRIT")) != DBNull.Value,
                    "insert into stat_varpredict (id, link_stat_varcrit, link_stat_column, ord) values (@p1, @p2, @p3, @p4)",
                    r => new object[] { MapId(mCrit, V(r, "LINK_STAT_VARCRIT")), MapId(mCol, V(r, "LINK_STAT_COLUMN")), V(r, "ORD") });
                Dictionary<int, int> mDep = ImportRows(tran, t["stat_dependency"], "stat_dependency", r => MapId(mPred, V(r, "LINK_STAT_VARPREDICT")) != DBNull.Value,
                    "insert into stat_dependency (id, link_stat_varpredict, deptype, equation, b0, b1, r2, se, n) values (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                    r => new object[] { MapId(mPred, V(r, "LINK_STAT_VARPREDICT")), V(r, "DEPTYPE"), V(r, "EQUATION"), V(r, "B0"), V(r, "B1"), V(r, "R2"), V(r, "SE"), V(r, "N") });
                Dictionary<int, int> mModel = ImportRows(tran, t["stat_model"], "stat_model", null,
                    "insert into stat_model (id, link_stat_project, link_stat_varcrit, a0, link_stat_dependency, igeids) values (@p1, @p2, @p3, @p4, @p5, @p6)",
                    r => new object[] { newId, MapId(mCrit, V(r, "LINK_STAT_VARCRIT")), V(r, "A0"), MapId(mDep, V(r, "LINK_STAT_DEPENDENCY")), MapIdList(mIge, V(r, "IGEIDS")) });
                ImportRows(tran, t["stat_modelmember"], "stat_modelmember",
                    r => MapId(mModel, V(r, "LINK_STAT_MODEL")) != DBNull.Value && MapId(mPred, V(r, "LINK_STAT_VARPREDICT")) != DBNull.Value,
                    "insert into stat_modelmember (id, link_stat_model, link_stat_varpredict, coef, idx) values (@p1, @p2, @p3, @p4, @p5)",
                    r => new object[] { MapId(mModel, V(r, "LINK_STAT_MODEL")), MapId(mPred, V(r, "LINK_STAT_VARPREDICT")), V(r, "COEF"), V(r, "IDX") });
                tran.Commit();

                id = newId;
                nm = newNm;
                dsc = newDsc;
                return id;
            }
            catch (Exception ex)
            {
                SafeRollback(tran);
                SYSTEM_Logging.ErrorLog("StatProject.Open: " + ex.Message);
                return 0;
            }
            finally
            {
                tran.Dispose();
            }
        }

        /// <summary>
        /// Inserts the rows of one exported table that pass pcheck with new ids (reserved from the
        /// table's sequence in one step) and returns old id → new id. pvalues gives the values
        /// after the id.
        /// </summary>
        private Dictionary<int, int> ImportRows(FbTransaction tran, DataTable dt, string ptable, Func<DataRow, bool> pcheck, string psql, Func<DataRow, object[]> pvalues)
        {
            Dictionary<int, int> res = new Dictionary<int, int>();
            List<DataRow> rows = dt.Rows.Cast<DataRow>().Where(r => pcheck == null || pcheck(r)).ToList();
            if (rows.Count == 0)
            {
                return res;
            }
            int next = ReserveIds(ptable, tran, rows.Count);
            foreach (DataRow r in rows)
            {
                int newRowId = next++;
                object oldId = V(r, "ID");
                if (oldId != DBNull.Value)
                {
                    res[Convert.ToInt32(oldId)] = newRowId;
                }
                List<object> prms = new List<object>();
                prms.Add(newRowId);
                prms.AddRange(pvalues(r));
                ExecT(tran, psql, prms.ToArray());
            }
            return res;
        }

        private static object V(DataRow r, string pcol)
        {
            if (!r.Table.Columns.Contains(pcol) || r[pcol] == null)
            {
                return DBNull.Value;
            }
            return r[pcol];
        }

        private static object MapId(Dictionary<int, int> pmap, object poldId)
        {
            if (poldId == null || poldId == DBNull.Value)
            {
                return DBNull.Value;
            }
            int newId;
            if (pmap.TryGetValue(Convert.ToInt32(poldId), out newId))
            {
                return newId;
            }
            return DBNull.Value;
        }

        private static object MapIdList(Dictionary<int, int> pmap, object pids)
        {
            List<string> res = new List<string>();
            foreach (int oldId in ParseIds(pids == DBNull.Value ? "" : pids.ToString()))
            {
                int newId;
                if (pmap.TryGetValue(oldId, out newId))
                {
                    res.Add(newId.ToString());
                }
            }
            return res.Count > 0 ? (object)string.Join(",", res) : DBNull.Value;
        }

        private static object KnownChartype(object pid)
        {
            return pid != DBNull.Value && App.ChartypeList != null && App.ChartypeList.GetChartype(Convert.ToInt32(pid)) != null ? pid : DBNull.Value;
        }

        private static object KnownParamtype(object pid)
        {
            return pid != DBNull.Value && App.ParamtypeList != null && App.ParamtypeList.GetParamtype(Convert.ToInt32(pid)) != null ? pid : DBNull.Value;
        }

        private static object KnownSoiltype(object pid)
        {
            return pid != DBNull.Value && App.soiltypes != null && App.soiltypes.GetSoilType(Convert.ToInt32(pid)) != null ? pid : DBNull.Value;
        }

        #endregion

        #region columns

        private static bool IsComputed(StatColumn col)
        {
            return !string.IsNullOrEmpty(col.equation);
        }

        /// <summary>
        /// Number, depth and soil type number columns hold numbers; so does every column with an
        /// equation.
        /// </summary>
        private static bool IsNumeric(StatColumn col)
        {
            return IsComputed(col) || col.colDatatype == "F" || col.colDatatype == "D" || col.colDatatype == "N";
        }

        /// <summary>
        /// Number and depth columns (and columns with an equation) make the layer matrix.
        /// </summary>
        private static bool IsMatrixCol(StatColumn col)
        {
            return IsComputed(col) || col.colDatatype == "F" || col.colDatatype == "D";
        }

        /// <summary>
        /// One more than the largest column order, 1 for the first column.
        /// </summary>
        public int GetNextColOrd()
        {
            int res = 0;
            foreach (StatColumn col in columns)
            {
                res = Math.Max(res, col.ord);
            }
            return res + 1;
        }

        /// <summary>
        /// 0 (or this project's id) reloads the stored columns, dropping unsaved edits; another
        /// project's id adds copies of its columns whose letter this project lacks.
        /// </summary>
        public void LoadColumns(int pprjId)
        {
            if (pprjId == 0 || pprjId == id)
            {
                LoadColumnsFromDb();
                RelinkColumns();
            }
            else
            {
                CopyColumnsFrom(pprjId);
            }
            BuildMatrix();
        }

        private void LoadColumnsFromDb()
        {
            columns.Clear();
            ResultData rd = App.db.OpenSQLP("select id, col_ltr, col_dsc, col_datatype, link_chartypes, link_paramtypes, ord, col_unit, equation " +
                "from stat_column where link_stat_project = @p1 order by ord, id", new object[] { id }, false, true);
            foreach (DataRow row in Rows(rd))
            {
                columns.Add(new StatColumn(Helper.getInt(row["id"]), id, row["col_ltr"].ToString(), row["col_dsc"].ToString(), row["col_datatype"].ToString(),
                    Helper.getInt(row["link_chartypes"]), Helper.getInt(row["link_paramtypes"]), Helper.getInt(row["ord"]), row["col_unit"].ToString(), row["equation"].ToString()));
            }
            SetExtEquations();
        }

        /// <summary>
        /// After the columns were read again, filters and variables point to the new column
        /// objects with the same id (null when the column is gone).
        /// </summary>
        private void RelinkColumns()
        {
            foreach (StatFilter f in filters)
            {
                f.col = FindColumn(f.col == null ? 0 : f.col.id);
                f.colsList = columns;
            }
            foreach (StatVarCrit vc in varsCrit)
            {
                vc.col = FindColumn(vc.col == null ? 0 : vc.col.id);
                vc.colsList = fcolumns;
                foreach (StatVarPredict vp in vc.varsPredict)
                {
                    vp.col = FindColumn(vp.col == null ? 0 : vp.col.id);
                    vp.colsList = fcolumns;
                }
            }
            foreach (StatInpMapping m in inpMappings)
            {
                m.colsList = columns;
                foreach (StatInpMappingDetl d in m.mappingDetl)
                {
                    d.colsList = columns;
                }
            }
        }

        /// <summary>
        /// Adds (unsaved) copies of the columns of project pprjId whose letter is not used here
        /// and returns their column id → the id of the column here with that letter.
        /// </summary>
        private Dictionary<int, int> CopyColumnsFrom(int pprjId)
        {
            Dictionary<int, int> res = new Dictionary<int, int>();
            ResultData rd = App.db.OpenSQLP("select id, col_ltr, col_dsc, col_datatype, link_chartypes, link_paramtypes, ord, col_unit, equation " +
                "from stat_column where link_stat_project = @p1 order by ord, id", new object[] { pprjId }, false, true);
            foreach (DataRow row in Rows(rd))
            {
                string ltr = row["col_ltr"].ToString();
                StatColumn own = columns.FirstOrDefault(x => x.colLtr == ltr);
                if (own == null)
                {
                    own = new StatColumn(0, id, ltr, row["col_dsc"].ToString(), row["col_datatype"].ToString(),
                        Helper.getInt(row["link_chartypes"]), Helper.getInt(row["link_paramtypes"]), GetNextColOrd(), row["col_unit"].ToString(), row["equation"].ToString());
                    columns.Add(own);
                }
                res[Helper.getInt(row["id"])] = own.id;
            }
            SetExtEquations();
            return res;
        }

        /// <summary>
        /// Writes every column; a stored column no longer in the list is deleted with its input
        /// values, filters and file mappings, and variables on it lose their column.
        /// </summary>
        public void SaveColumns()
        {
            Save();
            foreach (StatColumn col in columns)
            {
                col.statProjectId = id;
                col.Save();
            }
            List<int> stale = DbIds("select id from stat_column where link_stat_project = @p1", id).Where(x => !columns.Any(c => c.id == x)).ToList();
            foreach (int cid in stale)
            {
                object[] p = new object[] { cid };
                App.db.ExecSQLP("delete from stat_inpdata where link_stat_column = @p1", p, true, true);
                App.db.ExecSQLP("delete from stat_filter where link_stat_column = @p1", p, true, true);
                App.db.ExecSQLP("delete from stat_inpmappingdetl where link_stat_column = @p1", p, true, true);
                App.db.ExecSQLP("update stat_varcrit set link_stat_column = null where link_stat_column = @p1", p, true, true);
                App.db.ExecSQLP("update stat_varpredict set link_stat_column = null where link_stat_column = @p1", p, true, true);
                App.db.ExecSQLP("delete from stat_column where id = @p1", p, true, true);
            }
            // In memory the same: filters and mappings of removed columns go, variables keep no
            // removed column.
            foreach (StatFilter f in filters.Where(x => x.col != null && !columns.Contains(x.col)).ToList())
            {
                filters.Remove(f);
            }
            foreach (StatInpMapping m in inpMappings)
            {
                foreach (StatInpMappingDetl d in m.mappingDetl.Where(x => stale.Contains(x.statColumnId)).ToList())
                {
                    m.mappingDetl.Remove(d);
                }
            }
            RelinkColumns();
            SetExtEquations();
        }

        private StatColumn FindColumn(int pid)
        {
            return columns.FirstOrDefault(x => x.id == pid);
        }

        /// <summary>
        /// Header of a column: letter and parameter name (or description).
        /// </summary>
        private static string ColCaption(StatColumn col)
        {
            string pnm = col.ParamNm.Trim();
            if (pnm == "")
            {
                pnm = col.colDsc ?? "";
            }
            return (col.colLtr + " " + pnm).Trim();
        }

        /// <summary>
        /// Name of a column in an equation: its parameter or characteristic name, the bracketed
        /// equation of a computed column, or the letter.
        /// </summary>
        private static string ColName(StatColumn col)
        {
            string res = col.ParamNm.Trim();
            if (res == "")
            {
                res = col.colLtr;
            }
            return res;
        }

        private static readonly Regex NameRx = new Regex(@"[\p{L}_][\p{L}\p{Nd}_]*");

        /// <summary>
        /// The column a name of an equation stands for: the other column with that letter (case
        /// ignored); null for function names (followed by "(") and unknown names.
        /// </summary>
        private StatColumn EqRef(StatColumn pself, Match m, string ptext)
        {
            int after = m.Index + m.Length;
            while (after < ptext.Length && char.IsWhiteSpace(ptext[after]))
            {
                after++;
            }
            if (after < ptext.Length && ptext[after] == '(')
            {
                return null;
            }
            return columns.FirstOrDefault(x => x != pself && string.Equals(x.colLtr, m.Value, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// extEquation of every computed column: its equation with the column letters replaced by
        /// the names of the columns (computed ones in brackets), for the model equations.
        /// Repeated so chains of computed columns are resolved.
        /// </summary>
        private void SetExtEquations()
        {
            List<StatColumn> comp = columns.Where(IsComputed).ToList();
            foreach (StatColumn col in comp)
            {
                col.extEquation = col.equation;
            }
            for (int pass = 0; pass <= comp.Count; pass++)
            {
                foreach (StatColumn col in comp)
                {
                    col.extEquation = NameRx.Replace(col.equation, m =>
                    {
                        StatColumn rc = EqRef(col, m, col.equation);
                        return rc == null ? m.Value : " " + ColName(rc) + " ";
                    });
                }
            }
        }

        /// <summary>
        /// Values of the computed columns in every input row, from the equation with the column
        /// letters replaced by the row's values (at most 10 columns, MathParser's b0..b9). A row
        /// lacking a value, or an equation that cannot be read, gets no value. Repeated so chains
        /// of computed columns are resolved.
        /// </summary>
        private void CalcComputedColumns()
        {
            List<StatColumn> comp = columns.Where(x => IsComputed(x) && dtColNames.ContainsKey(x.id)).ToList();
            if (comp.Count == 0)
            {
                return;
            }
            Dictionary<StatColumn, List<StatColumn>> refs = new Dictionary<StatColumn, List<StatColumn>>();
            Dictionary<StatColumn, string> exprs = new Dictionary<StatColumn, string>();
            foreach (StatColumn col in comp)
            {
                List<StatColumn> rl = new List<StatColumn>();
                string expr = NameRx.Replace(col.equation, m =>
                {
                    StatColumn rc = EqRef(col, m, col.equation);
                    if (rc == null)
                    {
                        return m.Value;
                    }
                    int slot = rl.IndexOf(rc);
                    if (slot < 0)
                    {
                        rl.Add(rc);
                        slot = rl.Count - 1;
                    }
                    return " b" + slot.ToString() + " ";
                });
                refs[col] = rl;
                exprs[col] = rl.Count <= 10 ? expr : null;
            }
            for (int pass = 0; pass < comp.Count; pass++)
            {
                foreach (DataRow row in LiveRows())
                {
                    foreach (StatColumn col in comp)
                    {
                        double v = double.NaN;
                        if (exprs[col] != null)
                        {
                            double[] b = new double[10];
                            bool ok = true;
                            for (int i = 0; i < refs[col].Count; i++)
                            {
                                double? rv = NumValue(row, refs[col][i]);
                                if (rv == null)
                                {
                                    ok = false;
                                }
                                else
                                {
                                    b[i] = rv.Value;
                                }
                            }
                            if (ok)
                            {
                                try
                                {
                                    v = MathParser.Calculate(exprs[col], 0, b[0], b[1], b[2], b[3], 0, b[4], b[5], b[6], b[7], b[8], b[9]);
                                }
                                catch (Exception)
                                {
                                    v = double.NaN;
                                }
                            }
                        }
                        row[dtColNames[col.id]] = IsValue(v) ? (object)v : DBNull.Value;
                    }
                }
            }
        }

        #endregion

        #region file mappings

        /// <summary>
        /// 0 (or this project's id) reloads the stored mappings and drops columns never saved
        /// (copied by an import that is now cancelled); another project's id adds copies of its
        /// columns (as LoadColumns) and of its mappings, linked to the columns here.
        /// </summary>
        public void LoadColsMappings(int pprjId)
        {
            if (pprjId == 0 || pprjId == id)
            {
                List<int> saved = DbIds("select id from stat_column where link_stat_project = @p1", id);
                foreach (StatColumn col in columns.Where(x => !saved.Contains(x.id)).ToList())
                {
                    columns.Remove(col);
                }
                LoadMappingsFromDb();
                return;
            }
            Dictionary<int, int> colMap = CopyColumnsFrom(pprjId);
            ResultData rd = App.db.OpenSQLP("select id, headerlines, delimiter, nm, filemask, sheetnum from stat_inpmapping where link_stat_project = @p1 order by id",
                new object[] { pprjId }, false, true);
            foreach (DataRow row in Rows(rd))
            {
                StatInpMapping m = new StatInpMapping(0, id, Helper.getInt(row["headerlines"]), row["delimiter"].ToString(), row["nm"].ToString(),
                    columns, row["filemask"].ToString(), Helper.getInt(row["sheetnum"]));
                ResultData rd2 = App.db.OpenSQLP("select link_stat_column, inpcolnum, inpcolname, srcunit from stat_inpmappingdetl where link_stat_inpmapping = @p1 order by id",
                    new object[] { Helper.getInt(row["id"]) }, false, true);
                foreach (DataRow d in Rows(rd2))
                {
                    int colId;
                    colMap.TryGetValue(Helper.getInt(d["link_stat_column"]), out colId);
                    m.AddDetl(0, colId, Helper.getInt(d["inpcolnum"]), d["inpcolname"].ToString(), d["srcunit"].ToString());
                }
                inpMappings.Add(m);
            }
        }

        private void LoadMappingsFromDb()
        {
            int selId = mapping == null ? 0 : mapping.id;
            inpMappings.Clear();
            ResultData rd = App.db.OpenSQLP("select id, headerlines, delimiter, nm, filemask, sheetnum from stat_inpmapping where link_stat_project = @p1 order by id",
                new object[] { id }, false, true);
            foreach (DataRow row in Rows(rd))
            {
                StatInpMapping m = new StatInpMapping(Helper.getInt(row["id"]), id, Helper.getInt(row["headerlines"]), row["delimiter"].ToString(), row["nm"].ToString(),
                    columns, row["filemask"].ToString(), Helper.getInt(row["sheetnum"]));
                ResultData rd2 = App.db.OpenSQLP("select id, link_stat_column, inpcolnum, inpcolname, srcunit from stat_inpmappingdetl where link_stat_inpmapping = @p1 order by id",
                    new object[] { m.id }, false, true);
                foreach (DataRow d in Rows(rd2))
                {
                    m.AddDetl(Helper.getInt(d["id"]), Helper.getInt(d["link_stat_column"]), Helper.getInt(d["inpcolnum"]), d["inpcolname"].ToString(), d["srcunit"].ToString());
                }
                inpMappings.Add(m);
            }
            mapping = inpMappings.FirstOrDefault(x => x.id == selId);
        }

        /// <summary>
        /// Writes the columns (copied ones are new) and every mapping with its pairings; stored
        /// mappings and pairings no longer in the lists are deleted.
        /// </summary>
        public void SaveColsMappings()
        {
            SaveColumns();
            foreach (StatInpMapping m in inpMappings)
            {
                m.statProjectId = id;
                App.db.ExecSQLP("update or insert into stat_inpmapping (id, link_stat_project, headerlines, delimiter, nm, filemask, sheetnum) " +
                    "values (@p1, @p2, @p3, @p4, @p5, @p6, @p7)", new object[] { m.id, id, m.headerLines, m.delimiter, m.nm, m.filemask, m.sheetnum }, true, true);
                foreach (StatInpMappingDetl d in m.mappingDetl)
                {
                    object colId = FindColumn(d.statColumnId) != null ? (object)d.statColumnId : null;
                    App.db.ExecSQLP("update or insert into stat_inpmappingdetl (id, link_stat_inpmapping, link_stat_column, inpcolnum, inpcolname, srcunit) " +
                        "values (@p1, @p2, @p3, @p4, @p5, @p6)", new object[] { d.id, m.id, colId, d.inpColNum, d.inpColName, d.srcUnit }, true, true);
                }
                foreach (int did in DbIds("select id from stat_inpmappingdetl where link_stat_inpmapping = @p1", m.id).Where(x => !m.mappingDetl.Any(d => d.id == x)))
                {
                    App.db.ExecSQLP("delete from stat_inpmappingdetl where id = @p1", new object[] { did }, true, true);
                }
            }
            foreach (int mid in DbIds("select id from stat_inpmapping where link_stat_project = @p1", id).Where(x => !inpMappings.Any(m => m.id == x)))
            {
                App.db.ExecSQLP("delete from stat_inpmappingdetl where link_stat_inpmapping = @p1", new object[] { mid }, true, true);
                App.db.ExecSQLP("delete from stat_inpmapping where id = @p1", new object[] { mid }, true, true);
            }
        }

        /// <summary>
        /// The mapping with this id; any other id (such as -1) gives the first mapping, or null
        /// when there is none.
        /// </summary>
        public StatInpMapping GetMappoingById(int pid)
        {
            StatInpMapping res = inpMappings.FirstOrDefault(x => x.id == pid);
            if (res == null)
            {
                res = inpMappings.FirstOrDefault();
            }
            return res;
        }

        /// <summary>
        /// Adds the rows of fileName to inpDataDT (not saved): the first headerLines lines are
        /// skipped, each pairing takes its file column by name (in the last header line) or by
        /// number (1 = first), numbers are converted from the pairing's unit to the column's
        /// unit. Text files are split at the mapping's delimiter (tab when none; runs of spaces
        /// count as one); Excel files are read from sheet sheetnum. Returns "" on success,
        /// otherwise the message to show.
        /// </summary>
        public string LoadInpData()
        {
            if (mapping == null)
            {
                return Txt("MSG_STATNOMAPPING", "Choose the mapping of the file columns.");
            }
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return Txt("MSG_STATNOFILE", "Choose an existing file.");
            }
            try
            {
                List<string[]> lines = ReadFileCells(fileName, mapping);
                EnsureDTColumns();
                int skip = Math.Max(0, mapping.headerLines);
                string[] header = (skip > 0 && lines.Count >= skip) ? lines[skip - 1] : null;

                List<StatColumn> tCols = new List<StatColumn>();
                List<int> tIdx = new List<int>();
                List<double> tK = new List<double>();
                string missing = "";
                foreach (StatInpMappingDetl det in mapping.mappingDetl)
                {
                    StatColumn col = FindColumn(det.statColumnId);
                    if (col == null || IsComputed(col))
                    {
                        continue;
                    }
                    int idx = -1;
                    string inpName = (det.inpColName ?? "").Trim();
                    if (inpName != "" && header != null)
                    {
                        idx = Array.FindIndex(header, h => string.Equals(h.Trim(), inpName, StringComparison.OrdinalIgnoreCase));
                    }
                    if (idx < 0 && det.inpColNum > 0)
                    {
                        idx = det.inpColNum - 1;
                    }
                    if (idx < 0)
                    {
                        missing += (inpName != "" ? inpName : col.colLtr) + "\n";
                        continue;
                    }
                    double k = 1;
                    if (IsNumeric(col) && !string.IsNullOrEmpty(det.srcUnit) && !string.IsNullOrEmpty(col.colUnit))
                    {
                        k = GeoUtils.GetUnitK(det.srcUnit, col.colUnit);
                    }
                    tCols.Add(col);
                    tIdx.Add(idx);
                    tK.Add(k);
                }
                if (missing != "")
                {
                    return Txt("MSG_STATNOFILECOL", "These columns are not in the file:") + "\n" + missing;
                }
                if (tCols.Count == 0)
                {
                    return Txt("MSG_STATNOMAPPEDCOL", "The mapping pairs no file column with a column of the project.");
                }

                string src = Path.GetFileName(fileName);
                int added = 0;
                for (int i = skip; i < lines.Count; i++)
                {
                    string[] cells = lines[i];
                    DataRow dr = inpDataDT.NewRow();
                    dr[DT_SRCFILE] = src;
                    bool any = false;
                    for (int j = 0; j < tCols.Count; j++)
                    {
                        string s = tIdx[j] < cells.Length ? cells[tIdx[j]].Trim() : "";
                        if (s == "")
                        {
                            continue;
                        }
                        string cn = dtColNames[tCols[j].id];
                        if (IsNumeric(tCols[j]))
                        {
                            double v;
                            if (TryParseNum(s, out v))
                            {
                                dr[cn] = v * tK[j];
                                any = true;
                            }
                        }
                        else
                        {
                            dr[cn] = s;
                            any = true;
                        }
                    }
                    if (any)
                    {
                        inpDataDT.Rows.Add(dr);
                        added++;
                    }
                }
                if (added == 0)
                {
                    return Txt("MSG_STATNODATA", "The file has no values for the mapped columns.");
                }
                return "";
            }
            catch (Exception ex)
            {
                SYSTEM_Logging.ErrorLog("StatProject.LoadInpData: " + ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// The cells of every line of the file (see LoadInpData).
        /// </summary>
        private static List<string[]> ReadFileCells(string pfileName, StatInpMapping pmapping)
        {
            List<string[]> res = new List<string[]>();
            string ext = Path.GetExtension(pfileName).ToLowerInvariant();
            if (ext == ".xlsx" || ext == ".xls" || ext == ".xlsm")
            {
                Microsoft.Office.Interop.Excel.Application oXL = new Microsoft.Office.Interop.Excel.Application();
                Microsoft.Office.Interop.Excel.Workbook wb = oXL.Workbooks.Open(pfileName);
                try
                {
                    Microsoft.Office.Interop.Excel.Worksheet ws = (Microsoft.Office.Interop.Excel.Worksheet)wb.Sheets[Math.Max(1, pmapping.sheetnum)];
                    Microsoft.Office.Interop.Excel.Range last = ws.Cells.SpecialCells(Microsoft.Office.Interop.Excel.XlCellType.xlCellTypeLastCell, Type.Missing);
                    for (int i = 1; i <= last.Row; i++)
                    {
                        string[] cells = new string[last.Column];
                        for (int j = 1; j <= last.Column; j++)
                        {
                            cells[j - 1] = ws.Cells[i, j].Text.ToString();
                        }
                        res.Add(cells);
                    }
                }
                finally
                {
                    wb.Close(false);
                    oXL.Quit();
                }
                return res;
            }
            string delim = string.IsNullOrEmpty(pmapping.delimiter) ? "\t" : pmapping.delimiter;
            foreach (string line in File.ReadAllLines(pfileName, Encoding.Default))
            {
                if (delim == " ")
                {
                    res.Add(line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                }
                else
                {
                    res.Add(line.Split(new string[] { delim }, StringSplitOptions.None));
                }
            }
            return res;
        }

        /// <summary>
        /// A number with "." or "," as the decimal separator.
        /// </summary>
        private static bool TryParseNum(string s, out double v)
        {
            return double.TryParse(s.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out v) && IsValue(v);
        }

        #endregion

        #region filters

        private void LoadFiltersFromDb()
        {
            filters.Clear();
            ResultData rd = App.db.OpenSQLP("select f.id, f.link_stat_column, f.minval, f.maxval from stat_filter f " +
                "join stat_column c on c.id = f.link_stat_column where c.link_stat_project = @p1 order by f.id", new object[] { id }, false, true);
            foreach (DataRow row in Rows(rd))
            {
                filters.Add(new StatFilter(Helper.getInt(row["id"]), FindColumn(Helper.getInt(row["link_stat_column"])),
                    Helper.getDbl(row["minval"]), Helper.getDbl(row["maxval"]), columns));
            }
        }

        /// <summary>
        /// Writes the filters that have a column; stored filters no longer in the list (or
        /// without a column) are deleted.
        /// </summary>
        public void SaveFilters()
        {
            Save();
            List<int> kept = new List<int>();
            foreach (StatFilter f in filters)
            {
                if (f.col != null)
                {
                    f.Save();
                    kept.Add(f.id);
                }
            }
            foreach (int fid in DbIds("select f.id from stat_filter f join stat_column c on c.id = f.link_stat_column where c.link_stat_project = @p1", id).Where(x => !kept.Contains(x)))
            {
                App.db.ExecSQLP("delete from stat_filter where id = @p1", new object[] { fid }, true, true);
            }
        }

        /// <summary>
        /// A row passes when every filter's column value lies in its range; a row without a value
        /// in a filter's column passes that filter.
        /// </summary>
        private bool PassFilters(DataRow row)
        {
            foreach (StatFilter f in filters)
            {
                if (f.col == null)
                {
                    continue;
                }
                double? v = NumValue(row, f.col);
                if (v != null && !f.checkValue(v.Value))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region input rows

        private IEnumerable<DataRow> LiveRows()
        {
            return inpDataDT.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached);
        }

        /// <summary>
        /// A new empty inpDataDT with the system columns and the project's columns.
        /// </summary>
        private void NewDT()
        {
            DataTable dt = new DataTable("stat_inpdata");
            dt.Columns.Add(DT_ROWID, typeof(int));
            dt.Columns.Add(DT_ORD, typeof(int));
            dt.Columns.Add(DT_IGEID, typeof(int));
            dt.Columns.Add(DT_IGEUID, typeof(string));
            dt.Columns.Add(DT_SRCFILE, typeof(string));
            inpDataDT = dt;
            dtColNames = new Dictionary<int, string>();
            EnsureDTColumns();
        }

        /// <summary>
        /// Adds a column to inpDataDT for every project column it lacks. The column name is the
        /// letter (letters, digits and "_" only), or COL+id when that is empty or taken; the
        /// caption is the letter.
        /// </summary>
        private void EnsureDTColumns()
        {
            foreach (StatColumn col in columns.OrderBy(x => x.ord))
            {
                if (dtColNames.ContainsKey(col.id))
                {
                    continue;
                }
                string cn = Regex.Replace(col.colLtr ?? "", @"[^\p{L}\p{Nd}_]", "");
                if (cn == "" || inpDataDT.Columns.Contains(cn))
                {
                    cn = "COL" + col.id.ToString();
                }
                DataColumn dc = inpDataDT.Columns.Add(cn, IsNumeric(col) ? typeof(double) : typeof(string));
                dc.Caption = col.colLtr;
                dtColNames[col.id] = cn;
            }
        }

        /// <summary>
        /// Reads the stored input rows into a new inpDataDT, then builds the layer matrix.
        /// </summary>
        public void LoadDataToDT()
        {
            LoadDTFromDb();
            BuildMatrix();
        }

        private void LoadDTFromDb()
        {
            NewDT();
            Dictionary<int, DataRow> byId = new Dictionary<int, DataRow>();
            ResultData rd = App.db.OpenSQLP("select id, ord, link_stat_ige, srcfile from stat_row where link_stat_project = @p1 order by ord, id",
                new object[] { id }, false, true);
            foreach (DataRow row in Rows(rd))
            {
                DataRow dr = inpDataDT.NewRow();
                dr[DT_ROWID] = Helper.getInt(row["id"]);
                dr[DT_ORD] = Helper.getInt(row["ord"]);
                if (row["link_stat_ige"] != DBNull.Value)
                {
                    dr[DT_IGEID] = Helper.getInt(row["link_stat_ige"]);
                }
                dr[DT_SRCFILE] = row["srcfile"].ToString();
                inpDataDT.Rows.Add(dr);
                byId[Helper.getInt(row["id"])] = dr;
            }
            rd = App.db.OpenSQLP("select d.link_stat_row, d.link_stat_column, d.val, d.valstr from stat_inpdata d " +
                "join stat_row r on r.id = d.link_stat_row where r.link_stat_project = @p1", new object[] { id }, false, true);
            foreach (DataRow row in Rows(rd))
            {
                DataRow dr;
                string cn;
                StatColumn col = FindColumn(Helper.getInt(row["link_stat_column"]));
                if (col == null || IsComputed(col) || !byId.TryGetValue(Helper.getInt(row["link_stat_row"]), out dr) || !dtColNames.TryGetValue(col.id, out cn))
                {
                    continue;
                }
                // A column whose type changed keeps its values where they still fit.
                if (IsNumeric(col))
                {
                    double v;
                    if (row["val"] != DBNull.Value)
                    {
                        dr[cn] = Convert.ToDouble(row["val"]);
                    }
                    else if (TryParseNum(row["valstr"].ToString(), out v))
                    {
                        dr[cn] = v;
                    }
                }
                else
                {
                    string s = row["valstr"] != DBNull.Value ? row["valstr"].ToString() : Convert.ToString(row["val"], CultureInfo.CurrentCulture);
                    if (s != "")
                    {
                        dr[cn] = s;
                    }
                }
            }
            CalcComputedColumns();
            inpDataDT.AcceptChanges();
        }

        /// <summary>
        /// Writes the input rows in their table order (new rows get ids) and all their values
        /// (computed columns are not stored), in one transaction; stored rows no longer in the
        /// table are deleted.
        /// </summary>
        public void SaveDataFromDT()
        {
            Save();
            List<DataRow> rows = LiveRows().ToList();
            List<StatColumn> cols = columns.Where(x => !IsComputed(x) && dtColNames.ContainsKey(x.id)).ToList();
            FbTransaction tran = App.db.conn.getConnection().BeginTransaction();
            try
            {
                int newRows = rows.Count(r => r[DT_ROWID] == DBNull.Value);
                int next = ReserveIds("stat_row", tran, newRows);
                foreach (DataRow r in rows)
                {
                    if (r[DT_ROWID] == DBNull.Value)
                    {
                        r[DT_ROWID] = next++;
                    }
                }
                HashSet<int> keep = new HashSet<int>(rows.Select(r => Convert.ToInt32(r[DT_ROWID])));
                ExecT(tran, "delete from stat_inpdata where link_stat_row in (select id from stat_row where link_stat_project = @p1)", id);
                foreach (int rid in IdsT(tran, "select id from stat_row where link_stat_project = @p1", id).Where(x => !keep.Contains(x)))
                {
                    ExecT(tran, "delete from stat_row where id = @p1", rid);
                }
                int ord = 0;
                int cells = 0;
                foreach (DataRow r in rows)
                {
                    ord++;
                    r[DT_ORD] = ord;
                    ExecT(tran, "update or insert into stat_row (id, link_stat_project, ord, srcfile) values (@p1, @p2, @p3, @p4)",
                        r[DT_ROWID], id, ord, r[DT_SRCFILE]);
                    foreach (StatColumn col in cols)
                    {
                        if (CellText(r, col) != null)
                        {
                            cells++;
                        }
                    }
                }
                int nextCell = ReserveIds("stat_inpdata", tran, cells);
                foreach (DataRow r in rows)
                {
                    foreach (StatColumn col in cols)
                    {
                        string s = CellText(r, col);
                        if (s == null)
                        {
                            continue;
                        }
                        object val = DBNull.Value;
                        object valstr = DBNull.Value;
                        if (IsNumeric(col))
                        {
                            val = NumValue(r, col).Value;
                        }
                        else
                        {
                            valstr = s;
                        }
                        ExecT(tran, "insert into stat_inpdata (id, link_stat_row, link_stat_column, val, valstr) values (@p1, @p2, @p3, @p4, @p5)",
                            nextCell++, r[DT_ROWID], col.id, val, valstr);
                    }
                }
                tran.Commit();
                inpDataDT.AcceptChanges();
            }
            catch (Exception ex)
            {
                SafeRollback(tran);
                SYSTEM_Logging.ErrorLog("StatProject.SaveDataFromDT: " + ex.Message);
                ShowError(ex.Message);
            }
            finally
            {
                tran.Dispose();
            }
        }

        /// <summary>
        /// Writes each input row's layer (as the last SaveIGEs or matrix build found it), in one
        /// transaction.
        /// </summary>
        public void SaveRows()
        {
            FbTransaction tran = App.db.conn.getConnection().BeginTransaction();
            try
            {
                foreach (DataRow r in LiveRows())
                {
                    if (r[DT_ROWID] != DBNull.Value)
                    {
                        ExecT(tran, "update stat_row set link_stat_ige = @p1 where id = @p2", r[DT_IGEID], r[DT_ROWID]);
                    }
                }
                tran.Commit();
            }
            catch (Exception ex)
            {
                SafeRollback(tran);
                SYSTEM_Logging.ErrorLog("StatProject.SaveRows: " + ex.Message);
                ShowError(ex.Message);
            }
            finally
            {
                tran.Dispose();
            }
        }

        /// <summary>
        /// The number in the cell of a number column (text is read as a number); null when
        /// empty or not a number, or the table has no such column.
        /// </summary>
        private double? NumValue(DataRow row, StatColumn col)
        {
            string cn;
            if (col == null || !dtColNames.TryGetValue(col.id, out cn) || !row.Table.Columns.Contains(cn))
            {
                return null;
            }
            object o = row[cn];
            if (o == null || o == DBNull.Value)
            {
                return null;
            }
            if (o is double)
            {
                double d = (double)o;
                return IsValue(d) ? (double?)d : null;
            }
            double v;
            if (TryParseNum(o.ToString(), out v))
            {
                return v;
            }
            return null;
        }

        /// <summary>
        /// The trimmed text of a cell; "" when empty or the table has no such column.
        /// </summary>
        private string TextValue(DataRow row, StatColumn col)
        {
            string cn;
            if (col == null || !dtColNames.TryGetValue(col.id, out cn) || !row.Table.Columns.Contains(cn))
            {
                return "";
            }
            object o = row[cn];
            if (o == null || o == DBNull.Value)
            {
                return "";
            }
            if (o is double)
            {
                return ((double)o).ToString(CultureInfo.CurrentCulture);
            }
            return o.ToString().Trim();
        }

        /// <summary>
        /// What SaveDataFromDT stores of a cell, null when nothing (empty, or not a number in a
        /// number column).
        /// </summary>
        private string CellText(DataRow row, StatColumn col)
        {
            if (IsNumeric(col))
            {
                return NumValue(row, col) == null ? null : "n";
            }
            string s = TextValue(row, col);
            return s == "" ? null : s;
        }

        #endregion

        #region layers

        /// <summary>
        /// Reads the stored layers again (dropping unsaved check marks) and builds the matrix.
        /// </summary>
        public void LoadIGEs()
        {
            LoadIGEsFromDb();
            BuildMatrix();
        }

        private void LoadIGEsFromDb()
        {
            IGEs.AllIGEs.Clear();
            ResultData rd = App.db.OpenSQLP("select id, nm, uid, depth, classidx, classtxt, link_soiltypes, rowcount, disabled, chkd " +
                "from stat_ige where link_stat_project = @p1 order by depth, id", new object[] { id }, false, true);
            foreach (DataRow row in Rows(rd))
            {
                SoilTypes st = App.soiltypes == null ? null : App.soiltypes.GetSoilType(Helper.getInt(row["link_soiltypes"]));
                IGEs.AllIGEs.Add(new StatIGE(row["nm"].ToString(), row["uid"].ToString(), Helper.getInt(row["id"]), Helper.getDbl(row["depth"]),
                    row["classidx"].ToString(), row["classtxt"].ToString(), st, Helper.getInt(row["rowcount"]),
                    Helper.getInt(row["disabled"]) == 1, Helper.getInt(row["chkd"]) == 1));
            }
        }

        /// <summary>
        /// Brings the layers up to date with the input rows, writes them and deletes stored
        /// layers that have no rows any more.
        /// </summary>
        public void SaveIGEs()
        {
            Save();
            SyncIGEs();
            foreach (StatIGE ige in IGEs.AllIGEs)
            {
                App.db.ExecSQLP("update or insert into stat_ige (id, link_stat_project, nm, uid, depth, classidx, classtxt, link_soiltypes, rowcount, disabled, chkd) " +
                    "values (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11)",
                    new object[] { ige.id, id, ige.nm, ige.uid, ige.depth, ige.classIdx, ige.classTxt, ige.soilType == null ? null : (object)ige.soilType.id,
                        ige.rowcount, ige.disabled ? 1 : 0, ige.chkd ? 1 : 0 }, true, true);
            }
            foreach (int iid in DbIds("select id from stat_ige where link_stat_project = @p1", id).Where(x => !IGEs.AllIGEs.Any(g => g.id == x)))
            {
                App.db.ExecSQLP("update stat_row set link_stat_ige = null where link_stat_ige = @p1", new object[] { iid }, true, true);
                App.db.ExecSQLP("delete from stat_ige where id = @p1", new object[] { iid }, true, true);
            }
        }

        public void SelectAllIGEs()
        {
            foreach (StatIGE ige in IGEs.AllIGEs)
            {
                ige.chkd = true;
            }
        }

        public void UnSelectAllIGEs()
        {
            foreach (StatIGE ige in IGEs.AllIGEs)
            {
                ige.chkd = false;
            }
        }

        /// <summary>
        /// The layer key of a row: the values of its area, test place and IGE columns (in column
        /// order, empty ones left out) joined with " / ", e.g. "Site 1 / TP3 / 2".
        /// </summary>
        private string RowUid(DataRow row)
        {
            List<string> parts = new List<string>();
            foreach (StatColumn col in columns.OrderBy(x => x.ord))
            {
                if (col.colDatatype == "A" || col.colDatatype == "T" || col.colDatatype == "I")
                {
                    string s = TextValue(row, col);
                    if (s != "")
                    {
                        parts.Add(s);
                    }
                }
            }
            return string.Join(" / ", parts);
        }

        /// <summary>
        /// Groups the input rows by layer key and makes the layers match: a new key gets a new
        /// (checked) layer, a layer whose key has no rows is dropped. Each layer takes its name
        /// from the IGE column (the key when there is none), its depth as the mean of the depth
        /// column (unchanged without values) and the most frequent soil type of its soil type
        /// (S: name or mnemo) or soil type number (N) columns. The rows get the layer's id and
        /// key. Returns the rows of every key.
        /// </summary>
        private Dictionary<string, List<DataRow>> SyncIGEs()
        {
            Dictionary<string, List<DataRow>> groups = new Dictionary<string, List<DataRow>>();
            List<string> order = new List<string>();
            foreach (DataRow row in LiveRows())
            {
                string uid = RowUid(row);
                if (!groups.ContainsKey(uid))
                {
                    groups[uid] = new List<DataRow>();
                    order.Add(uid);
                }
                groups[uid].Add(row);
            }
            List<StatColumn> igeCols = columns.Where(x => x.colDatatype == "I").OrderBy(x => x.ord).ToList();
            List<StatColumn> depthCols = columns.Where(x => x.colDatatype == "D").OrderBy(x => x.ord).ToList();
            List<StatColumn> stCols = columns.Where(x => x.colDatatype == "S" || x.colDatatype == "N").OrderBy(x => x.ord).ToList();
            foreach (string uid in order)
            {
                List<DataRow> rows = groups[uid];
                string name = "";
                foreach (DataRow row in rows)
                {
                    foreach (StatColumn col in igeCols)
                    {
                        if (name == "")
                        {
                            name = TextValue(row, col);
                        }
                    }
                }
                if (name == "")
                {
                    name = uid;
                }
                List<double> depths = new List<double>();
                Dictionary<int, int> stCount = new Dictionary<int, int>();
                foreach (DataRow row in rows)
                {
                    foreach (StatColumn col in depthCols)
                    {
                        double? d = NumValue(row, col);
                        if (d != null)
                        {
                            depths.Add(d.Value);
                        }
                    }
                    foreach (StatColumn col in stCols)
                    {
                        SoilTypes s = col.colDatatype == "S" ? FindSoilType(TextValue(row, col)) : FindSoilType(NumValue(row, col));
                        if (s != null)
                        {
                            stCount[s.id] = (stCount.ContainsKey(s.id) ? stCount[s.id] : 0) + 1;
                        }
                    }
                }
                SoilTypes st = null;
                if (stCount.Count > 0 && App.soiltypes != null)
                {
                    st = App.soiltypes.GetSoilType(stCount.OrderByDescending(x => x.Value).First().Key);
                }
                string classIdx = st == null ? "" : st.soiltypeclass.ToString();
                string classTxt = "";
                if (st != null && App.STCList != null)
                {
                    SoilTypeClass stc = App.STCList.items.FirstOrDefault(x => x.id == st.soiltypeclass);
                    classTxt = stc == null ? "" : stc.nm;
                }

                StatIGE ige = IGEs.AllIGEs.FirstOrDefault(x => x.uid == uid);
                if (ige == null)
                {
                    ige = new StatIGE(name, uid, 0, depths.Count > 0 ? depths.Average() : 0, classIdx, classTxt, st, 0, false, true);
                    IGEs.AllIGEs.Add(ige);
                }
                else
                {
                    ige.nm = name;
                    if (depths.Count > 0)
                    {
                        ige.depth = depths.Average();
                    }
                    if (st != null)
                    {
                        ige.soilType = st;
                        ige.classIdx = classIdx;
                        ige.classTxt = classTxt;
                    }
                }
                foreach (DataRow row in rows)
                {
                    if (row[DT_IGEID] == DBNull.Value || Convert.ToInt32(row[DT_IGEID]) != ige.id)
                    {
                        row[DT_IGEID] = ige.id;
                    }
                    if (row[DT_IGEUID].ToString() != uid)
                    {
                        row[DT_IGEUID] = uid;
                    }
                }
            }
            foreach (StatIGE ige in IGEs.AllIGEs.Where(x => !groups.ContainsKey(x.uid ?? "")).ToList())
            {
                IGEs.AllIGEs.Remove(ige);
            }
            return groups;
        }

        private static SoilTypes FindSoilType(string ptext)
        {
            if (ptext == "" || App.soiltypes == null)
            {
                return null;
            }
            return App.soiltypes.st.Concat(App.soiltypes.std).FirstOrDefault(x =>
                string.Equals(x.nm, ptext, StringComparison.OrdinalIgnoreCase) || string.Equals(x.mnemo, ptext, StringComparison.OrdinalIgnoreCase));
        }

        private static SoilTypes FindSoilType(double? pnum)
        {
            if (pnum == null || App.soiltypes == null)
            {
                return null;
            }
            int num = (int)Math.Round(pnum.Value);
            return App.soiltypes.st.FirstOrDefault(x => x.num == num);
        }

        #endregion

        #region layer matrix

        /// <summary>
        /// Builds the layer matrix (see the class summary) from the current input rows: numbers
        /// the matrix columns (MatrixColNum, -1 for other columns), works out the computed
        /// columns, brings the layers up to date, and gives each layer its row. The variables'
        /// columns are then read again, so they always match the matrix.
        /// </summary>
        private void BuildMatrix()
        {
            EnsureDTColumns();
            matrixCols = new List<StatColumn>();
            foreach (StatColumn col in columns.OrderBy(x => x.ord))
            {
                if (IsMatrixCol(col))
                {
                    col.MatrixColNum = matrixCols.Count;
                    matrixCols.Add(col);
                }
                else
                {
                    col.MatrixColNum = -1;
                }
            }
            SetExtEquations();
            CalcComputedColumns();
            Dictionary<string, List<DataRow>> groups = SyncIGEs();

            List<double[]> rows = new List<double[]>();
            matrixIGEs = new List<StatIGE>();
            activeRows = new Dictionary<StatIGE, List<DataRow>>();
            foreach (StatIGE ige in IGEs.AllIGEs)
            {
                ige.MatrixRowNums.Clear();
                ige.rowcount = 0;
            }
            foreach (StatIGE ige in IGEs.AllIGEs.Where(x => x.chkd && !x.disabled).OrderBy(x => x.depth))
            {
                List<DataRow> rs;
                if (!groups.TryGetValue(ige.uid ?? "", out rs))
                {
                    continue;
                }
                rs = rs.Where(PassFilters).ToList();
                if (rs.Count == 0)
                {
                    continue;
                }
                double[] vals = new double[matrixCols.Count];
                for (int k = 0; k < matrixCols.Count; k++)
                {
                    double sum = 0;
                    int cnt = 0;
                    foreach (DataRow r in rs)
                    {
                        double? v = NumValue(r, matrixCols[k]);
                        if (v != null)
                        {
                            sum += v.Value;
                            cnt++;
                        }
                    }
                    vals[k] = cnt > 0 ? sum / cnt : double.NaN;
                }
                ige.MatrixRowNums.Add(rows.Count);
                ige.rowcount = 1;
                rows.Add(vals);
                matrixIGEs.Add(ige);
                activeRows[ige] = rs;
            }
            matrix = rows.ToArray();
            foreach (StatVarCrit vc in varsCrit)
            {
                foreach (StatVarPredict vp in vc.varsPredict)
                {
                    vp.Refresh();
                }
            }
        }

        /// <summary>
        /// Column pcolNum of the layer matrix (NaN where a layer has no value); all NaN for a
        /// number that is not a matrix column, such as -1.
        /// </summary>
        public double[] GetMIGECol(int pcolNum)
        {
            if (matrix == null)
            {
                BuildMatrix();
            }
            double[] res = new double[matrix.Length];
            for (int i = 0; i < matrix.Length; i++)
            {
                res[i] = (pcolNum >= 0 && pcolNum < matrixCols.Count) ? matrix[i][pcolNum] : double.NaN;
            }
            return res;
        }

        /// <summary>
        /// The values of a column in the input rows of the layers in the matrix (after the
        /// filters).
        /// </summary>
        private double[] RawValues(StatColumn col)
        {
            List<double> res = new List<double>();
            if (col == null)
            {
                return res.ToArray();
            }
            foreach (StatIGE ige in matrixIGEs)
            {
                foreach (DataRow r in activeRows[ige])
                {
                    double? v = NumValue(r, col);
                    if (v != null)
                    {
                        res.Add(v.Value);
                    }
                }
            }
            return res.ToArray();
        }

        /// <summary>
        /// Histogram (StatUtils.GetDispGraph) of the input values of column pcolId (the key of a
        /// StatDesc row) from pmin to pmax: class bounds, relative frequencies and the normal
        /// curve. Empty arrays when no value lies in the range.
        /// </summary>
        public void GetDispGraph(int pcolId, double pmin, double pmax, out double[] pxData, out double[] pyData, out double[] pyData2)
        {
            if (matrix == null)
            {
                BuildMatrix();
            }
            // The bounds come back from the grid as text (15 digits), so they are widened a
            // little to keep the extreme values.
            double eps = 1e-9 * Math.Max(1, Math.Max(Math.Abs(pmin), Math.Abs(pmax)));
            double[] vals = RawValues(FindColumn(pcolId)).Where(x => x >= pmin - eps && x <= pmax + eps).ToArray();
            if (vals.Length == 0)
            {
                pxData = new double[0];
                pyData = new double[0];
                pyData2 = new double[0];
                return;
            }
            double avg, sigma, cv, min, max, q1, q2, q3;
            StatUtils.GetDispGraph(vals, out pxData, out pyData, out pyData2, out avg, out sigma, out cv, out min, out max, out q1, out q2, out q3);
        }

        #endregion

        #region variables

        /// <summary>
        /// Reads the stored criteria with their predictors and dependencies; their columns come
        /// from the current layer matrix.
        /// </summary>
        public void LoadVars()
        {
            if (matrix == null)
            {
                BuildMatrix();
            }
            varsCrit.Clear();
            selVarCrit = null;
            selVarPredict = null;
            ResultData rd = App.db.OpenSQLP("select id, link_stat_column from stat_varcrit where link_stat_project = @p1 order by ord, id", new object[] { id }, false, true);
            foreach (DataRow row in Rows(rd))
            {
                StatVarCrit vc = new StatVarCrit(Helper.getInt(row["id"]), FindColumn(Helper.getInt(row["link_stat_column"])), fcolumns, IGEs, this);
                ResultData rd2 = App.db.OpenSQLP("select id, link_stat_column from stat_varpredict where link_stat_varcrit = @p1 order by ord, id", new object[] { vc.id }, false, true);
                foreach (DataRow row2 in Rows(rd2))
                {
                    StatVarPredict vp = new StatVarPredict(Helper.getInt(row2["id"]), FindColumn(Helper.getInt(row2["link_stat_column"])), fcolumns, vc,
                        vc.GetMatrixCol(vc.col), IGEs, tcrit);
                    ResultData rd3 = App.db.OpenSQLP("select id, deptype, equation, b0, b1, r2, se, n from stat_dependency where link_stat_varpredict = @p1 order by id",
                        new object[] { vp.id }, false, true);
                    foreach (DataRow row3 in Rows(rd3))
                    {
                        int dt = Helper.getInt(row3["deptype"]);
                        vp.dependencies.Add(new StatLinearDependency(Helper.getInt(row3["id"]), depTypes.FirstOrDefault(x => x.id == dt), row3["equation"].ToString(),
                            Helper.getDbl(row3["b0"]), Helper.getDbl(row3["b1"]), Helper.getDbl(row3["r2"]), Helper.getDbl(row3["se"]), Helper.getInt(row3["n"]),
                            depTypes, vp.predictCol, vp.critCol));
                    }
                    vc.varsPredict.Add(vp);
                }
                varsCrit.Add(vc);
            }
            RelinkModels();
        }

        /// <summary>
        /// After the variables were read again, the models point to the new criterion, predictor
        /// and dependency objects with the same ids (a model keeps its old ones where none
        /// matches).
        /// </summary>
        private void RelinkModels()
        {
            foreach (StatModel m in models)
            {
                m.varsCrit = varsCrit;
                StatVarCrit vc = m.varCrit == null ? null : varsCrit.FirstOrDefault(x => x.id == m.varCrit.id);
                if (vc == null)
                {
                    continue;
                }
                m.varCrit = vc;
                if (m.linkDep != null)
                {
                    int did = m.linkDep.id;
                    m.linkDep = vc.varsPredict.SelectMany(x => x.dependencies).FirstOrDefault(x => x.id == did) ?? m.linkDep;
                }
                foreach (StatModelMember mm in m.modelMembers)
                {
                    mm.varsPredict = vc.varsPredict;
                    if (mm.varPredict != null)
                    {
                        int pid = mm.varPredict.id;
                        mm.varPredict = vc.varsPredict.FirstOrDefault(x => x.id == pid) ?? mm.varPredict;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the criteria, predictors and dependencies; stored ones no longer in the lists
        /// are deleted together with the model members on them (models on a removed criterion
        /// go too, models on a removed dependency lose the link).
        /// </summary>
        public void SaveVars()
        {
            Save();
            int ordc = 0;
            foreach (StatVarCrit vc in varsCrit)
            {
                ordc++;
                App.db.ExecSQLP("update or insert into stat_varcrit (id, link_stat_project, link_stat_column, ord) values (@p1, @p2, @p3, @p4)",
                    new object[] { vc.id, id, ColId(vc.col), ordc }, true, true);
                int ordp = 0;
                foreach (StatVarPredict vp in vc.varsPredict)
                {
                    ordp++;
                    App.db.ExecSQLP("update or insert into stat_varpredict (id, link_stat_varcrit, link_stat_column, ord) values (@p1, @p2, @p3, @p4)",
                        new object[] { vp.id, vc.id, ColId(vp.col), ordp }, true, true);
                    foreach (StatLinearDependency dep in vp.dependencies)
                    {
                        App.db.ExecSQLP("update or insert into stat_dependency (id, link_stat_varpredict, deptype, equation, b0, b1, r2, se, n) " +
                            "values (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                            new object[] { dep.id, vp.id, dep.depType == null ? null : (object)dep.depType.id, dep.equation, DbDbl(dep.b0), DbDbl(dep.b1),
                                DbDbl(dep.r2), DbDbl(dep.se), dep.n }, true, true);
                    }
                    foreach (int did in DbIds("select id from stat_dependency where link_stat_varpredict = @p1", vp.id).Where(x => !vp.dependencies.Any(d => d.id == x)))
                    {
                        DeleteDependency(did);
                    }
                }
                foreach (int pid in DbIds("select id from stat_varpredict where link_stat_varcrit = @p1", vc.id).Where(x => !vc.varsPredict.Any(p => p.id == x)))
                {
                    DeletePredict(pid);
                }
            }
            foreach (int cid in DbIds("select id from stat_varcrit where link_stat_project = @p1", id).Where(x => !varsCrit.Any(c => c.id == x)))
            {
                App.db.ExecSQLP("delete from stat_modelmember where link_stat_model in (select id from stat_model where link_stat_varcrit = @p1)", new object[] { cid }, true, true);
                App.db.ExecSQLP("delete from stat_model where link_stat_varcrit = @p1", new object[] { cid }, true, true);
                foreach (int pid in DbIds("select id from stat_varpredict where link_stat_varcrit = @p1", cid))
                {
                    DeletePredict(pid);
                }
                App.db.ExecSQLP("delete from stat_varcrit where id = @p1", new object[] { cid }, true, true);
            }
        }

        private static void DeleteDependency(int pid)
        {
            App.db.ExecSQLP("update stat_model set link_stat_dependency = null where link_stat_dependency = @p1", new object[] { pid }, true, true);
            App.db.ExecSQLP("delete from stat_dependency where id = @p1", new object[] { pid }, true, true);
        }

        private static void DeletePredict(int pid)
        {
            App.db.ExecSQLP("delete from stat_modelmember where link_stat_varpredict = @p1", new object[] { pid }, true, true);
            foreach (int did in DbIds("select id from stat_dependency where link_stat_varpredict = @p1", pid))
            {
                DeleteDependency(did);
            }
            App.db.ExecSQLP("delete from stat_varpredict where id = @p1", new object[] { pid }, true, true);
        }

        private static object ColId(StatColumn col)
        {
            return col == null ? null : (object)col.id;
        }

        #endregion

        #region models

        /// <summary>
        /// Reads the stored models with their members; criteria, predictors and dependencies are
        /// taken from the loaded variables (LoadVars first).
        /// </summary>
        public void LoadModels()
        {
            models.Clear();
            selModel = null;
            modelGroup = null;
            ResultData rd = App.db.OpenSQLP("select id, link_stat_varcrit, a0, link_stat_dependency, igeids from stat_model where link_stat_project = @p1 order by id",
                new object[] { id }, false, true);
            foreach (DataRow row in Rows(rd))
            {
                int cid = Helper.getInt(row["link_stat_varcrit"]);
                int did = Helper.getInt(row["link_stat_dependency"]);
                StatVarCrit vc = varsCrit.FirstOrDefault(x => x.id == cid);
                StatLinearDependency dep = null;
                if (did != 0)
                {
                    dep = varsCrit.SelectMany(x => x.varsPredict).SelectMany(x => x.dependencies).FirstOrDefault(x => x.id == did);
                }
                StatModel m = new StatModel(Helper.getInt(row["id"]), vc, varsCrit, Helper.getDbl(row["a0"]), dep);
                m.IGEids = ParseIds(row["igeids"].ToString());
                ResultData rd2 = App.db.OpenSQLP("select id, link_stat_varpredict, coef, idx from stat_modelmember where link_stat_model = @p1 order by idx, id",
                    new object[] { m.id }, false, true);
                foreach (DataRow row2 in Rows(rd2))
                {
                    int pid = Helper.getInt(row2["link_stat_varpredict"]);
                    StatVarPredict vp = vc == null ? null : vc.varsPredict.FirstOrDefault(x => x.id == pid);
                    StatModelMember mm = new StatModelMember(Helper.getInt(row2["id"]), vp, Helper.getDbl(row2["coef"]), vc == null ? null : vc.varsPredict);
                    mm.idx = Helper.getInt(row2["idx"]);
                    m.modelMembers.Add(mm);
                }
                models.Add(m);
            }
        }

        /// <summary>
        /// Writes the variables (models refer to them), then the models and their members. A
        /// model whose criterion is no longer in the list keeps no criterion; members whose
        /// predictor is no longer among the criterion's predictors are not written. Stored models
        /// and members no longer in the lists are deleted.
        /// </summary>
        public void SaveModels()
        {
            SaveVars();
            List<StatLinearDependency> deps = varsCrit.SelectMany(x => x.varsPredict).SelectMany(x => x.dependencies).ToList();
            foreach (StatModel m in models)
            {
                // Matched by id, so a model still holding objects of an earlier LoadVars keeps its
                // links.
                StatVarCrit vc = m.varCrit == null ? null : varsCrit.FirstOrDefault(x => x.id == m.varCrit.id);
                object dep = (m.linkDep != null && deps.Any(x => x.id == m.linkDep.id)) ? (object)m.linkDep.id : null;
                App.db.ExecSQLP("update or insert into stat_model (id, link_stat_project, link_stat_varcrit, a0, link_stat_dependency, igeids) values (@p1, @p2, @p3, @p4, @p5, @p6)",
                    new object[] { m.id, id, vc == null ? null : (object)vc.id, DbDbl(m.a0), dep, string.Join(",", m.IGEids) }, true, true);
                List<int> kept = new List<int>();
                int idx = 0;
                foreach (StatModelMember mm in m.modelMembers)
                {
                    if (vc == null || mm.varPredict == null || !vc.varsPredict.Any(x => x.id == mm.varPredict.id))
                    {
                        continue;
                    }
                    mm.idx = idx++;
                    App.db.ExecSQLP("update or insert into stat_modelmember (id, link_stat_model, link_stat_varpredict, coef, idx) values (@p1, @p2, @p3, @p4, @p5)",
                        new object[] { mm.id, m.id, mm.varPredict.id, DbDbl(mm.coef), mm.idx }, true, true);
                    kept.Add(mm.id);
                }
                foreach (int mid in DbIds("select id from stat_modelmember where link_stat_model = @p1", m.id).Where(x => !kept.Contains(x)))
                {
                    App.db.ExecSQLP("delete from stat_modelmember where id = @p1", new object[] { mid }, true, true);
                }
            }
            foreach (int mid in DbIds("select id from stat_model where link_stat_project = @p1", id).Where(x => !models.Any(m => m.id == x)))
            {
                App.db.ExecSQLP("delete from stat_modelmember where link_stat_model = @p1", new object[] { mid }, true, true);
                App.db.ExecSQLP("delete from stat_model where id = @p1", new object[] { mid }, true, true);
            }
        }

        /// <summary>
        /// Adds a model made of one dependency: y = dependency(x) of the predictor, with b0 as a0
        /// and b1 as the member's coefficient.
        /// </summary>
        public void AddModel(StatVarCrit pvarCrit, StatVarPredict pvarPredict, StatLinearDependency pdep)
        {
            StatModel m = new StatModel(0, pvarCrit, varsCrit, pdep.b0, pdep);
            StatModelMember mm = new StatModelMember(0, pvarPredict, pdep.b1, pvarCrit.varsPredict);
            mm.idx = 0;
            m.modelMembers.Add(mm);
            models.Add(m);
        }

        /// <summary>
        /// Sets the model's equation (right-hand side in MathParser syntax with parameter and
        /// characteristic names between spaces, as calcmethods.equation needs it) and
        /// extEquation ("criterion = equation"). Example: a0 1.5, coefficient -0.2 on qc gives
        /// "1.5 - 0.2 *  qc ".
        /// </summary>
        public void GetEquation(StatModel sm)
        {
            if (sm == null)
            {
                return;
            }
            string crName = (sm.varCrit != null && sm.varCrit.col != null) ? ColName(sm.varCrit.col) : "y";
            string rhs;
            if (sm.linkDep != null && sm.linkDep.depType != null)
            {
                string x = "x";
                if (sm.modelMembers.Count > 0 && sm.modelMembers[0].varPredict != null && sm.modelMembers[0].varPredict.col != null)
                {
                    x = ColName(sm.modelMembers[0].varPredict.col);
                }
                rhs = sm.linkDep.depType.GetEquation(sm.linkDep.b0, sm.linkDep.b1, " " + x + " ");
            }
            else
            {
                rhs = StatLinearDependencyType.Num(sm.a0);
                foreach (StatModelMember mm in sm.modelMembers)
                {
                    if (mm.varPredict != null && mm.varPredict.col != null)
                    {
                        rhs += StatLinearDependencyType.Signed(mm.coef) + " * " + " " + ColName(mm.varPredict.col) + " ";
                    }
                }
            }
            sm.equation = rhs;
            sm.extEquation = crName + " = " + rhs;
        }

        /// <summary>
        /// A fitted linear model of the criterion on the given predictors over the given layers
        /// (all when ids is empty). ptemp models take no ids from the database.
        /// </summary>
        private StatModel FitModel(StatVarCrit pvarCrit, List<StatVarPredict> ppreds, List<int> pids, bool ptemp)
        {
            StatModel m = new StatModel(ptemp ? -1 : 0, pvarCrit, varsCrit, 0, null);
            m.IGEids = new List<int>(pids);
            int idx = 0;
            foreach (StatVarPredict vp in ppreds)
            {
                StatModelMember mm = new StatModelMember(ptemp ? -1 : 0, vp, 0, pvarCrit.varsPredict);
                mm.idx = idx++;
                m.modelMembers.Add(mm);
            }
            m.CalcCoef();
            return m;
        }

        /// <summary>
        /// Residual sum of squares of a model over its layers.
        /// </summary>
        private static double SSE(StatModel m)
        {
            double[] y = m.varCrit.varsPredict[0].critCol;
            double ss = 0;
            foreach (StatIGE ige in m.varCrit.IGEs.IGEs)
            {
                if (m.CheckIGE(ige))
                {
                    foreach (int k in ige.MatrixRowNums)
                    {
                        ss += Math.Pow(y[k] - m.CalcVal(k), 2);
                    }
                }
            }
            return ss;
        }

        private static int ObsCount(StatModel m)
        {
            int n = 0;
            foreach (StatIGE ige in m.varCrit.IGEs.IGEs)
            {
                if (m.CheckIGE(ige))
                {
                    n += ige.MatrixRowNums.Count;
                }
            }
            return n;
        }

        /// <summary>
        /// Critical F at level 0.1 with 1 degree of freedom for adding or keeping one predictor with
        /// pdf residual degrees of freedom; 4, the usual F-to-enter, when the table gives no
        /// positive value.
        /// </summary>
        private static double FCrit(int pdf)
        {
            if (pdf < 1)
            {
                return double.PositiveInfinity;
            }
            double f0 = App.fTable != null ? App.fTable.GetF0(0.1, 1, pdf) : 0;
            if (double.IsNaN(f0) || f0 <= 0)
            {
                f0 = 4.0;
            }
            return f0;
        }

        /// <summary>
        /// Stepwise (forward–backward) regression over the predictors of the model's criterion,
        /// on the model's layers: starting with no predictor, each step adds the predictor with
        /// the largest partial F = (SSEold − SSEnew)/(SSEnew/(n−p−1)) when it exceeds the critical
        /// F, then removes the member with the smallest partial F when that is below the critical
        /// F, until nothing changes. Returns a new linear model (new id) with the chosen members
        /// and its coefficients; the given model is not changed.
        /// </summary>
        public StatModel StepwiseRegression(StatModel pmodel)
        {
            StatVarCrit vc = pmodel.varCrit;
            List<StatVarPredict> cand = vc.varsPredict.Where(x => x.col != null).ToList();
            List<int> ids = new List<int>(pmodel.IGEids);
            List<StatVarPredict> sel = new List<StatVarPredict>();
            int n = ObsCount(FitModel(vc, sel, ids, true));
            bool changed = true;
            int guard = 0;
            while (changed && guard < 4 * cand.Count + 4)
            {
                guard++;
                changed = false;
                double sseCur = SSE(FitModel(vc, sel, ids, true));

                int dfIn = n - (sel.Count + 1) - 1;
                StatVarPredict best = null;
                double bestF = double.NegativeInfinity;
                if (dfIn > 0)
                {
                    foreach (StatVarPredict c in cand.Where(x => !sel.Contains(x)))
                    {
                        List<StatVarPredict> trial = new List<StatVarPredict>(sel);
                        trial.Add(c);
                        double sseNew = SSE(FitModel(vc, trial, ids, true));
                        if (!IsValue(sseNew))
                        {
                            continue;
                        }
                        double f = sseNew > 0 ? (sseCur - sseNew) / (sseNew / dfIn) : double.PositiveInfinity;
                        if (f > bestF)
                        {
                            best = c;
                            bestF = f;
                        }
                    }
                }
                if (best != null && bestF > FCrit(dfIn))
                {
                    sel.Add(best);
                    changed = true;
                    sseCur = SSE(FitModel(vc, sel, ids, true));
                }

                int dfOut = n - sel.Count - 1;
                if (sel.Count > 0 && dfOut > 0)
                {
                    StatVarPredict worst = null;
                    double worstF = double.PositiveInfinity;
                    foreach (StatVarPredict s in sel)
                    {
                        List<StatVarPredict> reduced = sel.Where(x => x != s).ToList();
                        double sseRed = SSE(FitModel(vc, reduced, ids, true));
                        double f = sseCur > 0 ? (sseRed - sseCur) / (sseCur / dfOut) : double.PositiveInfinity;
                        if (IsValue(sseRed) && f < worstF)
                        {
                            worst = s;
                            worstF = f;
                        }
                    }
                    if (worst != null && worstF < FCrit(dfOut))
                    {
                        sel.Remove(worst);
                        changed = true;
                    }
                }
            }
            return FitModel(vc, sel, ids, false);
        }

        /// <summary>
        /// Leaves outlying layers out of the model (its IGEids): the layer with the largest
        /// deviation of its residual from the mean residual is dropped while that deviation
        /// exceeds ν·S (S = √(Σ(e−ē)²/n), ν from StatCritNu for n layers, the GOST 20522
        /// criterion), refitting after each drop; stops below 3 layers. A dependency model keeps
        /// its coefficients.
        /// </summary>
        public void DetectOutliers(StatModel pmodel)
        {
            StatVarCrit vc = pmodel.varCrit;
            if (vc == null || vc.varsPredict.Count == 0)
            {
                return;
            }
            double[] y = vc.varsPredict[0].critCol;
            List<StatIGE> pool = vc.IGEs.IGEs.Where(x => pmodel.CheckIGE(x)).ToList();
            List<int> ids = pool.Select(x => x.id).ToList();
            bool canFit = pmodel.linkDep == null && pmodel.modelMembers.All(x => x.varPredict != null);
            StatCritNu nu = new StatCritNu();
            while (true)
            {
                pmodel.IGEids = new List<int>(ids);
                if (canFit)
                {
                    pmodel.CalcCoef();
                }
                List<StatIGE> iges = new List<StatIGE>();
                List<double> res = new List<double>();
                foreach (StatIGE ige in pool.Where(x => ids.Contains(x.id)))
                {
                    foreach (int k in ige.MatrixRowNums)
                    {
                        iges.Add(ige);
                        res.Add(y[k] - pmodel.CalcVal(k));
                    }
                }
                int n = res.Count;
                if (n < 3)
                {
                    break;
                }
                double avg = res.Average();
                double s = Math.Sqrt(res.Sum(e => (e - avg) * (e - avg)) / n);
                if (!IsValue(s) || s == 0)
                {
                    break;
                }
                int worst = 0;
                for (int i = 1; i < n; i++)
                {
                    if (Math.Abs(res[i] - avg) > Math.Abs(res[worst] - avg))
                    {
                        worst = i;
                    }
                }
                if (Math.Abs(res[worst] - avg) > nu.GetNu(n) * s)
                {
                    ids.Remove(iges[worst].id);
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Splits the criterion's layers, ordered by soil class and depth, into modelNum
        /// consecutive groups of at least minIGECount layers (and at least members + 2), one
        /// split at a time, always the split that gives the largest StatModelGroup.R2adj, and
        /// adds a fitted linear model per group to models (modelGroup holds them). The predictors
        /// are the members of the selected model of this criterion, otherwise all its predictors.
        /// </summary>
        public void GetModelGroup(StatVarCrit pvarCrit)
        {
            if (pvarCrit == null)
            {
                return;
            }
            List<StatVarPredict> preds;
            if (selModel != null && selModel.varCrit == pvarCrit && selModel.linkDep == null && selModel.modelMembers.Any(x => x.varPredict != null && x.varPredict.col != null))
            {
                preds = selModel.modelMembers.Where(x => x.varPredict != null && x.varPredict.col != null).Select(x => x.varPredict).Distinct().ToList();
            }
            else
            {
                preds = pvarCrit.varsPredict.Where(x => x.col != null).ToList();
            }
            if (preds.Count == 0)
            {
                return;
            }
            List<StatIGE> pool = pvarCrit.IGEs.IGEs.OrderBy(x => x.classIdx).ThenBy(x => x.depth).ToList();
            int minSize = Math.Max(Math.Max(1, minIGECount), preds.Count + 2);
            if (pool.Count < minSize)
            {
                return;
            }
            List<List<StatIGE>> groups = new List<List<StatIGE>>();
            groups.Add(pool);
            while (groups.Count < Math.Max(1, modelNum))
            {
                List<List<StatIGE>> best = null;
                double bestScore = double.NegativeInfinity;
                for (int gi = 0; gi < groups.Count; gi++)
                {
                    List<StatIGE> g = groups[gi];
                    for (int s = minSize; s <= g.Count - minSize; s++)
                    {
                        List<List<StatIGE>> cand = new List<List<StatIGE>>(groups);
                        cand.RemoveAt(gi);
                        cand.Insert(gi, g.GetRange(s, g.Count - s));
                        cand.Insert(gi, g.GetRange(0, s));
                        StatModelGroup tmp = new StatModelGroup();
                        foreach (List<StatIGE> cg in cand)
                        {
                            tmp.models.Add(FitModel(pvarCrit, preds, cg.Select(x => x.id).ToList(), true));
                        }
                        double score = tmp.R2adj;
                        if (IsValue(score) && score > bestScore)
                        {
                            bestScore = score;
                            best = cand;
                        }
                    }
                }
                if (best == null)
                {
                    break;
                }
                groups = best;
            }
            modelGroup = new StatModelGroup();
            foreach (List<StatIGE> g in groups)
            {
                StatModel m = FitModel(pvarCrit, preds, g.Select(x => x.id).ToList(), false);
                modelGroup.models.Add(m);
                models.Add(m);
            }
        }

        #endregion

        #region helpers

        private static IEnumerable<DataRow> Rows(ResultData rd)
        {
            if (rd == null || rd.Data == null)
            {
                return Enumerable.Empty<DataRow>();
            }
            return rd.Data.Rows.Cast<DataRow>();
        }

        private static List<int> DbIds(string psql, int pid)
        {
            return Rows(App.db.OpenSQLP(psql, new object[] { pid }, false, true)).Select(r => Helper.getInt(r[0])).ToList();
        }

        /// <summary>
        /// Comma-separated ids, e.g. "3,5,8".
        /// </summary>
        private static List<int> ParseIds(string ptext)
        {
            List<int> res = new List<int>();
            foreach (string s in (ptext ?? "").Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int v;
                if (int.TryParse(s, out v))
                {
                    res.Add(v);
                }
            }
            return res;
        }

        private static void ExecT(FbTransaction tran, string psql, params object[] pprms)
        {
            using (FbCommand cmd = new FbCommand(psql, tran.Connection, tran))
            {
                for (int i = 0; i < pprms.Length; i++)
                {
                    cmd.Parameters.AddWithValue("@p" + (i + 1).ToString(), pprms[i] ?? DBNull.Value);
                }
                cmd.ExecuteNonQuery();
            }
        }

        private static List<int> IdsT(FbTransaction tran, string psql, params object[] pprms)
        {
            List<int> res = new List<int>();
            using (FbCommand cmd = new FbCommand(psql, tran.Connection, tran))
            {
                for (int i = 0; i < pprms.Length; i++)
                {
                    cmd.Parameters.AddWithValue("@p" + (i + 1).ToString(), pprms[i] ?? DBNull.Value);
                }
                using (FbDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        res.Add(Convert.ToInt32(reader.GetValue(0)));
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Reserves pcount ids of the table's sequence inside the transaction and returns the
        /// first (0 when pcount is 0).
        /// </summary>
        private static int ReserveIds(string ptable, FbTransaction tran, int pcount)
        {
            if (pcount <= 0)
            {
                return 0;
            }
            int last = App.db.GetIdT(ptable, tran, pcount);
            if (last == 0)
            {
                throw new InvalidOperationException("No ids from the sequence of " + ptable);
            }
            return last - pcount + 1;
        }

        private static void SafeRollback(FbTransaction tran)
        {
            try
            {
                tran.Rollback();
            }
            catch (Exception ex)
            {
                SYSTEM_Logging.ErrorLog("StatProject rollback: " + ex.Message);
            }
        }

        /// <summary>
        /// A double for the database; null for NaN and infinities.
        /// </summary>
        private static object DbDbl(double v)
        {
            return IsValue(v) ? (object)v : null;
        }

        /// <summary>
        /// A number that takes part in the statistics: neither NaN nor infinite.
        /// </summary>
        internal static bool IsValue(double v)
        {
            return !double.IsNaN(v) && !double.IsInfinity(v);
        }

        /// <summary>
        /// Shows an error to the user. Kept apart so that the methods calling it do not name a
        /// WPF type themselves and still load where WPF does not run.
        /// </summary>
        private static void ShowError(string pmsg)
        {
            System.Windows.MessageBox.Show(pmsg);
        }

        private static string Txt(string pmnemo, string pdef)
        {
            return App.Dict == null ? pdef : App.Dict.GetValue(pmnemo, pdef, false).ToString();
        }

        #endregion
    }
}
