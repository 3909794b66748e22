using dorvatra.models;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace dorvatra.forms
{
    /// <summary>
    /// Модель отображения для таблицы ИГЭ
    /// </summary>
    public class IGE_ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Список с таблицами характеристик
        /// </summary>
        public ObservableCollection<Ige> IgeList { get; set; }
        /// <summary>
        /// Кол-во отображаемых характеристик
        /// </summary>
        public int Loadnum { get; set; }
        public IGE_ViewModel()
        {
            // Shares the project's collection rather than copying it, so adding and removing here
            // also changes App.prj.IgeTable.
            IgeList = App.prj.IgeTable;
            Loadnum = 5;
        }
        public ObservableCollection<Ige> IgeListFrm
        {
            get { return IgeList; }
            set { IgeList = value; }
        }
        public int LoadNumFrm
        {
            get { return Loadnum; }
            set { Loadnum = value; }
        }

        /// <summary>
        /// Добавление "пустого" столбца в таблицу
        /// </summary>
        public void AddEmptyRow()
        {
            bool mnfg = false;
            bool ge = false;
            ObservableCollection<IgeChar> list = new ObservableCollection<IgeChar>();
            var chars = App.db.OpenSQLP("select * from IGE_CHARTYPES where isdefault=1 order by num", new string[0]);
            foreach (DataRow igeSt in chars.Data.Rows)
            {
                // A num 0 row is held back and appended after all other characteristics, so it
                // always ends up last.
                if (igeSt["isdefault"].ToString() == "1" && igeSt["num"].ToString() == "0") ge = true;
                else
                {
                    // Nums 5 to 15 become OneChar only once the num 5 row has been read, so row
                    // order matters. Without num 5, they fall through to an empty ThreeChar.
                    if (igeSt["isdefault"].ToString() == "1" && igeSt["num"].ToString() == "5") mnfg = true;

                    // Convert.ToInt32 throws a FormatException if a num is not an integer.
                    if (Convert.ToInt32(igeSt["num"].ToString()) > 0 && Convert.ToInt32(igeSt["num"].ToString()) < 5)
                    {
                        var igeChar = new OneChar(igeSt["num"].ToString(), "");
                        list.Add(igeChar);
                    }
                    else if (Convert.ToInt32(igeSt["num"].ToString()) == 16)
                    {
                        var igeChar = new ThreeChar(igeSt["num"].ToString(), "XH", "XI", "XII");
                        list.Add(igeChar);
                    }
                    else if (Convert.ToInt32(igeSt["num"].ToString()) >= 5 && Convert.ToInt32(igeSt["num"].ToString()) <= 15 && mnfg != false)
                    {
                        var igeChar = new OneChar(igeSt["num"].ToString(), "");
                        list.Add(igeChar);
                    }
                    else if (igeSt["isdefault"].ToString() == "1")
                    {
                        // Any other default num, such as 17, gets an empty three-value
                        // characteristic.
                        var igeChar = new ThreeChar(igeSt["num"].ToString(), "", "", "");
                        list.Add(igeChar);
                    }
                }
            }

            if (ge)
            {
                // Builds the extra characteristic from the first returned row's num.
                var Char = new OneChar(chars.Data.Rows[0]["num"].ToString(), "");
                list.Add(Char);
            }

            Ige ige = new Ige
            {
                IgeCharList = list,
            };

            IgeList.Add(ige);
            // IgeList raises no change notifications itself, so the view is told through
            // IgeListFrm.
            OnPropertyChanged("IgeListFrm");
        }
        /// <summary>
        /// Сохраняем таблицу характеристик ИГЭ
        /// </summary>
        public void SaveIgeTable()
        {
            foreach (Ige ige in IgeList)
            {
                ige.Save();
            }
        }
        /// <summary>
        /// Удаляем таблицу характеристик ИГЭ по индексу столбца в таблице
        /// </summary>
        /// <param name="num">Индекс тбалицы характеристик</param>
        public void DeleteIGE(int num)
        {
            // An out-of-range num throws at the indexer before anything is deleted. The row leaves
            // the list only after both deletes succeed.
            App.db.ExecSQLP("delete from ige_table where id = " + IgeList[num].Id.ToString());
            App.db.ExecSQLP("delete from litologic_column where link_ige = " + IgeList[num].Id.ToString());
            IgeListFrm.RemoveAt(num);
        }
        /// <summary>
        /// Обновляем таблицу выбранных характеристик
        /// </summary>
        public void UpdateCharsCheck()
        {
            var chars = App.db.OpenSQLP("select * from IGE_CHARTYPES", new string[0]);
            foreach (DataRow igeSt in chars.Data.Rows)
            {
                // Every type is reset to 0 and set back to 1 only if it is in the first element's
                // list. An empty IgeList throws here, before any reset.
                var firstCharList = IgeList[0].IgeCharList;
                App.db.ExecSQLP("UPDATE IGE_CHARTYPES SET ISDEFAULT = '0' WHERE(NUM = '" + igeSt["Num"].ToString() + "');");
                foreach (IgeChar ch in firstCharList)
                {
                    if (ch.Col_num == igeSt["Num"].ToString())
                    {
                        App.db.ExecSQLP("UPDATE IGE_CHARTYPES SET ISDEFAULT = '1' WHERE(NUM = '" + igeSt["Num"].ToString() + "');");
                    }
                }
            }
        }
        /// <summary>
        /// Writes the table to an Excel workbook in the layout the import reads (IGE_Form
        /// ImportData): four title lines, the characteristic numbers in line 5, then three lines
        /// per IGE: the value (or XH) of every characteristic, then XI and XII of the three-value
        /// ones (characteristic 16 holds the labels XH, XI, XII that the import looks for), then a
        /// legend. The columns are those of the first IGE. An empty path (the save dialog was
        /// cancelled) writes nothing.
        /// </summary>
        public void SaveXls(string path)
        {
            if (string.IsNullOrEmpty(path) || IgeList.Count == 0)
            {
                return;
            }
            try
            {
                var names = App.db.OpenSQLP("select num, name from IGE_CHARTYPES", null, false, true);
                using (var wb = new ClosedXML.Excel.XLWorkbook())
                {
                    var ws = wb.Worksheets.Add("IGE");
                    ws.Cell(1, 1).Value = App.Dict.GetValue("MM_IGE", "", false).ToString();
                    ws.Cell(2, 1).Value = App.prj.nm ?? "";
                    int col = 1;
                    foreach (IgeChar c in IgeList[0].IgeCharList)
                    {
                        foreach (DataRow r in names.Data.Rows)
                        {
                            if (r["num"].ToString() == c.Col_num)
                            {
                                ws.Cell(4, col).Value = r["name"].ToString();
                            }
                        }
                        ws.Cell(5, col).Value = c.Col_num;
                        int row = 6;
                        foreach (Ige ige in IgeList)
                        {
                            IgeChar v = ige.IgeCharList.FirstOrDefault(x => x.Col_num == c.Col_num);
                            if (v is OneChar)
                            {
                                ws.Cell(row, col).Value = ((OneChar)v).X ?? "";
                            }
                            else if (v is ThreeChar)
                            {
                                ws.Cell(row, col).Value = ((ThreeChar)v).XH ?? "";
                                ws.Cell(row + 1, col).Value = ((ThreeChar)v).XI ?? "";
                                ws.Cell(row + 2, col).Value = ((ThreeChar)v).XII ?? "";
                            }
                            row += 3;
                        }
                        col++;
                    }
                    // The legend also ends the import, which stops at a line without an "XH" cell
                    // and reads the two lines after it.
                    int end = 6 + 3 * IgeList.Count;
                    ws.Cell(end, 1).Value = "XH - нормативное значение";
                    ws.Cell(end + 1, 1).Value = "XI - расчётное значение для расчётов по I группе предельных состояний";
                    ws.Cell(end + 2, 1).Value = "XII - расчётное значение для расчётов по II группе предельных состояний";
                    wb.SaveAs(path);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }
}
