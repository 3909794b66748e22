/*
 * Lets the user choose which help manual to open for a given screen: a user guide (0) or a theory
 * manual (1). The caller passes a screen key as the header, and GetDict turns it into a page name
 * by looking up its position in keys_all and reading the same position in user_ru or theo_ru.
 * These three lists are parallel, so an entry added to one must be added at the same index in the
 * others. The choice can be remembered in App.SelectedManual. When a choice is stored, the form
 * skips the buttons, opens the stored manual at once and closes itself.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace dorvatra.forms
{
    public partial class info_help_Form : Window
    {
        private string path = AppDomain.CurrentDomain.BaseDirectory + "doc\\";

        private string _header = "";
        private int _manual, _page;

        List<string> keys_all = new List<string>()
        {
            "",
            "FileTab",
            "ProjectTab",
            "PlanTab",
            "TesttypesTab",
            "ToolsTab",
            "FrozenTab",
            "ModelTab",
            "StatTab",
            "ReportTab",
            "SettingsTab",
            "FreezeMinFoundDepth_Form",
            "FreezeFoundBear_Form",
            "FreezeFoundSettl_Form",
            "FreezeFoundHeave_Form",
            "FreezeFoundStat_Form",
            "Liquifaction_Form",
            "Pile_Form",
            "ShallowFoundation_Form",
            "Settlements_Form",
            "StabilitySlope",
            "CorrelationToUse_Form",
            "TestPlaces_Form",
            "Buildings_Form",
            "GeologicModel_Form",
            "Visualization_Form",
            "Fea_Form",
            "GeometrizationView_Form",
            "Correlations_Form",
            "ImageCalibration_Form",
            "LoadMapParam_Form",
            "LithologicColumn_Form",
            "Equipment_FormList1",
            "Equipment_FormList2",
            "Equipment_FormList3",
            "Equipment_FormList4",
            "Equipment_FormList5",
            "Equipment_FormList6",
            "GeoPhysic_Form",
            "Register_Form",
            "InputData_Form",
            "ImportData_Form",
            "ImportDissipationData_Form",
            "ImportStampData_Form",
            "ImportVsData_Form",
            "FeaSettings_Form",
            "GeoModel_Form",
            "Samples_Form",
            "GeometrizationGraph",
            "GeometrizationSettings",
            "GaussianField_Form",
            "IGE_Form"
        };

        /// <summary>
        /// Page names for the user guide, matched to keys_all by position. Some pages appear more
        /// than once because several screens share one section.
        /// </summary>
        List<string> user_ru = new List<string>()
        {
            "obschie-polozheniya",
            "funktii-programmy",
            "31-sozdanie-proekta",
            "32-postroenie-situationnogo-plana-i-vvod-mest-ispy",
            "39-vvod-mest-ispytanij",
            "71-raschet-osadki-fundamentov",
            "rasciot-osnovanij-mnogoletnemerzlyh",
            "postroenie-tifrovyh-modelej",
            "101-naznachenie",
            "612-formirovanie-otcheta",
            "obschie-polozheniya",
            "141-glubina-zalozheniya-fundamenta",
            "142-nesuschaya-sposobnost-osnovaniya",
            "143-osadka-osnovaniya",
            "144-ustojchivost-i-prochnost-na-vozdejstvie-sil-mo",
            "145-nesuschaya-sposobnost-svaj",
            "111-posledovatelnost-raschetov",
            "nesuschaya-sposobnost-svaj",
            "nesuschaya-sposobnost-fundamentov-melkogo-zalozhen",
            "71-raschet-osadki-fundamentov",
            "rascet-ustojcivosti-otkosov",
            "vybor-korrelyationnyh-uravnenij",
            "39-vvod-mest-ispytani",
            "37-vvod-plana-obekta",
            "postroenie-tifrovyh-modelej",
            "121-postroenie-tifrovoj-inzhenerno-geologicheskoj-",
            "122-postroenie-tifrovoj-geotehnicheskoj-modeli",
            "postroenie-tifrovyh-modelej",
            "68-raschet-harakteristik-gruntov",
            "34-kalibrovka-rastrovyh-izobrazhenij",
            "35-zagruzka-rastrovoj-karty",
            "67-postroenie-litologicheskoj-kolonki",
            "41-staticheskoe-zondirovanie",
            "42-dinamicheskoe-zondirovanie",
            "43-burovoe-zondirovanie",
            "44-shtampovye-ispytaniya",
            "45-georadarnye-issledovaniya",
            "vybor-metoda-ispytanij",
            "45-georadarnye-issledovaniya",
            "26-registratiya",
            "vvod-i-prosmotr-dannyh-ispytani",
            "62-import-dannyh-ispytanij",
            "66-vvod-dannyh-dissipatii-porovogo-davleniya",
            "64-vvod-dannyh-shtampovyh-ispytanij",
            "vvod-dannyh-skorosti-poperechnoj-volny",
            "rascet-osnovanij-metodom-konecnyh-elementov",
            "postroenie-tifrovyh-modelej",
            "65-vvod-dannyh-laboratornyh-ispytanij",
            "1721-prosmotr-harakteristik",
            "1724-nastrojki",
            "zapusk-modulya-generatii-sluchajnyh-polej",
            "vybor-tveta-inzhenerno-geologicheskogo-elementa",
        };

        /// <summary>
        /// Page names for the theory manual, also matched to keys_all by position. Screens with no
        /// dedicated theory section point to the shared "vvedenie" page.
        /// </summary>
        List<string> theo_ru = new List<string>()
        {
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "rascet-fundamentov-na-mnogoletnemerzlyh-gruntah",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "raschet-minimalnoj-glubiny-zalozheniya-fundamentov",
            "raschet-osnovanij-i-fundamentov-pri-ispolzovanii-m",
            "raschet-osnovanij-i-fundamentov-pri-ispolzovanii-m1",
            "raschet-osnovanij-i-fundamentov-po-ustojchivosti-i",
            "staticeskoe-zondirovanie-merzlyh-gruntov",
            "otenka-potentiala-gruntov--k-razzhizheniyu",
            "opredelenie-nesuschej-sposobnosti-svaj",
            "11-rascet-nesuschej-sposobnosti-fundamentov-melkog",
            "63-raschet-osadki-po-sp-2213330-2016",
            "17-rascet-ustojcivosti-otkosov",
            "81-naznachenie-i-oblast-primeneniya",
            "61--podgotovitelnye-raboty",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
            "vvedenie",
        };

        public info_help_Form()
        {
            InitializeComponent();
        }

        public info_help_Form(string header, int manual)
        {

            InitializeComponent();            

            _header = header;
            _manual = manual;

            SetDictionary();

            // Passing -1 as manual clears any remembered choice, so the selection buttons are
            // shown again on this and later openings.
            if (manual == -1)
            {
                App.SelectedManual = -1;
            }
            else
            {
                // With nothing remembered, the constructor simply returns and the window waits for
                // a button press, handled in Button_Click.
                if (App.SelectedManual == -1)
                {
                    return; //открыть окно выбора
                }
                else
                {
                    //Если есть App.SelectedManual, то при запуске эта форма должна сразу открывать выбранное руководство.
                    System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
                    timer.Interval = TimeSpan.FromSeconds(0.05);
                    timer.Start();
                    timer.Tick += (sender, args) =>
                    {
                        if (chok != null)
                        {
                            // The timer is stopped before opening help, so the manual is opened
                            // only once even though the timer fires repeatedly.
                            timer.Stop();
                            App.OpenHelp(GetDict(_header, App.SelectedManual), App.SelectedManual);
                            Close();
                        };                        
                    };
                    return;
                }                
            }            
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var bt = sender as Button;
            // Each manual button carries its manual number in Tag; GetDict reads 0 as the user
            // guide and 1 as the theory manual.
            int manual = Convert.ToInt32(bt.Tag);
            // Ticking the checkbox stores the choice, so later openings with manual other than -1
            // go straight to this manual through the constructor's timer path.
            if (chok.IsChecked == true)
            {
                App.SelectedManual = manual;
            }
            if (sender == theo)
            {               
                App.OpenHelp(GetDict(_header, manual), manual);
            }
            if (sender == user)
            {
                App.OpenHelp(GetDict(_header, manual), manual);
            }
           
            // The window closes after any button press, even when the sender is neither the theory
            // nor the user button and nothing was opened.
            Close();           
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Maximising is undone at once by switching back to Normal, which keeps the dialog at
            // its designed size.
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }

        private void SetDictionary()
        {
        }

        /// <summary>
        /// Keys missing from keys_all fall back to the first user-guide page, whatever the manual.
        /// For a known key, manual 1 with lang 0 reads theo_ru, and any other manual or lang value
        /// reads user_ru at the same index. For example, "Pile_Form" is at index 17, so manual 1
        /// gives "opredelenie-nesuschej-sposobnosti-svaj" and manual 0 gives
        /// "nesuschaya-sposobnost-svaj".
        /// </summary>
        private string GetDict(string key, int manual, int lang = 0)
        {
            if (keys_all.IndexOf(key) > -1)
            {
                if (lang == 0)
                {
                    if (manual == 0)
                    {
                        return user_ru[keys_all.IndexOf(key)];
                    }
                    else if (manual == 1)
                    {
                        return theo_ru[keys_all.IndexOf(key)];                        
                    }
                }                
            }
            else
            {
                // An empty header matches keys_all[0] and lands on the same first user page
                // through the normal lookup.
                return user_ru[0];
            }

            // This line is reached for a known key whose manual or lang matched no branch above,
            // and it falls back to the user guide.
            return user_ru[keys_all.IndexOf(key)];
        }
    }
}
