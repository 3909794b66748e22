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
            var chars = App.db.OpenSQLP("select * from IGE_CHARTYPES where isdefault=1", new string[0]);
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
                // list. An empty IgeList throws here, after the first reset.
                App.db.ExecSQLP("UPDATE IGE_CHARTYPES SET ISDEFAULT = '0' WHERE(NUM = '" + igeSt["Num"].ToString() + "');");
                foreach (IgeChar ch in IgeList[0].IgeCharList)
                {
                    if (ch.Col_num == igeSt["Num"].ToString())
                    {
                        App.db.ExecSQLP("UPDATE IGE_CHARTYPES SET ISDEFAULT = '1' WHERE(NUM = '" + igeSt["Num"].ToString() + "');");
                    }
                }
            }
        }
        public void SaveXls(string path)
        {

        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }
}
