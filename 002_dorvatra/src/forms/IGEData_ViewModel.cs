/*
 * Backs the IGE editor for one test place and keeps two lists of drawable bands. RobertsonLayers
 * merges the test's layers into runs of equal soil type. IGELayers mirrors the test place's IGE
 * list. Both lists are built with the shared _Scale, so every zoom or reset rebuilds both. Each
 * IGE edit (add, delete, auto-generate) changes IGEData first and then rebuilds IGELayers. Saving
 * writes the IGE list back before saving the test place.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections.ObjectModel;
using DBUtil;
using dorvatra.common;
using dorvatra.models;
using System.Windows.Media;

namespace dorvatra.forms
{
    public partial class IGEData_ViewModel : INotifyPropertyChanged
    {
        private TestPlace _TestPlace;
        private LayerView _SelectedIGE;
        /// <summary>
        /// Drawing units per unit of depth. It is copied into each LayerView when that view is
        /// created, which is why a scale change rebuilds the views.
        /// </summary>
        private double _Scale;

        public ObservableCollection<LayerView> RobertsonLayers { get; set; }

        public ObservableCollection<LayerView> IGELayers { get; set; }

        /// <summary>
        /// The setter raises no PropertyChanged event. The delete command's CanExecute reads the
        /// backing field.
        /// </summary>
        public LayerView SelectedIGE
        {
            get { return this._SelectedIGE; }
            set { this._SelectedIGE = value; }
        }

        /// <summary>
        /// Merges consecutive layers with the same soil type into one band. Example: depths/types
        /// (0,A),(1,A),(2,B),(3,B) give the bands 0–2 in A's colour and 2–3 in B's colour.
        /// </summary>
        public void UpdateRobertsonLayers()
        {
            RobertsonLayers.Clear();
            Test test = this._TestPlace.GetTest();
            double StartH = 0.0;
            double EndH = 0.0;
            int SoilType = -1;
            // A null test leaves the list empty. With a test that has no layers, the final band is
            // still added, spanning 0 to 0 with the colour looked up for -1.
            if (test != null)
            {
                foreach (Layer layer in test.layers)
                {
                    if (SoilType != layer.soiltype)
                    {
                        // A type change closes the previous run at the current layer's depth, so
                        // each band ends where the next type starts.
                        if (SoilType != -1)
                        {
                            LayerView layerView = new LayerView()
                            {
                                StartH = StartH,
                                EndH = layer.depth,
                                Color = new SolidColorBrush(Helper.getColor(App.soiltypes.GetSoilTypeColor(SoilType))),
                                BrushColor = Helper.getColor(App.soiltypes.GetSoilTypeColor(SoilType)),
                                Scale = this._Scale
                            };
                            this.RobertsonLayers.Add(layerView);
                        }
                        else if (layer.depth > 0.0)
                        {
                            LayerView layerView2 = new LayerView()
                            {
                                StartH = 0.0,
                                EndH = layer.depth,
                                Color = new SolidColorBrush(Colors.Gray),
                                BrushColor = Colors.Gray,
                                Scale = this._Scale
                            };
                            this.RobertsonLayers.Add(layerView2);
                        }
                        StartH = layer.depth;
                        SoilType = layer.soiltype;
                    }
                    // Tracks the depth of the last layer seen. That depth becomes the bottom of
                    // the final band.
                    EndH = layer.depth;
                }
                // The last run is never closed inside the loop, so it is added here.
                LayerView layerView3 = new LayerView()
                {
                    StartH = StartH,
                    EndH = EndH,
                    Color = new SolidColorBrush(Helper.getColor(App.soiltypes.GetSoilTypeColor(SoilType))),
                    BrushColor = Helper.getColor(App.soiltypes.GetSoilTypeColor(SoilType)),
                    Scale = this._Scale
                };
                this.RobertsonLayers.Add(layerView3);
            }
        }

        public void UpdateIGELayers()
        {
            IGELayers.Clear();
            foreach (TPIGEItem tpigeItem in _TestPlace.IGEData.IGEList)
            {
                LayerView layerView = new LayerView(tpigeItem, _Scale);
                IGELayers.Add(layerView);
            }
        }


        

        public IGEData_ViewModel(TestPlace ptestPlace)
        {
            _TestPlace = ptestPlace;
            RobertsonLayers = new ObservableCollection<LayerView>();
            IGELayers = new ObservableCollection<LayerView>();
            OnResetScale();
            AddIGECommand = new SimpleCommand() { ExecuteDelegate = x => OnAddIGE() };
            DelIGECommand = new SimpleCommand() { ExecuteDelegate = x => OnDelIGE(), CanExecuteDelegate = x => CanDelIGE() };
            AutoIGECommand = new SimpleCommand() { ExecuteDelegate = x => OnAutoIGE() };
            ZoomInCommand = new SimpleCommand() { ExecuteDelegate = x => OnZoomIn() };
            ZoomOutCommand = new SimpleCommand() { ExecuteDelegate = x => OnZoomOut() };
            ResetZoomCommand = new SimpleCommand() { ExecuteDelegate = x => OnResetScale() };
            SaveCommand = new SimpleCommand() { ExecuteDelegate = x => OnSave() };
        }

        public bool CanDelIGE()
        {
            return (_SelectedIGE != null);
        }

        /// <summary>
        /// Replaces every IGE with one per Robertson band, including any leading gray band, and
        /// copies each band's depth range and colour.
        /// </summary>
        private void OnAutoIGE()
        {
            _TestPlace.IGEData.Clear();
            foreach (LayerView li in RobertsonLayers)
                _TestPlace.IGEData.AddIGE(li.StartH,li.EndH,li.ColorStr);
            UpdateIGELayers();
        }

        /// <summary>
        /// Adds an IGE below the last one, down to the test depth (1 m thick where the IGEs
        /// already reach it).
        /// </summary>
        private void OnAddIGE()
        {
            // Example: with a test depth of 10, IGEs reaching 4 give a new IGE from 4 to 10. IGEs
            // reaching 10 or deeper give 10 to 11.
            double from = _TestPlace.IGEData.IGEList.Count > 0 ? _TestPlace.IGEData.IGEList.Max(x => x.DepthTo) : 0;
            double to = from < _TestPlace.testdepth ? _TestPlace.testdepth : from + 1;
            _TestPlace.IGEData.AddIGE(from, to, "255|255|255|255");
            UpdateIGELayers();
        }

        private void OnDelIGE()
        {

            // Relies on the command's CanExecute to keep this from running with no selection.
            _TestPlace.IGEData.DelIGE(SelectedIGE.IgeItem);
            UpdateIGELayers();
        }

        public void OnResetScale()
        {
            // Fits the whole test depth into 480 units. Example: a test depth of 12 gives a scale
            // of 40.
            this._Scale = 480.0 / this._TestPlace.testdepth;
            this.UpdateRobertsonLayers();
            // Both lists are rebuilt because every view holds its own copy of the scale.
            this.UpdateIGELayers();
        }

        public void OnZoomIn()
        {
            // Zoom in and zoom out use the same factor of 1.5, so one of each restores the
            // previous scale.
            this._Scale *= 1.5;
            this.UpdateRobertsonLayers();
            this.UpdateIGELayers();
        }

        public void OnZoomOut()
        {
            this._Scale /= 1.5;
            this.UpdateRobertsonLayers();
            this.UpdateIGELayers();
        }

        public void OnSave()
        {
            // The IGE list is synced first, so that Save runs with the current list.
            _TestPlace.IGEData.UpdateIGEListXml();
            _TestPlace.Save();
        }


        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        #endregion

        #region Commands
        public SimpleCommand AddIGECommand { get; set; }
        public SimpleCommand SaveCommand { get; set; }
        public SimpleCommand DelIGECommand { get; set; }
        public SimpleCommand AutoIGECommand { get; set; }
        public SimpleCommand ZoomInCommand { get; set; }
        public SimpleCommand ZoomOutCommand { get; set; }
        public SimpleCommand ResetZoomCommand { get; set; }
        #endregion
    }
}
