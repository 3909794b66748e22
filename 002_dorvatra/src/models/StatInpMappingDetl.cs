/*
 * Ties an input column, given by number and name with its source unit, to a stat column id inside
 * a mapping. An id of 0 draws a new id from App.db.GetId for stat_inpmappingdetl.
 */
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;

namespace dorvatra.models
{
    public class StatInpMappingDetl
    {
        public int id { get; set; }
        public int statInpMappingId { get; set; }
        public int statColumnId { get; set; }
        public int inpColNum { get; set; }
        public string inpColName { get; set; }
        public string srcUnit { get; set; }
        /// <summary>
        /// Reads App.UnitList on every access, so it reflects that list at the time of each read.
        /// </summary>
        public List<Unit> untList
        {
            get
            {
                return App.UnitList;
            }
        }
        public ObservableCollection<StatColumn> colsList { get; set; }

        public StatInpMappingDetl(int pid, int pstatImpMappingId, int pstatColumnId, int pinpColNum, string pinpColName, string psrcUnit, ObservableCollection<StatColumn> pcolList)
        {
            id = pid;
            if (id == 0)
            {
                id = App.db.GetId("stat_inpmappingdetl");
            }

            statInpMappingId = pstatImpMappingId;
            statColumnId = pstatColumnId;
            inpColNum = pinpColNum;
            inpColName = pinpColName;
            srcUnit = psrcUnit;
            // colsList keeps the collection passed in, and nothing checks statColumnId against it.
            colsList = pcolList;
        }
    }
}
