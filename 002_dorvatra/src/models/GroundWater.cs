/*
 * Persists ground-water depth intervals in the groundwaters table using the Model pattern.
 * getGridData lists the rows for link_testplaces, and Select fills the fields from one row. Save,
 * Create and Delete write the fields back. The string properties let callers set depths from text.
 * The parameterless Save inserts only the link and the two depths.
 */
using System;
using System.Data;
using System.Linq;
using DBUtil;


namespace dorvatra.models
{
    public class GroundWater : Model
    {
        public int id;
        public int num;
        public int? link_testplaces;
        public double initdepth;
        public double finaldepth;
        
        /// <summary>
        /// The setter parses through getDbl and takes Math.Abs, so "-2.5" stores 2.5; the getter
        /// formats with the current culture.
        /// </summary>
        public string initdepths { get { return initdepth.ToString(); } set { this.initdepth = Math.Abs(DBUtil.Helper.getDbl(value)); }  }
        public string finaldepths { get { return finaldepth.ToString(); } set { this.finaldepth = Math.Abs(DBUtil.Helper.getDbl(value)); } }

        public GroundWater()
        {
        }

        public override ResultData getGridData()
        {
            ResultData res = App.db.OpenSQLP("select id, num, INITDEPTH, FINALDEPTH from groundwaters where link_testplaces = @p1", new string[] { link_testplaces.ToString() });
            return res;
        }

        /// <summary>
        /// Sets only the depths; id, num and link_testplaces keep their defaults until assigned.
        /// </summary>
        public GroundWater(double pinitdepth, double pfinaldepth)
        {
                initdepth = pinitdepth;
                finaldepth = pfinaldepth;  
        }

        public override string[] getGridColNames()
        {            
            return new string[] { "ID", App.Dict.GetValue("LBL_NUM").ToString(), App.Dict.GetValue("LBL_INITDEPTH").ToString(), App.Dict.GetValue("LBL_FINALDEPTH").ToString() };
        }

        public override void Select(int pid)
        {
            // id is set before the query, so an empty result leaves it at pid and the other fields
            // unchanged.
            id = pid;
            ResultData res = App.db.OpenSQLP("select id, LINK_TESTPLACES, INITDEPTH, FINALDEPTH, num from groundwaters where id = @p1", new string[] { id.ToString() });
            foreach (DataRow dr in res.Data.Rows)
            {                
                id = Int32.Parse(dr["id"].ToString());
                // A NULL LINK_TESTPLACES becomes an empty string here, and Int32.Parse throws on
                // it.
                link_testplaces = Int32.Parse(Convert.ToString(dr["LINK_TESTPLACES"]));
                initdepth = DBUtil.Helper.getDbl(Convert.ToString(dr["initdepth"]));
                finaldepth = DBUtil.Helper.getDbl(Convert.ToString(dr["finaldepth"]));
                num = Int32.Parse(Convert.ToString(dr["num"]));
            }
        }

        public override void Save(int id)
        {
            // Updates or inserts the row keyed by the id argument, which is sent as a string.
            App.db.ExecSQLP("update or insert into groundwaters (id, link_testplaces, initdepth, finaldepth, num) values(@p1, @p2, @p3, @p4, @p5)",
                new object[] { id.ToString(), link_testplaces.ToString(), initdepth, finaldepth, num });
        }

        public void Save()
        {
            // Inserts without id or num; the id field is not set afterwards, so the new row's key
            // is not read back into the object.
            App.db.ExecSQLP("insert into groundwaters (link_testplaces, initdepth, finaldepth) values(@p1, @p2, @p3)",
                new object[] { link_testplaces, initdepth, finaldepth });
        }

        public override void Delete(int id)
        {
            App.db.ExecSQLP("delete from groundwaters where id = @p1", new object[] { id });
        }

        public override void Create()
        {
            // Reserves a key through GetId, keeps it in id, then inserts all fields under it.
            id = App.db.GetId("groundwaters");
            App.db.ExecSQLP("insert into groundwaters (id, link_testplaces, initdepth, finaldepth, num) values(@p1, @p2, @p3, @p4, @p5)",
                new object[] { id.ToString(), link_testplaces.ToString(), initdepth, finaldepth, num });
        }
    }
}
