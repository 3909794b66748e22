/*
 * Holds one report page's id, mnemo and two flags. The checked text "1" and the main integer 1 are
 * converted to booleans, and chkdint and mainint convert them back. nm is a dictionary lookup.
 * Save upserts by id and writes only the checked flag.
 */
using System;
using DBUtil;

namespace dorvatra.models
{
    public class RepPage
    {
        public int id { get; set; }
        public string mnemo { get; set; }
        public string nm { get { return App.Dict.GetValue(mnemo, "", false).ToString(); } set { } } 
        public Boolean chkd { get; set; }
        public Boolean main { get; set; }
        /// <summary>
        /// Gives "1" or "0" for chkd; writes are discarded, and mainint works the same way for
        /// main.
        /// </summary>
        public string chkdint { get { string res = "0"; if (chkd) { res = "1"; }; return res; } set { } }
        public int mainint { get { int res = 0; if (main) { res = 1; }; return res; } set { } }

        public RepPage(int pid, string pmnemo, string pchkd, int pmain)
        {
            id = pid;
            mnemo = pmnemo;
            chkd = (pchkd == "1");
            main = (pmain == 1);
        }

        public void Save()
        {
            // The checked flag is stored as the text from chkdint, matching the "1" test in the
            // constructor.
            App.db.ExecSQLP("update or insert into rmm_rpg_rp (id, checked)values(@p1, @p2)", new object[] { id, chkdint }, true, true);
        }
    }
}
