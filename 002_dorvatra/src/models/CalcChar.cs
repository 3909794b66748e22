/*
 * Maps one row of the calcchars table, which ties a numeric value to a calculation through
 * link_calculations, to an object and back. The loading constructor reads the row by id, Save
 * writes it with an update-or-insert on that id, and Delete removes a row. valstr is set only
 * through the four-argument constructor and is never read from or written to the table.
 */
using DBUtil;
using System.Data;
using System.Linq;

namespace dorvatra.models
{
    public class CalcChar
    {
        public int id { get; set; }
        public int calculation { get; set; }
        public double val { get; set; }
        public string valstr { get; set; }

        /// <summary>
        /// If no row matches pid, calculation and val stay 0; if several rows matched, the values
        /// from the last row read would remain.
        /// </summary>
        public CalcChar(int pid)
        {
            id = pid;

            ResultData res1 = App.db.OpenSQLP(
                "select * from calcchars where id = @p1",
                new object[] { id },
                false, true
            );

            foreach (DataRow idr in res1.Data.Rows)
            {
                calculation = Helper.getInt(idr["link_calculations"].ToString());
                val = Helper.getDbl(idr["val"].ToString());
            }
        }

        public CalcChar(int pcalculation, double pval)
        {
            id = App.db.GetId("calcchars", false, true);
            calculation = pcalculation;
            val = pval;
        }

        public CalcChar(int pid, int pcalculation, double pval, string pvalstr)
        {
            id = pid;
            calculation = pcalculation;
            val = pval;
            valstr = pvalstr;
        }

        public void Save(bool commit = true)
        {
            if(id == 0)
            {
                id = App.db.GetId("calcchars", false, true);
            }

            App.db.ExecSQLP("update or insert into calcchars (id, link_calculations, val) values(@p1, @p2, @p3)",
                new object[] {
                    id,
                    calculation,
                    val },
                commit, true);
        }

        public void Delete(int pid)
        {
            App.db.ExecSQLP("delete from calcchars where id = @p1",
                new object[] { pid }, true, true);
        }
    }
}
