/*
 * Maps rows of the DEPTHINT table to objects through the Model overrides. getGridData lists the
 * rows that share the current link_testplaces, and Select loads one row by id into the public
 * fields. Save, Create and Delete write those fields back. Set link_testplaces before calling
 * getGridData or Create, because both read it from the object.
 */
using System;
using System.Data;
using System.Linq;
using DBUtil;


namespace dorvatra.models
{
    public class DepthInt : Model
    {
        public int id;
        public int num;
        public int? link_testplaces;
        public double initdepth;
        public double finaldepth;

        public DepthInt()
        {
        }

        public override ResultData getGridData()
        {
            // Filters on the current link_testplaces; when it is null, ToString passes an empty
            // string as the parameter.
            ResultData res = App.db.OpenSQLP("select id, num, INITDEPTH, FINALDEPTH from DEPTHINT where link_testplaces = @p1", new string[] { link_testplaces.ToString() });
            return res;
        }

        public override string[] getGridColNames()
        {            
            // Four headers in the same order as the four columns getGridData selects; only the
            // first is a literal, the rest come from App.Dict.
            return new string[] { "ID", App.Dict.GetValue("LBL_NUM").ToString(), App.Dict.GetValue("LBL_INITDEPTH").ToString(), App.Dict.GetValue("LBL_FINALDEPTH").ToString() };
        }
        

        public override void Select(int pid)
        {
            id = pid;
            ResultData res = App.db.OpenSQLP("select id, num, LINK_TESTPLACES, INITDEPTH, FINALDEPTH from DEPTHINT where id = @p1", new string[] { id.ToString() });
            // id is assigned before the query, so if no row comes back it still holds pid while
            // the other fields keep their previous values.
            foreach (DataRow dr in res.Data.Rows)
            {                
                id = Int32.Parse(dr["id"].ToString());
                // A NULL LINK_TESTPLACES reaches Int32.Parse as an empty string and throws a
                // FormatException.
                link_testplaces = Int32.Parse(Convert.ToString(dr["LINK_TESTPLACES"]));
                initdepth = DBUtil.Helper.getDbl(Convert.ToString(dr["initdepth"]));
                finaldepth = DBUtil.Helper.getDbl(Convert.ToString(dr["finaldepth"]));
                num = Int32.Parse(Convert.ToString(dr["num"]));
            }
        }

        public override void Save(int id)
        {
            // Updates the row matching id or inserts one, so the same call serves new and edited
            // records; the id argument is written, not the id field.
            App.db.ExecSQLP("update or insert into DEPTHINT (id, link_testplaces, initdepth, finaldepth, num) values(@p1, @p2, @p3, @p4, @p5)",
                new object[] { id, link_testplaces.ToString(), initdepth, finaldepth, num });
        }

        public override void Delete(int id)
        {
            App.db.ExecSQLP("delete from DEPTHINT where id = @p1", new object[] { id });
        }

        public override void Create()
        {
            // Gets a new key from GetId, keeps it in id, then inserts the current field values
            // under it.
            id = App.db.GetId("DEPTHINT");
            App.db.ExecSQLP("insert into DEPTHINT (id, link_testplaces, initdepth, finaldepth, num) values(@p1, @p2, @p3, @p4, @p5)",
                new object[] { id, link_testplaces.ToString(), initdepth, finaldepth, num });
        }
    }
}
