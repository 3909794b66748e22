/*
 * Drives a 3D view of the model held by GeoVisualization together with its finite-element results.
 * It lists the quantities each task type can show, tracks which input or result quantity is
 * selected, builds the scene geometry for the chosen model type, and assembles it into the
 * viewport with a light, the cylinders from GetTpCylinders and objects. BuildScene fills
 * ModelInfo, CylinderInfo and HorSections and then calls ShowScene, so ShowScene depends on a
 * prior BuildScene having filled those collections. The selection setters hand the chosen quantity
 * to the shared GeoVisualization and redraw through ViewGraph only once LastResult holds a result.
 * Most visibility properties are computed from CalcType and LastResult, and their setters only
 * raise change notices.
 */
using DBUtil;
using dorvatra.common;
using dorvatra.models;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Xml.Linq;
using Image = System.Windows.Controls.Image;


namespace dorvatra.forms
{
    public partial class Fea_ViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        #region Переменные

        /// <summary>
        /// Viewport that ShowScene empties and refills with a single ModelVisual3D on each call.
        /// </summary>
        private System.Windows.Controls.Viewport3D _MainViewport;
        /// <summary>
        /// Both canvases are cleared at the start of every ShowScene; this one also receives left
        /// clicks through VPCanvas_MouseLeftButtonDown, wired in the constructor.
        /// </summary>
        private System.Windows.Controls.Canvas _VPCanvas;
        private System.Windows.Controls.Canvas _MainCanvas;
        /// <summary>
        /// Recalculated by every ShowScene from the model extents.
        /// </summary>
        private double _CamDistance;
        private double _CamXAngle;
        /// <summary>
        /// Starts at 10 degrees expressed in radians: π/180 × 10 ≈ 0.1745.
        /// </summary>
        private double _CamYAngle = Math.PI / 180 * 10;

        /// <summary>
        /// Created once in the constructor and added as the first child of every scene group
        /// ShowScene builds, so the same light object is reused across redraws.
        /// </summary>
        private DirectionalLight _Light;
        /// <summary>
        /// Both flags are set true by ShowScene and read through Is2DVisible and Is3DVisible.
        /// </summary>
        private bool _Is2DVisible;
        private bool _Is3DVisible;

        /// <summary>
        /// Used for every cylinder in ShowScene: the radius is half this diameter, so 0.5, and each
        /// cylinder has 10 sides.
        /// </summary>
        private double _CylDiameter = 1;
        private int _CylNumSides = 10;

        private Ellipse PointMarker = new Ellipse();

        private double MinVal2D;
        private double MaxVal2D;

        //Флажки рисования разреза 2D
        public bool cbaxes = true;
        /// <summary>
        /// Overwritten by each ShowScene: true when checkcb is 0 or 2, that is, when cylinders are
        /// drawn, and then passed to ShowAxis.
        /// </summary>
        public bool showTPNames = true;

        private System.ComponentModel.PropertyChangedEventHandler ary;

        #endregion

        #region Конструктор

        /// <summary>
        /// Shared state the view model reads and writes: task type, calculation type, settings,
        /// model section and the graph quantity.
        /// </summary>
        public GeoVisualization _Visualization
        {
            get; private set;
        }

        public FemCalcBase _FemCalc
        {
            get; private set;
        }

        /// <summary>
        /// Filled once in the constructor with one entry per task type; FeaTypeExpValues looks
        /// entries up by FType.
        /// </summary>
        public ObservableCollection<FeaTypeInfo> FeaTypes
        {
            get; private set;
        }

