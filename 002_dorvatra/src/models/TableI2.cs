using System.Collections.Generic;
using System.Data;
using System.Linq;
using DBUtil;

namespace dorvatra.models
{
    /// <summary>
    /// SP 47.13330 table I.2 (rows of SP4713330 with source_id 'I2'): the deformation modulus E
    /// of sands by qc, per soil genesis.
    /// </summary>
    public class TableI2 : LookupTable
    {
        private readonly List<RecI2> items = new List<RecI2>();

        public TableI2()
        {
            ResultData rd = App.db.OpenSQLP("select gensoiltype, qc, e from sp4713330 where source_id = @p1", new object[] { "I2" }, false, true);
            foreach (DataRow dr in rd.Data.Rows)
            {
                items.Add(new RecI2(Helper.getInt(dr["gensoiltype"]), Helper.getDbl(dr["qc"]), Helper.getDbl(dr["e"])));
            }
        }

        public double GetE(double pGenSoilType, double pqc)
        {
            return Linear(items.Where(r => r.GenSoilType == (int)pGenSoilType).Select(r => new KeyValuePair<double, double>(r.qc, r.E)), pqc);
        }
    }
}
