/*
 * Database model for the sp4713330 table with nine numeric fields plus a text source_id. It
 * follows the Model pattern: getGridData lists every row from the v_sp4713330 view with no filter,
 * Select loads one row into the public fields, and Save, Create and Delete write them back.
 */
using System;

namespace dorvatra.models
{
    public class SP4713330 : Model
    {
        public int id;
        public double qc;
        public double depth;
        public double fs;
        public double pd;
        public double e;
        public double phi;
        public double c;
        public double il;
        public string source_id;

        public SP4713330() { }

        public override DBUtil.ResultData getGridData()
        {
            DBUtil.ResultData rslt;
            rslt = App.db.OpenSQLP("select id, qc, depth, fs, pd, e, phi, c, il, source_id from v_sp4713330", null, false, true);
            return rslt;
        }
        /// <summary>
        /// Every field is reset first. When no row matches, the swallowed exception from Rows[0]
        /// leaves zeros and an empty source_id, with id already set to id_.
        /// </summary>
        public override void Select(int id_)
        {
            qc = 0;
            depth = 0;
            fs = 0;
            pd = 0;
            e = 0;
            phi = 0;
            c = 0;
            il = 0;
            source_id = "";
            DBUtil.ResultData rslt;
            rslt = App.db.OpenSQLP("select * from sp4713330 where id = @p1", new string[] { id_.ToString() }, false, true);
            try
            {
                id = id_;
                // Each numeric column is read as a string and parsed with DBUtil.Helper.getDbl.
                qc = DBUtil.Helper.getDbl(Convert.ToString(rslt.Data.Rows[0]["qc"]));
                depth = DBUtil.Helper.getDbl(Convert.ToString(rslt.Data.Rows[0]["depth"]));
                fs = DBUtil.Helper.getDbl(Convert.ToString(rslt.Data.Rows[0]["fs"]));
                pd = DBUtil.Helper.getDbl(Convert.ToString(rslt.Data.Rows[0]["pd"]));
                e = DBUtil.Helper.getDbl(Convert.ToString(rslt.Data.Rows[0]["e"]));
                phi = DBUtil.Helper.getDbl(Convert.ToString(rslt.Data.Rows[0]["phi"]));
                c = DBUtil.Helper.getDbl(Convert.ToString(rslt.Data.Rows[0]["c"]));
                il = DBUtil.Helper.getDbl(Convert.ToString(rslt.Data.Rows[0]["il"]));
                source_id = Convert.ToString(rslt.Data.Rows[0]["source_id"]);
            }
            catch
            {
            }
        }
        /// <summary>
        /// The upsert is keyed by the id argument rather than the id field, so a caller can write
        /// the loaded values under another id.
        /// </summary>
        public override void Save(int id)
        {
            App.db.ExecSQLP("update or insert into sp4713330 (id, qc, depth, fs, pd, e, phi, c, il, source_id) values(@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)", new object[] { id, qc, depth, fs, pd, e, phi, c, il, source_id }, true, true);
        }
        public override void Delete(int id)
        {
            App.db.ExecSQLP("delete from sp4713330 where id = @p1", new object[] { id }, true, true);
        }
        /// <summary>
        /// The insert has no id column, so this code does not supply one.
        /// </summary>
        public override void Create()
        {
            App.db.ExecSQLP("insert into sp4713330 (qc, depth, fs, pd, e, phi, c, il, source_id) values(@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)", new object[] { qc, depth, fs, pd, e, phi, c, il, source_id }, true, true);
        }
    }
}
