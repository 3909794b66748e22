using System.Collections.Generic;
using System.Data;
using DBUtil;

namespace dorvatra
{
    /// <summary>
    /// The translation lookup of App.Dict: the rows of table DICTIONARY for one language, by
    /// mnemo. A key with no row gives the default text the caller passes.
    /// </summary>
    public class AppDictionary
    {
        private readonly Db db;
        private readonly int idLng;
        private readonly Dictionary<string, string> shortNames = new Dictionary<string, string>();
        private readonly Dictionary<string, string> fullNames = new Dictionary<string, string>();

        public AppDictionary(Db pDb, int pIdLng)
        {
            db = pDb;
            idLng = pIdLng;
            Load();
        }

        /// <summary>
        /// Reads the language's rows again, after a program part has added or changed one.
        /// </summary>
        public void Load()
        {
            shortNames.Clear();
            fullNames.Clear();
            ResultData rd = db.OpenSQLP("select mnemo, shortname, fullname from dictionary where link_languages = @p1", new object[] { idLng }, false, false);
            if (rd.Data == null)
            {
                return;
            }
            foreach (DataRow row in rd.Data.Rows)
            {
                string mnemo = row["mnemo"].ToString();
                shortNames[mnemo] = row["shortname"].ToString();
                fullNames[mnemo] = row["fullname"].ToString();
            }
        }

        /// <summary>
        /// The text of mnemo: with pFull its full name where it has one, else its short name;
        /// def when the language has no text for mnemo.
        /// </summary>
        public string GetValue(object mnemo, string def = "", bool pFull = true)
        {
            string key = mnemo == null ? "" : mnemo.ToString();
            string s;
            if (pFull && fullNames.TryGetValue(key, out s) && s != "")
            {
                return s;
            }
            if (shortNames.TryGetValue(key, out s) && s != "")
            {
                return s;
            }
            if (fullNames.TryGetValue(key, out s) && s != "")
            {
                return s;
            }
            return def;
        }

        /// <summary>
        /// The short text of mnemo, or "" when there is none.
        /// </summary>
        public string GetString(string mnemo)
        {
            return GetValue(mnemo, "", false);
        }

        public string this[string mnemo, bool pFull]
        {
            get { return GetValue(mnemo, "", pFull); }
        }
    }
}
