/*
 * Maps one translation entry (mnemo, language, short name and full name) to the Dictionary table,
 * and moves a language's entries to and from CSV files through App.db. Import reads each CSV row
 * into a new instance and writes it with Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBUtil;

namespace dorvatra.models
{
    public class Dictionary
    {

        public Dictionary()
        {

        }

        public Dictionary(string lng) 
        {
            // Resolves the language id from the locale. int.Parse throws if GetOneIdP returns
            // nothing numeric.
            link_languages = int.Parse(App.db.GetOneIdP("select * from languages where locale = @p1", new object[] { lng }).ToString());        
        }

        public int id { get; set; }
        public string mnemo { get; set; }
        public string shortname { get; set; }
        public string fullname { get; set; }
        public int link_languages { get; set; }
        public string TableName = "Dictionary";

        public bool Export(string s_File)
        {
            bool res = true;
            try
            {
                // Exports only rows of this object's link_languages. A false result means the
                // exception was logged.
                App.db.SaveCSV(s_File, TableName, this.id, "link_languages=" + this.link_languages.ToString());
            }
            catch (Exception e)
            {
                SYSTEM_Logging.ErrorLog(e.Message);
                res = false;
            }
            return res;
        }
        public void Save()
        {
            // This is a plain UPDATE by id, so an entry whose id is not already in the table is
            // not created.
            App.db.ExecSQLP("update Dictionary set mnemo = @p1, link_languages = @p2, shortname=@p3, fullname=@p4 where id = @p5", new object[] { this.mnemo, this.link_languages, this.shortname, this.fullname, this.id });
        }


        public bool Import(string s_File)
        {
            bool resDB = true;
            try
            {
                // Rows are saved one by one, so an exception on a bad row leaves the earlier rows
                // saved and makes Import return false.
                var res = App.db.LoadCSV(TableName, s_File);
                foreach (System.Data.DataRow row in res.Data.Rows)
                {
                    models.Dictionary Dict = new Dictionary()
                    {
                        id = int.Parse(row["id"].ToString()),
                        mnemo = row["mnemo"].ToString(),
                        link_languages = int.Parse(row["link_languages"].ToString()),
                        shortname = row["shortname"].ToString(),
                        fullname = row["fullname"].ToString()
                    };
                    Dict.Save();                    
                }
            }
            catch (Exception e)
            {
                SYSTEM_Logging.ErrorLog(e.Message);
                resDB = false;
            }
            return resDB;
        }

    }
}
