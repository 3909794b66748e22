/*
 * Wraps one geological section as a checkable row of the geomodel view model's section list. The
 * Checked setter stores the flag and has the view model rewrite the selected settings and redraw
 * the plan. SetChecked stores the flag and notifies bindings without saving.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace dorvatra.forms
{
    public class SectionInfo : INotifyPropertyChanged
    {
        private GeoModel_ViewModel _VM;
        private bool _Checked;


        public SectionInfo(GeoModel_ViewModel pVM)
        {
            _VM = pVM;
        }
        public dorvatra.models.GeoSection Section { get; set; }
        public bool Checked
        {
            get { return _Checked; }
            // SaveSettings reads the flags of all rows, so the field is stored first. No change
            // event is raised here.
            set { _Checked = value; _VM.SaveSettings(); }
        }
        public String Name
        {
            get
            {
                if (Section != null)
                {
                    return Section.nm;
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Used while stored settings are applied to the rows, so no save runs part-way through the
        /// update.
        /// </summary>
        public void SetChecked(bool pChecked)
        {
            _Checked = pChecked;
            OnPropertyChanged("Checked");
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
    }
}
