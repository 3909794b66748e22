/*
 * Represents one row of calcmethods, together with its links to equipment types
 * (rmm_eqtypes_calcmethods), its links to soil type classes (rmm_stc_calcmethods) and its display
 * name in the dictionary. The string constructor and Select load a method's columns for
 * calculations. The eight-argument constructor prepares an editable object: it wraps the
 * application-wide STCList and ETList items and marks the entries linked to this method. Save then
 * rewrites the main row, replaces all link rows with the marked entries, upserts the name and
 * reloads App.Dict. extEquation and ctName resolve chartype through App.ChartypeList for display.
 */
using System;
using System.Linq;
using DBUtil;
using System.Data;
using dorvatra.common;

namespace dorvatra.models
{
    public class CalcMethods
    {
        public CalcMethods()
        {
        }

        public CalcMethods(string pmethod, int pstclass = 0) 
        {
            // With pstclass 0 the "@p2 = 0" branch admits every row for the method; otherwise only
            // methods linked to that soil type class match. Only the first row is read and the
            // query has no ORDER BY, so when several rows match, the database decides which one is
            // used.
            ResultData res = App.db.OpenSQLP("select cm.* from calcmethods cm left join rmm_stc_calcmethods stcm on stcm.link_calcmethods = cm.id where cm.method = @p1 and (stcm.link_soiltypeclasses = @p2 or @p2 = 0)", new object[] { pmethod, pstclass });
            // An empty result makes Rows[0] throw. The exception is only logged, which leaves the
            // object with default fields and id 0.
            try
            {
                id = Helper.getInt(Convert.ToString(res.Data.Rows[0]["id"]));                
                mnemo = Convert.ToString(res.Data.Rows[0]["mnemo"]);
                calctypes = Convert.ToString(res.Data.Rows[0]["calctypes"]);
                calcorder = Helper.getInt(Convert.ToString(res.Data.Rows[0]["calcorder"]));
                chartype = Helper.getInt(Convert.ToString(res.Data.Rows[0]["LINK_CHARTYPES"]));
                method = Convert.ToString(res.Data.Rows[0]["method"]);
                addprmnm = Convert.ToString(res.Data.Rows[0]["ADDPRMNM"]);
                addprmval = Helper.getDbl(Convert.ToString(res.Data.Rows[0]["ADDPRMVAL"]));
                k1 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k1"]));
                k2 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k2"]));
                k3 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k3"]));
                k4 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k4"]));
                k5 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k5"]));
                k6 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k6"]));
                k7 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k7"]));
                k8 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k8"]));
                k9 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k9"]));
                k10 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k10"]));
                group1 = Convert.ToString(res.Data.Rows[0]["link_calcmethgroups"]);
                group2 = Convert.ToString(res.Data.Rows[0]["link_calcmethgroups2"]);
                // stclass records the requested class rather than a column value, so it stays 0
                // when no class filter was used.
                stclass = pstclass;
                equation = Convert.ToString(res.Data.Rows[0]["equation"]);
            }
            catch (Exception e)
            {
                SYSTEM_Logging.ErrorLog(e.Message);
            }
        }

        public CalcMethods(int pid, string pmnemo, int pchartype, string pmethod, string paddprmnm, double paddprmval, int pstclass, string pequation)
        {
            id = pid;
            // An id of 0 means a new method, so a fresh id is reserved now. The link queries below
            // then find no rows and nothing gets marked.
            if (id == 0) id = App.db.GetId("calcmethods");
            mnemo = pmnemo;
            chartype = pchartype;
            method = pmethod;
            addprmnm = paddprmnm;
            addprmval = paddprmval;
            stclass = pstclass;
            equation = pequation;
            // New SoilTypeClasses and EquipTypes objects are built from App's items. Check is
            // called for each linked id, and Save later writes a link row for every item whose
            // chckd is set.
            STCList = new SoilTypeClasses(App.STCList.items);
            ETList = new EquipTypes(App.ETList.items);
            ResultData res = App.db.OpenSQLP("select etcm.link_eqtypes from rmm_eqtypes_calcmethods etcm where etcm.link_calcmethods = @p1", new object[] { id });
            foreach (DataRow row in res.Data.Rows)
            {
                ETList.Check(Helper.getInt(row["link_eqtypes"].ToString()));
            }

            res = App.db.OpenSQLP("select stcm.link_soiltypeclasses from rmm_stc_calcmethods stcm where stcm.link_calcmethods = @p1", new object[] { id });
            foreach (DataRow row in res.Data.Rows)
            {
                STCList.Check(Helper.getInt(row["link_soiltypeclasses"].ToString()));
            }

            // nm is looked up by mnemo in the current dictionary. This constructor does not load
            // calctypes, calcorder or k1..k10.
            nm = App.Dict.GetValue(mnemo).ToString();

        }

