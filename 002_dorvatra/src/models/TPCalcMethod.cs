using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace dorvatra.models
{
    /// <summary>
    /// The calculation method chosen at a test place for one characteristic and soil class (a
    /// row of rmm_tp_calcmethods). The public properties are the grid columns of
    /// TPCalcMethods_Form; the keys are fields so the grid does not show them.
    /// </summary>
    public class TPCalcMethod : INotifyPropertyChanged
    {
        public int tpid;
        /// <summary>
        /// Equipment type whose methods can be chosen.
        /// </summary>
        public int eqtype;
        public SoilTypeClass soiltypeclass;
        public Chartype chartype;
        /// <summary>
        /// Mnemo of the characteristic.
        /// </summary>
        public string ctmnemo;

        private int _cmid;
        private List<KeyValuePair<int, string>> choices;

        public TPCalcMethod(int ptpid, int peqtype, SoilTypeClass psoiltypeclass, Chartype pchartype, int pcmid, string pctmnemo)
        {
            tpid = ptpid;
            eqtype = peqtype;
            soiltypeclass = psoiltypeclass;
            chartype = pchartype;
            _cmid = pcmid;
            ctmnemo = pctmnemo;
        }

        /// <summary>
        /// Sets the methods that can be chosen when the caller has already read them.
        /// </summary>
        internal void SetChoices(List<KeyValuePair<int, string>> pchoices)
        {
            choices = pchoices;
        }

        /// <summary>
        /// Methods of the equipment type for this characteristic and soil class: id and name.
        /// </summary>
        public List<KeyValuePair<int, string>> GetChoices()
        {
            if (choices == null)
            {
                choices = new List<KeyValuePair<int, string>>();
                if (chartype != null && soiltypeclass != null)
                {
                    DBUtil.ResultData rd = App.db.OpenSQLP("select cm.id, cm.mnemo, cm.isdefault from v_calcmethods cm where cm.eqtype = @p1 and cm.soiltypeclass = @p2 and cm.chartype = @p3 order by cm.ord",
                        new object[] { eqtype, soiltypeclass.id, chartype.id });
                    if (rd.Data != null)
                    {
                        foreach (System.Data.DataRow dr in rd.Data.Rows)
                        {
                            if (dr["isdefault"].ToString() == "1")
                            {
                                string mnemo = dr["mnemo"].ToString();
                                choices.Add(new KeyValuePair<int, string>(DBUtil.Helper.getInt(dr["id"]), App.Dict.GetValue(mnemo, mnemo, false)));
                            }
                        }
                    }
                }
            }
            return choices;
        }

        /// <summary>
        /// Name of the characteristic.
        /// </summary>
        public string Characteristic
        {
            get { return chartype != null ? chartype.charnm : ctmnemo; }
        }

        /// <summary>
        /// Id of the chosen method; only ids listed in Choices (or 0 for none) are taken.
        /// </summary>
        public int cmid
        {
            get { return _cmid; }
            set
            {
                if (value == 0 || GetChoices().Any(c => c.Key == value))
                {
                    _cmid = value;
                }
                OnPropertyChanged();
                OnPropertyChanged("Method");
            }
        }

        /// <summary>
        /// Name of the chosen method.
        /// </summary>
        public string Method
        {
            get
            {
                KeyValuePair<int, string> c = GetChoices().FirstOrDefault(x => x.Key == _cmid);
                return c.Value ?? "";
            }
        }

        /// <summary>
        /// The methods that can be chosen, as "id: name" lines.
        /// </summary>
        public string Choices
        {
            get { return string.Join("\n", GetChoices().Select(c => c.Key.ToString() + ": " + c.Value)); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }
}
