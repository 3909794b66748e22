/*
 * Lets the user edit a section line over a building plan and write it back to a ModelSection. The
 * constructor copies the section's building ids and points into a working GeoSection. Left and
 * right clicks add or remove points, snapping them to the nearest test place of a building in the
 * section, and each edit redraws the plan. Changes reach the ModelSection only when the save
 * button copies the points back. Closing the window any other way leaves the ModelSection as it
 * was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Drawing.Printing;
using Microsoft.Win32;

using dorvatra.models;
using System.Windows.Threading;
using ClosedXML.Excel;

namespace dorvatra.forms
{
    using DataTable = System.Data.DataTable;
    /// <summary>
    /// Interaction logic for Section_Form.xaml
    /// </summary>
    public partial class Section_Form : Window
    {
        /// <summary>
        /// Working copy that all edits change, kept separate from _Section until save.
        /// </summary>
        private models.GeoSection _GeoSection;
        private models.ModelSection _Section;
        private bool MustNotUseTP;
        public Section_Form(models.ModelSection pSection, bool pMustNotUseTP = false)
        {
            // Points taken from the existing section get test place id 0 and an empty name, the
            // same as free points added by clicks.
            _GeoSection = new models.GeoSection(0, "", App.prj, "", dorvatra.models.GeoSectionPurpose.gsCommon);
            _Section = pSection;
            MustNotUseTP = pMustNotUseTP;
            foreach (models.Building bl in _Section.VisData.ObjectList)
            {
                _GeoSection.bldIds.Add(bl.id);
            }
            foreach (System.Windows.Point p in _Section.SectionPoints)
            {
                _GeoSection.AddPoint(new GeoSectionTPInfo(p,0,""));
            }
            // The building ids and points are filled in before InitializeComponent.
            InitializeComponent();
        }

        // Перерисовка структуры дома (плана)
        public void UpdateSectionPlan()
        {
            if (_GeoSection != null)
            {
                // Always draws into a fixed 960 by 539 area of the canvas.
                _GeoSection.DrawPlan(CanvObj, 960, 539);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            CanvObj.Children.Clear();
        }

        /// <summary>
        /// Buildings are checked in App.prj order, and only those whose id is in bldIds. The first
        /// one that yields a point adds it and ends the handler.
        /// </summary>
        private void CanvObj_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_GeoSection != null)
            {
                Point mPoint;
                foreach (models.Building bld in App.prj.Buildings)
                {
                    if (_GeoSection.bldIds.IndexOf(bld.id) >= 0)
                    {
                        mPoint = this._GeoSection.ConvXYFromPlan(e.GetPosition(CanvObj));
                        // If a test place is found, the point takes its exact coordinates, id and
                        // name instead of the clicked position.
                        TestPlace tp = bld.GetClosestTP(mPoint);
                        if (tp != null)
                        {
                            _GeoSection.AddPoint(new GeoSectionTPInfo(new Point(tp.x, tp.y),tp.id,tp.nm));
                            UpdateSectionPlan();
                            return;
                        }
                        // With no test place found, the raw click point is added only when
                        // MustNotUseTP is set. Otherwise the loop tries the next building.
                        if (MustNotUseTP)
                        {
                            _GeoSection.AddPoint(new GeoSectionTPInfo(mPoint, 0, ""));
                            UpdateSectionPlan();
                            return;
                        }
                    }
                }
            }
        }

        // Корректирование списка координат сечения
        private void CanvObj_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_GeoSection != null)
            {
                foreach (models.Building bld in App.prj.Buildings)
                {
                    if (_GeoSection.bldIds.IndexOf(bld.id) >= 0)
                    {
                        Point mPoint = this._GeoSection.ConvXYFromPlan(e.GetPosition(CanvObj));
                        TestPlace tp = bld.GetClosestTP(mPoint);   // ищем ближайшую точку
                        if (tp != null)
                        {
                            // Removes the point at the closest test place's coordinates. The loop
                            // stops at the first listed building that returns a test place.
                            _GeoSection.ExcludePoint(new Point(tp.x,tp.y));
                            UpdateSectionPlan();
                            return;
                        }
                    }
                }
            }
        }
        #region Строка команд
        private void RibbonButton_Click_6(object sender, RoutedEventArgs e)
        {
            if (_GeoSection != null)
            {
                _GeoSection.section.Clear();
                UpdateSectionPlan();
            }
        }
        private void RibbonButton_Click_7(object sender, RoutedEventArgs e)
        {
            if (_GeoSection != null)
            {
                // Undo removes only the last point while more than two remain. With two or fewer,
                // e.g. two, the list is emptied.
                if (_GeoSection.section.Count > 2)
                {
                    GeoSectionTPInfo tp = _GeoSection.section.Last();
                    _GeoSection.section.Remove(tp);
                }
                else
                {
                    _GeoSection.section.Clear();
                }
                UpdateSectionPlan();
            }
        }

        #endregion

        // Сохранение сечения
        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            // Replaces the section's points with the working points' plan coordinates, keeping
            // their order.
            _Section.ClearPoints();
            foreach (GeoSectionTPInfo point in this._GeoSection.section)
            {
                _Section.AddPoint(point.planPoint);
            }
            this.Close();
        }



    }
}