        public string mnemo { get; set; }
        public string nm { get; set; }
        public int id;
        public string calctypes;
        public int calcorder { get; set; }
        public int chartype;
        public string method;
        public string addprmnm;
        public double addprmval;
        public double k1;
        public double k2;
        public double k3;
        public double k4;
        public double k5;
        public double k6;
        public double k7;
        public double k8;
        public double k9;
        public double k10;

        /// <summary>
        /// group1 and group2 hold link_calcmethgroups and link_calcmethgroups2 as text. Save does
        /// not write them back.
        /// </summary>
        public string group1;
        public string group2;
        public int stclass;

        public SoilTypeClasses STCList { get; set; }
        public EquipTypes ETList { get; set; }
        public string equation { get; set; }

        public string extEquation
        {
            get
            {
                Chartype ct = App.ChartypeList.GetChartype(chartype);
                if (ct != null)
                {
                    // For example, chartype name "E" with equation "a*b" gives "E = a*b". With no
                    // matching chartype, the bare equation is returned.
                    return ct.nm + " = " + equation;
                }
                else
                {
                    return equation;
                }
            }
        }

        public string ctName
        {
            get
            {
                Chartype ct = App.ChartypeList.GetChartype(chartype);
                if (ct != null)
                {
                    // The chartype's charnm is itself a mnemo, so it is translated through
                    // App.Dict. An unknown chartype gives an empty string.
                    return App.Dict.GetValue(ct.charnm).ToString();
                }
                else
                {
                    return "";
                }
            }
        }


        public ResultData getGridData()
        {
            // Returns one row per method for the current App.idLng. The language id is an integer
            // concatenated into the SQL.
            ResultData res = App.db.OpenSQLP("select id, mnemo, calctypes, calcorder, link_chartypes, method, k1, k2, k3, k4, k5, k6, k7, k8, k9, k10, isdefault from v_calcmethod where lng = " + App.idLng.ToString());
            return res;
        }

        public string[] getGridColNames()
        {
            // Always null, so callers get no column names from this method.
            return null;
        }


