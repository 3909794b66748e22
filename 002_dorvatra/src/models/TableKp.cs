/*
 * Loads the TABLESTAMP_KP rows into a private list and answers Kp lookups by linear interpolation
 * over hD with GeoUtils.GetLinear.
 */
using System.Collections.Generic;
using DBUtil;
using System.Data;
using dorvatra.common;


namespace dorvatra.models
{
    public class TableKp
    {
        List<RecKp> items { get; set; }

        public TableKp()
        {
            items = new List<RecKp>();
            items.Clear();

            ResultData tbl = App.db.OpenSQLP("select * from TABLESTAMP_KP", null, false, true);

            foreach (DataRow row in tbl.Data.Rows)
            {
                items.Add(new RecKp(Helper.getInt(row["HD"].ToString()), Helper.getDbl(row["KP"].ToString())));
            }
        }

        public double GetKp(double phD)
        {
            List<TableXY> tbl = new List<TableXY>();

            foreach (RecKp k in items)
            {
                tbl.Add(new TableXY(k.hD, k.Kp));
            }

            // A negative hD gives 1 and an hD above 5 gives 0.7 without consulting the table; the
            // XY list is rebuilt on every call.
            if (phD < 0) return 1;
            if (phD > 5) return 0.7;

            return GeoUtils.GetLinear(tbl, phD);
        }

    }
}
