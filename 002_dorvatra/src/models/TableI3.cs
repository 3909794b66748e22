using System.Collections.Generic;
using System.Data;
using DBUtil;

namespace dorvatra.models
{
    /// <summary>
    /// SP 47.13330 table I.3 (rows of SP4713330 with source_id 'I3'): the friction angle phi of
    /// sands by qc and depth.
    /// </summary>
    public class TableI3 : LookupTable
    {
        private readonly List<RecI3> items = new List<RecI3>();

        public TableI3()
        {
            ResultData rd = App.db.OpenSQLP("select qc, depth, phi from sp4713330 where source_id = @p1", new object[] { "I3" }, false, true);
            foreach (DataRow dr in rd.Data.Rows)
            {
                items.Add(new RecI3(Helper.getDbl(dr["qc"]), Helper.getDbl(dr["depth"]), Helper.getDbl(dr["phi"])));
            }
        }

        public double Getphi(double pqc, double pdepth)
        {
            return Bilinear(items, r => r.qc, r => r.depth, r => r.phi, pqc, pdepth);
        }
    }
}
