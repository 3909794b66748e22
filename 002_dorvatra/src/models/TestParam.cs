/*
 * Maps one row of the testparams table to an object, which can be loaded by id, built from values
 * with a newly fetched id, or built with no database access, and is then written back by Save as
 * an update-or-insert keyed on id.
 */
using System.Linq;

namespace dorvatra.models
{
    public class TestParam
    {
        public int id { get; set; }
        public int paramtype { get; set; }
        
        public int layer { get; set; }
        
        public double val { get; set; }

    public TestParam(int pid)
        {
            id = pid;
            // If no row matches, every field except id stays 0; if several rows matched, the last
            // one read would win.
            DBUtil.ResultData res_currs = App.db.OpenSQLP("select * from testparams where id = @p1", new object[] { id }, false, true);
            foreach (System.Data.DataRow dr in res_currs.Data.Rows)
            {
                paramtype = DBUtil.Helper.getInt(dr["link_paramtypes"].ToString());
                layer = DBUtil.Helper.getInt(dr["link_layers"].ToString());
                val = DBUtil.Helper.getDbl(dr["val"].ToString());
            }
        }

        public TestParam(int pparamtype, int player, double pval)
        {
            id = App.db.GetId("testparams", false, true);
            paramtype = pparamtype;
            layer = player;
            val = pval;
        }

        public TestParam(int pid, int pparamtype, int player, double pval)
        {
            id = pid;
            paramtype = pparamtype;
            layer = player;
            val = pval;
        }

        public void Save(bool commit = true)
        {
            // An object built with id 0 gets a new id from the database before the write.
            if (id == 0)
                id = App.db.GetId("testparams", false, true);

            // The values array follows the column list, so layer goes to link_layers before
            // paramtype goes to link_paramtypes.
            App.db.ExecSQLP("update or insert into testparams (id, link_layers, link_paramtypes, val) values(@p1, @p2, @p3, @p4)", new object[] { id, layer, paramtype, val }, commit, true);
        }

        public void Delete(int pid)
        {
            // Removes the row whose id is pid.
            App.db.ExecSQLP("delete from testparams where id = @p1", new object[] { pid }, true, true);
        }
    }
}
