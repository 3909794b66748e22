/*
 * View model for choosing surfaces. It builds a checkable list from an id-to-name dictionary, with
 * every entry checked and both shifts set to zero. UpdateResult copies the ids of the entries
 * still checked into Result, which the caller reads once the dialog closes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace dorvatra.forms
{
    public class SelectSurf_ViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<SurfaceInfo> Surfaces { get; private set; }
        public double XShift { get; set; }
        public double YShift { get; set; }

        /// <summary>
        /// Stays empty until UpdateResult runs. Each run clears it and refills it, so it holds only
        /// the latest selection.
        /// </summary>
        public List<string> Result = new List<string>();

        public SelectSurf_ViewModel(Dictionary<string, string> SurfaceNames)
        {
            Surfaces = new ObservableCollection<SurfaceInfo>();
            // Entries follow the dictionary's enumeration order. Since all start checked,
            // accepting without changes returns every id.
            foreach (KeyValuePair<string, string> surf in SurfaceNames)
                Surfaces.Add(new SurfaceInfo() { Id = surf.Key, Name = surf.Value, Checked = true });
            XShift = 0.0;
            YShift = 0.0;
        }

        public void UpdateResult()
        {
            Result.Clear();
            // Ids keep the order of Surfaces. For example, with three surfaces and the second
            // unchecked, Result holds the first and third ids.
            IEnumerable<SurfaceInfo> res = Surfaces.Where(x => x.Checked);
            foreach (SurfaceInfo surf in res)
                Result.Add(surf.Id);
        }
        #region Support
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// When prop is omitted, CallerMemberName fills it with the calling member's name.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        #endregion
    }
}
