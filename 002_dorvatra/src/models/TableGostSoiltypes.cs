/*
 * Loads every GOST_SOILTYPES row through App.db into items as RecGostSoilTypes, once, at
 * construction; StampLithologic builds its soil type choices from the App.TableGostSoiltypes
 * instance.
 */
using DBUtil;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace dorvatra.models
{
    public class TableGostSoiltypes
    {
        public List<RecGostSoilTypes> items { get; set; }

        public TableGostSoiltypes()
        {
            items = new List<RecGostSoilTypes>();
            items.Clear();

            ResultData tbl = App.db.OpenSQLP("select * from GOST_SOILTYPES", null, false, true);

            foreach (DataRow row in tbl.Data.Rows)
            {
                items.Add(new RecGostSoilTypes(Helper.getInt(row["id"].ToString()), row["mnemo"].ToString(), row["path"].ToString(), Helper.getInt(row["link_soiltypeclasses"].ToString()), row["color"].ToString()));
            }
    
        }
    }
}
