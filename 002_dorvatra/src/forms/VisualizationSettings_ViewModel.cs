using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using dorvatra.models;

namespace dorvatra.forms
{
    /// <summary>
    /// Data context of the display settings of a 3D model view: model type, fill and isolines,
    /// depths of the horizontal sections, number of colours, objects. The values are edited here
    /// and written to the model settings by VUpdateObjects (the OK button).
    /// </summary>
    public class VisualizationSettings_ViewModel : INotifyPropertyChanged
    {
        private Model3DTypeInfo _ModelType;

        public VisualizationSettings_ViewModel(GeoVisualization pVisualization)
        {
            Visualization = pVisualization;
            GeoModelSettings s = pVisualization.Settings;

            ModelTypes = new ObservableCollection<Model3DTypeInfo>();
            ModelTypes.Add(new Model3DTypeInfo { modelType = Model3DType.Cubic, Name = App.Dict.GetValue("GEOM3D_CUBEELEMENTS", "Кубические элементы") + "" });
            ModelTypes.Add(new Model3DTypeInfo { modelType = Model3DType.OneBlock, Name = App.Dict.GetValue("GEOM3D_ONEBLOCK", "Непрерывная модель") + "" });
            ModelTypes.Add(new Model3DTypeInfo { modelType = Model3DType.HorizontalSections, Name = App.Dict.GetValue("GEOM3D_HORIZSECT", "Горизонтальные разрезы") + "" });
            ModelTypes.Add(new Model3DTypeInfo { modelType = Model3DType.Section3D, Name = App.Dict.GetValue("GEOM3D_VERTSECT", "Вертикальный разрез") + "" });
            _ModelType = ModelTypes.FirstOrDefault(x => x.modelType == s.ModelType) ?? ModelTypes[1];

            NeedIsolines = s.Settings2D.NeedIsolines;
            RasterFill = s.Settings2D.RasterFill;
            HorSectDepths = s.HorSectDepths;
            ColorsNum = s.ColorsNum > 0 ? s.ColorsNum : 7;
            ObjModelNeeded = pVisualization.ObjModelNeeded;
            ShowBoreHoles = s.ShowBoreHoles;
        }

        /// <summary> Visualization whose settings are edited </summary>
        public GeoVisualization Visualization { get; private set; }

        /// <summary> 3D model types to choose from </summary>
        public ObservableCollection<Model3DTypeInfo> ModelTypes { get; private set; }

        /// <summary> Chosen 3D model type </summary>
        public Model3DTypeInfo ModelType
        {
            get { return _ModelType; }
            set
            {
                _ModelType = value;
                OnPropertyChanged();
            }
        }

        /// <summary> Draw isolines </summary>
        public bool NeedIsolines { get; set; }

        /// <summary> Fill the value bands with their colours </summary>
        public bool RasterFill { get; set; }

        /// <summary> Depths of the horizontal sections, e.g. "1; 2.5; 5" </summary>
        public string HorSectDepths { get; set; }

        /// <summary> Number of colour bands </summary>
        public int ColorsNum { get; set; }

        /// <summary> Show the objects (buildings) in the scene </summary>
        public bool ObjModelNeeded { get; set; }

        /// <summary> Show the borehole columns </summary>
        public bool ShowBoreHoles { get; set; }

        /// <summary>
        /// Writes the edited values to the model settings. A new number of colours rebuilds the
        /// colour bands from the data.
        /// </summary>
        public void VUpdateObjects()
        {
            GeoModelSettings s = Visualization.Settings;
            if (_ModelType != null)
                s.ModelType = _ModelType.modelType;
            s.Settings2D.NeedIsolines = NeedIsolines;
            s.Settings2D.RasterFill = RasterFill;
            s.HorSectDepths = HorSectDepths ?? "";
            s.ShowBoreHoles = ShowBoreHoles;
            Visualization.ObjModelNeeded = ObjModelNeeded;
            if (ColorsNum > 0 && ColorsNum != s.ColorsNum)
            {
                s.ColorsNum = ColorsNum;
                Visualization.PrepareColors(true);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
