/*
 * Holds a calculation plan tied to a layer, together with its list of Calculation objects, and
 * loads both from the calcplan and calculations tables. AddOrReplaceCalc and DelCalc change the
 * list in memory only. Save writes the plan row and then calls Save on every calculation in the
 * list with the same commit flag.
 */
using DBUtil;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace dorvatra.models
{
    public class CalcPlan
    {
        public int id { get; set; }
        public int layer { get; set; }
        public List<Calculation> calculations { get; set; }

        public CalcPlan(int pid)
        {
            id = pid;

            ResultData res1 = App.db.OpenSQLP(
                "select * from calcplan where id = @p1",
                new object[] { id },
                false, true
            );

            foreach (DataRow idr in res1.Data.Rows)
            {
                layer = Helper.getInt(idr["link_layers"].ToString());
            }

            calculations = new List<Calculation>();
            // The left join keeps calculations that have no calcchars row. It also yields one row
            // per matching calcchars row, so a calculation with two characteristic rows is added
            // twice, once with each charid and value.
            ResultData res = App.db.OpenSQLP(
                "select c.id, c.link_calcplan, c.link_chartypes, c.link_calcmethods, " +
                "       cc.id charid, cc.val charval " +
                "from calculations c left join calcchars cc on cc.link_calculations = c.id " +
                "where c.link_calcplan = @p1",
                new object[] { id },
                false, true
            );
            foreach (DataRow idr in res.Data.Rows)
            {
                calculations.Add(new Calculation(
                    Helper.getInt(idr["id"].ToString()),
                    Helper.getInt(idr["link_calcplan"].ToString()),
                    Helper.getInt(idr["link_chartypes"].ToString()),
                    Helper.getInt(idr["link_calcmethods"].ToString()),
                    Helper.getInt(idr["charid"].ToString()),
                    Helper.getDbl(idr["charval"].ToString()),
                    ""
                ));
            }
        }

        public CalcPlan(int player, bool pIsLayer)
        {
            id = player;
            layer = player;
            calculations = new List<Calculation>();
        }

        public CalcPlan(int pid, int player)
        {
            id = pid;
            layer = player;
            calculations = new List<Calculation>();
        }

        public void Save(bool commit = true)
        {
            if (id == 0)
            {
                // A plan saved with id 0 takes the layer number as its id, so a plan with id 0 on
                // layer 7 is written as id 7.
                id = layer;
            }

            // The plan row and each calculation below are written with the given commit flag.
            App.db.ExecSQLP("update or insert into calcplan (id, link_layers) values(@p1, @p2)",
                new object[] { id, layer },
                commit, true);

            foreach (Calculation idr in calculations)
            {
                idr.Save(commit);
            }
        }

        public void Delete(int pid)
        {
            App.db.ExecSQLP("delete from calcplan where id = @p1",
                new object[] { pid }, true, true);
        }

        /// <summary>
        /// Replacement matches on calcmethod, not on id. The loop keeps the last entry with the
        /// same method, removes only that one and appends pcalc at the end, so the replaced
        /// calculation's position in the list is not kept.
        /// </summary>
        public void AddOrReplaceCalc(Calculation pcalc)
        {
            Calculation needdel = null;
            foreach (Calculation c in calculations)
                if (c.calcmethod == pcalc.calcmethod)
                    needdel = c;
            if (needdel == null)
            {
                calculations.Add(pcalc);
            }
            else
            {
                calculations.Remove(needdel);
                calculations.Add(pcalc);
            }
        }

        /// <summary>
        /// Removes only the first calculation whose id equals calcid and does nothing when none
        /// matches; the table is not changed here.
        /// </summary>
        public void DelCalc(int calcid)
        {
            Calculation candel = null;
            foreach (Calculation c in calculations)
            {
                if (c.id == calcid)
                {
                    candel = c;
                    break;
                }
            }
            if (candel != null)
            {
                calculations.Remove(candel);
            }
        }
    }
}
