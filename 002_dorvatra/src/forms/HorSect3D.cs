/*
 * Holds one horizontal section's 3D geometry together with a display name and a visibility flag
 * for list binding in Fea_ViewModel. Toggling IsChecked asks the owning view model to redraw the
 * scene.
 */
using System.ComponentModel;
using System.Windows.Media.Media3D;
using dorvatra.common;
using dorvatra.models;



namespace dorvatra.forms
{
    /*
       Горизонтальные сечения в 3D сцене               INotifyPropertyChanged
    */
    public class HorSect3D : INotifyPropertyChanged
    {
        private bool _IsChecked = false;
        public GeometryModel3D Model { get; private set; }
        public string Name { get; private set; }
        private Fea_ViewModel VM;
        /// <summary>
        /// The setter calls VM.ShowScene but raises no PropertyChanged. The constructor writes the
        /// field directly, so a new section starts visible without triggering a redraw.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                _IsChecked = value;
                VM.ShowScene();
            }
        }

        public HorSect3D(GeometryModel3D pModel, string pName, Fea_ViewModel pVM)
        {
            Model = pModel;
            Name = pName;
            _IsChecked = true;
            VM = pVM;
        }

        /*-------------------- INotifyPropertyChanged -----------------------------*/
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
        }
    }

}
