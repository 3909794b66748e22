/*
 * Backs the approximation settings dialog of a geological model: its bindable properties read and
 * write straight through to the one GeoModelSettings object given to the constructor, and the
 * command handlers load the tabular data, run variogram, histogram or cross-validation analyses on
 * it and open dialogs with the results. The approximation method is chosen by integer code from
 * ApproxyTypesList, and choosing any method other than code 3 switches per-soil-type variograms
 * off. InitVarTypeList builds those soil types as VarSoilType entries and currSoilType selects
 * one. The selection decides which variogram object variogramType exposes and which points the
 * histogram and cross-validation use. Setters raise PropertyChanged by name for every dependent
 * property, since many read-only properties derive from the same settings fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Data;
using dorvatra.models;
using dorvatra.common;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace dorvatra.forms
{
    // Класс - "модель представления" для настроек аппроксимации в моделе
    public class ApproxySettings_ViewModel : INotifyPropertyChanged
    {
        // ссылка  на класс, отвечающий за хранение параметров модели
        GeoModelSettings _Settings;

        /// <summary>
        /// Soil-type choices for per-type variograms. It stays null until InitVarTypeList runs.
        /// That method replaces it with a new collection on each call and then raises
        /// PropertyChanged for it, so bindings pick up the new instance.
        /// </summary>
        public ObservableCollection<VarSoilType> varSoilTypes { get; set; }
        VarSoilType _currSoilType = null;
        public VarSoilType currSoilType
        {
            get { return _currSoilType; }
            // Mirrors the selection into the settings as MinIc/MaxIc so it is stored with the
            // model. A null selection and the first -1/-1 pseudo-entry both end up as -1/-1 there.
            // variogramType and variogramTypeCode are re-announced because their getters read from
            // currSoilType.
            set
            {
                _currSoilType = value;
                if (_currSoilType == null)
                {
                    _Settings.MinIc = -1;
                    _Settings.MaxIc = -1;
                }
                else
                {
                    _Settings.MinIc = _currSoilType.MinIc;
                    _Settings.MaxIc = _currSoilType.MaxIc;
                }
                OnPropertyChanged("variogramType");
                OnPropertyChanged("variogramTypeCode");
            }
        }

        
        public bool MultipleVariograms
        {
            get { return _Settings.MultipleVariograms; }
            // Switching on loads the soil-type list if there is none yet and, when nothing is
            // selected, picks its first entry. Switching off clears the selection, which also
            // resets MinIc/MaxIc to -1 in the settings.
            set {
                _Settings.MultipleVariograms = value;
                if (_Settings.MultipleVariograms)
                {
                    if (varSoilTypes == null || varSoilTypes.Count == 0)
                    {  // Попытка загрузить типы грунтов
                        InitVarTypeList();
                    }
                }
                // After the load above varSoilTypes is non-empty, and InitVarTypeList always puts
                // the -1/-1 pseudo-entry first, so that is the entry FirstOrDefault yields here.
                if (_Settings.MultipleVariograms && currSoilType == null)
                {
                    currSoilType = varSoilTypes.FirstOrDefault();
                }
                if (!_Settings.MultipleVariograms)
                {
                    currSoilType = null;
                }
                // MultipleVariograms itself is not announced, only the properties that are derived
                // from it.
                OnPropertyChanged("IsMultipleVariograms");
                OnPropertyChanged("variogramType");
                OnPropertyChanged("currSoilType");
            }
        }

        public Visibility IsMultipleVariograms
        {
            get
            {
                // Visibility of the soil-type selector, derived from MultipleVariograms.
                if (MultipleVariograms)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility IsKriging3D
        {
            get
            {
                // Visible only for approximation code 3, the only code for which the ApprTypeCode
                // setter leaves per-soil-type variograms enabled.
                if (_Settings.ApproxyType.code == 3)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }


        // Текущий тип вариограммы
        public VariogramTypeInfo variogramTypeCode
        {
            // Maps the current variogram's numeric Code to its list entry for the combo box. A
            // code absent from variogramTypes (the listed codes are 0, 1, 2, 4, 5, 6) gives null.
            // The setter writes into whichever variogram variogramType returns, so with a soil
            // type selected only that type's variogram changes; null becomes code 0.
            get { return variogramTypes.FirstOrDefault(x => x.Code == variogramType.Code); }
            set { if (value != null) variogramType.Code = value.Code; else variogramType.Code = 0; OnPropertyChanged("variogramType"); }
        }

        public ApproxyVariogramType variogramType
        {
            get { 
                  // Without a selected soil type the model-wide variogram from the settings is
                  // used. Otherwise the selected VarSoilType's own variogram is used, so each soil
                  // type keeps separate parameters.
                  if (currSoilType == null)
                      return _Settings.VariogramType;
                  return currSoilType.variogramType;
            }
        }

        // Текущее значение интервала
        public double variogramInterval
        {
            // Written straight into the settings without notification; the handlers read it from
            // there when building GeomVariogram_Form.
            get { return _Settings.VariogramInterval; }
            set { _Settings.VariogramInterval = value; }
        }

        // Текущий тип аппроксимации
        public GeomApproxyType ApprType
        {
            // Returns the settings' own object, so changes made through the other properties show
            // up here; the ApprTypeCode setter re-announces it.
            get { return _Settings.ApproxyType; }
        }

        // Нужен ли параметр N для текущего метода аппроксимации
        public Visibility HasShepardNum
        {
            get {
                // ApprTypeCode is looked up by code on each read. In the list built by the
                // constructor, only codes 0 and 1 have HasShepardNum set.
                if (ApprTypeCode.HasShepardNum)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        // нужен ли выбор типа вариограммы для тек. метода
        public Visibility HasVariogram
        {
            get
            {
                // In the constructor's list, codes 3 and 5 are the entries with HasVariogram set.
                if (ApprTypeCode.HasVariogram)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        // Текущий тип аппроксимации
        public ApproxyTypeInfo ApprTypeCode
        {
            // Looked up by Code rather than by position, because the list order (0, 1, 2, 3, 5, 4)
            // does not follow the codes. An unknown code gives null.
            get { return ApproxyTypesList.FirstOrDefault(x => x.Code == _Settings.ApproxyType.code); }
            set
            {
                // Only the code is copied into the existing ApproxyType object, so its other
                // fields such as ShepardNum and DataStepZ keep their values across a method
                // change.
                _Settings.ApproxyType.code = value.Code;
                // Leaving code 3 turns per-soil-type variograms off by writing the settings flag
                // directly, which bypasses the MultipleVariograms setter. It then clears
                // currSoilType, whose setter also resets MinIc/MaxIc to -1 in the settings.
                if (_Settings.ApproxyType.code != 3)
                {
                    _Settings.MultipleVariograms = false;
                    currSoilType = null;
                    OnPropertyChanged("IsMultipleVariograms");
                }
                // All four properties derive from the approximation code, so each is re-announced
                // after it changes.
                OnPropertyChanged("ApprType");
                OnPropertyChanged("HasShepardNum");
                OnPropertyChanged("HasVariogram");
                OnPropertyChanged("IsKriging3D");
            }
        }

        // Доступные типы аппроксимации
        public ObservableCollection<ApproxyTypeInfo> ApproxyTypesList { get; private set; }

        // Доступные типы вариограмм
        public ObservableCollection<VariogramTypeInfo> variogramTypes { get; private set; }

        // Размер выборки для метода Шепарда
        public int ShepardN
        {
            // Writes through to the approximation object. OnCrossValidation passes this number to
            // Approxy.GetVal.
            get { return _Settings.ApproxyType.ShepardNum; }
            set { _Settings.ApproxyType.ShepardNum = value; }
        }

        //шаг по z  для метода "2D кригинг"
        public double DataStepZ
        {
            // Writes through to the approximation object. The variogram handlers pass it on as the
            // z step, replacing zero with -1, or with 0.1 when showing all variograms.
            get { return _Settings.ApproxyType.DataStepZ; }
            set { _Settings.ApproxyType.DataStepZ = value; }
        }


        /// <summary>
        /// Rebuilds varSoilTypes. It first adds a pseudo-entry with MinIc and MaxIc of -1 carrying
        /// the variogram from GetSTVarType. It then adds one entry for each soil type in
        /// App.soiltypes.st that also appears in the model's built types, each with the variogram
        /// GetVarType returns for its icmin/icmax. A splash screen covers the loading and closes
        /// over 500 ms.
        /// </summary>
        public void InitVarTypeList()
        {
            // Добавление пользовательских типов грунтов с их вариограммами
            // с использованием заглушки
            {
                SplashScreen sc = new SplashScreen("Resources/SplashScreen.png");
                sc.Show(false);
                // Предобработка
                List<SoilTypes> BuildedTypes = _Settings.GetTPSoilTypes(); // список построенных слоев
                varSoilTypes = new ObservableCollection<VarSoilType>();
                ApproxyVariogramType varType = _Settings.GetSTVarType();
                varSoilTypes.Add(new VarSoilType() { Name = App.Dict.GetValue("VT_GETSOILTYPE", "Для определения типа грунта").ToString(), MinIc = -1, MaxIc = -1, variogramType = varType });
                foreach (SoilTypes st in App.soiltypes.st)
                {
                    // IndexOf matches by the Equals of SoilTypes, so only the global soil types
                    // present in BuildedTypes become choices, in the order of App.soiltypes.st.
                    if (BuildedTypes.IndexOf(st) > -1)
                    {
                        ApproxyVariogramType varTypeIc = _Settings.GetVarType(st.icmin, st.icmax);
                        varSoilTypes.Add(new VarSoilType() { Name = st.nm, MinIc = st.icmin, MaxIc = st.icmax, variogramType = varTypeIc });
                    }


                }
                // Restores a selection saved in the settings by matching its exact MinIc/MaxIc
                // pair. When both are -1 nothing is selected here, and the MultipleVariograms
                // setter later picks the first entry. If no entry matches, currSoilType becomes
                // null and its setter resets the saved range to -1.
                if (_Settings.MinIc > -1 && _Settings.MaxIc > -1)
                    currSoilType = varSoilTypes.FirstOrDefault(x => x.MinIc == _Settings.MinIc && x.MaxIc == _Settings.MaxIc);
                sc.Close(TimeSpan.FromMilliseconds(500));
            }
            OnPropertyChanged("varSoilTypes");
           // Если загрузка была из файла настроек, то currSoilType нужно отображать в комбо-списке как выбранный


        }
        #region Конструктор
        /// <summary>
        /// With a null argument the view model stays empty: no settings, lists or commands are
        /// created. Otherwise the soil-type list is loaded first when the settings ask for multiple
        /// variograms, and then the method list, the variogram list and the commands are built.
        /// </summary>
        public ApproxySettings_ViewModel(GeoModelSettings pSettings)
        {

            if (pSettings != null)
            {
                _Settings = pSettings;
                if (_Settings.MultipleVariograms)
                {
                    InitVarTypeList();
                }

                {
                    // типов аппроксимации
                    ApproxyTypesList = new ObservableCollection<ApproxyTypeInfo>();
                    // Approximation methods offered in the dialog. Display order and Code differ
                    // (5 comes before 4), and each entry's flags drive HasShepardNum and
                    // HasVariogram. Names come from the application dictionary by key, falling
                    // back to the given default text.
                    ApproxyTypesList.Add(new ApproxyTypeInfo() { Code = 0, Name = App.Dict.GetValue("APPR_TYPE_SHEPARD_3D", "").ToString(), HasShepardNum = true, HasVariogram=false });
                    ApproxyTypesList.Add(new ApproxyTypeInfo() { Code = 1, Name = App.Dict.GetValue("APPR_TYPE_SHEPARD_2D", "").ToString(), HasShepardNum = true, HasVariogram = false });
                    ApproxyTypesList.Add(new ApproxyTypeInfo() { Code = 2, Name = App.Dict.GetValue("APPR_TYPE_TRIANGLE", "").ToString(), HasShepardNum = false ,HasVariogram=false});
                    ApproxyTypesList.Add(new ApproxyTypeInfo() { Code = 3, Name = App.Dict.GetValue("APPR_TYPE_KRIGING3D", "Кригинг 3D").ToString(), HasShepardNum = false, HasVariogram = true  });
                    ApproxyTypesList.Add(new ApproxyTypeInfo() { Code = 5, Name = App.Dict.GetValue("APPR_TYPE_KRIGING2D", "Кригинг 2D").ToString(), HasShepardNum = false, HasVariogram = true });
                    ApproxyTypesList.Add(new ApproxyTypeInfo() { Code = 4, Name = App.Dict.GetValue("APPR_TYPE_NONE", "Отсутствует").ToString(), HasShepardNum = false ,HasVariogram=false});
                    OnPropertyChanged("ApproxyType");

                    // типов вариограмм
                    variogramTypes = new ObservableCollection<VariogramTypeInfo>();
                    // Variogram types offered, keyed by the Code stored in the variogram object;
                    // variogramTypeCode maps between the two.
                    variogramTypes.Add(new VariogramTypeInfo() { Code = 0, Name = App.Dict.GetValue("APPR_VARTYPE_SPHERICAL", "").ToString() });
                    variogramTypes.Add(new VariogramTypeInfo() { Code = 1, Name = App.Dict.GetValue("APPR_VARTYPE_EXPONENTIAL", "").ToString() });
                    variogramTypes.Add(new VariogramTypeInfo() { Code = 2, Name = App.Dict.GetValue("APPR_VARTYPE_GAUSSIAN", "").ToString() });
                    variogramTypes.Add(new VariogramTypeInfo() { Code = 4, Name = App.Dict.GetValue("APPR_VARTYPE_QUADRATIC", "").ToString() });
                    variogramTypes.Add(new VariogramTypeInfo() { Code = 5, Name = App.Dict.GetValue("APPR_VARTYPE_CIRCULAR", "").ToString() });
                    variogramTypes.Add(new VariogramTypeInfo() { Code = 6, Name = App.Dict.GetValue("APPR_VARTYPE_POWER", "").ToString() });
                }
                // Обработчики команд
                ShowVariogramCommand = new SimpleCommand() {
                    ExecuteDelegate = (x => { OnShowVariogram(); }) };
                // Each command forwards to its On... handler and ignores the command parameter.
                AutoSetVariogramCommand = new SimpleCommand()
                {
                    ExecuteDelegate = (x => { OnAutoSetVariogram(); })
                };
                ShowAllVariogramCommand = new SimpleCommand()
                {
                    ExecuteDelegate = (x => { OnShowAllVariogram(); })
                };
                ShowHistogramCommand = new SimpleCommand()
                {
                    ExecuteDelegate = (x => { OnShowHistogram(); })
                };
                CrossValidationCommand = new SimpleCommand()
                {
                    ExecuteDelegate = (x => { OnCrossValidation(); })
                };

                // Reassigning the flag to its own value runs the setter's side effects now that
                // the lists exist. It selects the first soil type if none was restored and
                // announces the dependent visibilities.
                MultipleVariograms = _Settings.MultipleVariograms;
            }
        }
        #endregion


        #region Обработчики команд

        // Определить вариограмму по табличным данным, без вывода графиков
        // Результат - выставление значений во view-model, обновление представления, если оно показано
        public void OnAutoSetVariogram()
        {
            // Fits variogram parameters without showing a window. It loads the tabular data,
            // builds a GeomVariogram_Form over the chosen points and asks it for C0, C1 and a.
            // Unlike the histogram and cross-validation handlers, a data-loading error is only
            // reported, and the fit still runs.
            if (_Settings.ApproxyType != null) // если задан метод аппроксимации
            {
                if (_Settings.VariogramType != null) // если задана вариограмма
                {
                    string error;
                    SplashScreen sc = new SplashScreen("Resources/SplashScreen.png");
                    sc.Show(false);
                    // Предобработка
                    // Должны быть загружены данные для визуализации в выбранном интервале!!!!
                    _Settings.Visualization.VisData.FillData(out error, false, true); // Табличные данные          
                    sc.Close(TimeSpan.FromMilliseconds(500));
                    // An empty error string means FillData succeeded; anything else is shown after
                    // the localized prefix.
                    if (error != "")
                    {
                        MessageBox.Show(App.Dict.GetValue("MSG_NO_CALC", "").ToString() + ": " + error);
                    }
                    // For code 3 the point set depends on the selection: the -1/-1 pseudo-type
                    // uses IcDataEntries and every other case uses DataEntries. currSoilType is
                    // passed to the form, with a z step of 0.
                    if (_Settings.ApproxyType.code == 3)
                    {// кригинг 3D
                        List<ApproxyEntry> points = _Settings.Visualization.VisData.DataEntries;
                        if (currSoilType != null && currSoilType.MaxIc == -1 && currSoilType.MinIc == -1)
                            points = _Settings.Visualization.VisData.IcDataEntries;

                        GeomVariogram_Form gVF = new GeomVariogram_Form(_Settings.VariogramType, points, false, _Settings.VariogramInterval, 0,_Settings,currSoilType);
                        double C0, C1, a;
                        gVF.GetVariogramParams(out C0, out C1,out a); // Определение вариограммы
                        // All three values equal to zero is treated as no result and leaves the
                        // current parameters untouched. Otherwise each value is rounded with
                        // RoundToMeaning(..., 2) and written into variogramType, which is the
                        // selected soil type's variogram or the model-wide one.
                        if (C0 != 0 || C1 != 0 || a != 0)
                        {
                            variogramType.C0 = GeoUtils.RoundToMeaning(C0, 2);
                            variogramType.C1 = GeoUtils.RoundToMeaning(C1, 2);
                            variogramType.a = GeoUtils.RoundToMeaning(a, 2);
                            // The variogram object raises its own change notifications, so fields
                            // bound to it refresh.
                            variogramType.OnPropertyChanged("C0");
                            variogramType.OnPropertyChanged("C1");
                            variogramType.OnPropertyChanged("a");
                        }
                    }
                    else
                    {
                        // Methods other than code 3 use DataEntries, pass DataStepZ as the z step
                        // with zero replaced by -1, and pass no soil type.
                        double minz = _Settings.ApproxyType.DataStepZ;
                        if (minz == 0)
                        {
                            minz = -1;
                        }
                            
                        GeomVariogram_Form gVF = new GeomVariogram_Form(_Settings.VariogramType, _Settings.Visualization.VisData.DataEntries, false, _Settings.VariogramInterval, minz,_Settings,null);
                        double C0, C1, a;
                        gVF.GetVariogramParams(out C0, out C1, out a); // Определение вариограммы
                        if (C0 != 0 || C1 != 0 || a != 0)
                        {
                            variogramType.C0 = GeoUtils.RoundToMeaning(C0, 2);
                            variogramType.C1 = GeoUtils.RoundToMeaning(C1, 2);
                            variogramType.a = GeoUtils.RoundToMeaning(a, 2);
                            variogramType.OnPropertyChanged("C0");
                            variogramType.OnPropertyChanged("C1");
                            variogramType.OnPropertyChanged("a");
                        }
                    }
                }
            }
        }

        // Вывести диалоговое окно для определения и анализа вариограммы
        public void OnShowVariogram()
        {
            // Uses the same data loading and point choice as OnAutoSetVariogram, but shows the
            // GeomVariogram_Form modally so the variogram can be inspected. A loading error is
            // reported and the dialog still opens.
            if (_Settings.ApproxyType != null) // если задан метод аппроксимации
            {
                if (_Settings.VariogramType != null) // если задана вариограмма
                {
                    string error;
                    SplashScreen sc = new SplashScreen("Resources/SplashScreen.png");
                    sc.Show(false);
                    // Предобработка
                    _Settings.Visualization.VisData.FillData(out error, false, true); // Табличные данные
                   
                    sc.Close(TimeSpan.FromMilliseconds(500));
                    if (error != "")
                    {
                        MessageBox.Show(App.Dict.GetValue("MSG_NO_CALC", "").ToString() + ": " + error);
                    }
                    
                    if (_Settings.ApproxyType.code == 3)
                    {// кригинг 3D
                        List<ApproxyEntry> points = _Settings.Visualization.VisData.DataEntries;
                        if (currSoilType != null && currSoilType.MaxIc == -1 && currSoilType.MinIc == -1)
                            points = _Settings.Visualization.VisData.IcDataEntries;
                        GeomVariogram_Form gVF = new GeomVariogram_Form(_Settings.VariogramType, points, false, _Settings.VariogramInterval, 0,_Settings,currSoilType);                        
                        gVF.ShowDialog();
                    }
                    else
                    {
                        double minz = _Settings.ApproxyType.DataStepZ;
                        if (minz == 0)
                        {
                            minz = -1;
                        }
                        GeomVariogram_Form gVF = new GeomVariogram_Form(_Settings.VariogramType, _Settings.Visualization.VisData.DataEntries, false, _Settings.VariogramInterval,minz,_Settings,null);
                        gVF.ShowDialog();
                    }
                    
                }
            }
        }

        // Получить данные в зависимости от выбранного типа грунта 
        private List<ApproxyEntry> FilterDataBySoilType()
        { // Если включен режим множественных вариограмм, то вариограмма строится только по данным выбранного слоя
            // A null selection or the -1/-1 pseudo-type means no filtering. Otherwise GetPointIc
            // is evaluated at each point's coordinates, and the point is kept when the result lies
            // in the closed range. For example, with MinIc 1.8 and MaxIc 2.5, a point at 2.5 is
            // kept and one at 2.51 is dropped.
            if (this.currSoilType == null || (this.currSoilType.MinIc == -1 && this.currSoilType.MaxIc == -1))
                return _Settings.Visualization.VisData.DataEntries;  // если не включен такой режим, то вариограмма строится по всем данным для визуализации
            else
            {
                List<ApproxyEntry> Res = new List<ApproxyEntry>();
                foreach (ApproxyEntry entr in _Settings.Visualization.VisData.DataEntries)
                {                   
                     // Each point costs one GetPointIc call, so the filtering time grows with the
                     // number of data entries.
                     double Ic = this._Settings.GetPointIc(new System.Windows.Media.Media3D.Point3D(entr.x, entr.y, entr.z), true);                
                     if (Ic >= this.currSoilType.MinIc && Ic <= this.currSoilType.MaxIc)
                            Res.Add(entr);                     
                }
                return Res;
            }
                
        }

        // Вывести диалоговое окно гистограммы графика
        public void OnShowHistogram()
        {
            // Loads the data, filters it by the selected soil type and shows a distribution
            // diagram of the values with summary statistics. A loading error or an empty point set
            // ends the method before any window opens.
            if (_Settings.ApproxyType != null) // если задан метод аппроксимации
            {
                if (_Settings.VariogramType != null) // если задана вариограмма
                {
                    string error;
                    // Предобработка
                    SplashScreen sc = new SplashScreen("Resources/SplashScreen.png");
                    sc.Show(false);
                    // Предобработка
                    _Settings.Visualization.VisData.FillData(out error, false, true); // Табличные данные
                    
                    sc.Close(TimeSpan.FromMilliseconds(500));
                    if (error != "")
                    {
                        MessageBox.Show(App.Dict.GetValue("MSG_NO_CALC", "").ToString() + ": " + error);
                        return;
                    }
                    // Получить данные в зависимости от выбранного типа грунта
                    List<ApproxyEntry> points = FilterDataBySoilType();
                    if (points.Count == 0) return;
                    // заполнение массивов      
                    double[] arg_x = new double[points.Count]; // выборка, по которой строится гистограмма
                    int i_x = 0;
                    foreach (ApproxyEntry entr in points)
                    {
                        arg_x[i_x] = entr.val;
                        i_x++;
                    }
                  
                    double[] graph_x, graph_prob, graph_F;
                    double mean, disp, variation, min, q1, q2, q3, max;
                    // GetDispGraph returns the curve arrays for the diagram plus the mean,
                    // dispersion, coefficient of variation, min, max and quartiles. Its out
                    // parameters place max before the quartiles.
                    StatUtils.GetDispGraph(arg_x, out graph_x, out graph_prob, out graph_F, out mean, out disp, out variation, out min, out  max, out  q1, out  q2, out  q3);
                    StatDispDiagram_Form gVF = new StatDispDiagram_Form(graph_x, graph_prob, graph_F, _Settings.Visualization.Settings.SrcValType.Name);
                    gVF.grid.Visibility = System.Windows.Visibility.Visible;
                    
                    // Each label line is a localized prefix followed by a value rounded with
                    // RoundToMeaning(..., 2); the data count is shown unrounded.
                    string lbl_info = App.Dict.GetValue("STAT_LBL_DATACOUNT", "Кол-во данных: ").ToString() + arg_x.Length;
                    lbl_info += "\n" + App.Dict.GetValue("STAT_LBL_MEAN", "Среднее: ").ToString() + GeoUtils.RoundToMeaning(mean, 2);
                    lbl_info += "\n" + App.Dict.GetValue("STAT_LBL_DISP", "Дисперсия: ").ToString() + GeoUtils.RoundToMeaning(disp, 2);
                    lbl_info += "\n" + App.Dict.GetValue("STAT_LBL_CV", "Коэф. вар.: ").ToString() + GeoUtils.RoundToMeaning(variation, 2);
                    lbl_info += "\n" + App.Dict.GetValue("STAT_LBL_MAX", "Максимум: ").ToString() + GeoUtils.RoundToMeaning(max, 2);
                    lbl_info += "\n" + App.Dict.GetValue("STAT_LBL_Q3", "Q3: ").ToString() + GeoUtils.RoundToMeaning(q3, 2);
                    lbl_info += "\n" + App.Dict.GetValue("STAT_LBL_Q2", "Q2: ").ToString() + GeoUtils.RoundToMeaning(q2, 2);
                    lbl_info += "\n" + App.Dict.GetValue("STAT_LBL_Q1", "Q1: ").ToString() + GeoUtils.RoundToMeaning(q1, 2);
                    lbl_info += "\n" + App.Dict.GetValue("STAT_LBL_MIN", "Минимум: ").ToString() + GeoUtils.RoundToMeaning(min, 2);

                    gVF.lblStatInfo.Content = lbl_info;

                    gVF.ShowDialog();
                }
            }
        }

        // Выполнение кросс-валидации с выводом диаграммы наблюдений
        public void OnCrossValidation()
        {
            // Leave-one-out check. For each recomputed point, an Approxy is built from all the
            // other points and asked for the value at that point's coordinates, collecting
            // observed and predicted values. The pairs are plotted together with the line x = y,
            // with ME, MSE and MSDR in the label.
            if (_Settings.ApproxyType != null) // если задан метод аппроксимации
            {
                if (_Settings.VariogramType != null) // если задана вариограмма
                {
                    string error;
                    // Предобработка
                    SplashScreen sc = new SplashScreen("Resources/SplashScreen.png");
                    sc.Show(false);
                    // Предобработка
                    _Settings.Visualization.VisData.FillData(out error,false,true); // Табличные данные         
                    
                    sc.Close(TimeSpan.FromMilliseconds(500));
                    if (error != "")
                    {
                        MessageBox.Show(App.Dict.GetValue("MSG_NO_CALC", "").ToString() + ": " + error);
                        return;
                    }
                    
                    // ShiftPoints starts at 1, so every point is recomputed until the timing check
                    // may raise it.
                    int ShiftPoints = 1; // пересчитывать каждую i-ю точку
                    int timeInterval = 0;
                    List<ApproxyEntry> DataPoints = FilterDataBySoilType(); 
                    int cntPoints = DataPoints.Count;
                    int cntTotal = 1;
                    // Budget for the whole run, compared with milliseconds per point multiplied by
                    // the number of points.
                    int maxOpCount = 300000;  // максимальное число операций с точками (уз*число точек)
                    List<double> predicted = new List<double>();
                    List<double> observed = new List<double>();
                    List<StatGraphData> grData = new List<StatGraphData>();
                    foreach (ApproxyEntry entr in DataPoints)
                    {
                        {
                            // cntTotal counts from 1, so with ShiftPoints 2 only the 2nd, 4th and
                            // later even-numbered points are recomputed. Since ShiftPoints can
                            // only change at the twelfth point, the skipping affects only the
                            // points after it.
                            if (cntTotal % ShiftPoints == 0)
                            {
                                List<ApproxyEntry> tempDataPoints = new List<ApproxyEntry>();
                                foreach (ApproxyEntry tmpentr in DataPoints)
                                {
                                    // The reference comparison removes just this entry from the
                                    // copy, so the approximation never sees the value it has to
                                    // predict.
                                    if (tmpentr != entr) tempDataPoints.Add(tmpentr);
                                }
                                Approxy appr = new Approxy(tempDataPoints, _Settings.ApproxyType,_Settings); // аппроксимация без нее
                                observed.Add(entr.val);
                                // ShepardNum and 0.001 are passed to GetVal unchanged, whatever
                                // the approximation method.
                                predicted.Add(appr.GetVal(entr.x, entr.y, entr.z, _Settings.ApproxyType.ShepardNum, 0.001));
                            }
                        }
                        // The clock starts after the second point and is read after the twelfth,
                        // so the difference covers ten points and dividing by 10 gives
                        // milliseconds per point.
                        if (cntTotal == 2)
                        {
                            timeInterval = System.Environment.TickCount;
                        }
                        if (cntTotal == 12)
                        {
                            int timepassed = (System.Environment.TickCount - timeInterval) / 10;
                            // Example: 5000 points at 120 ms each gives 600000 > 300000, so
                            // ShiftPoints = ceil(600000 / 300000) = 2 and every second remaining
                            // point is recomputed. With fewer than twelve points this check never
                            // runs and every point is recomputed.
                            if (timepassed * cntPoints > maxOpCount)  // если может быть больше maxOpCount операций
                            {
                                // Установить сдвиг так, чтобы рассчитывалось не более maxOpCount операций
                                ShiftPoints = Convert.ToInt32(Math.Ceiling((double)(timepassed * cntPoints) / maxOpCount));
                            }

                        }
                        cntTotal++;
                    }
                    // Returns silently when no point was recomputed, for example when the filtered
                    // set is empty.
                    if (observed.Count == 0) return;
                    // srCalc is the mean of the observed values, used below as the reference for
                    // MSDR.
                    double srCalc = observed.Average();
                    double summCalc = 0;
                    int cntNotZeroSrSrc = 0;

                    double sumanBiology = 0;
                    double sumanBiologySqr = 0;
                    int icount = 0;
                    for (int i = 0; i < observed.Count; i++)
                    {
                        // Points equal to the observed mean are left out of MSDR, which avoids
                        // dividing by zero, but they still count for ME and MSE. Example: observed
                        // 2, 4, 6 (mean 4) with predicted 3, 4, 5 gives ME 0 and MSE 2/3. MSDR
                        // over the two outer points is (1/4 + 1/4) / 2 = 0.25.
                        if (Math.Pow(observed[i] - srCalc, 2) != 0)
                        {
                            summCalc += Math.Pow(observed[i] - predicted[i], 2) / Math.Pow(observed[i] - srCalc, 2);
                            cntNotZeroSrSrc++;
                        }
                        // Errors are taken as observed minus predicted, so a positive ME means the
                        // predictions are low on average.
                        sumanBiology += observed[i] - predicted[i];
                        sumanBiologySqr += Math.Pow(observed[i] - predicted[i], 2);
                        icount++;
                    }
                    double MSDR;
                    double ME = 0;
                    double MSE = 0;
                    if (cntNotZeroSrSrc == 0) MSDR = 0;
                    else MSDR = GeoUtils.RoundToMeaning(summCalc / cntNotZeroSrSrc, 2);
                    // icount equals observed.Count here, which is above zero after the early
                    // return.
                    if (icount == 0)
                    {
                        ME = 0;
                        MSE = 0;
                    }
                    else
                    {
                        ME = GeoUtils.RoundToMeaning(sumanBiology / icount, 2);
                        MSE = GeoUtils.RoundToMeaning(sumanBiologySqr / icount, 2);
                    }
                    string valForHist = "ME = "+ME.ToString()+"\n MSE = "+MSE.ToString()+"\n MSDR = "+MSDR.ToString();
                
                    // The x = y reference line runs from the smallest to the largest of all
                    // observed and predicted values, so it spans the whole scatter.
                    double min1 =  observed.Min();
                    // рассчитывается мин. и макс.
                    if (predicted.Min() < min1) min1 = predicted.Min();

                    double max1 =  observed.Max();
                    if (predicted.Max() > max1) max1 = predicted.Max();
                    double[] xx = new double[] { min1,max1 };
                    double[] yy = new double[] {min1,max1 };
                                        
                    // Observed/predicted pairs are drawn as dots and the reference line as a line;
                    // both series go into one diagram, with the statistics as its label.
                    grData.Add(new StatGraphData(predicted.ToArray(), observed.ToArray(), System.Drawing.Color.Black, "", "dot", App.Dict.GetValue("LBL_STATSRC", "Наблюдаемые значения").ToString(), App.Dict.GetValue("LBL_STATPREDICT", "Предсказанные значения").ToString()));
                    grData.Add(new StatGraphData(xx, yy, System.Drawing.Color.Black,"", "line", "", ""));  //линия х = у

                    StatDispDiagram_Form gVF = new StatDispDiagram_Form(grData, _Settings.Visualization.Settings.SrcValType.Name);
                    gVF.lblStatInfo.Content = valForHist;                
                    gVF.ShowDialog();


                }
            }
        }

        /// <summary>
        /// Copies the settings' variogram into the approximation object. Unless DontSaveAndClose is
        /// true, it also saves the model and closes the active GeoModelEdit_Form. SingleOrDefault
        /// expects at most one active such window; when there is none, nothing is closed.
        /// </summary>
        public void OnConfirm(bool DontSaveAndClose = false)
        {
            _Settings.ApproxyType.variogramType = _Settings.VariogramType;
            if (!DontSaveAndClose)
            {
                _Settings.Model.Save();
                GeoModelEdit_Form app = Application.Current.Windows.OfType<GeoModelEdit_Form>().SingleOrDefault(x => x.IsActive);
                if (app != null)
                    app.Close();
            }
        }
        // Отображение всех предусмотренных вариограмм
        public void OnShowAllVariogram()
        {
            // Shows a GeomVariogram_Form with its boolean flag set to true, the only handler here
            // that does so, and always over DataEntries. For methods other than code 3, a zero z
            // step becomes 0.1 instead of -1.
            if (_Settings.ApproxyType != null) // если задан метод аппроксимации
            {
                if (_Settings.VariogramType != null) // если задана вариограмма
                {
                    string error;
                    // Предобработка
                    SplashScreen sc = new SplashScreen("Resources/SplashScreen.png");
                    sc.Show(false);
                    // Предобработка
                    _Settings.Visualization.VisData.FillData(out error, false, true); // Табличные данные
                    sc.Close(TimeSpan.FromMilliseconds(500));
                    if (error != "")
                    {
                        MessageBox.Show(App.Dict.GetValue("MSG_NO_CALC", "").ToString() + ": " + error);
                    }
                    
                    if (_Settings.ApproxyType.code == 3)
                    {// кригинг 3D
                        GeomVariogram_Form gVF = new GeomVariogram_Form(_Settings.VariogramType, _Settings.Visualization.VisData.DataEntries, true, _Settings.VariogramInterval, 0,_Settings,currSoilType);
                        gVF.ShowDialog();
                    }
                    else
                    {
                        double minz = _Settings.ApproxyType.DataStepZ;
                        if (minz == 0)
                        {
                            minz = 0.1;
                        }
                        GeomVariogram_Form gVF = new GeomVariogram_Form(_Settings.VariogramType, _Settings.Visualization.VisData.DataEntries, true, _Settings.VariogramInterval,minz,_Settings,null);
                        gVF.ShowDialog();
                    }
                    
                }
            }
        }

        // Команды, определенные в view-model
        public SimpleCommand ShowVariogramCommand { get; set; }
        /// <summary>
        /// ShowVariogramCommand and the four commands after it are created in the constructor.
        /// </summary>
        public SimpleCommand AutoSetVariogramCommand { get; set; }
        public SimpleCommand ShowAllVariogramCommand { get; set; }
        public SimpleCommand ShowHistogramCommand { get; set; }
        public SimpleCommand CrossValidationCommand { get; set; }
        public SimpleCommand ConfirmCommand { get; set; }

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling member's name when no name is given. Every call in
        /// this class passes the name explicitly, because notifications are raised for properties
        /// other than the one being set.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        #endregion
        #endregion

    }

    #region информационные классы
    // Структура для привязки текущего типа аппроксимации к интерфейсу
    public class ApproxyTypeInfo
    {
        /// <summary>
        /// Code is compared with GeomApproxyType.code; the two flags drive the HasVariogram and
        /// HasShepardNum visibilities.
        /// </summary>
        public string Name { get; set; }
        public int Code { get; set; }
        public bool HasVariogram { get; set; }
        public bool HasShepardNum { get; set; }
    };
    // структура для привязки текущего типа вариограммы к интерфейсу
    public class VariogramTypeInfo
    {
        /// <summary>
        /// Code is compared with the Code of ApproxyVariogramType; Name is the localized text shown
        /// in the list.
        /// </summary>
        public string Name { get; set; }
        public int Code { get; set; }
    };
    #endregion
}
