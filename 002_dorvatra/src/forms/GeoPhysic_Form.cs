/*
 * Manages georadar data blocks in the project's shared plan list and binds them to a WPF window.
 * GeoPhysic_ViewModel tracks the selected Plan and exposes four commands. Add, delete and layer
 * loading work on the selected plan, while save writes every plan in the list. Layer loading picks
 * files through a dialog, can widen a single pick to matching .txt files under its folder, and
 * passes them to the plan's ImportFiles behind a splash screen. TPInfo and SettingsInfo wrap a
 * test place and a settings object for list binding. The window itself only closes and opens help.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using System.IO;
using dorvatra.common;
using System.Windows.Threading;
using dorvatra.models;


namespace dorvatra.forms
{
    /*
       Информация о тестовом участке               INotifyPropertyChanged
    */
    public class TPInfo : INotifyPropertyChanged
    {
        private GeoModel_ViewModel _VM;
        private bool _Checked = false;
        /// <summary>
        /// Setting this from the UI persists through the owner's SaveSettings but raises no
        /// PropertyChanged. SetChecked is the reverse path: it updates and notifies the binding
        /// without saving.
        /// </summary>
        public bool Checked
        {
            get { return _Checked; }
            set
            {
                _Checked = value;
                _VM.SaveSettings();
            }
        }
        public TestPlace TP { get; set; }

        /// <summary>
        /// Returns null while no TestPlace is assigned, so a bound label stays empty instead of
        /// throwing.
        /// </summary>
        public string Name 
        { 
            get
            {
                if (TP != null)
                    return TP.nm;
                return null;
            }
        }

        public TPInfo(GeoModel_ViewModel pVM)
        {
            _VM = pVM;
        }

        public void SetChecked(bool pChecked)
        {
            _Checked = pChecked;
            OnPropertyChanged("Checked");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
        }
    }


    public class SettingsInfo : INotifyPropertyChanged
    {
        public GeoModelSettings Settings { get; set; }

        public string Name
        {
            get
            {
                if (Settings != null)
                    return Settings.Name;
                return null;
            }
        }

        /// <summary>
        /// Name is read through Settings, so changing Settings.Name is invisible to bindings until
        /// this raises the change notification by hand.
        /// </summary>
        public void UpdateName()
        {
            OnPropertyChanged("Name");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
        }
    }



    /*==========================================================================*/
    /*= GeoPhysic_ViewModel                                                    =*/
    /*=     Управление отображением физических моделей и слоев с данными       =*/
    /*==========================================================================*/
    public class GeoPhysic_ViewModel : INotifyPropertyChanged
    {  
        private GeoRadarPlan _Plan = null;
        public GeoRadarPlan Plan 
        {
            get {
                return _Plan;
            }
            set
            {
               _Plan = value;
                OnPropertyChanged("Plan");
            }
        }

        public bool IsPlanSelected()
        {
            return Plan != null;
        }


        public ObservableCollection<GeoRadarPlan> GeoPlanList { get; set; }

        /// <summary>
        /// GeoPlanList is the same collection object as App.prj.GeoPlans, so adding or removing
        /// plans here changes the project directly.
        /// </summary>
        public GeoPhysic_ViewModel(GeoRadarPlan pPlan = null)
        {
            GeoPlanList = App.prj.GeoPlans;

            // Load and delete are enabled only while a plan is selected, because both dereference
            // Plan.
            LoadLayerCommand = new SimpleCommand
            {
                ExecuteDelegate = x => { OnLoadLayer(); },
                CanExecuteDelegate = x => IsPlanSelected()
            };

            DelBlockCommand = new SimpleCommand
            {
                ExecuteDelegate = x => { OnDelPlan(); },
                CanExecuteDelegate = x => IsPlanSelected()
            };

            AddBlockCommand = new SimpleCommand
            {
                ExecuteDelegate = x => { OnNewPlan(); }
            };
            
            SaveCommand = new SimpleCommand
            {
                ExecuteDelegate = x => { OnSave(); }
            };

            // The requested plan is matched by reference. If it is not in the list, Plan ends up
            // null. Without a request, the first plan is selected, or null when the list is empty.
            if (pPlan != null)
                Plan = GeoPlanList.FirstOrDefault(x => x == pPlan);
            else if (GeoPlanList.Count > 0)
                Plan = GeoPlanList[0];
            else Plan = null;
        }

        public void OnNewPlan()
        {
            // The new block is created with (0, "") and selected at once, and its Comment holds
            // the creation time as text.
            Plan = new GeoRadarPlan(0, "") { Name = "Georadar data block", Comment = DateTime.Now.ToString() };
            GeoPlanList.Add(Plan);
            OnPropertyChanged("GeoPlanList");
        }


        public void OnDelPlan()
        {
            if (MessageBox.Show(App.Dict.GetValue("MSG_DELGEOPLAN", "Удалить блок?").ToString(),
                                App.Dict.GetValue("MSG_DELGEOPLAN_HEAD", "Удаление").ToString(),
                                   MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // The plan deletes itself before it leaves the list. Clearing Plan then disables
                // the load and delete commands through CanExecute.
                Plan.Delete();
                GeoPlanList.Remove(Plan);
                Plan = null;
            }
        }

        /// <summary>
        /// Saves every plan in the list, not just the selected one.
        /// </summary>
        public void OnSave()
        {
            foreach (GeoRadarPlan plan in GeoPlanList)
                plan.Save();
        }



        public void OnLoadLayer()
        {
            SplashScreen sp;

            /* Create OpenFileDialog */
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Multiselect = true;

            /* Launch OpenFileDialog by calling ShowDialog method */
            bool? result = dlg.ShowDialog();

            if (result == true)
            {
                List<string> files;

                // With a single pick, the picked file's folder and all its subfolders are scanned
                // for .txt files whose names split into more than four space-separated parts. For
                // example, "a b c d e.txt" gives five parts and is kept, while "a b.txt" gives two
                // and is skipped.
                if (dlg.FileNames.Count() < 2)
                {
                    string filePath = Path.GetDirectoryName(dlg.FileNames[0]);
                    files = new List<string>();
                    foreach (string file in Directory.GetFiles(filePath, "*.txt", SearchOption.AllDirectories))
                    {
                        string[] ss = Path.GetFileName(file).Split(' ');
                        if (ss.Count() > 4)
                            files.Add(file);
                    }
                    // The user is asked only when more than one file matched, and answering No
                    // falls back to the picked file alone. With zero or one match, the scanned
                    // list is used as is, so a picked file whose name does not match is not
                    // imported.
                    if (files.Count > 1 && MessageBox.Show(App.Dict.GetValue("MSG_GEOPLANMLTFILES", "В папке обнаружены дополнительные файлы с данными кроме выбранного. Загрузить их?").ToString(),
                                            App.Dict.GetValue("MSG_GEOPLANMLTFILES_HEAD", "Найдены файлы с данными").ToString(),
                                            MessageBoxButton.YesNo) == MessageBoxResult.No)

                        files = dlg.FileNames.ToList<string>();
                }
                else files = dlg.FileNames.ToList<string>();


                // The splash is shown without auto-close because the import runs synchronously on
                // the UI thread. It fades out over 500 ms afterwards.
                sp = new SplashScreen("Resources/SplashScreen.png");
                sp.Show(false);
                Plan.ImportFiles(files.ToArray());

                sp.Close(TimeSpan.FromMilliseconds(500));

                // Raised so that bindings on Plan re-read the newly imported content.
                OnPropertyChanged("Plan");
            }
        }


        public SimpleCommand LoadLayerCommand { get; set; }
        public SimpleCommand AddBlockCommand { get; set; }
        public SimpleCommand DelBlockCommand { get; set; }
        public SimpleCommand SaveCommand { get; set; }



        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
        }
    }



    /// <summary>
    /// Логика взаимодействия для Geo
    /// </summary>
    public partial class GeoPhysic_Form : Window
    {
        public GeoPhysic_Form()
        {
            InitializeComponent();
        }

        private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The splash covers only the construction of the help form and closes with no fade before
        /// the modal dialog opens.
        /// </summary>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            var sp = new SplashScreen("Resources/SplashScreen.png");
            sp.Show(false);

            info_help_Form form = new info_help_Form("GeoPhysic_Form", 1);
            sp.Close(TimeSpan.Zero);
            form.ShowDialog();

            form = null;
        }
    }
}
