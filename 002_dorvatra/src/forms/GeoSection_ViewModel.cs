/*
 * Backs GeoSection_Form as its data context and lets the user rename or delete one section. The
 * constructor copies the section's nm into the editable Name. Three commands lead to save, delete
 * and close. Save and a confirmed delete both call the section's Save and then close the form.
 * Cancel only closes, so an edited Name is dropped.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using dorvatra.common;
using dorvatra.models;
using ZedGraph;

namespace dorvatra.forms
{
    public class GeoSection_ViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private GeoSection _Section;
        public string Name { get; set; }

        public GeoSection_ViewModel(GeoSection pSection)
        {
            _Section = pSection;
            Name= pSection.nm;

            // Each command ignores its parameter and calls the matching method on this view model.
            CancelCommand = new SimpleCommand { ExecuteDelegate = x => OnClose() };
            DeleteCommand = new SimpleCommand { ExecuteDelegate = x => OnDelete() };
            SaveCommand = new SimpleCommand { ExecuteDelegate = x => OnSave() };
        }
        public void OnDelete()
        {
            // Both texts are looked up in App.Dict by key, with the Russian text passed as the
            // second argument.
            if (MessageBox.Show(App.Dict.GetValue("MSG_DELGEOPLAN", "Удалить блок?").ToString(), App.Dict.GetValue("MSG_DELGEOPLAN_HEAD", "Удаление").ToString(), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // Runs only after the user answers Yes. The section is taken out of the project's
                // list, and saving the sections removes its rows.
                App.prj.GeoSections.Remove(_Section);
                _Section.Save();
                this.OnClose();
            }
        }
        public void OnSave()
        {
            // Name is copied back to the section only here, which is why Cancel leaves nm
            // unchanged.
            _Section.nm = Name;

            _Section.Save();
            this.OnClose();
        }
        public void OnClose()
        {
            // Closes the GeoSection_Form that is active at that moment. If none is active, nothing
            // closes, and SingleOrDefault would throw if more than one matched.
            var win = Application.Current.Windows.OfType<GeoSection_Form>().SingleOrDefault(x => x.IsActive);

                if (win != null)
                {
                  win.Close();
                }
            
        }

        public SimpleCommand CancelCommand { get; set; }
        public SimpleCommand DeleteCommand { get; set; }
        public SimpleCommand SaveCommand { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string prop = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
    }
}
