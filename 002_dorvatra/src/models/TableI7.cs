using System.Collections.Generic;
using System.Data;
using System.Linq;
using DBUtil;

namespace dorvatra.models
{
    /// <summary>
    /// SP 47.13330 table I.7 (rows of SP4713330 with source_id 'I7'): E and phi of sands by the
    /// dynamic probing resistance pd, per soil type and soil genesis. The soil class that callers
    /// pass does not take part in the lookup.
    /// </summary>
    public class TableI7 : LookupTable
    {
        private readonly List<RecI7> items = new List<RecI7>();

        public TableI7()
        {
            ResultData rd = App.db.OpenSQLP("select pd, soiltype, gensoiltype, e, phi from sp4713330 where source_id = @p1", new object[] { "I7" }, false, true);
            foreach (DataRow dr in rd.Data.Rows)
            {
                items.Add(new RecI7(Helper.getDbl(dr["pd"]), Helper.getInt(dr["soiltype"]), Helper.getInt(dr["gensoiltype"]), Helper.getDbl(dr["e"]), Helper.getDbl(dr["phi"])));
            }
        }

        public double GetE(int pSoilType, int pGenSoilType, double ppd, int pSoilTypeClass)
        {
            return Linear(items.Where(r => r.soiltype == pSoilType && r.gensoiltype == pGenSoilType).Select(r => new KeyValuePair<double, double>(r.pd, r.E)), ppd);
        }

        public double GetPhi(int pSoilType, int pGenSoilType, double ppd, int pSoilTypeClass)
        {
            return Linear(items.Where(r => r.soiltype == pSoilType && r.gensoiltype == pGenSoilType).Select(r => new KeyValuePair<double, double>(r.pd, r.phi)), ppd);
        }
    }
}
