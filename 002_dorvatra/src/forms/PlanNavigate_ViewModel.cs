/*
 * Builds a flat list of the project's buildings and their test places, each with a label, name and
 * coordinates. It also records whether the user confirmed a selection.
 */
using dorvatra.common;
using dorvatra.models;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace dorvatra.forms
{
    public class PlanNavigate_ViewModel : INotifyPropertyChanged
    {
        public PlanObject SelectedPlanObject { get; set; }
        /// <summary>
        /// Set only by OnSelect and never reset back to false.
        /// </summary>
        public bool MustSelect { get; private set; }
        public ObservableCollection<PlanObject> PlanObjects { get; private set; }


        /// <summary>
        /// The plan argument is not used by this constructor.
        /// </summary>
        public PlanNavigate_ViewModel(GeoRadarPlan pPlan = null)
        {
            MustSelect = false;
            SelectCommand = new SimpleCommand() { ExecuteDelegate = x => OnSelect() };
            PlanObjects = new ObservableCollection<PlanObject>();
            UpdateList();
        }

        public void UpdateList()
        {
            PlanObjects.Clear();
            foreach (Building b in App.prj.Buildings)
            {
                // Only buildings of type Building are listed themselves. The test places of every
                // building are listed regardless of its type.
                if (b.ObjType==ObjTypes.Building)
                    PlanObjects.Add(new PlanObject() { ObjectType = App.Dict.GetValue("MSG_PLANOBJECT", "Объект", false).ToString(), ObjectName = b.nm, X = b.X, Y=b.Y });
                foreach (TestPlace tp in b.TestPlaces)
                    PlanObjects.Add(new PlanObject() { ObjectType = App.Dict.GetValue("MSG_PLANTESTPLACE", "Выработка", false).ToString(), ObjectName = tp.nm, X = tp.x, Y=tp.y });
            }
        }

        /// <summary>
        /// Does nothing when no object is selected, so MustSelect stays false.
        /// </summary>
        public void OnSelect()
        {
            if (SelectedPlanObject != null)
                MustSelect = true;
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
        public SimpleCommand SelectCommand { get; set; }
        #endregion
    }
}
