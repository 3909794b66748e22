/*
 * Loads every regulation option from the v_regoptions view into a three-level tree: element
 * groups, soil groups inside each, and RegOption leaves. The tree is built by watching etid and
 * stid change between consecutive rows, so it relies on the view returning rows already grouped by
 * those ids. Save rewrites the whole table by deleting all rows and reinserting each leaf.
 * GetRegOption scans the tree by calculation method id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBUtil;

namespace dorvatra.models
{
    public class RegOptions
    {
        /// <summary>
        /// Список параметров регламентации по всем конструктивным исполнениям
        /// </summary>
        public List<RegOptionsET> regOptionsET { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        public RegOptions()
        {
            regOptionsET = new List<RegOptionsET>();
            ResultData rd = App.db.OpenSQLP("select * from v_regoptions", new object[] { }, false, true);
            // Last seen ids; starting at 0 makes the first row open new groups for any nonzero id.
            int lststid = 0;
            int lstetid = 0;
            RegOptionsET ret = null;
            RegOptionsST rst = null;
            foreach (System.Data.DataRow r in rd.Data.Rows)
            {
                int etid = Convert.ToInt32(r["etid"]);
                string etnm = r["etnm"].ToString();

                int stid = Convert.ToInt32(r["stid"]);
                string stnm = r["stnm"].ToString();

                int ctid = Convert.ToInt32(r["ctid"]);
                string ctnm = r["ctnm"].ToString();

                int cmid = Convert.ToInt32(r["cmid"]);
                string cmnm = r["cmnm"].ToString();
                string equation = r["equation"].ToString();

                int roid = Convert.ToInt32(r["roid"]);
                string ronm = r["ronm"].ToString();
                string rochkd = r["rochkd"].ToString();

                double a = Convert.ToDouble(r["a"]);
                double b = Convert.ToDouble(r["b"]);
                double w = Convert.ToDouble(r["w"]);
                double gammaz = Convert.ToDouble(r["gammaz"]);

                // A new etid opens a new element group and resets lststid. The next row then also
                // opens a fresh soil group, even if its stid matches the previous element's last
                // one. Example: rows (et 1, st 5) and (et 2, st 5) give two element groups, each
                // with its own st 5 group.
                if (lstetid != etid)
                {
                    ret = new RegOptionsET(etid, etnm);
                    regOptionsET.Add(ret);
                    lstetid = etid;
                    lststid = 0;
                }

                // A change of stid, or of the element, starts a new soil group.
                if (lststid != stid)
                { 
                    rst = new RegOptionsST(stid, stnm);
                    ret.regOptionsST.Add(rst);
                    lststid = stid;                
                }

                 // Each row becomes exactly one leaf in the current soil group; ctnm, cmnm and
                 // equation are taken again from every row.
                 rst.regOptions.Add(new RegOption(ronm, ctnm, cmid, cmnm, rochkd, a, b, w, gammaz, equation));

            }
        }

        /// <summary>
        /// Сохранение параметров регламентации в БД
        /// </summary>
        public void Save()
        {
            // Every row is deleted first because RegOption.Save only inserts; without this delete,
            // each save would duplicate all stored options.
            App.db.ExecSQLP("delete from regoptions", null, true, true);
            foreach (var e in regOptionsET)
            {
                foreach(var s in e.regOptionsST)
                {
                    foreach (var o in s.regOptions)
                    {
                        o.Save();
                    }
                }
            }
        }

        /// <summary>
        /// Получение параметра регламентации (только для способов определения характеристик как физические свойства)
        /// </summary>
        /// <param name="cmid">код способа определения характеристик</param>
        /// <returns></returns>
        public RegOption GetRegOption(int cmid)
        {
            // The scan visits every leaf without stopping early, so when several leaves share a
            // cmid, the last one in load order is returned.
            RegOption res = null;
            foreach (var e in regOptionsET)
            {
                foreach (var s in e.regOptionsST)
                {
                    foreach (var o in s.regOptions)
                    {
                        if (o.cmid == cmid)
                        { 
                            res = o;
                        }
                    }
                }
            }
            // Null when no leaf has the requested cmid.
            return res;
        }
    }
}
