/*
 * WPF view model for the geometrization model editing window, built over one GeoModelSettings
 * object. Almost every property reads and writes that object directly, so edits in the form change
 * the settings at once and nothing is copied back later. The constructor fills the section-type
 * and 3D-model-type lists with localized names and snaps unknown stored types to defaults. It also
 * wraps each palette entry in a GeometrizationColorInfo. Two commands drive the rest:
 * UpdateColorsCommand recomputes the data and rebuilds the palette, and ConfirmCommand saves the
 * model and closes the active edit form. If the constructor gets null it sets nothing up, so the
 * lists, commands and _Settings stay null.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using dorvatra.models;
using dorvatra.common;

namespace dorvatra.forms
{
    //==============================================================================  
    public class GeoModelEdit_ViewModel : INotifyPropertyChanged
    {
        //свойства, которые "работают" со свойствами настроек
        public int linesAccuracy { get; set; }
        /// <summary>
        /// Sub-view model for approximation settings, built in the constructor over the same
        /// settings object as this one.
        /// </summary>
        public ApproxySettings_ViewModel ApproxySettingsVM { get; set; }
        /// <summary>
        /// Settings object behind every pass-through property, assigned only in the constructor.
        /// </summary>
        GeoModelSettings _Settings;

        //==============================================================================  
        //типы сечений
        public ObservableCollection<SectionTypeInfo> SectionTypes { get; private set; }
        //типы 3д-моделей
        public ObservableCollection<Model3DTypeInfo> ModelTypes { get; private set; }
        //==============================================================================  
        public SectionTypeInfo sectionType
        {
            // Looks up the list entry whose enum matches the stored type and yields null if none
            // matches; a null selection from the UI is ignored, so the stored type stays as it
            // was.
            get { return SectionTypes.FirstOrDefault(x => x.sectType == _Settings.SectionType); }
            set { if (value != null) _Settings.SectionType = value.sectType; }
        }
        //типы 3д-моделей
        public Model3DTypeInfo modelType
        {
            // Same lookup as sectionType, keyed on the stored 3D model type.
            get { return ModelTypes.FirstOrDefault(x => x.modelType == _Settings.ModelType); }
            set { if (value != null) _Settings.ModelType = value.modelType; }
        }
        //имя переменной
        public string CharName
        {
            // Gives an empty string when there are no settings or no source value type, so the
            // bound label is never null.
            get { if ((_Settings != null) && (_Settings.SrcValType != null))
                      return _Settings.SrcValType.Name;
                  return "";
            }
        }
        //Цветов
        public Int32 ColorsNum
        {
            // RefreshColors overwrites this with the palette size, so a value typed here holds
            // only until the next refresh.
            get { return _Settings.ColorsNum; }
            set { _Settings.ColorsNum = value; }
        }
        //Дискретность по площади
        public Int32 Resolution
        {
            get { return _Settings.Resolution; }
            set { _Settings.Resolution = value; }
        }
        //Отметки глубин для горизонтальных сечений
        public string HorizSectDepths
        {
            // Kept as the raw string; it is not parsed or checked here.
            get { return _Settings.HorSectDepths; }
            set { _Settings.HorSectDepths = value; }
        }
        //Название показателя на экранной 2D модели
        public Boolean NeedTitles
        {
            // This flag and the four below go to the nested Settings2D object, not to the settings
            // root.
            get { return _Settings.Settings2D.NeedTitles; }
            set { _Settings.Settings2D.NeedTitles = value; }
        }
        //Уровни грунтовых вод на экранной 2D модели
        public Boolean NeedGroundWaters
        {
            get { return _Settings.Settings2D.NeedGroundWaters; }
            set { _Settings.Settings2D.NeedGroundWaters = value; }
        }
        //Изолинии на экранной 2D модели
        public Boolean NeedIsolines
        {
            get { return _Settings.Settings2D.NeedIsolines; }
            set { _Settings.Settings2D.NeedIsolines = value; }
        }
        //Растеровая заливка на экранной 2D модели
        public Boolean RasterFill
        {
            get { return _Settings.Settings2D.RasterFill; }
            set { _Settings.Settings2D.RasterFill = value; }
        }
        //Подписи изолиний на экранной 2D модели
        public Boolean NeedIsolineNums
        {
            get { return _Settings.Settings2D.NeedIsolineNums; }
            set { _Settings.Settings2D.NeedIsolineNums = value; }
        }
        //Единица измерения
        public Unit Unit
        {
            // Matches on the unit mnemonic from UnitsList. Unlike sectionType, a null selection is
            // stored as an empty mnemonic, which clears the unit.
            get { return UnitsList.FirstOrDefault(x => x.mnemo == _Settings.UnitMnemo); }
            set { if (value != null) _Settings.UnitMnemo = value.mnemo;
                  else _Settings.UnitMnemo = "";
            }
        }
        //получение списка возможных единиц измерения для разреза
        //по расчитанной характеристике
        public ObservableCollection<Unit> UnitsList
        {
            // Fetched from App.units on every read, filtered by the units mnemonic of the current
            // source value type; null when there is no source value type.
            get
            {
                if (_Settings.SrcValType != null)
                    return App.units.GetUnitsList(_Settings.SrcValType.unitsMnemo);
                else
                    return null;
            }
        }
        //Цвета геометризации
        public ObservableCollection<GeometrizationColorInfo> Colors { get; set; }
        //Глубина в разрезе
        public double UserDepth
        {
            // Depth of the section, stored directly in the settings.
            get { return _Settings.UserDepth; }
            set { _Settings.UserDepth = value; }
        }
        //Допуск вокруг при извлечении горизонтального разреза
        public double HorSectDepth
        {
            // Tolerance around the depth used when extracting a horizontal section.
            get { return _Settings.HorSectDepth; }
            set { _Settings.HorSectDepth = value; }
        }
        //Размеры блоков, Шаг по оси X
        public double StepX
        {
            // The step properties map to ElementSizeX/Y/Z, the element sizes of the model blocks.
            get { return _Settings.ElementSizeX; }
            set { _Settings.ElementSizeX = value; }
        }
        //Шаг по оси Y
        public double StepY
        {
            get { return _Settings.ElementSizeY; }
            set { _Settings.ElementSizeY = value; }
        }
        //Шаг по оси Z
        public double StepZ
        {
            get { return _Settings.ElementSizeZ; }
            set { _Settings.ElementSizeZ = value; }
        }
        //Отступы блоков
        public double MarginX
        {
            // MarginX, MarginY and MarginZ map to LeftMarginX, FrontMarginY and BottomMarginZ.
            get { return _Settings.LeftMarginX; }
            set { _Settings.LeftMarginX = value; }
        }
        //Отступы блоков
        public double MarginY
        {
            get { return _Settings.FrontMarginY; }
            set { _Settings.FrontMarginY = value; }
        }
        //Отступы блоков
        public double MarginZ
        {
            get { return _Settings.BottomMarginZ; }
            set { _Settings.BottomMarginZ = value; }
        }

        //обновлялка статей и цветов
        public void RefreshColors()
        {
            //обновить цвета
            Colors.Clear();
            // Wrappers share the GeometrizationColor objects of the settings, so edits to MinVal,
            // MaxVal or colour through the wrappers land in the settings.
            foreach (var col in _Settings.Colors)
                Colors.Add(new GeometrizationColorInfo(col, this));
            // The count is written straight into the settings, bypassing the ColorsNum setter. An
            // empty palette gives 7 and five entries give 5; the notification then makes the bound
            // field show the new value.
            _Settings.ColorsNum = Colors.Count();
            if (_Settings.ColorsNum == 0)
                _Settings.ColorsNum = 7;
            OnPropertyChanged("ColorsNum");
        }

        //==============================================================================  
        //Конструктор
        public GeoModelEdit_ViewModel(GeoModelSettings pSettings)
        {
            // With null settings the whole setup is skipped.
            if (pSettings != null)
            {
                ApproxySettingsVM = new ApproxySettings_ViewModel(pSettings);
                _Settings = pSettings;
                //цвета
                Colors = new ObservableCollection<GeometrizationColorInfo>();
                // Colors must exist before RefreshColors runs, since it clears and fills this
                // collection.
                RefreshColors();
                //Типы сечений
                SectionTypes = new ObservableCollection<SectionTypeInfo>();
                // Names come from App.Dict with a Russian fallback; appending "" turns a null
                // lookup result into an empty string.
                SectionTypes.Add(new SectionTypeInfo { sectType = dorvatra.models.SectionType.Vertical, Name = App.Dict.GetValue("GEOM_VERTSECTION", "Вертикальный")+"" });
                SectionTypes.Add(new SectionTypeInfo { sectType = dorvatra.models.SectionType.Horizontal, Name = App.Dict.GetValue("GEOM_HORIZSECTION", "Горизонтальный") + "" });

                ModelTypes = new ObservableCollection<Model3DTypeInfo>();
                ModelTypes.Add(new Model3DTypeInfo { modelType = Model3DType.Cubic, Name = App.Dict.GetValue("GEOM3D_CUBEELEMENTS", "Кубические элементы") + "" });
                ModelTypes.Add(new Model3DTypeInfo { modelType = Model3DType.OneBlock, Name = App.Dict.GetValue("GEOM3D_ONEBLOCK", "Непрерывная модель") + ""});
                ModelTypes.Add(new Model3DTypeInfo { modelType = Model3DType.HorizontalSections, Name = App.Dict.GetValue("GEOM3D_HORIZSECT", "Горизонтальные разрезы") + "" });
                ModelTypes.Add(new Model3DTypeInfo { modelType = Model3DType.Section3D, Name = App.Dict.GetValue("GEOM3D_VERTSECT", "Вертикальный разрез") + "" });


                // A stored section type that is not in the list is replaced by Vertical, and a
                // known one is assigned back unchanged. Model types fall back to OneBlock the same
                // way.
                if (SectionTypes.FirstOrDefault(x => x.sectType == _Settings.SectionType) == null)
                    sectionType = SectionTypes.FirstOrDefault(x => x.sectType == dorvatra.models.SectionType.Vertical);
                else
                    sectionType = SectionTypes.FirstOrDefault(x => x.sectType == _Settings.SectionType);
                if (ModelTypes.FirstOrDefault(x => x.modelType == _Settings.ModelType) == null)
                    modelType = ModelTypes.FirstOrDefault(x => x.modelType == Model3DType.OneBlock);
                else
                    modelType = ModelTypes.FirstOrDefault(x => x.modelType == _Settings.ModelType);
                // Commands are created only on the non-null path, so bindings to them need valid
                // settings.
                UpdateColorsCommand = new SimpleCommand { ExecuteDelegate = x => { OnUpdateColors(); } };
                ConfirmCommand = new SimpleCommand { ExecuteDelegate = x => { OnConfirm();} };
                // Clears the visualization data when the editor opens; OnUpdateColors fills it
                // again with FillData.
                _Settings.Visualization.VisData.ResetData();
            }
        }

        //==============================================================================  
        public void OnConfirm()
        {
            // Copies the chosen variogram type into the approximation settings before saving, so
            // the saved model carries it.
            _Settings.ApproxyType.variogramType = _Settings.VariogramType;
            _Settings.Model.Save();
            // Closes only a GeoModelEdit_Form that is active at this moment; if none is active the
            // window stays open after saving.
            var form = Application.Current.Windows.OfType<GeoModelEdit_Form>().SingleOrDefault(x => x.IsActive);
            if (form != null)
                form.Close();
        }

        //попросить обновить палитру
        public void OnUpdateColors()
        {
            // The splash screen stays visible while the data is recomputed, and closes with a 500
            // ms fade at the end.
            SplashScreen sp = new SplashScreen("Resources/SplashScreen.png");
            sp.Show(false);
            string mess = "";
            // The palette is emptied first; RefreshColors later mirrors whatever _Settings.Colors
            // holds after FillData runs.
            _Settings.Colors.Clear();
            _Settings.Visualization.VisData.FillData(out mess, true, true);
            // A non-empty message from FillData is shown after a localized prefix, but the palette
            // is still refreshed afterwards.
            if (mess != "")
                MessageBox.Show(App.Dict.GetValue("MSG_NO_CALC", "") + ": " + mess);
            RefreshColors();
            sp.Close(new TimeSpan(0,0,0,0,500));
        }

        public SimpleCommand UpdateColorsCommand { get; set; }
        public SimpleCommand ConfirmCommand { get; set; }
        public event PropertyChangedEventHandler PropertyChanged; //****** обновление свойств интерфейса *******
        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is passed.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName]string prop = "") //****** обновление свойств интерфейса *******
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        //==============================================================================  
    }
    //==============================================================================  
    //класс для хранения настроек цвета
    public class GeometrizationColorInfo : INotifyPropertyChanged
    {
        //указатель на настройки
        public GeometrizationColor GColor { get; private set; }
        //цвет
        public System.Windows.Media.Color clr
        {
            // Read-only for bindings; it changes only through OnChooseCommand, and it shows white
            // when no GColor is attached.
            get { if (GColor != null) return GColor.clr; return System.Windows.Media.Colors.White; }
        }
        //начальное значение
        public double MinVal
        {
            // Without a GColor, MinVal and MaxVal read as 0 and writes are dropped.
            get { if (GColor != null) return GColor.MinVal; return 0; }
            set { if (GColor != null) GColor.MinVal = value; }
        }
        //конечное значение
        public double MaxVal
        {
            get { if (GColor != null) return GColor.MaxVal; return 0; }
            set { if (GColor != null) GColor.MaxVal = value; }
        }
        //Окно выбора цвета
        public SimpleCommand ChooseColorCommand { get; set; }
        //команда выбора цвета
        public void OnChooseCommand()
        {
            System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();
            // The dialog opens only when a GColor is attached, and the colour is stored only if
            // the user confirms with OK.
            if ((GColor != null) && (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK))
            {
                // Converts the Windows Forms colour to a WPF colour component by component,
                // keeping alpha.
                System.Windows.Media.Color nowcolor = System.Windows.Media.Color.FromArgb(dialog.Color.A, dialog.Color.R, dialog.Color.G, dialog.Color.B);
                GColor.clr = nowcolor;
                // The colour is set on GColor directly, so the clr change has to be raised here
                // for the swatch to redraw.
                OnPropertyChanged("clr");
            }
        }
        //==================
        public event PropertyChangedEventHandler PropertyChanged; //****** обновление свойств интерфейса *******
        public void OnPropertyChanged([CallerMemberName]string prop = "") //****** обновление свойств интерфейса *******
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        /// <summary>
        /// Reference to the owning view model, passed in by RefreshColors.
        /// </summary>
        GeoModelEdit_ViewModel _VM;
        public GeometrizationColorInfo(GeometrizationColor pGColor, GeoModelEdit_ViewModel pVM)
        {
            GColor = pGColor;
            _VM = pVM;
            // Each colour row gets its own command, bound to this row's OnChooseCommand.
            ChooseColorCommand = new SimpleCommand { ExecuteDelegate = x => { OnChooseCommand(); } };
        }
    }

    /// <summary>
    /// Plain data holder: a name, a MinIc–MaxIc range and an approximation variogram type.
    /// </summary>
    public class VarSoilType
    {
        public string Name { get; set; }
        public double MinIc { get; set; }
        public double MaxIc { get; set; }
        public ApproxyVariogramType variogramType { get; set; }
    }
}
