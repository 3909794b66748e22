/*
 * Models one element of a geological section: its soil classification, a list of numbered
 * characteristics, and the brushes used to draw its lithology. The pid constructor loads the
 * element row from IGE_TABLE and its characteristics from IGE_CHARS, sorts them and calls
 * GetSoilType. GetSoilType reads fraction values (numbers 5–15) and characteristics 20, 21 and 26
 * through GetCharValueByNum, and from them sets Soil_type, Size, NameGost25100 and LitologyFrm.
 * Setting LitologyFrm looks up colour and pattern in GOST_SOILTYPES and raises change
 * notifications. Save writes the element and each characteristic back, and every method here
 * treats numbers below 16 as OneChar and 16 and above as ThreeChar.
 */
using DBUtil;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace dorvatra.models
{
    public class Ige : INotifyPropertyChanged    //элемент геологического разреза
    {
        /// <summary>
        /// Keys both the IGE_TABLE row and IGE_CHARS.LINK_IGE; it is a plain field, not a property,
        /// so data binding does not see it.
        /// </summary>
        public int Id;
        public Soiltype Soil_type { get; set; }
        public GrainSize Size { get; set; }
        public string NameGost25100 { get; set; }
        public int Litology { get; set; }   //ссылка на таблицу GOST_SOILTYPES
        public ObservableCollection<IgeChar> IgeCharList { get; set; }
        /// <summary>
        /// Backing field for bgbrushFrm; assigning it directly raises no change notification.
        /// </summary>
        public TileBrush bgbrush { get; set; }
        /// <summary>
        /// Backing field for colorFrm; assigning it directly skips the notification the property
        /// raises.
        /// </summary>
        public SolidColorBrush color { get; set; }


        //конструктор модели
        public Ige()          //service element
        {
            // The id comes from App.db.GetId for "ige_table"; no row is written until Save is
            // called.
            Id = App.db.GetId("ige_table", false);

            // Goes through the LitologyFrm setter, so constructing runs two GOST_SOILTYPES queries
            // for id 1. The other defaults are set directly and are not derived by GetSoilType
            // from the empty list.
            LitologyFrm = 1;
            Size = GrainSize.Галечниковый;
            Soil_type = Soiltype.Крупнообломочный;
            IgeCharList = new ObservableCollection<IgeChar>();
            NameGost25100 = "Валуны";
        }

        //конструктор модели с загрузкой элемента с данным pid
        public Ige(int pid = 0)
        {
            IgeCharList = new ObservableCollection<IgeChar>();
            // For a pid of 0 or less only the empty list is set, Id stays 0 and no query runs.
            if (pid > 0)
            {
                Id = pid;

                ResultData res = App.db.OpenSQLP("select * from IGE_TABLE where id = @p1", new object[] { Id });
                // If several rows matched, the last row's values remain; NameGost25100 is not read
                // from the table and only gets a value if GetSoilType sets one.
                foreach (System.Data.DataRow dr in res.Data.Rows)
                {
                    LitologyFrm = Convert.ToInt32(dr["LITHOLOGY"]);
                    Soil_type = (Soiltype)Convert.ToInt32(dr["soiltype"]);
                    Size = (GrainSize)Convert.ToInt32(dr["grainsize"]);
                }

                res = App.db.OpenSQLP("select * from IGE_CHARS where LINK_IGE = @p1", new object[] { Id });
                foreach (System.Data.DataRow dr in res.Data.Rows)
                {
                    IgeChar ic;
                    // The threshold 16 picks the shape: values under 16 are read from XH alone,
                    // the same column Save writes for a OneChar.
                    if (Convert.ToInt32(dr["CHAR_NUM"]) < 16)
                        ic = new OneChar(dr["CHAR_NUM"].ToString(), dr["XH"].ToString());
                    else
                    {
                        ic = new ThreeChar(dr["CHAR_NUM"].ToString(), dr["XH"].ToString(), dr["XI"].ToString(), dr["XII"].ToString());
                    }
                    IgeCharList.Add(ic);
                }
                // Sorts numerically through Convert.ToInt16, so "16" follows "5" rather than
                // following string order, with "0" last as AddNewRow and AddEmptyRow place it, so
                // that every IGE of the table has its characteristics at the same positions.
                // GetSoilType and AddNewRow rely on this order.
                var orderedIgeChar = IgeCharList.OrderBy(IgeChar => IgeChar.Col_num == "0").ThenBy(IgeChar => Convert.ToInt16(IgeChar.Col_num));
                IgeCharList = new ObservableCollection<IgeChar>(orderedIgeChar);
                // Recomputes from the loaded characteristics and overwrites the loaded lithology,
                // soil type and grain size whenever a classification branch runs; with no fraction
                // rows the loaded values stand.
                GetSoilType();
            }
        }

        private string GetGostName()
        {
            string name = "";
            GetSoilType();            
            return name;
        }

        //вычисляет наименование грунта по ГОСТ 25100
        public void GetSoilType()
        {
            // Gets one entry per characteristic numbered 5–15, in list order, with an empty X
            // counted as 0; with all eleven present, index 0 is number 5 and index 10 is number
            // 15.
            List<double> xlist = new List<double>();
            //собираем содержание фракций (характеристики с 5 по 15)
            for (int i = 0; i < IgeCharList.Count; i++)
            {
                // Convert.ToInt32 throws if Col_num is not numeric.
                double id = Convert.ToInt32(IgeCharList[i].Col_num);
                if (id > 4 && id <= 15)
                {
                    // The cast holds only because numbers below 16 are created as OneChar.
                    if (((OneChar)IgeCharList[i]).X != "")
                    {
                        xlist.Add(Helper.getDbl(((OneChar)IgeCharList[i]).X));
                    }
                    else
                        xlist.Add(0);       //если х пустое
                }
                if (id > 15)
                    break;
            }
            //определяем тип грунта и его разновидность

            if (xlist.Count > 0)        //если грунт не нулл
            {
                // If every fraction is zero or empty the average is 0 and the else branch gives
                // "Не определяется" with lithology 21; with no fraction rows at all nothing is
                // changed.
                if (xlist.Average() > 0)
                {
                    double xtop = xlist.Max();     //основной компонент
                    // IndexOf returns the first position of the maximum, so ties go to the lower
                    // index. Example: xlist {10, 20, 30, 5, …} has max 30 at index 2, giving
                    // "Гравий мелкий" and lithology 5.
                    double xind = xlist.IndexOf(xtop);
                    if (xind == 0)
                    {
                        Soil_type = Soiltype.Крупнообломочный;
                        Size = GrainSize.Галечниковый;
                        NameGost25100 = "Галька";
                        LitologyFrm = 3;
                    }
                    else if (xind == 1)
                    {
                        Soil_type = Soiltype.Крупнообломочный;
                        Size = GrainSize.Гравийный;
                        NameGost25100 = "Гравий крупный";
                        LitologyFrm = 5;
                    }
                    else if (xind == 2)
                    {
                        Soil_type = Soiltype.Крупнообломочный;
                        Size = GrainSize.Гравийный;
                        NameGost25100 = "Гравий мелкий";
                        LitologyFrm = 5;
                    }
                    else if (xind == 3)
                    {
                        Soil_type = Soiltype.Песок;
                        Size = GrainSize.Гравелистый;
                        NameGost25100 = "Песок гравелистый";
                        LitologyFrm = 7;
                        // GetPorosity appends a density suffix to the name just set and branches
                        // on Size, so it must run after Size is assigned.
                        GetPorosity();
                    }
                    else if (xind == 4)
                    {
                        Soil_type = Soiltype.Песок;
                        Size = GrainSize.Крупный;
                        NameGost25100 = "Песок крупный";
                        LitologyFrm = 8;
                        GetPorosity();
                    }
                    else if (xind == 5)
                    {
                        Soil_type = Soiltype.Песок;
                        Size = GrainSize.Средний;
                        NameGost25100 = "Песок средней крупности";
                        LitologyFrm = 9;
                        GetPorosity();
                    }
                    else if (xind == 6)
                    {
                        Soil_type = Soiltype.Песок;
                        Size = GrainSize.Мелкий;
                        LitologyFrm = 10;
                        NameGost25100 = "Песок мелкий";
                        GetPorosity();
                    }
                    else if (xind == 7)
                    {
                        Soil_type = Soiltype.Песок;
                        Size = GrainSize.Пылеватый;
                        NameGost25100 = "Песок пылеватый";
                        LitologyFrm = 11;
                        GetPorosity();
                    }
                    else if (xind > 7)                              //глинистый грунт: супесь, суглинок или глина
                    {
                        // Any index above 7 means a finer fraction dominates.
                        Size = GrainSize.Не_определяется;
                        string num = GetCharValueByNum(20);
                        // Sums indexes 3–7, the sand fractions; xind above 7 means xlist has at
                        // least nine entries, so these reads are in range.
                        double xlistnogravel = xlist[3] + xlist[4] + xlist[5] + xlist[6] + xlist[7];    // сумма по xlist всех песков
                        // If characteristic 20 is absent or all its values are empty, only Size
                        // changes: Soil_type, NameGost25100 and LitologyFrm keep their earlier
                        // values and GetHardness is skipped.
                        if (num != "null")
                        {
                            double id = Helper.getDbl(num);
                            // Example: a value of 0.10 fails ≤ 0.07 and passes ≤ 0.12, giving
                            // Суглинок. A sand sum of 45 ≥ 40 makes the name "Суглинок легкий
                            // песчанистый", and GetHardness then appends the consistency.
                            if (id <= 0.07)
                            {
                                Soil_type = Soiltype.Супесь;
                                LitologyFrm = 14;
                                if (xlistnogravel >= 50)
                                    NameGost25100 = "Супесь песчанистая";
                                else
                                    NameGost25100 = "Супесь пылеватая";
                            }
                            else if (id <= 0.12)
                            {
                                Soil_type = Soiltype.Суглинок;
                                LitologyFrm = 13;
                                if (xlistnogravel >= 40)
                                    NameGost25100 = "Суглинок легкий песчанистый";
                                else
                                    NameGost25100 = "Суглинок легкий пылеватый";
                            }
                            else if (id <= 0.17)
                            {
                                Soil_type = Soiltype.Суглинок;
                                LitologyFrm = 13;
                                if (xlistnogravel >= 40)
                                    NameGost25100 = "Суглинок тяжелый песчанистый";
                                else
                                    NameGost25100 = "Суглинок тяжелый пылеватый";
                            }
                            else if (id <= 0.27)
                            {
                                Soil_type = Soiltype.Глина;
                                LitologyFrm = 12;
                                if (xlistnogravel >= 50)
                                    NameGost25100 = "Глина легкая песчанистая";
                                else
                                    NameGost25100 = "Глина легкая пылеватая";
                            }
                            else
                            {
                                Soil_type = Soiltype.Глина;
                                LitologyFrm = 12;
                                NameGost25100 = "Глина тяжелая";
                            }
                            // GetHardness branches on the Soil_type set just above, so it must
                            // come after that assignment.
                            GetHardness();
                        }
                    }
                }
                else
                {
                    NameGost25100 = "Не определяется";
                    Soil_type = Soiltype.Другое;
                    Size = GrainSize.Не_определяется;
                    LitologyFrm = 21;
                }
            }                
        }

        //консистенция грунта
        private void GetHardness()
        {
            // Characteristic 21 picks the suffix. Супесь has three bands; Суглинок and Глина share
            // six bands with the same bounds but different word endings. Example: 0.3 for Суглинок
            // falls in ≤ 0.5 and appends ", тугопластичный".
            string num = GetCharValueByNum(21);
            if (num != "null")
            {
                double id = Helper.getDbl(num);
                if (Soil_type == Soiltype.Супесь)
                {
                    if (id < 0)
                        NameGost25100 += ", твердая";
                    else if (id <= 1)
                        NameGost25100 += ", пластичная";
                    else
                        NameGost25100 += ", текучая";
                }
                else if (Soil_type == Soiltype.Суглинок)
                {
                    if (id < 0)
                        NameGost25100 += ", твердый";
                    else if (id <= 0.25)
                        NameGost25100 += ", полутвердый";
                    else if (id <= 0.5)
                        NameGost25100 += ", тугопластичный";
                    else if (id <= 0.75)
                        NameGost25100 += ", мягкопластичный";
                    else if (id <= 1)
                        NameGost25100 += ", текучепластичный";
                    else
                        NameGost25100 += ", текучий";
                }
                else if (Soil_type == Soiltype.Глина)
                {
                    if (id < 0)
                        NameGost25100 += ", твердая";
                    else if (id <= 0.25)
                        NameGost25100 += ", полутвердая";
                    else if (id <= 0.5)
                        NameGost25100 += ", тугопластичная";
                    else if (id <= 0.75)
                        NameGost25100 += ", мягкопластичная";
                    else if (id <= 1)
                        NameGost25100 += ", текучепластичная";
                    else
                        NameGost25100 += ", текучая";
                }
            }
        }

        //плотность грунта
        private void GetPorosity()
        {
            // Only the five sand sizes get a suffix, and the bounds widen for finer sand. Example:
            // 0.72 is "рыхлый" for Средний (over 0.7) but "средней плотности" for Мелкий (≤ 0.75).
            string num = GetCharValueByNum(26);     //пористость
            if (num != "null")
            {
                double id = Helper.getDbl(num);

                if (Size == GrainSize.Гравелистый || Size == GrainSize.Крупный || Size == GrainSize.Средний)
                {
                    if (id <= 0.55)
                        NameGost25100 += ", плотный";
                    else if (id <= 0.7)
                        NameGost25100 += ", средней плотности";
                    else
                        NameGost25100 += ", рыхлый";
                }
                else if (Size == GrainSize.Мелкий)
                {
                    if (id <= 0.6)
                        NameGost25100 += ", плотный";
                    else if (id <= 0.75)
                        NameGost25100 += ", средней плотности";
                    else
                        NameGost25100 += ", рыхлый";
                }
                else if (Size == GrainSize.Пылеватый)
                {
                    if (id <= 0.6)
                        NameGost25100 += ", плотный";
                    else if (id <= 0.8)
                        NameGost25100 += ", средней плотности";
                    else
                        NameGost25100 += ", рыхлый";
                }
            }
        }

        //получение значения характеристики по номеру характеристики
        private string GetCharValueByNum(int num)
        {
            // Returns the first entry with a matching number. The string "null" is the not-found
            // sentinel the callers compare against, not a null reference.
            foreach (IgeChar ic in IgeCharList)
            {
                if (Convert.ToInt32(ic.Col_num) == num)
                {
                    // For a ThreeChar it returns the first non-empty value of XH, XI and XII, in
                    // that order.
                    if (Convert.ToInt32(ic.Col_num) < 16)
                        return ((OneChar)ic).X;
                    else if (((ThreeChar)ic).XH != "")
                        return ((ThreeChar)ic).XH;
                    else if (((ThreeChar)ic).XI != "")
                        return ((ThreeChar)ic).XI;
                    else if (((ThreeChar)ic).XII != "")
                        return ((ThreeChar)ic).XII;
                    else
                        return "null";
                }
            }

            return "null";
        }

        //добавление новой физ. характеристики грунта
        public void AddNewRow(IgeChar ic)
        {
            // An empty list needs no position search.
            if (IgeCharList.Count == 0)
            {
                IgeCharList.Add(ic);
                return;
            }

            // The index ends one past the last element whose number is smaller than the new one,
            // and duplicates are not rejected. Example: numbers 5, 6, 8 and a new 7 give index 2,
            // so the list becomes 5, 6, 7, 8.
            int index = 0;
            bool isMax = false;
            for (int i = 0; i < IgeCharList.Count; i++)
            {
                // This test does not depend on i. A "0" entry is inserted at 0 and then moved to
                // the end.
                if (ic.Col_num == "0")      //if col_num = 0
                {
                    isMax = true;
                    index = 0;
                }
                else if (Convert.ToInt32(ic.Col_num) > Convert.ToInt32(IgeCharList[i].Col_num))
                {
                    index = i + 1;
                }
            }

            IgeCharList.Insert(index, ic);
            if (isMax)
                IgeCharList.Move(0, IgeCharList.Count - 1);
        }

        //сохранение элемента и его характеристик в БД
        public void Save()
        {
            // Writes the Litology field that LitologyFrm wraps. This is an upsert keyed on ID and
            // project, and App.prj.id ties the row to the current project.
            App.db.ExecSQLP("update or insert into IGE_TABLE (ID, LITHOLOGY, SOILTYPE, GRAINSIZE, LINK_PROJECTS) values (@p1, @p2, @p3, @p4, @p5) matching (ID, LINK_PROJECTS) ",
                new object[] { Id, Litology, Soil_type, Size, App.prj.id }, true, true);
            foreach (IgeChar ic in IgeCharList)
            {
                // A OneChar stores X in XH and leaves XI and XII empty, which matches how the pid
                // constructor reads it back.
                if (Convert.ToInt32(ic.Col_num) < 16)
                {
                    App.db.ExecSQLP("update or insert into IGE_CHARS (LINK_IGE, CHAR_NUM, XH, XI, XII) values (@p1, @p2, @p3, @p4, @p5) matching (LINK_IGE, CHAR_NUM) ",
                        new object[] { Id, ic.Col_num, ((OneChar)ic).X.ToString(), "", "" }, true, true);
                }
                else
                {
                    ThreeChar tc = (ThreeChar)ic;
                    App.db.ExecSQLP("update or insert into IGE_CHARS (LINK_IGE, CHAR_NUM, XH, XI, XII) values (@p1, @p2, @p3, @p4, @p5) matching (LINK_IGE, CHAR_NUM) ",
                        new object[] { Id, ic.Col_num, tc.XH.ToString(), tc.XI.ToString(), tc.XII.ToString() }, true, true);
                }
            }
        }

        //вставка литоологической колонки в грид
        public int LitologyFrm
        {
            // LitologyFrm is the bound form of Litology: the setter stores the raw value and
            // refreshes both brushes from GOST_SOILTYPES.
            get { return Litology; }
            set
            {
                Litology = value;
                bgbrushFrm = GetBGBrush(value);
                colorFrm = GetColor(value);
                // The bgbrushFrm setter raises nothing, so the notification for it has to come
                // from here.
                OnPropertyChanged("bgbrushFrm");
                OnPropertyChanged("colorFrm");
            }
        }
        /// <summary>
        /// Returns null when the id has no row; the colour column's text is converted by
        /// Helper.getColor.
        /// </summary>
        public static SolidColorBrush GetColor(int GostId)
        {
            ResultData res = App.db.OpenSQLP("select color from GOST_SOILTYPES where id = @p1", new object[] { GostId });
            if (res.Data.Rows.Count > 0)
                return new SolidColorBrush(Helper.getColor(res.Data.Rows[0].ItemArray[0].ToString()));
            return null;
        }
        public static TileBrush GetBGBrush(int GostId)
        {
            ResultData res = App.db.OpenSQLP("select path from GOST_SOILTYPES where id = @p1", new object[] { GostId });
            if (res.Data.Rows.Count > 0)
            {
                TileBrush bgbrush = new ImageBrush(new BitmapImage(new Uri(res.Data.Rows[0].ItemArray[0].ToString())));
                // The viewport is half the width and half the height of the bounding box and
                // tiled, so the image repeats 2×2 across the element at any size.
                bgbrush.Viewport = new Rect(0, 0, 0.5, 0.5);
                bgbrush.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;
                bgbrush.TileMode = TileMode.Tile;
                return bgbrush;
            }
            return null;
        }

        public SolidColorBrush colorFrm
        {
            get { return color; }
            set
            {
                color = value;
                OnPropertyChanged();
            }
        }

        public TileBrush bgbrushFrm
        {
            get { return bgbrush; }
            set
            {
                bgbrush = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills prop with the calling member's name, so colorFrm's setter raises
        /// "colorFrm" without naming it.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }
}
