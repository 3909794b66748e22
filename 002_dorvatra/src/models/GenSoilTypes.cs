/*
 * Database-backed model for the gensoiltypes table that implements the Model overrides used by a
 * grid and an edit form. getGridData lists rows from the v_gensoiltypes view for the current
 * App.idLng language. Select fills the public fields from one row, and Save, Create and Delete
 * write those fields back.
 */
using System;

namespace dorvatra.models
{
    class GenSoilTypes : Model
    {
            public int id;
            public string mnemo;
            public string code;

            public GenSoilTypes() { }

            public override DBUtil.ResultData getGridData()
            {
                DBUtil.ResultData rslt;
                rslt = App.db.OpenSQLP("select id, mnemo, code from v_gensoiltypes where lng = @p1", new object[] { App.idLng }, false, true);
                return rslt;
            }
            /// <summary>
            /// The fields are cleared before the query. If no row matches, the exception from
            /// Rows[0] is swallowed, which leaves id set to id_ and mnemo and code empty.
            /// </summary>
            public override void Select(int id_)
            {
                mnemo = "";
                code = "";
                DBUtil.ResultData rslt;
                rslt = App.db.OpenSQLP("select * from gensoiltypes where id = @p1", new string[] { id_.ToString() }, false, true);
                try
                {
                    id = id_;
                    mnemo = Convert.ToString(rslt.Data.Rows[0]["mnemo"]);
                    code = Convert.ToString(rslt.Data.Rows[0]["code"]);
                }
                catch
                {
                }
            }
            /// <summary>
            /// The "update or insert" is keyed by the id argument, so an existing row is updated
            /// and a missing one is added.
            /// </summary>
            public override void Save(int id)
            {
                App.db.ExecSQLP("update or insert into gensoiltypes (id, mnemo, code) values(@p1, @p2, @p3)", new string[] { id.ToString(), mnemo, code }, true, true);
            }
            public override void Delete(int id)
            {
                App.db.ExecSQLP("delete from gensoiltypes where id = @p1", new object[] { id }, true, true);
            }
            /// <summary>
            /// The id column is left out, so this code supplies no id for the new row.
            /// </summary>
            public override void Create()
            {
                App.db.ExecSQLP("insert into gensoiltypes (mnemo, code) values(@p1, @p2)", new string[] { mnemo, code }, true, true);
            }
        }
    }
