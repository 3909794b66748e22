/*
 * Reads and writes named application settings in the settings table, one row per mnemo, with a
 * datatype code and separate val, val_int, val_str and val_blob columns. The static Read and ReadC
 * return typed values for a mnemo. An instance built from a mnemo and a raw string picks which of
 * dblval, intval or strval carries the value, and Save then hands all of them to the setupd
 * procedure. SaveFile and DropFile manage the blob column.
 */
using System;
using System.Data;

namespace dorvatra.models
{
    public class Settings
    {
        public string mnemo { get; set; }
        public double dblval { get; set; }
        public int intval { get; set; }
        public string strval { get; set; }

        public string  datatype{get; set; }

        public Settings() { }
      
        /// <summary>
        /// The datatype is looked up in the database first. Example: datatype "I" with "12" gives
        /// intval 12, and "F" with "2.5" gives dblval through getDbl. Any code longer than one
        /// character is also parsed as an integer. An empty string or any other code goes to strval
        /// unchanged.
        /// </summary>
        public Settings(string pmnemo, string pstrval)
        {
            mnemo = pmnemo;
            datatype = (App.db.GetOneIdP("select datatype from settings where mnemo = @p1", new string[] { mnemo }, false, true)).ToString();
            if ((pstrval != "") && ((datatype == "F") || (datatype == "I") || (datatype.Length > 1)))
            {
                if ((datatype.Length > 1) || (datatype == "I"))
                    intval = int.Parse(pstrval);
                else if (datatype == "F")
                    dblval = DBUtil.Helper.getDbl(pstrval);
            }
            else strval = pstrval;
        }

        /// <summary>
        /// Only the part of datatype before the first '|' selects the branch. Returns null when no
        /// row exists, for "B", and for any code not listed.
        /// </summary>
        public static object Read(string pmnemo)
        {
            DBUtil.ResultData rslt;
            rslt = App.db.OpenSQLP("select * from settings where mnemo = @p1", new string[] { pmnemo }, false, true);
            if (rslt.Data.Rows.Count > 0)
            {
                DataRow row = rslt.Data.Rows[0];
                string s = row["datatype"].ToString().Split('|')[0];
                switch (s)
                {
                    case "B": 
                        break;
                    // val_str holds "A|R|G|B" as decimal bytes; for example, "255|0|128|0" yields
                    // an opaque color with green 128.
                    case "C":
                        {
                            byte a = byte.Parse(row["val_str"].ToString().Split('|')[0]);
                            byte r = byte.Parse(row["val_str"].ToString().Split('|')[1]);
                            byte g = byte.Parse(row["val_str"].ToString().Split('|')[2]);
                            byte b = byte.Parse(row["val_str"].ToString().Split('|')[3]);
                            return System.Windows.Media.Color.FromArgb(a, r, g, b);                            
                        }
                    case "S":
                    case "P":
                    case "T": return row["val_str"].ToString();
                    // Floating values come from val, integers from val_int, and the string-like
                    // codes from val_str.
                    case "F": return DBUtil.Helper.getDbl(row["val"].ToString());                        
                    case "I": return DBUtil.Helper.getInt(row["val_int"].ToString());
                }
            }
            return null;
        }

        /// <summary>
        /// Parses val_str as "A|R|G|B" whatever the datatype, and returns GDI+ Color.Black when the
        /// mnemo has no row.
        /// </summary>
        public static System.Drawing.Color ReadC(string pmnemo)
        {
            DBUtil.ResultData rslt;
            rslt = App.db.OpenSQLP("select * from settings where mnemo = @p1", new string[] { pmnemo }, false, true);
            if (rslt.Data.Rows.Count > 0)
            {
                DataRow row = rslt.Data.Rows[0];
                byte a = byte.Parse(row["val_str"].ToString().Split('|')[0]);
                byte r = byte.Parse(row["val_str"].ToString().Split('|')[1]);
                byte g = byte.Parse(row["val_str"].ToString().Split('|')[2]);
                byte b = byte.Parse(row["val_str"].ToString().Split('|')[3]);
                return System.Drawing.Color.FromArgb(a, r, g, b);
            }
            return System.Drawing.Color.Black;
        }

        /// <summary>
        /// setupd receives dblval, intval and strval together, whatever the datatype.
        /// </summary>
        public void Save()
        {
            App.db.ExecProcP("setupd(@p1, @p2, @p3, @p4)", new object[] { mnemo, dblval, intval, strval }, true, true);
        }

        /// <summary>
        /// strval is passed both as the blob parameter and as val_str.
        /// </summary>
        public void SaveFile()
        {
            App.db.PutFileToBlob("update settings set val_blob = @p1, val_str = @p2 where mnemo = @p3", new string[] { strval, strval, mnemo }, true, true);
        }

        /// <summary>
        /// Clears both the blob and its stored string for this mnemo.
        /// </summary>
        public void DropFile()
        {
            App.db.ExecSQLP("update settings set val_blob = null, val_str = null where mnemo = @p1", new string[] { mnemo }, true, true);
        }
    }
    
}