        public void Select(int id_)
        {
            // All scalar fields are cleared first, so when no row has id_, the object ends up
            // blank with id 0 instead of keeping the previous method. group1, group2, nm and the
            // two lists are not cleared.
            id = 0;
            mnemo = "";
            calctypes = "";
            calcorder = 0;
            chartype = 0;
            method = "";
            addprmnm = "";
            addprmval = 0;
            k1 = 0;
            k2 = 0;
            k3 = 0;
            k4 = 0;
            k5 = 0;
            k6 = 0;
            k7 = 0;
            k8 = 0;
            k9 = 0;
            k10 = 0;
            equation = "";
            ResultData res = App.db.OpenSQLP("select cm.* from calcmethods cm where cm.id = @p1 ", new object[] { id_ });
            try
            {
                if (res.Data.Rows.Count > 0)
                {
                    // id is taken from the argument, not from the row.
                    id = id_;
                    mnemo = Convert.ToString(res.Data.Rows[0]["mnemo"]);
                    calctypes = Convert.ToString(res.Data.Rows[0]["calctypes"]);
                    calcorder = Helper.getInt(Convert.ToString(res.Data.Rows[0]["calcorder"]));
                    chartype = Helper.getInt(Convert.ToString(res.Data.Rows[0]["LINK_CHARTYPES"]));
                    method = Convert.ToString(res.Data.Rows[0]["method"]);
                    addprmnm = Convert.ToString(res.Data.Rows[0]["ADDPRMNM"]);
                    addprmval = Helper.getDbl(Convert.ToString(res.Data.Rows[0]["ADDPRMVAL"]));
                    k1 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k1"]));
                    k2 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k2"]));
                    k3 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k3"]));
                    k4 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k4"]));
                    k5 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k5"]));
                    k6 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k6"]));
                    k7 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k7"]));
                    k8 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k8"]));
                    k9 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k9"]));
                    k10 = Helper.getFloat(Convert.ToString(res.Data.Rows[0]["k10"]));
                    group1 = Convert.ToString(res.Data.Rows[0]["link_calcmethgroups"]);
                    group2 = Convert.ToString(res.Data.Rows[0]["link_calcmethgroups2"]);
                    stclass = 0;
                    equation = Convert.ToString(res.Data.Rows[0]["equation"]);
                }
            }
            catch (Exception e)
            {
                SYSTEM_Logging.ErrorLog(e.Message);
            }
        }

        public void Save()
        {
            // Upserts the main row keyed on id. addprmnm, addprmval, group1 and group2 are not
            // among the written columns.
            App.db.ExecSQLP("update or insert into calcmethods (id, mnemo, calctypes, calcorder, method, k1, k2, k3, k4, k5, k6, k7, k8, k9, k10, equation, link_chartypes) " +
                "values(@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16, @p17)", new object[] { this.id, this.mnemo, this.calctypes, this.calcorder, this.method, this.k1, this.k2, this.k3, this.k4, this.k5, this.k6, this.k7, this.k8, this.k9, this.k10, this.equation, this.chartype });

            // Link rows are replaced, not merged: all existing links for this id are deleted, then
            // one row is inserted per checked item, so an unchecked item loses its link. STCList
            // and ETList must be non-null, as the eight-argument constructor leaves them; after
            // the other constructors, the loops below throw NullReferenceException.
            App.db.ExecSQLP("delete from rmm_eqtypes_calcmethods where link_calcmethods = @p1 ", new object[] { this.id });
            App.db.ExecSQLP("delete from rmm_stc_calcmethods where link_calcmethods = @p1 ", new object[] { this.id });

            foreach (EquipType ET in ETList.items)
            {
                if (ET.chckd) App.db.ExecSQLP("insert into rmm_eqtypes_calcmethods (link_eqtypes, link_calcmethods) values (@p1, @p2)  ", new object[] { ET.id, this.id });
            }

            foreach (SoilTypeClass STc in STCList.items)
            {
                if (STc.chckd) App.db.ExecSQLP("insert into rmm_stc_calcmethods (link_soiltypeclasses, link_calcmethods) values (@p1, @p2)  ", new object[] { STc.id, this.id });
            }

            if (nm != "")
            {
                // The name is stored per language, matching on mnemo and App.idLng. App.Dict is
                // reloaded so that GetValue returns the new name at once.
                App.db.ExecSQLP("update or insert into dictionary (mnemo, link_languages, shortname) values (@p1, @p2, @p3) matching (mnemo, link_languages) ", new object[] { mnemo, App.idLng, nm });
                App.Dict.Load();
            }
        }

        public void Delete()
        {
            // Removes only the calcmethods row. Rows in both link tables and the dictionary entry
            // remain.
            App.db.ExecSQLP("delete from calcmethods where id = " + this.id.ToString());
        }

        public void Create()
        {
            // The insert names no id column, and the id field is not updated afterwards.
            App.db.ExecSQLP("insert into calcmethods (mnemo, calctypes, calcorder, method, k1, k2, k3, k4, k5, k6, k7, k8, k9, k10) " +
                "values(@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14)", new object[] { mnemo, calctypes, calcorder, method, k1, k2, k3, k4, k5, k6, k7, k8, k9, k10 });
        }

    }
}