        /// <summary>
        /// Every label except the thermal ones is looked up in App.Dict, so it must be ready. The
        /// order in which values are added matters, because FeaTypeExpValues selects the first one
        /// by default.
        /// </summary>
        public Fea_ViewModel(GeoVisualization pVisualization, Viewport3D pViewport, Canvas pCanvas, Canvas pMainCanvas)
        {
            _Light = new DirectionalLight(Colors.White, new Vector3D(-0.2, 0.4, -1));

            _Visualization = pVisualization;
            _MainViewport = pViewport;

            _VPCanvas = pCanvas;
            _VPCanvas.MouseLeftButtonDown += new MouseButtonEventHandler(VPCanvas_MouseLeftButtonDown);
            _MainCanvas = pMainCanvas;

            FeaTypes = new ObservableCollection<FeaTypeInfo>();

            // For the elastic-foundation task the first value is the vertical displacement v, so v
            // is what gets selected by default for this type.
            FeaTypeInfo lInfo = new FeaTypeInfo(FeaType.ClFeaElastic, App.Dict.GetValue("LBL_ELASTICFOUNDATIONTASK").ToString(), CalcType.Loading);

            lInfo.AddValueInfo(new GraphValueInfo(App.Dict.GetValue("FEA_VERTMOVE").ToString(), "v", App.Dict.GetValue("UNT_M").ToString()));
            lInfo.AddValueInfo(new GraphValueInfo(App.Dict.GetValue("FEA_HORIZMOVE").ToString(), "u", App.Dict.GetValue("UNT_M").ToString()));
            lInfo.AddValueInfo(new GraphValueInfo(App.Dict.GetValue("FEA_HORIZSTRESS").ToString(), "sx", App.Dict.GetValue("UNT_KPA").ToString()));
            lInfo.AddValueInfo(new GraphValueInfo(App.Dict.GetValue("FEA_VERTRESS").ToString(), "sz", App.Dict.GetValue("UNT_KPA").ToString()));
            lInfo.AddValueInfo(new GraphValueInfo(App.Dict.GetValue("FEA_SHEARRESS").ToString(), "txz", App.Dict.GetValue("UNT_KPA").ToString()));
            FeaTypes.Add(lInfo);

            // The slope task lists u first, then adds two force entries and Ku after the stresses.
            lInfo = new FeaTypeInfo(FeaType.ClFeaSlope, App.Dict.GetValue("LBL_SLOPESTABILITYTASK").ToString(), CalcType.Slope);

            lInfo.AddValueInfo(new GraphValueInfo(App.Dict.GetValue("FEA_HORIZMOVE").ToString(), "u", App.Dict.GetValue("UNT_M").ToString()));
            lInfo.AddValueInfo(new GraphValueInfo(App.Dict.GetValue("FEA_VERTMOVE").ToString(), "v", App.Dict.GetValue("UNT_M").ToString()));
            lInfo.AddValueInfo(new GraphValueInfo(App.Dict.GetValue("FEA_HORIZSTRESS").ToString(), "sx", App.Dict.GetValue("UNT_KPA").ToString()));
            lInfo.AddValueInfo(new GraphValueInfo(App.Dict.GetValue("FEA_VERTRESS").ToString(), "sz", App.Dict.GetValue("UNT_KPA").ToString()));
            lInfo.AddValueInfo(new GraphValueInfo(App.Dict.GetValue("FEA_SHEARRESS").ToString(), "txz", App.Dict.GetValue("UNT_KPA").ToString()));
            lInfo.AddValueInfo(new GraphValueInfo(App.Dict.GetValue("FEA_HORIZFORCE").ToString(), "Fs", App.Dict.GetValue("UNT_N").ToString()));
            lInfo.AddValueInfo(new GraphValueInfo(App.Dict.GetValue("FEA_VERTFORCE").ToString(), "Fh", App.Dict.GetValue("UNT_N").ToString()));
            lInfo.AddValueInfo(new GraphValueInfo(App.Dict.GetValue("FEA_KU").ToString(), "Ku", App.Dict.GetValue("UNT_UNT").ToString()));
            FeaTypes.Add(lInfo);

            // The Smith P63 task (a rigid footing pushed down step by step) shows the displacements
            // and strains of its elements; its load-settlement results go to the table.
            lInfo = new FeaTypeInfo(FeaType.SmithP63, App.Dict.GetValue("LBL_NONLINEARFOUNDATIONTASK").ToString(), CalcType.Displacement);

            lInfo.AddValueInfo(new GraphValueInfo(App.Dict.GetValue("FEA_VERTMOVE").ToString(), "v", App.Dict.GetValue("UNT_M").ToString()));
            lInfo.AddValueInfo(new GraphValueInfo(App.Dict.GetValue("FEA_HORIZMOVE").ToString(), "u", App.Dict.GetValue("UNT_M").ToString()));
            // Strain entries carry an empty unit string.
            lInfo.AddValueInfo(new GraphValueInfo(App.Dict.GetValue("FEA_HORIZSTRAIN").ToString(), "stx", ""));
            lInfo.AddValueInfo(new GraphValueInfo(App.Dict.GetValue("FEA_VERTSTRAIN").ToString(), "stz", ""));
            lInfo.AddValueInfo(new GraphValueInfo(App.Dict.GetValue("FEA_SHEARSTRAIN").ToString(), "stxz", ""));
            FeaTypes.Add(lInfo);

            // The thermal task has a single result value, whose label is a fixed string rather
            // than a dictionary lookup.
            lInfo = new FeaTypeInfo(FeaType.ClmFeaTherm, App.Dict.GetValue("LBL_THERMOTASK").ToString(), CalcType.Freeze);

            lInfo.AddValueInfo(new GraphValueInfo("Температура конечная", "temp", App.Dict.GetValue("UNT_GRADC").ToString()));
            FeaTypes.Add(lInfo);
        }

