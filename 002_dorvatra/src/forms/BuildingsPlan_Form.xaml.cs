/*
 * Edits one outline segment of a building plan in a dialog. LoadData fills the boxes from the
 * segment passed in, or clears them when none is passed. On OK, SaveData writes the edited start
 * point, length and angle back, then stores the segment. It then moves the next segment's start
 * point onto this segment's new end point so the outline stays joined.
 */
using System;
using System.IO;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using DBUtil;
using ClosedXML.Excel;
using System.Windows.Interop;


using dorvatra.models;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для BuildingsPlan_Form.xaml
    /// </summary>
    public partial class BuildingsPlan_Form : Window
    {
        BuildingPlan line;
        Building bld;
        double x2;
        double y2;
        /// <summary>
        /// Angle given at opening, kept so SaveData can tell whether the user edited the angle box.
        /// </summary>
        double old_ang;

        public BuildingsPlan_Form(BuildingPlan pline, Building pbld, string angle)
        {
            InitializeComponent();
            this.bld = pbld;
            this.tb_lineang.Text = angle;
            this.old_ang = Helper.getDbl(angle);
            this.line = pline;
            LoadData();
        }

        //--------------- Кнопка Выполнить

        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            SaveData();
            DialogResult = true;
            this.Close();
        }

        //--------------- Кнопка Отменить

        private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        private void SaveData()
        {
            // A new line (opened without one) is created below.
            if (line == null)
                line = new BuildingPlan();
            line.linenum = Helper.getInt(tb_linenum.Text);
            line.link_buildings = bld.id;
            line.x1 = Helper.getDbl(tb_x1.Text);
            line.y1 = Helper.getDbl(tb_y1.Text);
            // The end point as loaded is put back before the length and angle from the boxes are
            // applied to the segment.
            line.x2 = this.x2;
            line.y2 = this.y2;
            line.GetX2Y2byLen(Helper.getDbl(tb_linelen.Text));
            double ang = Helper.getDbl(tb_lineang.Text);
            // The angle step runs only on a change above 0.1: with an opening angle of 45, typing
            // 45.05 differs by 0.05 and is ignored, while 46 triggers it.
            if (Math.Abs(ang - this.old_ang) > 0.1)
            {
                line.GetX2Y2byLenAng(Helper.getDbl(tb_linelen.Text), ang);
            }
            // An id of 0 marks a segment not yet in the database, so it is created; otherwise the
            // existing row is updated.
            if (line.id!=0)
                line.Save();
            else
                line.Create();
            //если это не последняя линия, то поправим первую точку 
            //следующей линии по второй точке этой
            BuildingPlan nextline = bld.GetNextLine(x2, y2);
            if (nextline!=null)
            {
                nextline.x1 = line.x2;
                nextline.y1 = line.y2;
                nextline.Save();
            }

        }
        //------------------------- заполнение формы значениями
        private void LoadData()
        {
            if (line != null)
            {
                tb_linenum.Text = line.linenum.ToString();
                tb_x1.Text = Helper.DblToSt(line.x1, 2);
                tb_y1.Text = Helper.DblToSt(line.y1, 2);
                x2 = line.x2;
                y2 = line.y2;
                // The length is not stored, so it is shown as the rounded distance between the two
                // points: (0,0) to (3,4) gives 5.
                tb_linelen.Text = Math.Round(dorvatra.common.GeoUtils.PointToPointDist(line.x1, line.y1, line.x2, line.y2),2).ToString();
            }
            else
            {
                tb_linenum.Text = "";
                tb_x1.Text = "";
                tb_y1.Text = "";
                tb_linelen.Text = "";
            }
        }

        //---------------- Кнопка справка
        private void BTN_HELP_Click(object sender, RoutedEventArgs e)
        {
            App.OpenHelp("#_Toc506739918");
        }
    }
}
