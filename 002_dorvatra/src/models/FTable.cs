using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DBUtil;

namespace dorvatra.models
{
    /// <summary>
    /// Critical values f0 of the F distribution (table STAT_FTABLE) by significance level alpha
    /// and the degrees of freedom nu and mu.
    /// </summary>
    public class FTable : LookupTable
    {
        private readonly List<RecFTable> items = new List<RecFTable>();

        public FTable()
        {
            ResultData rd = App.db.OpenSQLP("select alpha, nu, mu, f0 from stat_ftable", null, false, true);
            foreach (DataRow dr in rd.Data.Rows)
            {
                items.Add(new RecFTable(Helper.getDbl(dr["alpha"]), Helper.getInt(dr["nu"]), Helper.getInt(dr["mu"]), Helper.getDbl(dr["f0"])));
            }
        }

        public double GetF0(double palpha, int pnu, int pmu)
        {
            // Alpha is compared at two decimals, as DWTable does.
            return Bilinear(items.Where(r => Math.Round(r.alpha, 2) == Math.Round(palpha, 2)), r => r.mu, r => r.nu, r => r.f0, pmu, pnu);
        }
    }
}