        #endregion

        #region Данные для отображения в окне редактирования

        /// <summary>
        /// These are plain public fields: assigning them raises no change notice, so bound controls
        /// see new values only when some other notification makes them re-read.
        /// </summary>
        public int CurrFeaIndex;
        /// <summary>
        /// ResNone means there are no results. The selection setters then skip ViewGraph, and
        /// IsFeaDataVis, IsPrevNextGroupVis and IsGeoSectionVisFrm also react to it.
        /// </summary>
        public ResultType LastResult;
        public int? NodeNum;
        public bool? cbshowcolors;
        public bool? cbshowmesh;
        public bool? cbshownodes;
        public bool? cbshowload;
        public bool cboldpos;
        public bool cbvector;

        /// <summary>
        /// Visible only when the shared CalcType is Slope; IsNotClFeaVis is its exact complement.
        /// Assigning any value discards it and only raises a change notice, so bindings re-read the
        /// getter.
        /// </summary>
        public Visibility IsClFeaVis
        {
            get
            {
                if (_Visualization.CalcType == CalcType.Slope)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            set
            {
                OnPropertyChanged("IsClFeaVis");
            }
        }

        public Visibility IsNotClFeaVis
        {
            get
            {
                if (_Visualization.CalcType != CalcType.Slope)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            set
            {
                OnPropertyChanged("IsNotClFeaVis");
            }
        }

        /// <summary>
        /// Holds the active quantity, whichever list it came from; FeaTypeExpValues checks it for
        /// null to decide whether to pick a default.
        /// </summary>
        public GraphValueInfo SelectedValue
        {
            get; set;
        }

        public GraphValueInfo SelectedValueExp
        {
            get; set;
        }

        /// <summary>
        /// Selecting a result quantity also clears the input selection, so after either Frm setter
        /// at most one of SelectedValueInp and SelectedValueExp is non-null.
        /// </summary>
        public GraphValueInfo SelectedValueExpFrm
        {
            get
            {
                return SelectedValueExp;
            }
            set
            {
                this.SelectedValue = value;
                this.SelectedValueInp = null;
                this.SelectedValueExp = value;
                OnPropertyChanged("SelectedValueInpFrm");
                OnPropertyChanged("SelectedValueExpFrm");
                OnPropertyChanged("SelectedValue");
                // GraphValInfo is set before ViewGraph so the redraw uses the new value. Without
                // results (LastResult is ResNone) only the selection changes.
                this._Visualization.GraphValInfo = value;
                if (LastResult != ResultType.ResNone)
                {
                    ViewGraph(true, true, false, false);
                }
            }
        }

        public GraphValueInfo SelectedValueInp
        {
            get; set;
        }

        /// <summary>
        /// Mirror of SelectedValueExpFrm for input quantities: it clears the result selection,
        /// publishes the value to GraphValInfo and redraws only when results exist.
        /// </summary>
        public GraphValueInfo SelectedValueInpFrm
        {
            get
            {
                return SelectedValueInp;
            }
            set
            {
                this.SelectedValue = value;
                this.SelectedValueInp = value;
                this.SelectedValueExp = null;
                OnPropertyChanged("SelectedValueInpFrm");
                OnPropertyChanged("SelectedValueExpFrm");
                OnPropertyChanged("SelectedValue");
                this._Visualization.GraphValInfo = value;
                if (LastResult != ResultType.ResNone)
                {
                    ViewGraph(true, true, false, false);
                }
            }
        }

        /// <summary>
        /// Rebuilt on every read, so each binding refresh yields a new collection.
        /// </summary>
        public ObservableCollection<GraphValueInfo> FeaTypeInpValues
        {
            get
            {
                ObservableCollection<GraphValueInfo> lDict = new ObservableCollection<GraphValueInfo>();

                FeaTypeInfo lType = FeaTypes.FirstOrDefault(x => x.FType == _Visualization.FeaType);
                GraphValueInfo lValue;

                // With no task type or a thermal one, the only input quantity is the initial
                // temperature under the key inptemp, in degrees Celsius.
                if (_Visualization.FeaType == FeaType.NULL || _Visualization.FeaType == FeaType.ClmFeaTherm || _Visualization.FeaType == FeaType.ClmFeaTherm3D)
                {
                    lValue = new GraphValueInfo("Температура начальная", "inptemp", "°C");
                    lDict.Add(lValue);
                }
                else
                {
                    // Otherwise there is one entry per approximation that has a source data type.
                    // Its key is inp plus the type's mnemo (mnemo E gives inpE), and its label and
                    // unit come from the Chartype, or else from the type read as Paramtype.
                    foreach (ApproxyInfo lApprox in _Visualization.ApproxyList.Where(x => x.SrcDataType != null))
                    {
                        if (lApprox.SrcDataType != null && lApprox.SrcDataType is Chartype)
                        {
                            lValue = new GraphValueInfo((lApprox.SrcDataType as Chartype).charnm, "inp" + lApprox.SrcDataType.mnemo, (lApprox.SrcDataType as Chartype).unitsNm);
                        }
                        else
                        {
                            lValue = new GraphValueInfo((lApprox.SrcDataType as Paramtype).parnm, "inp" + lApprox.SrcDataType.mnemo, (lApprox.SrcDataType as Paramtype).parunt);
                        }
                        lDict.Add(lValue);
                    }
                }

                return lDict;
            }
        }

        /// <summary>
        /// Copies the ValueInfoList of the FeaTypes entry that matches the current task type; with
        /// no match the list stays empty.
        /// </summary>
        public ObservableCollection<GraphValueInfo> FeaTypeExpValues
        {
            get
            {
                ObservableCollection<GraphValueInfo> lDict = new ObservableCollection<GraphValueInfo>();

                FeaTypeInfo lType = FeaTypes.FirstOrDefault(x => x.FType == _Visualization.FeaType);
                if (lType != null)
                foreach (GraphValueInfo lValue in lType.ValueInfoList)
                {
                    lDict.Add(lValue);
                }

                // Reading this property has a side effect. When nothing is selected yet, it
                // selects the first entry through SelectedValueExpFrm, which sets GraphValInfo and
                // redraws if results exist. For the slope task that first entry is u; for the
                // elastic task it is v.
                if (lDict.Count > 0 && SelectedValue == null)
                {
                    SelectedValueExpFrm = lDict[0];
                    OnPropertyChanged("SelectedValueInpFrm");
                    OnPropertyChanged("SelectedValueExpFrm");
                }

                return lDict;
            }
        }

        /// <summary>
        /// The result panel shows once LastResult is anything but ResNone; the setter ignores its
        /// value and just re-notifies.
        /// </summary>
        public Visibility IsFeaDataVis
        {
            get
            {
                if (LastResult == ResultType.ResNone)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            set
            {
                OnPropertyChanged("IsFeaDataVis");
            }
        }

        /// <summary>
        /// Collapsed for slope calculations and whenever there is no result.
        /// </summary>
        public Visibility IsPrevNextGroupVis
        {
            get
            {
                if (_Visualization.CalcType == CalcType.Slope || LastResult == ResultType.ResNone)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            set
            {
                OnPropertyChanged("IsPrevNextGroupVis");
            }
        }

        public Visibility IsGeoSectionVis
        {
            get; set;
        }

        /// <summary>
        /// The getter writes IsGeoSectionVis as a side effect: Collapsed only when there are no
        /// results and the 3D view is visible, Visible otherwise. Because ShowScene sets the 3D
        /// flag true, before any result exists this resolves to Collapsed.
        /// </summary>
        public Visibility IsGeoSectionVisFrm
        {
            get
            {
                if (LastResult == ResultType.ResNone && Is3DVisible == System.Windows.Visibility.Visible)
                {
                    this.IsGeoSectionVis = Visibility.Collapsed;
                    return Visibility.Collapsed;
                }
                else
                {
                    this.IsGeoSectionVis = Visibility.Visible;
                    return Visibility.Visible;
                }
            }
            set
            {
                this.IsGeoSectionVis = value;
            }
        }

        public System.Windows.Media.ImageSource ImgSrc { get; set; }

        public ObservableCollection<HorSect3D> HorSections { get; set; }

        #endregion

        #region Модели 3Д Сцены

        /// <summary>
        /// Model type last used by BuildScene; ShowScene picks which models to add according to it.
        /// </summary>
        public Model3DType ModelType { get; private set; }
        /// <summary>
        /// checkcb is handed to ShowScene unchanged. needprepare false skips PrepareModel and
        /// reuses the prepared data, and Model3DType.Null means the type is taken from Settings.
        /// </summary>
        public void BuildScene(int checkcb = 0, bool needprepare = true, Model3DType pModelType = Model3DType.Null)
        {
            // Section 0 is built before the type is known, so ModelSection is replaced even for
            // non-section models, and the Section3D check below reads its points.
            _Visualization.ModelSection = new models.ModelSection(_Visualization.Settings, 0);
            ModelType = pModelType;
            if(pModelType == Model3DType.Null)
                ModelType = _Visualization.Settings.ModelType;
            if (ModelType == Model3DType.Section3D)
            {
                // Fewer than two section points give no direction, so the user is asked to draw
                // one and nothing else is rebuilt: ModelInfo, CylinderInfo and the scene keep
                // their previous content.
                if (_Visualization.ModelSection.SectionPoints.Count() < 2)
                {
                    MessageBox.Show(App.Dict.GetValue("MSG_NO_SECTION", "Покажите направление разреза на ситуационном плане").ToString());
                    return;
                }
            }
            if (needprepare)
                _Visualization.PrepareModel(ModelType == Model3DType.Cubic);
            CylinderInfo = _Visualization.GetTpCylinders();
            // These collections are replaced rather than cleared, and only HorSections gets a
            // change notice below. The type blocks are separate ifs, but ModelType holds one
            // value, so at most one runs; a type that matches none leaves ModelInfo empty.
            ModelInfo = new ObservableCollection<GeometryModel3D>();
            HorSections = new ObservableCollection<HorSect3D>();
            if (ModelType == Model3DType.Cubic)
            {
                foreach (GeometryModel3D model in _Visualization.GetCubeModels())
                    ModelInfo.Add(model);
            }
            if (ModelType == Model3DType.OneBlock)
            {
                foreach (GeometryModel3D model in _Visualization.GetSurfModels(new IsoBarSettings() { NeedIsolines = _Visualization.Settings.Settings2D.NeedIsolines, RasterFill = _Visualization.Settings.Settings2D.RasterFill }))
                    ModelInfo.Add(model);
            }
            if (ModelType == Model3DType.Section3D)
            {
                for (int sectIndex = 0; sectIndex < _Visualization.Settings.Sections.Count; sectIndex++)
                {
                    // Index 0 was created at the top, so new sections are made only from index 1
                    // on; after the loop ModelSection holds the last section.
                    if (sectIndex > 0)
                        _Visualization.ModelSection = new ModelSection(_Visualization.Settings, sectIndex);
                    foreach (GeometryModel3D model in _Visualization.GetSect3DModels(new IsoBarSettings() { NeedIsolines = _Visualization.Settings.Settings2D.NeedIsolines, RasterFill = _Visualization.Settings.Settings2D.RasterFill }))
                        ModelInfo.Add(model);
                }
                // ShowAxis is called here with true and again inside ShowScene with showTPNames.
                ShowAxis(true);
            }
            if (ModelType == Model3DType.HorizontalSections)
            {
                int lIndex = 0;
                // Each model is paired by position with HorSectDepths, so the depth list must have
                // at least as many entries as models returned. The HorSect3D entries decide which
                // layers ShowScene draws.
                foreach (GeometryModel3D model in _Visualization.GetHorSect3DModels(new IsoBarSettings() { NeedIsolines = _Visualization.Settings.Settings2D.NeedIsolines, RasterFill = _Visualization.Settings.Settings2D.RasterFill }))
                {
                    ModelInfo.Add(model);
                    HorSections.Add(new HorSect3D(model, _Visualization.HorSectDepths[lIndex].ToString(), this));
                    lIndex++;
                }
            }
            OnPropertyChanged("HorSections");
            ShowScene(checkcb);
        }
        #endregion

        #region Отображение сцены

        /// <summary>
        /// Redraws with the checkcb of the last ShowScene call; C# picks this overload over the
        /// optional-parameter one for a call with no arguments.
        /// </summary>
        public void ShowScene()
        {
            ShowScene(CheckCb);
        }

        /// <summary>
        /// Remembers the last checkcb so the parameterless ShowScene repeats the same content
        /// choice.
        /// </summary>
        private int CheckCb = 0;

        /// <summary>
        /// checkcb selects the content: 0 draws cylinders and models, 1 models only, 2 cylinders
        /// only, and any other value leaves only the light and objects. Requires CylinderInfo,
        /// ModelInfo and HorSections from a prior BuildScene.
        /// </summary>
        public void ShowScene(int checkcb = 0)
        {
            CheckCb = checkcb;
            _Is2DVisible = true;
            _Is3DVisible = true;
            OnPropertyChanged("Is2DVisible");
            OnPropertyChanged("Is3DVisible");
            _MainCanvas.Children.Clear();
            _VPCanvas.Children.Clear();

            showTPNames = checkcb == 0 || checkcb == 2;

            // Camera distance scales with the model extents; for example, Width 100 and Length 60
            // give 160.
            _CamDistance = _Visualization.Width + _Visualization.Length;

            Model3DGroup lModelGroup = new Model3DGroup();
            // The light goes in first, so every scene built here is lit the same way.
            lModelGroup.Children.Add(_Light);
            if (checkcb == 0 || checkcb == 2)
            {
                foreach (TPCylinderSet lSet in CylinderInfo)
                {
                    foreach (TPCylinder lCyl in lSet.CylinderSet)
                    {
                        MeshGeometry3D lModel = new MeshGeometry3D();
                        // Each cylinder runs from EndPoint along Axis and is colored by its own
                        // CylColor.
                        GeoUtils.AddCylinder(lModel, lCyl.EndPoint, lCyl.Axis, _CylDiameter / 2, _CylNumSides);
                        GeometryModel3D lModel3D = new GeometryModel3D(lModel, new DiffuseMaterial(new SolidColorBrush(lCyl.CylColor)));
                        lModelGroup.Children.Add(lModel3D);
                    }
                }
            }
            // The four type checks below share the same condition; only the block matching
            // ModelType adds its models and calls ShowAxis.
            if (checkcb == 0 || checkcb == 1)
            {
                if (ModelType == Model3DType.Cubic)
                {
                    foreach (GeometryModel3D lModel3D in ModelInfo)
                    {
                        lModelGroup.Children.Add(lModel3D);
                    }
                    ShowAxis(showTPNames);
                }
            }
            if (checkcb == 0 || checkcb == 1)
            {
                if (ModelType == Model3DType.OneBlock)
                {
                    foreach (GeometryModel3D lModel3D in ModelInfo)
                    {
                        lModelGroup.Children.Add(lModel3D);
                    }
                    ShowAxis(showTPNames);
                }
            }
            if (checkcb == 0 || checkcb == 1)
            {
                if (ModelType == Model3DType.Section3D)
                {
                    foreach (GeometryModel3D lModel3D in ModelInfo)
                    {
                        lModelGroup.Children.Add(lModel3D);
                    }
                    ShowAxis(showTPNames);
                }
            }
            if (checkcb == 0 || checkcb == 1)
            {
                if (ModelType == Model3DType.HorizontalSections)
                {
                    foreach (GeometryModel3D lModel3D in ModelInfo)
                    {
                        // Matching is by reference against the HorSect3D built with that model, so
                        // only layers whose IsChecked is true are drawn.
                        if (HorSections.FirstOrDefault(x => x.Model == lModel3D && x.IsChecked) != null)
                        {
                            lModelGroup.Children.Add(lModel3D);
                        }
                    }
                    ShowAxis(showTPNames);
                }
            }
            // Objects are added only when ObjModelNeeded is set, and only those with at least one
            // line.
            if (_Visualization.ObjModelNeeded)
            {
                foreach (var lCol in _Visualization.ObjectList.Where(x => x.Lines.Count > 0))
                {
                    _Visualization.VisData.ConvertCoordinates(new Point3D(lCol.X, lCol.Y, lCol.embedment));
                    lModelGroup.Children.Add(lCol.Get3DModelV2(_Visualization));
                }
            }

            ModelVisual3D lModelVisual3D = new ModelVisual3D();
            lModelVisual3D.Content = lModelGroup;
            // After this the viewport holds a single visual, replacing whatever was shown before.
            _MainViewport.Children.Clear();
            _MainViewport.Children.Add(lModelVisual3D);

            // These change notices make bindings re-read the camera properties after the camera
            // distance has changed.
            OnPropertyChanged("camPos");
            OnPropertyChanged("lookDir");
            OnPropertyChanged("upDir");
            ShowScale();
        }

        #endregion

        #region Property

        private ObservableCollection<GeometryModel3D> ModelInfo;

        private ObservableCollection<TPCylinderSet> CylinderInfo;

        public Visibility Is2DVisible
        {
            get
            {
                if (_Is2DVisible)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        public Visibility Is3DVisible
        {
            get
            {
                if (_Is3DVisible)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        #endregion
    }
}
