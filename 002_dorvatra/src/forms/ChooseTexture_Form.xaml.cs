/*
 * Texture picker that reads every row of GOST_SOILTYPES and shows each one as a clickable tile.
 * Tiles are sorted into the cohesive, frozen or noncohesive panel by the row's
 * LINK_SOILTYPECLASSES value. Each tile's Border holds the texture path in Tag and "n" plus the
 * row id in Name. A click copies these into gst_id and path and closes the window, so the caller
 * reads them after ShowDialog returns. If the window is closed without a click, gst_id keeps the
 * constructor's id as text and path stays null.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для ChooseTexture_Form.xaml
    /// </summary>
    public partial class ChooseTexture_Form : Window
    {
        public String gst_id { get; set; }// Возвращаем id и path выбранной текстуры
        public String path { get; set; }
        public ChooseTexture_Form(int id)//Id textures - в gst_id возвращаем итоговый.
        {
            InitializeComponent();
            gst_id = id.ToString();
            LoadTextures();
        }
        private double hConst;
        private void LoadTextures() {
            Grid gr = new Grid();
            Label lb = new Label();
            CohesiveL.Content = App.Dict.GetValue("STC_COHESIVE", "", false).ToString();
            NoncohesiveL.Content = App.Dict.GetValue("STC_NONCOHESIVE", "", false).ToString();
            FrozenL.Content = App.Dict.GetValue("STC_FROZEN", "", false).ToString();
            DBUtil.ResultData rd = App.db.OpenSQLP("select * from GOST_SOILTYPES",null,false,true);
            Border bord;
            ImageBrush ib;
            foreach (DataRow r in rd.Data.Rows) {//Пробегаем все текстуры из базы
                gr = new Grid();
                bord = new Border();//Рамка текстуры
                bord.Height = 100;
                bord.Width = 150;
                bord.Margin = new Thickness(5,5,5,5);
                bord.Tag = r["path"].ToString();
                // A WPF element name cannot begin with a digit, so the "n" prefix is needed, and
                // that prefix is passed on into gst_id.
                bord.Name = "n" + r["id"].ToString();//Сохраняем id в name.
                bord.BorderBrush = Brushes.Black;
                bord.BorderThickness = new Thickness(1);
                bord.MouseDown += new MouseButtonEventHandler(bord_MouseDown);
                lb = new Label();//Надпись - название текстуры
                lb.Content = App.Dict.GetValue(r["mnemo"].ToString(), "", false);
                lb.Foreground = Brushes.Black;
                bord.Child = lb;
                // System.Uri throws on a relative path, so each stored path must be an absolute
                // URI string.
                ib = new ImageBrush(new BitmapImage(new System.Uri(r["path"].ToString())));
                // A 0.5 by 0.5 relative viewport repeats the image two times across and two times
                // down, so the 150 by 100 border holds four 75 by 50 copies.
                ib.Viewport = new Rect(0,0 , 0.5, 0.5);//Устанавливаем отдельные параметры масштабирования
                ib.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;
                ib.TileMode = TileMode.Tile;
                bord.Background = ib;
                gr.Children.Add(bord);//Наполняем контейнер текстуры
                // A value of 1 goes to Cohesive and 3 to Frozen; every other value, 2 included,
                // goes to Noncohesive. A non-numeric value makes Convert.ToInt32 throw.
                if (Convert.ToInt32(r["LINK_SOILTYPECLASSES"].ToString()) == 1)
                {
                    Cohesive.Children.Add(gr);
                }
                else if (Convert.ToInt32(r["LINK_SOILTYPECLASSES"].ToString()) == 3)
                {
                    Frozen.Children.Add(gr);
                }
                else {
                    Noncohesive.Children.Add(gr);
                }

            }
        }

        private void bord_MouseDown(object sender, MouseButtonEventArgs e)
        {//При клике на текстуру - возвращаем id и path в публичные переменные
            Border bord = (Border)sender;
            // For row id 7 this gives "n7", not the plain digits the constructor stored.
            gst_id = bord.Name;
            path = bord.Tag.ToString();
            Close();
        }
    }
}
