using System.Collections.Generic;
using System.Data;
using System.Linq;
using DBUtil;

namespace dorvatra.models
{
    /// <summary>
    /// SP 22.13330 table 5.8 (table TABLE_SP22T58): the stress coefficient alpha by
    /// ksi = 2z/b and nu = l/b, per foundation type.
    /// </summary>
    public class TableT58 : LookupTable
    {
        private readonly List<RecT58> items = new List<RecT58>();

        public TableT58()
        {
            ResultData rd = App.db.OpenSQLP("select ksi, nu, alpha, foundationtype from table_sp22t58", null, false, true);
            foreach (DataRow dr in rd.Data.Rows)
            {
                items.Add(new RecT58(Helper.getDbl(dr["ksi"]), Helper.getDbl(dr["nu"]), Helper.getDbl(dr["alpha"]), Helper.getInt(dr["foundationtype"])));
            }
        }

        public double GetAlpha(double pksi, double pnu, int pFoundationType)
        {
            return Bilinear(items.Where(r => r.foundationtype == pFoundationType), r => r.ksi, r => r.nu, r => r.alpha, pksi, pnu);
        }
    }
}
