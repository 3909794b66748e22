/*
 * Maps rows of the settlements and stat_column tables to objects and back through App.db, and
 * holds statistical input values in a plain class. Settlement and StatColumn each have
 * constructors of two kinds: one takes ids for new rows from GetId, the other loads a stored row
 * by id. Save writes every field back with an "update or insert" keyed on id, so one call serves
 * both new and existing rows. For StatColumn, setting either the chartype or the paramtype through
 * the f-prefixed properties clears the other link, and Save sends a zero link as null. StatInpData
 * keeps its values in memory and goes to the database only to fetch an id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBUtil;
using System.Windows;
using dorvatra.models;
using System.Collections.ObjectModel;
using ZedGraph;
using System.Data;
using System.Windows.Controls.Primitives;

namespace dorvatra.models
{
    public class Settlement
    {
        public int id { get; set; }
        public int building { get; set; }
        public int n { get; set; }
        public double longitudinal { get; set; }
        public double transverse { get; set; }
        public double average { get; set; }
        public string dsc { get; set; }
        public int num { get; set; }
        public int tpcnt { get; set; }
        /// <summary>
        /// Display string for average, scaled by 100 and rounded to one decimal, e.g. 0.01234 gives
        /// 1.234 and then "1.2"; ToString uses the current culture. The empty setter lets two-way
        /// bindings write without changing anything.
        /// </summary>
        public string avgs { get { return (Math.Round(average * 100.0, 1)).ToString(); } set { } }
        /// <summary>
        /// Rounded to six decimals for display, e.g. 0.0012345678 becomes "0.001235"; like avgs and
        /// tranr, it ignores assignments.
        /// </summary>
        public string longr { get { return (Math.Round(longitudinal, 6)).ToString(); } set { } }
        public string tranr { get { return (Math.Round(transverse, 6)).ToString(); } set { } }
        public int calcsettlementid { get; set; }

        public Settlement(int pbuilding, int pn, double plong, double ptrans, double pavg, string pdsc, int pnum, int pcalcsettlementid, int ptpcnt)
        {
            // A new object reserves its id at once, so Save never needs the id == 0 branch for
            // objects built here.
            this.id = App.db.GetId("settlements", false, true);
            this.building = pbuilding;
            this.n = pn;
            this.longitudinal = plong;
            this.transverse = ptrans;
            this.average = pavg;
            this.dsc = pdsc;
            this.num = pnum;
            this.calcsettlementid = pcalcsettlementid;
            this.tpcnt = ptpcnt;
        }

        /// <summary>
        /// Used for existing rows; calcsettlementid is read from the stored row so Save keeps it.
        /// </summary>
        public Settlement(int pid, int pbuilding, int pn, double plong, double ptrans, double pavg, string pdsc, int pnum, int ptpcnt)
        {
            this.id = pid;
            // Only the link to calcsettlements is read from the database; every other field comes
            // from the arguments. If no row matches pid, calcsettlementid stays 0, and Save then
            // writes 0.
            ResultData rd = App.db.OpenSQLP("select s.link_calcsettlements from settlements s where s.id = @p1",
                new object[] { pid }, false, true);
            // If the query returned several rows, the last one would win.
            foreach (System.Data.DataRow row in rd.Data.Rows)
            {
                calcsettlementid = Helper.getInt(row["link_calcsettlements"].ToString());
            }
            this.building = pbuilding;
            this.n = pn;
            this.longitudinal = plong;
            this.transverse = ptrans;
            this.average = pavg;
            this.dsc = pdsc;
            this.num = pnum;
            this.tpcnt = ptpcnt;
        }

        public Settlement(int pid)
        {
            this.id = pid;
            // If no row matches, every field keeps its default: 0 for numbers and null for dsc.
            ResultData rd = App.db.OpenSQLP("select s.link_buildings, s.n, s.longitudinal, s.transverse, s.average, s.dsc, s.num, s.link_calcsettlements, s.tpcnt " +
                "from settlements s where s.id = @p1", new object[] { id }, false, true);
            foreach (System.Data.DataRow row in rd.Data.Rows)
            {
                building = Helper.getInt(row["link_buildings"].ToString());
                n = Helper.getInt(row["n"].ToString());
                longitudinal = Helper.getDbl(row["longitudinal"].ToString());
                transverse = Helper.getDbl(row["transverse"].ToString());
                average = Helper.getDbl(row["average"].ToString());
                dsc = row["dsc"].ToString();
                num = Helper.getInt(row["num"].ToString());
                tpcnt = Helper.getInt(row["tpcnt"].ToString());
                calcsettlementid = Helper.getInt(row["link_calcsettlements"].ToString());
            }
        }

        public void Save()
        {
            // id is 0 only when an object was built with pid 0; a fresh id is fetched before
            // writing so the row gets a real key.
            if (this.id == 0)
            {
                this.id = App.db.GetId("settlements", false, true);
            }
            // "update or insert" updates the row with this id or inserts it, so repeated Save
            // calls change one row. The values bind to @p1..@p10 in array order, so the column
            // list and the array must stay in step.
            App.db.ExecSQLP("update or insert into settlements " +
                "(id, link_buildings, n, longitudinal, transverse, average, dsc, num, link_calcsettlements, tpcnt) values" +
                "(@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)",
                new object[] { id, building, n, longitudinal, transverse, average, dsc, num, calcsettlementid, tpcnt }, true, true);

        }
    }


    public class StatColumn
    {
        public int id { get; set; }
        public int statProjectId { get; set; }
        public string colLtr { get; set; }
        public string colDsc { get; set; }
        public string colDatatype { get; set; }
        public int chartypeId { get; set; }
        public int paramtypeId { get; set; }
        /// <summary>
        /// Setting a chartype through this property resets paramtypeId to 0, so the column links to
        /// a chartype or a paramtype but not both. Writing chartypeId directly skips this reset.
        /// </summary>
        public int fchartypeId
        {
            get
            {
                return this.chartypeId;
            }
            set
            {
                this.chartypeId = value;
                this.paramtypeId = 0;
            }
        }
        /// <summary>
        /// The mirror of fchartypeId: it clears the chartype link and keeps only the paramtype.
        /// </summary>
        public int fparamtypeId
        {
            get
            {
                return this.paramtypeId;
            }
            set
            {
                this.chartypeId = 0;
                this.paramtypeId = value;
            }
        }
        public int ord { get; set; }
        public string colUnit { get; set; }
        public string equation { get; set; }
        public string extEquation { get; set; }
        public string cbnm
        {
            get
            {
                return this.colLtr;
            }
        }
        public int MatrixColNum { get; set; }

        /// <summary>
        /// These lists expose the application-level lookups for choosing a chartype, paramtype or
        /// unit.
        /// </summary>
        public ObservableCollection<Chartype> ctList { get { return App.ChartypeList.items; } }
        public ObservableCollection<Paramtype> ptList { get { return App.ParamtypeList.items; } }
        public List<Unit> untList { get { return App.UnitList; } }
        public List<KeyValue> datatypeList { get; set; }

        public StatColumn(int pid, int pstatProjectId, string pcolLtr, string pcolDsc, string pcolDatatype,
            int pchartypeId, int pparamtypeId, int pord, string pcolUnit, string pequation)
        {
            this.id = pid;
            // A pid of 0 marks a new column, which gets a fresh id from GetId.
            if (id == 0)
            {
                this.id = App.db.GetId("stat_column", false, true);
            }
            this.statProjectId = pstatProjectId;
            this.colLtr = pcolLtr;
            this.colDsc = pcolDsc;
            this.colDatatype = pcolDatatype;
            this.chartypeId = pchartypeId;
            this.paramtypeId = pparamtypeId;
            this.ord = pord;
            this.colUnit = pcolUnit;
            // The data-type codes F, A, T, I, S, N and D are paired with labels from App.Dict. The
            // list is built only in this constructor and is not saved.
            datatypeList = new List<KeyValue>();
            datatypeList.Add(new KeyValue("F", App.Dict.GetValue("STAT_COLDTNUMBER", "", false).ToString()));
            datatypeList.Add(new KeyValue("A", App.Dict.GetValue("STAT_COLDTAREASTR", "", false).ToString()));
            datatypeList.Add(new KeyValue("T", App.Dict.GetValue("STAT_COLDTTPSTR", "", false).ToString()));
            datatypeList.Add(new KeyValue("I", App.Dict.GetValue("STAT_COLDTIGESTR", "", false).ToString()));
            datatypeList.Add(new KeyValue("S", App.Dict.GetValue("STAT_COLDTSOILTYPE", "", false).ToString()));
            datatypeList.Add(new KeyValue("N", App.Dict.GetValue("STAT_COLDTSOILTYPENUM", "", false).ToString()));
            datatypeList.Add(new KeyValue("D", App.Dict.GetValue("STAT_COLDTDEPTH", "", false).ToString()));
            this.equation = pequation;
        }

        /// <summary>
        /// Loads only the stored fields; extEquation and datatypeList are left unset by
        /// this constructor.
        /// </summary>
        public StatColumn(int pid)
        {
            this.id = pid;
            // If no row matches, the fields stay at their defaults: 0 for the ids and ord, and
            // null for the strings, including equation.
            ResultData rd = App.db.OpenSQLP("select id, link_stat_project, col_ltr, col_dsc, col_datatype, link_chartypes,"+
                    "link_paramtypes, ord, col_unit, equation from stat_column where id = @p1", new object[] { id }, false, true);
            foreach (System.Data.DataRow row in rd.Data.Rows)
            {
                this.statProjectId = Helper.getInt(row["link_stat_project"].ToString());
                this.colLtr = row["col_ltr"].ToString();
                this.colDsc = row["col_dsc"].ToString();
                this.colDatatype = row["col_datatype"].ToString();
                this.chartypeId = Helper.getInt(row["link_chartypes"].ToString());
                this.paramtypeId = Helper.getInt(row["link_paramtypes"].ToString());
                this.ord = Helper.getInt(row["ord"].ToString());
                this.colUnit = row["col_unit"].ToString();
                this.equation = row["equation"].ToString();
            }
        }

        public void Save()
        {
            // Zero links are passed as null instead of 0, so an unset chartype or paramtype is
            // stored as an empty link.
            object chid = null; object pid = null;
            if (chartypeId!=0)
            {
                chid = chartypeId;
            }
            if (paramtypeId!=0)
            {
                pid = paramtypeId;
            }

            App.db.ExecSQLP("update or insert into stat_column " +
                "(id, link_stat_project, col_ltr, col_dsc, col_datatype, link_chartypes, link_paramtypes, " +
                "ord, col_unit, equation) " +
                "values" +
                "(@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)",
                new object[] { id, statProjectId, colLtr, colDsc, colDatatype, chid, pid, ord, colUnit, equation}, true, true);

        }

        /// <summary>
        /// Without an equation, the name comes from the chartype; if a paramtype is also found, its
        /// name overrides. With an equation, extEquation is wrapped, e.g. "a+b" gives " ( a+b ) ".
        /// A null equation is not equal to "", so it also takes the equation branch.
        /// </summary>
        public string ParamNm
        {
            get
            {
                string res = "";
                if (equation == "")
                {
                    Chartype ct = App.ChartypeList.GetChartype(chartypeId);
                    Paramtype pt = App.ParamtypeList.GetParamtype(paramtypeId);
                    if (ct != null)
                    {
                        res = ct.nm;
                    }
                    if (pt != null)
                    {
                        res = pt.nm;
                    }
                } else
                {
                    res = " ( " + extEquation + " ) ";
                }

                return res;
            }
        }

    }


    /// <summary>
    /// Holds one input value for a stat row and column, both as a number in val and as text in
    /// valstr, with a reference to its column.
    /// </summary>
    public class StatInpData
    {
        public int id { get; set; }
        public int statRowId { get; set; }
        public int statColId { get; set; }
        public double val { get; set; }
        public string valstr { get; set; }
        public StatColumn col { get; set; }

        /// <summary>
        /// The constructor always sets this to false.
        /// </summary>
        public bool actual { get; set; }

        /// <summary>
        /// Pass noIds as true to build an object with id 0 without calling the database; otherwise
        /// a zero pid fetches an id from stat_inpdata.
        /// </summary>
        public StatInpData(int pid, int pstatRowId, int pstatColId, double pval, string pvalstr, StatColumn pcol, bool noIds=false)
        {
            this.id = pid;
            if (id == 0 && !noIds)
            {
                id = App.db.GetId("stat_inpdata", false, true);
            }
            this.statRowId = pstatRowId;
            this.statColId = pstatColId;
            this.val = pval;
            this.valstr = pvalstr;
            this.col = pcol;
            this.actual = false;
        }

    }

}
