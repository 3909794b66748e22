/*
 * Holds every layer in AllIGEs and derives the checked ones on demand. IGEs, Count and RowCount
 * all look only at layers with chkd set, so toggling chkd changes their results on the next read.
 */
using dorvatra.common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;

namespace dorvatra.models
{
    public class StatIGEs
    {
        public ObservableCollection<StatIGE> AllIGEs { get; set; }

        /// <summary>
        /// A new list is built on each read, so adding to it does not add to AllIGEs.
        /// </summary>
        public List<StatIGE> IGEs
        {
            get
            {
                List<StatIGE> res = new List<StatIGE>();
                foreach(StatIGE ige in AllIGEs)
                {
                    if (ige.chkd)
                    {
                        res.Add(ige);
                    }
                }
                return res;
            }
        }

        public StatIGEs()
        {
            AllIGEs = new ObservableCollection<StatIGE>();
        }

        public int Count
        {
            get { return AllIGEs.Where(x => x.chkd).Count(); }
        }

        /// <summary>
        /// Depths of the checked layers, smallest first.
        /// </summary>
        private double[] depthCol {
            get
            {
                double[] res = new double[IGEs.Count];
                int j = 0;
                foreach (StatIGE ig in IGEs.OrderBy(x => x.depth))
                {
                    res[j] = ig.depth;
                    j++;
                }
                return res;
            }
        }

        /// <summary>
        /// Sums each checked layer's rowcount field, which need not equal the number of entries in
        /// its MatrixRowNums.
        /// </summary>
        public int RowCount
        {
            get
            {
                return IGEs.Sum(x => x.rowcount);
            }
        }

    }
}
