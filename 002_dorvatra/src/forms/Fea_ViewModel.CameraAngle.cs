/*
 * Holds two camera angles; setting either stores it, raises change notices for camPos, lookDir and
 * upDir, then calls ShowAxis again with the current showTPNames value.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using System.ComponentModel;





namespace dorvatra.forms
{
    public partial class Fea_ViewModel : INotifyPropertyChanged
    {
        public double CamXAngle
        {
            get
            {
                return _CamXAngle;
            }
            set
            {
                // Stored before the notices go out, so any getter read in response already sees
                // the new value.
                _CamXAngle = value;
                OnPropertyChanged("camPos");
                OnPropertyChanged("lookDir");
                OnPropertyChanged("upDir");
                this.ShowAxis(this.showTPNames);
            }
        }

        public double CamYAngle
        {
            get
            {
                return _CamYAngle;
            }
            set
            {
                // Same order as the X angle setter, and it uses the same three notice names.
                _CamYAngle = value;
                OnPropertyChanged("camPos");
                OnPropertyChanged("lookDir");
                OnPropertyChanged("upDir");
                this.ShowAxis(this.showTPNames);
            }
        }
    }
}
