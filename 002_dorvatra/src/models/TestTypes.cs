/*
 * Maps rows of the testtypes table to this model through App.db. Grid rows come from the
 * v_testtypes view filtered by the current language, and the column headers come from the
 * dictionary in the same order. Select loads the public fields, and Save and Create write those
 * same fields back, so the fields must be loaded or set before either is called. getByEquipment
 * finds the test type linked to an equipment row.
 */
using System;
using System.Linq;

namespace dorvatra.models
{
    public class TestTypes: Model
    {
        public int id = 0;
        public String mnemo = "";
        public String cmtmnemo = "";
        public String calctypes = "";

        public TestTypes() : base()
        {

        }

        public override DBUtil.ResultData getGridData()
        {
            String sql = "select id, mnemo, cmtmnemo, calctypes from v_testtypes where lng = @p1";
            DBUtil.ResultData rd = App.db.OpenSQLP(sql, new object[] { App.idLng }, false, true);
            return rd;
        }

        public override string[] getGridColNames()
        {
            // The headers must stay in the same order as the columns selected in getGridData.
            return new string[] { "ID", App.Dict.GetValue(Define.LBL_MNEMO, "", false).ToString(), App.Dict.GetValue(Define.LBL_CMTMNEMO, "", false).ToString(), App.Dict.GetValue(Define.LBL_CALCTYPES, "", false).ToString() };  
        }
        public override void Select(int id_)
        {
            String sql = "select * from testtypes where id = @p1";
            DBUtil.ResultData rd = App.db.OpenSQLP(sql, new string[] { id_.ToString() }, false, true);
            try
            {
                // id is set before the row is read, so a missing row leaves the new id with the
                // previous field values.
                this.id = id_;
                this.mnemo = Convert.ToString(rd.Data.Rows[0]["mnemo"]);
                this.cmtmnemo = Convert.ToString(rd.Data.Rows[0]["cmtmnemo"]);
                this.calctypes = Convert.ToString(rd.Data.Rows[0]["calctypes"]);

            }
            catch
            { };
        }

        public override void Save(int id)
        {
            // Save upserts by id, so passing an existing id overwrites that row.
            String sql = "update or insert into testtypes (id, mnemo, cmtmnemo, calctypes) values(@p1, @p2, @p3, @p4)";
            App.db.ExecSQLP(sql, new String[] { id.ToString(), mnemo, cmtmnemo, calctypes}, true, true);
        }
        public override void Delete(int id)
        {
            String sql = "delete from testtypes where id = @p1";
            App.db.ExecSQLP(sql, new String[] { id.ToString() }, true, true);
        }
        public override void Create()
        {
            // No id is passed here, so the database must supply it.
            String sql = "insert into testtypes (mnemo, cmtmnemo, calctypes) values(@p1, @p2, @p3)";
            App.db.ExecSQLP(sql, new String[] { mnemo, cmtmnemo, calctypes }, true, true);
        }

        public static int getByEquipment(int idEq)
        {
            String sql = "select link_testtypes from equipment where id = @p1";

            DBUtil.ResultData rd = App.db.OpenSQLP(sql, new object[] { idEq }, false, true);
            try
            {
                // A missing equipment row or a value that is not an integer falls into the catch
                // and gives 0.
                return int.Parse(rd.Data.Rows[0]["link_testtypes"].ToString());
            }
            catch
            {
                return 0;
            }            
        }
    }
}
