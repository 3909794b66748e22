/*
 * Holds the inputs and choices of a shallow foundation calculation for a WPF form and hands them
 * to a ShallowFoundation model. The constructor builds a fixed catalog of four methods, each with
 * its own section shapes and drain conditions labelled through App.Dict. Choosing a method through
 * SelectedTypeFrm also reselects a matching section and drain, while the text inputs sit in plain
 * string properties without change notification. Calc copies those strings into the model with
 * UpdateObjects, runs the model's calculation with the current selections, and notifies the three
 * result properties, which read straight from the model.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.ComponentModel;
using dorvatra.models;

namespace dorvatra.forms
{
    internal class ShallowFoundation_ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Setting this directly raises no notification and does not adjust section or drain;
        /// SelectedTypeFrm does both.
        /// </summary>
        public ShallowType SelectedType { get; set; }
        /// <summary>
        /// Keeps the current section and drain when the new method offers one with the same Type,
        /// otherwise falls back to the first entry. E.g. with Terzaghi and a band section chosen,
        /// switching to Eurocode finds no Band and selects Plate, while the drain choice is kept
        /// because every method lists both Drain and Nondrain. The value must not be null and needs
        /// at least one section and one drain.
        /// </summary>
        public ShallowType SelectedTypeFrm
        {
            get
            {
                return SelectedType;
            }
            set
            {
                SelectedType = value;
                bool isfind = false;
                if (SelectedSection != null)
                {

                    // The loop does not stop at a match, so with repeated Types the last one wins.
                    foreach (ShallowSection item in SelectedType.sectionList)
                    {
                        if (item.Type == SelectedSection.Type)
                        {
                            isfind = true;
                            SelectedSectionFrm = item;
                        }
                    }
                }
                if (isfind == false)
                {
                    // Also the path on first use, when no section is selected yet.
                    SelectedSectionFrm = SelectedType.sectionList[0];
                }
                bool isfinddr = false;
                if (SelectedDrain != null)
                {

                    foreach (ShallowDrain item in SelectedType.drainList)
                    {
                        if (item.Type == SelectedDrain.Type)
                        {
                            isfinddr = true;
                            SelectedDrainFrm = item;
                        }
                    }
                }
                if (isfinddr == false)
                {
                    SelectedDrainFrm = SelectedType.drainList[0];
                }
                // Both names of each pair are raised because both getters return the same value.
                OnPropertyChanged("SelectedTypeFrm");
                OnPropertyChanged("SelectedType");
                OnPropertyChanged("SelectedSectionFrm");
                OnPropertyChanged("SelectedSection");
                OnPropertyChanged("SelectedDrainFrm");
                OnPropertyChanged("SelectedDrain");
            }
        }
        public ShallowSection SelectedSection { get; set; }
        /// <summary>
        /// Notifies under both names so bindings to either refresh.
        /// </summary>
        public ShallowSection SelectedSectionFrm
        {
            get
            {
                return SelectedSection;
            }
            set
            {
                SelectedSection = value;
                OnPropertyChanged("SelectedSectionFrm");
                OnPropertyChanged("SelectedSection");
            }
        }
        public ShallowDrain SelectedDrain { get; set; }
        public ShallowDrain SelectedDrainFrm
        {
            get
            {
                return SelectedDrain;
            }
            set
            {
                SelectedDrain = value;
                OnPropertyChanged("SelectedDrainFrm");
                OnPropertyChanged("SelectedDrain");
            }
        }

        /// <summary>
        /// The lowercase property is the storage UpdateObjects reads; Width only reads and writes
        /// it. Neither raises change notification, so a value set from code does not update the
        /// view. Every input below follows this pattern.
        /// </summary>
        public string width { get; set; }
        public string Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = value;
            }
        }

        public string length { get; set; }
        public string Length
        {
            get
            {
                return this.length;
            }
            set
            {
                this.length = value;
            }
        }

        public string depth { get; set; }
        public string Depth
        {
            get
            {
                return this.depth;
            }
            set
            {
                this.depth = value;
            }
        }

        public string verticalangle { get; set; }
        public string VerticalAngle
        {
            get
            {
                return this.verticalangle;
            }
            set
            {
                this.verticalangle = value;
            }
        }

        public string load { get; set; }
        public string Load
        {
            get
            {
                return this.load;
            }
            set
            {
                this.load = value;
            }
        }

        public string foundationangle { get; set; }
        public string FoundationAngle
        {
            get
            {
                return this.foundationangle;
            }
            set
            {
                this.foundationangle = value;
            }
        }

        /// <summary>
        /// Same pass-through pattern; copied to the model's Eb by UpdateObjects.
        /// </summary>
        public string eb { get; set; }
        public string Eb
        {
            get
            {
                return this.eb;
            }
            set
            {
                this.eb = value;
            }
        }

        public string el { get; set; }
        public string El
        {
            get
            {
                return this.el;
            }
            set
            {
                this.el = value;
            }
        }

        /// <summary>
        /// Seeded from the model by the parameterless constructor, unlike the inputs above.
        /// </summary>
        public string cfactor { get; set; }
        public string Cfactor
        {
            get
            {
                return this.cfactor;
            }
            set
            {
                this.cfactor = value;
            }
        }

        public string sfactor { get; set; }
        public string Sfactor
        {
            get
            {
                return this.sfactor;
            }
            set
            {
                this.sfactor = value;
            }
        }
        /// <summary>
        /// Results are not stored here: both accessors go straight to the model, and Calc raises
        /// their notifications.
        /// </summary>
        public string Capacity
        {
            get
            {
                return _ShallowFoundation.Capacity;
            }
            set
            {
                _ShallowFoundation.Capacity = value;
            }
        }
        public string CalcResist
        {
            get
            {
                return _ShallowFoundation.CalcResist;
            }
            set
            {
                _ShallowFoundation.CalcResist = value;
            }
        }
        public string LimitResist
        {
            get
            {
                return _ShallowFoundation.LimitResist;
            }
            set
            {
                _ShallowFoundation.LimitResist = value;
            }
        }
        /// <summary>
        /// Replaced only by the constructors; every result property and Calc work on this instance.
        /// </summary>
        public ShallowFoundation _ShallowFoundation { get; set; }

        /// <summary>
        /// Filled only in the constructor, in the order SP22, Eurocode, Terzaghi, Meyerhof.
        /// </summary>
        public ObservableCollection<ShallowType> ShallowTypes { get; private set; }
        /// <summary>
        /// The form's XAML creates the view model this way: a new calculation, whose factor
        /// fields start from the model's defaults of 1.
        /// </summary>
        public ShallowFoundation_ViewModel() : this(new ShallowFoundation())
        {
            // Only the two factors are seeded; every other input string stays null until the view
            // sets it.
            cfactor = _ShallowFoundation.Cfactor;
            sfactor = _ShallowFoundation.Sfactor;
        }
        /// <summary>
        /// The passed model's input values are not read into the strings here, so a later
        /// UpdateObjects writes whatever this view model holds over them, null where unset.
        /// </summary>
        public ShallowFoundation_ViewModel(ShallowFoundation pShallowFoundation)
        {
            this._ShallowFoundation = pShallowFoundation;
            this.ShallowTypes = new ObservableCollection<ShallowType>();
            // SP22 offers only the square section; Eurocode adds quad and round, Terzaghi also
            // band, and Meyerhof again only square.
            ShallowType itemtype = new ShallowType(MethodType.SP22, App.Dict.GetValue("SFM_SP22Method", "", false).ToString());
            itemtype.AddSection(new ShallowSection(App.Dict.GetValue("FT_SQUARE", "", false).ToString(),SectionType.Plate));
            itemtype.AddDrain(new ShallowDrain(App.Dict.GetValue("LBL_SHALLOW_DRAIN", "", false).ToString(), DrainType.Drain));
            itemtype.AddDrain(new ShallowDrain(App.Dict.GetValue("LBL_SHALLOW_NONDRAIN", "", false).ToString(), DrainType.Nondrain));
            this.ShallowTypes.Add(itemtype);
            // Chosen while no section or drain is selected, so the start state is SP22 with its
            // square section and the drain option.
            SelectedTypeFrm = itemtype;
            itemtype = new ShallowType(MethodType.Eurocode, App.Dict.GetValue("SFM_EurocodeMethod", "", false).ToString());
            itemtype.AddSection(new ShallowSection(App.Dict.GetValue("FT_SQUARE", "", false).ToString(), SectionType.Plate));
            itemtype.AddSection(new ShallowSection(App.Dict.GetValue("FT_QUAD", "", false).ToString(), SectionType.Quad));
            itemtype.AddSection(new ShallowSection(App.Dict.GetValue("FT_ROUND", "", false).ToString(), SectionType.Round));
            itemtype.AddDrain(new ShallowDrain(App.Dict.GetValue("LBL_SHALLOW_DRAIN", "", false).ToString(), DrainType.Drain));
            itemtype.AddDrain(new ShallowDrain(App.Dict.GetValue("LBL_SHALLOW_NONDRAIN", "", false).ToString(), DrainType.Nondrain));
            this.ShallowTypes.Add(itemtype);
            itemtype = new ShallowType(MethodType.Terzaghi, App.Dict.GetValue("SFM_TerzaghiMethod", "", false).ToString());
            itemtype.AddSection(new ShallowSection(App.Dict.GetValue("FT_SQUARE", "", false).ToString(), SectionType.Plate));
            itemtype.AddSection(new ShallowSection(App.Dict.GetValue("FT_QUAD", "", false).ToString(), SectionType.Quad));
            itemtype.AddSection(new ShallowSection(App.Dict.GetValue("FT_ROUND", "", false).ToString(), SectionType.Round));
            itemtype.AddSection(new ShallowSection(App.Dict.GetValue("FT_BAND", "", false).ToString(), SectionType.Band));
            itemtype.AddDrain(new ShallowDrain(App.Dict.GetValue("LBL_SHALLOW_DRAIN", "", false).ToString(), DrainType.Drain));
            itemtype.AddDrain(new ShallowDrain(App.Dict.GetValue("LBL_SHALLOW_NONDRAIN", "", false).ToString(), DrainType.Nondrain));
            this.ShallowTypes.Add(itemtype);
            itemtype = new ShallowType(MethodType.Meyerhof, App.Dict.GetValue("SFM_MeyerhofMethod", "", false).ToString());
            itemtype.AddSection(new ShallowSection(App.Dict.GetValue("FT_SQUARE", "", false).ToString(), SectionType.Plate));
            itemtype.AddDrain(new ShallowDrain(App.Dict.GetValue("LBL_SHALLOW_DRAIN", "", false).ToString(), DrainType.Drain));
            itemtype.AddDrain(new ShallowDrain(App.Dict.GetValue("LBL_SHALLOW_NONDRAIN", "", false).ToString(), DrainType.Nondrain));
            this.ShallowTypes.Add(itemtype);
        }

        public string Calc(int tpId)
        {
            // Copies the current input strings first, so the model calculates with what the form
            // shows now.
            UpdateObjects();
            string str = "";
            // Passes the plain selection properties; the Frm ones return the same objects.
            str = _ShallowFoundation.Calc(tpId, SelectedSection, SelectedDrain, SelectedType);
            // The results changed inside the model, which raises nothing here, so bindings are
            // told to re-read them.
            OnPropertyChanged("CalcResist");
            OnPropertyChanged("LimitResist");
            OnPropertyChanged("Capacity");
            return str;
        }

        /// <summary>
        /// Writes every input, null ones included, over the model's values; Calc calls it before
        /// calculating.
        /// </summary>
        public void UpdateObjects()
        {
            _ShallowFoundation.Width = width;
            _ShallowFoundation.Length = length;
            _ShallowFoundation.Depth = depth;
            _ShallowFoundation.VerticalAngle = verticalangle;
            _ShallowFoundation.Load = load;
            _ShallowFoundation.FoundationAngle = foundationangle;
            _ShallowFoundation.Eb = eb;
            _ShallowFoundation.El = el;
            _ShallowFoundation.Cfactor = cfactor;
            _ShallowFoundation.Sfactor = sfactor;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// [CallerMemberName] fills in the caller's name when none is given; every call here passes
        /// one explicitly.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName]string prop = "")
        {
            // Skips raising when nothing is subscribed.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }
}
