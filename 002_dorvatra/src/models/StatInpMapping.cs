/*
 * Holds one mapping from the fields of an input text or Excel file to the columns of a stat
 * project, with the header line count, delimiter, file mask and sheet number it applies to. The
 * constructor sets the id and fills the delimiter choices. AddDetl then adds field pairs tied to
 * this mapping, and GetFileColNum looks them up by stat column id.
 */
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using System.Windows;
using DBUtil;


namespace dorvatra.models
{
    /// <summary>
    /// Сопоставление полей текстового или excel-файла с колонками статпроекта
    /// </summary>
    public class StatInpMapping
    {
        public int id { get; set; }
        public int statProjectId { get; set; }
        public int headerLines { get; set; }
        public string delimiter { get; set; }
        public string nm { get; set; }
        //Маска названия файла для которого действуют соответствия полей
        public string filemask { get; set; }
        //Номер закладки excel-файла
        public int sheetnum { get; set; }

        public List<KeyValue> delimitersList { get; set; }
        public ObservableCollection<StatInpMappingDetl> mappingDetl { get; set; }
        public ObservableCollection<StatColumn> colsList { get; set; }

        public StatInpMapping(int pid, int pstatProjectId, int pheaderLines, string pdelimiter, 
			string pnm, ObservableCollection<StatColumn> pcolsList, string pfilemask, int psheetnum)
		{
			id = pid;
            // A zero id marks a new mapping, so an id is taken for table stat_inpmapping here,
            // before AddDetl passes it to any detail.
            if (id == 0) { id = App.db.GetId("stat_inpmapping", false, true); }
			statProjectId = pstatProjectId;
			headerLines = pheaderLines;
			delimiter = pdelimiter;
			nm = pnm;
			
			mappingDetl = new ObservableCollection<StatInpMappingDetl>();

            // Each entry pairs a delimiter character (tab, space, semicolon, comma) with its label
            // from App.Dict.
            delimitersList = new List<KeyValue>();
            delimitersList.Add(new KeyValue("\t", App.Dict.GetValue("LBL_TAB", "", false).ToString()));
            delimitersList.Add(new KeyValue(" ", App.Dict.GetValue("LBL_SPACE", "", false).ToString()));
            delimitersList.Add(new KeyValue(";", App.Dict.GetValue("LBL_SEMICOLON", "", false).ToString()));
            delimitersList.Add(new KeyValue(",", App.Dict.GetValue("LBL_COMMA", "", false).ToString()));

            colsList = pcolsList;
            filemask = pfilemask;
            sheetnum = psheetnum;
		}

		/// <summary>
		/// Добавление соответствия полей по названиям
		/// </summary> 
		public void AddDetl(int pid, int pstatColumnId, int pinpColNum, string pinpColName, string psrcUnit)
		{
			// The detail gets this mapping's id and the same colsList collection.
			mappingDetl.Add(new StatInpMappingDetl(pid, id, pstatColumnId, pinpColNum, pinpColName, psrcUnit, colsList));
		}

		/// <summary>
		/// Получить номер поля в файле по его id
		/// </summary>
		public int GetFileColNum(int colId)
        {
			// Scans in insertion order and returns the first match, so later details with the same
			// statColumnId are ignored.
			foreach (StatInpMappingDetl det in mappingDetl)
            {
				if (det.statColumnId == colId)
                {
					return det.inpColNum;
				}
			}
			// Reached when no detail has colId, including when mappingDetl is empty.
			return 0;
        }
	}
}
