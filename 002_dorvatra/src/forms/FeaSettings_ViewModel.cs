using dorvatra.models;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace dorvatra.forms
{
    /// <summary>
    /// Data context of the FEA settings window and of the visualisation settings window opened
    /// from the FEA window. The numeric FEA settings are edited on Visualization directly; the
    /// analysis type and the display flags are held here and applied by UpdateObjects and
    /// VUpdateObjects (the windows' OK buttons).
    /// </summary>
    public class FeaSettings_ViewModel : INotifyPropertyChanged
    {
        private readonly Fea_ViewModel _VM;
        private FeaTypeInfo _SelectedFeaType;

        public FeaSettings_ViewModel(GeoVisualization pVisualization, Fea_ViewModel pVM)
        {
            Visualization = pVisualization;
            _VM = pVM;
            FeaTypes = pVM.FeaTypes;
            _SelectedFeaType = FeaTypes.FirstOrDefault(x => x.FType == pVisualization.FeaType);
            ShowColors = pVM.cbshowcolors;
            ShowMesh = pVM.cbshowmesh;
            ShowNodes = pVM.cbshownodes;
            ShowLoad = pVM.cbshowload;
            ShowOldPosition = pVM.cboldpos;
            ShowVectors = pVM.cbvector;
            ShowAxes = pVM.cbaxes;
        }

        /// <summary>
        /// The visualisation whose settings are edited
        /// </summary>
        public GeoVisualization Visualization { get; private set; }

        /// <summary>
        /// Analysis types to choose from
        /// </summary>
        public ObservableCollection<FeaTypeInfo> FeaTypes { get; private set; }

        /// <summary>
        /// Chosen analysis type; null keeps the current one
        /// </summary>
        public FeaTypeInfo SelectedFeaType
        {
            get { return _SelectedFeaType; }
            set
            {
                _SelectedFeaType = value;
                OnPropertyChanged();
            }
        }

        public bool? ShowColors { get; set; }

        public bool? ShowMesh { get; set; }

        public bool? ShowNodes { get; set; }

        public bool? ShowLoad { get; set; }

        /// <summary>
        /// Draw the mesh at the original node positions instead of the displaced ones
        /// </summary>
        public bool ShowOldPosition { get; set; }

        public bool ShowVectors { get; set; }

        public bool ShowAxes { get; set; }

        /// <summary>
        /// Applies the chosen analysis type (and its calculation type) and refreshes the FEA
        /// window's panels.
        /// </summary>
        public void UpdateObjects()
        {
            if (_SelectedFeaType != null)
            {
                Visualization.FeaType = _SelectedFeaType.FType;
                Visualization.CalcType = _SelectedFeaType.CalcType;
            }
            _VM.Refresh();
        }

        /// <summary>
        /// Applies the display flags and redraws the FEA view.
        /// </summary>
        public void VUpdateObjects()
        {
            _VM.cbshowcolors = ShowColors;
            _VM.cbshowmesh = ShowMesh;
            _VM.cbshownodes = ShowNodes;
            _VM.cbshowload = ShowLoad;
            _VM.cboldpos = ShowOldPosition;
            _VM.cbvector = ShowVectors;
            _VM.cbaxes = ShowAxes;
            _VM.ViewGraph(ShowColors, ShowMesh, ShowNodes, ShowLoad);
        }

        /// <summary>
        /// Opens the plan of the model section for editing.
        /// </summary>
        public void EditPlan()
        {
            _VM.EditPlan();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
