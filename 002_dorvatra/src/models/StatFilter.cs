/*
 * Keeps one inclusive value range for a statistics column and saves it to stat_filter. An id of 0
 * draws a new id from App.db.GetId before anything is stored.
 */
using System.Windows;
using System.Collections.ObjectModel;

namespace dorvatra.models
{
    public class StatFilter
    {
        public int id { get; set; }

        public StatColumn col { get; set; }
        public ObservableCollection<StatColumn> colsList { get; set; }

        public double minval { get; set; }

        public double maxval { get; set; }

        public StatFilter(int pid, StatColumn pcol, double pminval, double pmaxval, ObservableCollection<StatColumn> pcolsList)
        {
            id = pid;
            if (id == 0)
            {
                id = App.db.GetId("stat_filter");
            }
            col = pcol;
            minval = pminval;
            maxval = pmaxval;
            colsList = pcolsList;
        }

        /// <summary>
        /// Both ends count: min 1 and max 5 accept 1 and 5 but reject 5.01, and with minval above
        /// maxval no value passes.
        /// </summary>
        public bool checkValue(double val)
        {
            return val >= minval && val <= maxval;
        }

        public void Save()
        {
            // Updates the row with this id or adds one, and reads col.id, so col must be set
            // before saving.
            App.db.ExecSQLP("update or insert into stat_filter (id, link_stat_column, minval, maxval) values(@p1, @p2, @p3, @p4)", new object[] { id, col.id, minval, maxval });
        }
    }
}
