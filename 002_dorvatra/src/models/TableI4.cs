using System.Collections.Generic;
using System.Data;
using DBUtil;

namespace dorvatra.models
{
    /// <summary>
    /// SP 47.13330 table I.4 (rows of SP4713330 with source_id 'I4'): the liquidity index IL of
    /// clays by qc and fs.
    /// </summary>
    public class TableI4 : LookupTable
    {
        private readonly List<RecI4> items = new List<RecI4>();

        public TableI4()
        {
            ResultData rd = App.db.OpenSQLP("select qc, fs, il from sp4713330 where source_id = @p1", new object[] { "I4" }, false, true);
            foreach (DataRow dr in rd.Data.Rows)
            {
                items.Add(new RecI4(Helper.getDbl(dr["qc"]), Helper.getDbl(dr["fs"]), Helper.getDbl(dr["il"])));
            }
        }

        public double GetIl(double pqc, double pfs)
        {
            return Bilinear(items, r => r.qc, r => r.fs, r => r.il, pqc, pfs);
        }
    }
}
