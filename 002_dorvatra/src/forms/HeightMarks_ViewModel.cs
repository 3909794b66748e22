/*
 * Lists the relief marks of all buildings as one flat list and opens AddHeightMark_Form to edit or
 * add a mark. SelectedHM holds the mark that the dialog works on. After the dialog saves or
 * deletes a mark, UpdateList rebuilds HeightMarks from App.prj.Buildings, so the list always
 * follows the buildings' Relief collections.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using dorvatra.common;
using dorvatra.models;

namespace dorvatra.forms
{
    public class HeightMarks_ViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public BuildingRelief SelectedHM { get; set; }
        public ObservableCollection<BuildingRelief> HeightMarks { get; private set; }
        public HeightMarks_ViewModel(GeoRadarPlan pPlan = null)
        {
            OpenCommand = new SimpleCommand { ExecuteDelegate = x => OnOpen() };
            AddCommand = new SimpleCommand { ExecuteDelegate = x => OnAdd() };
            HeightMarks = new ObservableCollection<BuildingRelief>();
            UpdateList();
        }
        public void UpdateList()
        {
            // The same collection instance is cleared and refilled, and its setter is private, so
            // views bound to it see the changes through collection notifications.
            HeightMarks.Clear();
            // The order is by building, then by each building's Relief. For example, buildings
            // with marks [a, b] and [c] give a, b, c.
            foreach (var x in App.prj.Buildings)
                foreach (var y in x.Relief)
                    HeightMarks.Add(y);

        }
        public void OnOpen()
        {
            if (SelectedHM != null)
            {
                var vm = new AddHeightMark_ViewModel(SelectedHM, false);
                var frm = new AddHeightMark_Form { DataContext = vm };
                frm.ShowDialog();
                // MustSave and MustDel are checked one after the other, not as alternatives.
                if (vm.MustSave)
                {
                    SelectedHM.Save();
                    UpdateList();
                }
                if (vm.MustDel)
                {
                    // The owning building is found by ParentId before Delete. The mark is then
                    // removed from that building's Relief, so the refreshed list drops it.
                    var building = App.prj.GetBuilding(SelectedHM.ParentId);
                    
                    SelectedHM.Delete();
                    building.Relief.Remove(SelectedHM);

                    UpdateList();
                }
            }
        }

        public void OnAdd()
        {
            var id = 0;
            // A new mark starts with id 0 under the first building, so nothing is added when the
            // project has no buildings.
            if (!App.prj.Buildings.Any())
                return;
            SelectedHM = new BuildingRelief(id, 0, 0, 0, "", App.prj.Buildings.First().id);

            var vm = new AddHeightMark_ViewModel(SelectedHM, false);
            var frm = new AddHeightMark_Form { DataContext = vm };
            frm.ShowDialog();
            if (vm.MustSave)
            {
                // ParentId is read after the dialog closes, so the mark goes to whichever building
                // it names then, starting from the first building's id.
                var building = App.prj.GetBuilding(SelectedHM.ParentId);
                building.Relief.Add(SelectedHM);

                SelectedHM.Save();
                UpdateList();
            }
            else
            {
                // Any other answer undoes the add. The mark is passed to Delete and to
                // Relief.Remove, even though it was never put into Relief.
                var building = App.prj.GetBuilding(SelectedHM.ParentId);

                SelectedHM.Delete();
                building.Relief.Remove(SelectedHM);

                UpdateList();
            }
        }

        public SimpleCommand OpenCommand { get; set; }
        public SimpleCommand AddCommand { get; set; }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string prop = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
            }
        }
    }
}
