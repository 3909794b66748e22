/*
 * Runs a window that picks a geomodel of the open project, keeps its list of settings, and lets
 * the user tick sections, buildings and test places for the selected settings, drawn on a plan
 * canvas. Selecting a model loads its settings and item rows into observable collections.
 * Selecting settings turns their stored guid lists into check flags on the rows. Every tick writes
 * the flags back into those lists and redraws the plan. The outgoing model and settings are
 * written back before each switch. Commands open the section, visualization and scene forms for
 * the selected settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using dorvatra.common;
using dorvatra.models;
using DBUtil;
using System.Windows.Documents;

namespace dorvatra.forms
{
    public class GeoModel_ViewModel : INotifyPropertyChanged
    {
        public SimpleCommand SaveCommand { get; set; }
        public SimpleCommand AddSettingsCommand { get; set; }
        public SimpleCommand DelSettingsCommand { get; set; }
        public SimpleCommand EditSettingsCommand { get; set; }
        public SimpleCommand SectionCommand { get; set; }
        public SimpleCommand CIGMCommand { get; set; }
        public SimpleCommand CGMCommand { get; set; }

        /// <summary>
        /// Stability calculation handed to GeometrizationView_Form by OnBuildSection; set through
        /// OnGeomCalc and may stay null.
        /// </summary>
        public dorvatra.models.StabilitySlope GeomCalc;

        /// <summary>
        /// Selects pModel if it is in the project's model list, otherwise the first model, and
        /// draws on pcanv.
        /// </summary>
        public GeoModel_ViewModel(Canvas pcanv, GeoModel pModel = null) : this(pcanv, pModel, true)
        {
        }

        /// <summary>
        /// For windows that create the view model in XAML (slope stability): no model is selected
        /// and there is no plan canvas, so nothing is drawn; the check lists hold every section,
        /// building and test place of the open project.
        /// </summary>
        public GeoModel_ViewModel() : this(null, null, false)
        {
            // Initializers go through the Checked setters, whose SaveSettings does nothing while
            // no settings are selected.
            foreach (GeoSection s in App.prj.GeoSections)
            {
                Sections.Add(new SectionInfo(this) { Section = s, Checked = false });
            }
            foreach (Building b in App.prj.Buildings)
            {
                Objects.Add(new BuildingInfo(this) { Building = b, Checked = false });
                // Test places are gathered from every building of the project.
                foreach (TestPlace tp in b.TestPlaces)
                {
                    TestPlaces.Add(new TPInfo(this) { TP = tp, Checked = false });
                }
            }
        }

        /// <summary>
        /// The collections are created before any model is chosen, because the SelectedModel setter
        /// calls LoadModel, which clears and refills them. With pSelectModel false and no pModel,
        /// no model is selected.
        /// </summary>
        private GeoModel_ViewModel(Canvas pcanv, GeoModel pModel, bool pSelectModel)
        {
            _Canv = pcanv;
            Settings = new ObservableCollection<SettingsInfo>();
            SrcDataList = new ObservableCollection<IGeoModelSrcData>();
            Sections = new ObservableCollection<SectionInfo>();
            Objects = new ObservableCollection<BuildingInfo>();
            TestPlaces = new ObservableCollection<TPInfo>();

            foreach (var i in App.ParamtypeList.geomItems)
            {
                SrcDataList.Add(i);
            }
            // The source list holds every parameter type, followed by every characteristic type
            // except the one whose mnemo is CHR_FI.
            var q = App.ChartypeList.geomItems.Where(x => x.mnemo != "CHR_FI");
            foreach (var i in q)
            {
                SrcDataList.Add(i);
            }


            SaveCommand = new SimpleCommand
            {
                ExecuteDelegate = x => { OnSave(); }
            };
            // Adding needs a model, since new settings are created for it; the other settings
            // commands need selected settings.
            AddSettingsCommand = new SimpleCommand
            {
                ExecuteDelegate = x => { OnAddSettings(); },
                CanExecuteDelegate = x => { return IsModelSelected(); }
            };
            DelSettingsCommand = new SimpleCommand
            {
                ExecuteDelegate = x => { OnDelSettings(); },
                CanExecuteDelegate = x => { return IsSettingsSelected(); }
            };
            EditSettingsCommand = new SimpleCommand
            {
                ExecuteDelegate = x => { OnEditSettings(); },
                CanExecuteDelegate = x => { return IsSettingsSelected(); }
            };
            SectionCommand = new SimpleCommand
            {
                ExecuteDelegate = x => { OnBuildSection(); },
                CanExecuteDelegate = x => { return IsSettingsSelected(); }
            };
            CIGMCommand = new SimpleCommand
            {
                ExecuteDelegate = x => { OnBuildCIGM(); },
                CanExecuteDelegate = x => { return IsSettingsSelected(); }
            };
            CGMCommand = new SimpleCommand
            {
                ExecuteDelegate = x => { OnBuildCGM(); },
                CanExecuteDelegate = x => { return IsSettingsSelected(); }
            };

            if (pModel != null)
            {
                // Matched by reference. A model not in the project's list yields null, which the
                // setter ignores, so nothing is loaded.
                SelectedModel = GeoModels.FirstOrDefault(x => x == pModel);
            }
            else if (pSelectModel)
            {
                if (GeoModels.Count > 0)
                {
                    SelectedModel = GeoModels[0];
                }
                else
                {
                    SelectedModel = null;
                }
            }


        }

        /// <summary>
        /// Opens the scene form for the selected settings behind a splash screen; the command guard
        /// ensures settings are selected. After the dialog closes, the settings are reloaded into
        /// the rows and written back, and the project's sections and the model are saved, so edits
        /// made in the form persist.
        /// </summary>
        public void OnBuildCGM()
        {
            if (SrcData != null)
            {
                SplashScreen splash = new SplashScreen("Resources/SplashScreen.png");
                splash.Show(false);
                var vis = SelectedSettings.Settings.Visualization;
                Fea_Form f1 = new Fea_Form(SelectedSettings.Settings);
                string errMsg;
                // The data is filled after the form is created and before its view model builds
                // the scene.
                vis.VisData.FillData(out errMsg, false, true);
                Fea_ViewModel vm1 = (Fea_ViewModel)f1.DataContext;
                vm1.BuildScene();

                // The splash fades out over 500 ms before the modal dialog opens.
                splash.Close(TimeSpan.FromMilliseconds(500));
                f1.ShowDialog();
                f1 = null;

                UpdateSettings();
                SaveSettings();
                App.prj.SaveGeosections();
                _GeoModel.Save();
            }
            else
            {
                var msg = "Выберите 'Параметр или характеристику'";
                System.Windows.MessageBox.Show(msg);
            }

        }

        /// <summary>
        /// Same flow as OnBuildCGM, but with the visualization form, whose DataContext is also a
        /// Fea_ViewModel. Nothing is reloaded or saved after it closes.
        /// </summary>
        public void OnBuildCIGM()
        {
            if (SrcData != null)
            {
                SplashScreen splash = new SplashScreen("Resources/SplashScreen.png");
                splash.Show(false);

                var vis = SelectedSettings.Settings.Visualization;
                Visualization_Form f1 = new Visualization_Form(SelectedSettings.Settings);
                string errMsg;
                vis.VisData.FillData(out errMsg, false, true);
                Fea_ViewModel vm1 = (Fea_ViewModel)f1.DataContext;
                vm1.BuildScene();

                splash.Close(TimeSpan.FromMilliseconds(500));
                f1.ShowDialog();
                f1 = null;

            }
            else
            {
                var msg = "Выберите 'Параметр или характеристику'";
                System.Windows.MessageBox.Show(msg);
            }

        }

        public void OnGeomCalc(dorvatra.models.StabilitySlope _GeomCalc)
        {
            GeomCalc = _GeomCalc;
        }
        /// <summary>
        /// Does nothing when no settings are selected, even with a source chosen. The guid lists
        /// are written from the current ticks first, so the section form gets the current
        /// selection.
        /// </summary>
        public void OnBuildSection()
        {
            if (SrcData != null)
            {
                if (_SelectedSettings != null)
                {
                    SaveSettings();
                    var f1 = new GeometrizationView_Form(_SelectedSettings.Settings, GeomCalc);
                    f1.OnDrawIsolines(0, 0, false, false, true);
                    f1.ShowDialog();
                }
            }
            else
            {
                var msg = "Выберите 'Параметр или характеристику'";
                System.Windows.MessageBox.Show(msg);
            }
        }
        /// <summary>
        /// Returns the project's own collection, so models added or removed there show up here.
        /// </summary>
        public ObservableCollection<GeoModel> GeoModels
        {
            get { return App.prj.GeoModels; }
        }
        private GeoModel _GeoModel;
        public GeoModel SelectedModel
        {
            get
            {
                return _GeoModel;
            }
            // The outgoing model's settings are written back before switching. A null value leaves
            // the current model in place, although its settings have already been written.
            set
            {
                if (_GeoModel != null)
                {
                    SaveGeoModelSettings();
                }
                if (value != null)
                {
                    _GeoModel = value;
                    OnPropertyChanged("SelectedModel");
                    LoadModel();
                    OnPropertyChanged("SectionsVis");
                    OnPropertyChanged("ObjectsVis");
                    OnPropertyChanged("TPVis");
                }
            }
        }

        public ObservableCollection<SettingsInfo> Settings { get; private set; }
        public ObservableCollection<IGeoModelSrcData> SrcDataList { get; private set; }

        public ObservableCollection<SectionInfo> Sections { get; private set; }
        public ObservableCollection<BuildingInfo> Objects { get; private set; }
        public ObservableCollection<TPInfo> TestPlaces { get; private set; }

        public Visibility SectionsVis
        {
            get { return (Sections.Count>0) ? Visibility.Visible : Visibility.Collapsed; }
        }
        public Visibility ObjectsVis
        {
            get { return (Objects.Count > 0) ? Visibility.Visible : Visibility.Collapsed; }
        }
        public Visibility TPVis
        {
            get { return (TestPlaces.Count > 0) ? Visibility.Visible : Visibility.Collapsed; }
        }

        private IGeoModelSrcData _SrcData;
        /// <summary>
        /// Choosing a source stores it in the selected settings, refreshes their display name and
        /// resets their visualization data. The setter raises no change event itself;
        /// UpdateSettings raises one after assigning.
        /// </summary>
        public IGeoModelSrcData SrcData
        {
            get { return _SrcData; }
            set
            {
                _SrcData = value;
                if (_SelectedSettings != null)
                {
                    _SelectedSettings.Settings.SrcValType = _SrcData;
                    _SelectedSettings.UpdateName();
                    _SelectedSettings.Settings.Visualization.VisData.ResetData();
                }
            }
        }

        public Visibility FieldSettingsVis
        {
            get
            {
                // Hidden rather than Collapsed, so the settings fields keep their layout space.
                return (_SelectedSettings == null) ? Visibility.Hidden : Visibility.Visible;
            }
        }

        private SettingsInfo _SelectedSettings;
        public SettingsInfo SelectedSettings
        {
            get
            {
                return _SelectedSettings;
            }
            // Order matters. First the outgoing settings receive the current ticks. Then the new
            // settings' stored guids set the ticks, and the ticks are written back. The write-back
            // fills empty building and test-place lists: with no stored building guids and three
            // buildings, all three are ticked and all three guids are stored.
            set
            {
                if (_SelectedSettings != null)
                {
                    SaveSettings();
                }

                _SelectedSettings = value;

                if (_SelectedSettings != null)
                {
                    UpdateSettings();
                    SaveSettings();
                }
                OnPropertyChanged("SelectedSettings");
                OnPropertyChanged("FieldSettingsVis");
            }
        }

        /// <summary>
        /// Called by every row's Checked setter. Each guid list is cleared and rebuilt from the
        /// ticked rows in row order, so it matches the check boxes. The visualization data is then
        /// reset, because the selection changed, and the plan is redrawn.
        /// </summary>
        public void SaveSettings()
        {
            if (_SelectedSettings != null)
            {
                _SelectedSettings.Settings.SectionGuids.Clear();
                var q1 = Sections.Where(x => x.Checked == true);
                foreach (var i in q1)
                {
                    _SelectedSettings.Settings.SectionGuids.Add(i.Section.guid);
                }
                _SelectedSettings.Settings.ObjectGuids.Clear();
                var q2 = Objects.Where(x => x.Checked == true);
                foreach (var i in q2)
                {
                    _SelectedSettings.Settings.ObjectGuids.Add(i.Building.guid);
                }
                _SelectedSettings.Settings.TPGuids.Clear();
                var q3 = TestPlaces.Where(x => x.Checked == true);
                foreach (var i in q3)
                {
                    _SelectedSettings.Settings.TPGuids.Add(i.TP.guid);
                }
                _SelectedSettings.Settings.Visualization.VisData.ResetData();
                DrawPlan();
            }
        }

        /// <summary>
        /// Needs _GeoModel to be set; callers check this. Replaces the model's settings list with
        /// the settings of the rows, in row order, so rows added or deleted here carry over.
        /// </summary>
        private void SaveGeoModelSettings()
        {
            if (_SelectedSettings != null)
            {
                SaveSettings();
            }

            _GeoModel.Settings.Clear();
            foreach (var s in Settings)
            {
                _GeoModel.Settings.Add(s.Settings);
            }

        }

        private void UpdateSettings()
        {
            if (_SelectedSettings != null)
            {
                if (_SelectedSettings.Settings != null)
                {
                    if (_SelectedSettings.Settings.SrcValType != null)
                    {
                        // Matched by name, not by reference. When no source has that name, SrcData
                        // becomes null and its setter stores null in SrcValType.
                        SrcData = SrcDataList.Where(x => x.nm == _SelectedSettings.Settings.SrcValType.nm).FirstOrDefault();
                    }
                    else
                    {
                        SrcData = null;
                    }
                    OnPropertyChanged("SrcData");
                }

                // Uses SetChecked rather than Checked, because the setter would call SaveSettings
                // per row and rebuild the guid lists from rows not yet updated, dropping stored
                // guids.
                foreach (var sec in Sections)
                {
                    if (_SelectedSettings.Settings.SectionGuids.IndexOf(sec.Section.guid) > -1)
                    {
                        sec.SetChecked(true);
                    }
                    else
                    {
                        sec.SetChecked(false);
                    }
                }
                foreach (var obj in Objects)
                {
                    // An empty building list ticks every building, and test places follow the same
                    // rule. Sections have no such rule, so an empty section list ticks none.
                    if ((_SelectedSettings.Settings.ObjectGuids.IndexOf(obj.Building.guid) > -1) || (_SelectedSettings.Settings.ObjectGuids.Count == 0))
                    {
                        obj.SetChecked(true);
                    }
                    else
                    {
                        obj.SetChecked(false);
                    }
                }
                foreach (var tp in TestPlaces)
                {
                    if ((_SelectedSettings.Settings.TPGuids.IndexOf(tp.TP.guid) > -1) || (_SelectedSettings.Settings.TPGuids.Count == 0))
                    {
                        tp.SetChecked(true);
                    }
                    else
                    {
                        tp.SetChecked(false);
                    }
                }
                DrawPlan();
            }

        }

        /// <summary>
        /// Rebuilds the settings rows and item rows from the selected model, then selects the first
        /// settings, if any. Rows are created with Checked false through the setter, so
        /// SaveSettings runs once for each.
        /// </summary>
        public void LoadModel()
        {
            Settings.Clear();
            foreach (GeoModelSettings s in _GeoModel.Settings)
            {
                Settings.Add(new SettingsInfo { Settings = s });
            }

            Sections.Clear();
            var list = _GeoModel.GetSections();
            foreach (var item in list)
            {
                Sections.Add(new SectionInfo(this) { Section = item, Checked = false });
            }
            Objects.Clear();
            var listObj = _GeoModel.GetObjects();
            foreach (var item in listObj)
            {
                Objects.Add(new BuildingInfo(this) { Building = item, Checked = false });
            }
            TestPlaces.Clear();
            var listTP = _GeoModel.GetTestPlaces();
            foreach (var item in listTP)
            {
                TestPlaces.Add(new TPInfo(this) { TP = item, Checked = false });
            }

            if (Settings.Count > 0)
            {
                SelectedSettings = Settings[0]; 
            }
            else
            {
                // Clearing the field first makes the setter skip its save; assigning null through
                // the setter then raises the change events.
                _SelectedSettings = null;
                SelectedSettings = null;
            }
            _GeoModel.InitBounds();
        }

        /// <summary>
        /// Writes the current ticks first, then edits the selected settings in a modal form owned
        /// by the main window.
        /// </summary>
        private void OnEditSettings()
        {
            if (SrcData != null)
            {
                SaveSettings();
                GeoModelEdit_Form geoModelEdit_Form = new GeoModelEdit_Form();
                GeoModelEdit_ViewModel geoModelEdit_ViewModel = new GeoModelEdit_ViewModel(_SelectedSettings.Settings);
                geoModelEdit_Form.DataContext = geoModelEdit_ViewModel;
                geoModelEdit_Form.Owner = App.mainWnd;
                geoModelEdit_Form.ShowDialog();
            }
            else
            {
                var msg = "Выберите 'Параметр или характеристику'";
                System.Windows.MessageBox.Show(msg);
            }
        }
        /// <summary>
        /// Asks for confirmation using dictionary texts. On Yes, removes the selected settings from
        /// the model and from the rows, then selects the first remaining settings, or none.
        /// </summary>
        private void OnDelSettings()
        {
            var messageBoxResult = System.Windows.MessageBox.Show(App.Dict.GetValue("MSG_DEL_CONF").ToString(), App.Dict.GetValue("MSG_DEL").ToString(), System.Windows.MessageBoxButton.YesNo);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                if (SelectedModel != null)
                {
                    SelectedModel.Settings.Remove(_SelectedSettings.Settings);
                    Settings.Remove(_SelectedSettings);
                    if (Settings.Count > 0)
                    {
                        SelectedSettings = Settings[0];
                    }
                    else
                    {
                        SelectedSettings = null;
                    }
                }
            }
        }
        private bool IsSettingsSelected()
        {
            return _SelectedSettings != null;
        }
        private bool IsModelSelected()
        {
            return SelectedModel != null;
        }
        /// <summary>
        /// The new settings are bound to the selected model. They become selected only when none
        /// are, so an existing selection is kept.
        /// </summary>
        public void OnAddSettings()
        {
            SettingsInfo newItem = new SettingsInfo
            {
                Settings = new GeoModelSettings(SelectedModel)
            };
            Settings.Add(newItem);
            if (_SelectedSettings == null)
            {
                SelectedSettings = newItem;
            }
        }

        /// <summary>
        /// Writes the rows back into the model before saving it; does nothing when no model is
        /// selected.
        /// </summary>
        public void OnSave()
        {
            if (_GeoModel != null)
            {
                SaveGeoModelSettings();
                _GeoModel.Save();
            }
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        #endregion INotifyPropertyChanged

        private Canvas _Canv;
        /// <summary>
        /// Model units per canvas pixel; set by DrawPlan and zero until it runs.
        /// </summary>
        private double _CanvScale = 0;

        /// <summary>
        /// Converts model coordinates to canvas pixels. The model's plan point is divided by the
        /// scale, and its Y is flipped against the model length because canvas Y grows downward.
        /// With Length 100, scale 0.5 and plan point (10, 20), the result is (20, 160). Needs a
        /// selected model and a scale already set by DrawPlan.
        /// </summary>
        public Point ConvXY2Plan(Point p)
        {
            Point res = SelectedModel.ConvXY2Plan(p);
            return new Point(res.X / _CanvScale, (SelectedModel.Length - res.Y) / _CanvScale);
        }

        /// <summary>
        /// Redraws the ticked buildings, test places and sections onto CanvObj, or by default the
        /// window's canvas. planWidth and planHeight override the canvas size. A plan height also
        /// sets the font to 20 and puts a white rectangle of the plan size behind the drawing.
        /// </summary>
        public void DrawPlan(Canvas CanvObj = null, double planWidth = 0, double planHeight = 0)
        {
            if (SelectedModel == null)
            {
                return;
            }
            if (CanvObj == null)
            {
                CanvObj = _Canv;
            }
            //пересчет масштаба для рисования модели
            CanvObj.Children.Clear();
            double width = CanvObj.ActualWidth;

            double fontSize = 12;
            if (planWidth > 0)
            {
                width = planWidth;
            }
            double height = CanvObj.ActualHeight;
            if (planHeight > 0)
            {
                height = planHeight;
                fontSize = 20;

                Rectangle rect = new Rectangle();
                rect.Stroke = new SolidColorBrush(Colors.White);
                rect.Fill = new SolidColorBrush(Colors.White);
                rect.Width = planWidth;
                rect.Height = planHeight;
                rect.SetValue(Canvas.TopProperty, 0d);
                rect.SetValue(Canvas.LeftProperty, 0d);
                rect.SetValue(Canvas.ZIndexProperty, 0);
                CanvObj.Children.Add(rect);

            }
            // A canvas not yet laid out reports zero size, so a fixed 618 by 496 area is used
            // instead.
            if ((width == 0) || (height == 0))
            {
                width = 618;
                height = 496;
            }

            // The larger of the two ratios is kept so the model fits both ways. Width 1236 and
            // Length 496 on a 618 by 496 area give ratios 2 and 1, so the scale is 2 and the model
            // is drawn 618 by 248.
            _CanvScale = SelectedModel.Width / width;
            if ((SelectedModel.Length / height) > _CanvScale)
            {
                _CanvScale = SelectedModel.Length / height;
            }


            //рисование объектов
            var q1 = Objects.Where(x => x.Checked == true);
            foreach (var item in q1)
            {
                // Each plan line of a ticked building becomes a black line one pixel thick.
                foreach (BuildingPlan l in item.Building.Lines)
                {
                    Line ln = new Line();
                    Point p1 = ConvXY2Plan(new Point { X = l.x1, Y = l.y1 });
                    Point p2 = ConvXY2Plan(new Point { X = l.x2, Y = l.y2 });
                    ln.X1 = p1.X;
                    ln.Y1 = p1.Y;
                    ln.X2 = p2.X;
                    ln.Y2 = p2.Y;

                    ln.Stroke = System.Windows.Media.Brushes.Black;
                    ln.StrokeThickness = 1;
                    CanvObj.Children.Add(ln);
                }
            }
            //рисование ТП
            var q2 = TestPlaces.Where(x => x.Checked == true);
            foreach (var item in q2)
            {
                Point p1 = ConvXY2Plan(new Point { X = item.TP.x, Y = item.TP.y });
                // The marker is centred on the point, and its label is placed below and to the
                // right of it.
                item.TP.marker2.SetValue(Canvas.TopProperty, p1.Y - (item.TP.marker2.Height / 2));
                item.TP.marker2.SetValue(Canvas.LeftProperty, p1.X - (item.TP.marker2.Width / 2));

                item.TP.tb2.SetValue(Canvas.TopProperty, p1.Y + (item.TP.marker2.Height / 2));
                item.TP.tb2.SetValue(Canvas.LeftProperty, p1.X + (item.TP.marker2.Width / 2));

                item.TP.tb2.FontSize = fontSize;

                // The marker and label are elements kept on each test place and reused on every
                // draw. A WPF element can belong to one panel only, so each is detached from the
                // canvas holding it before being added here.
                Canvas c = null;
                c = item.TP.marker2.Parent as Canvas;
                if (c != null)
                {
                    c.Children.Remove(item.TP.marker2);
                }
                c = item.TP.tb2.Parent as Canvas;
                if (c != null)
                {
                    c.Children.Remove(item.TP.tb2);
                }
                CanvObj.Children.Add(item.TP.marker2);
                CanvObj.Children.Add(item.TP.tb2);

            }

            // рисование линий геологического разреза
            var q3 = Sections.Where(x => x.Checked == true);
            foreach (var s in q3)
            {
                // Consecutive points are joined by lines two pixels thick. The section name goes
                // left of the first point and right of the last. A one-point section gets both
                // labels and no line; an empty section gets nothing.
                GeoSectionTPInfo prev = null;
                foreach (var sinf in s.Section.section)
                {
                    if (prev != null)
                    {
                        Line ln = new Line();
                        Point p1 = ConvXY2Plan(prev.planPoint);
                        Point p2 = ConvXY2Plan(sinf.planPoint);
                        ln.X1 = p1.X;
                        ln.Y1 = p1.Y;
                        ln.X2 = p2.X;
                        ln.Y2 = p2.Y;
                        ln.Stroke = System.Windows.Media.Brushes.Black;
                        ln.StrokeThickness = 2;
                        CanvObj.Children.Add(ln);
                    }
                    else
                    {
                        TextBlock tb1 = new TextBlock();
                        tb1.Text = s.Name;
                        Point p1 = ConvXY2Plan(sinf.planPoint);
                        tb1.SetValue(Canvas.TopProperty, p1.Y - (fontSize * 0.5));
                        tb1.SetValue(Canvas.LeftProperty, p1.X - (fontSize * 1.5));
                        // ZIndex 12 keeps the names above the lines and the background, which stay
                        // at the default of 0.
                        tb1.SetValue(Canvas.ZIndexProperty, 12);
                        tb1.FontSize = fontSize;
                        tb1.FontWeight = FontWeights.Bold;
                        CanvObj.Children.Add(tb1);
                    }
                    prev = sinf;
                }
                if (prev != null)
                {
                    TextBlock tb1 = new TextBlock();
                    tb1.Text = s.Name;
                    Point p1 = ConvXY2Plan(prev.planPoint);
                    tb1.SetValue(Canvas.TopProperty, p1.Y - (fontSize * 0.5));
                    tb1.SetValue(Canvas.LeftProperty, p1.X + (fontSize * 1.5));
                    tb1.SetValue(Canvas.ZIndexProperty, 12);
                    tb1.FontSize = fontSize;
                    tb1.FontWeight = FontWeights.Bold;
                    CanvObj.Children.Add(tb1);
                }
            }

        }

    }
}
