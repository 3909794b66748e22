/*
 * Pairs one predictor column with its regression coefficient in a StatModel and keeps the
 * varsPredict list passed in. An id of 0 draws a new id from App.db.GetId("stat_modelmember").
 */
using System.Windows;
using System.Collections.ObjectModel;


namespace dorvatra.models
{
    public class StatModelMember
    {
        public StatVarPredict varPredict { get; set; }
        public ObservableCollection<StatVarPredict> varsPredict { get; set; }
        public double coef { get; set; }
        public int id { get; set; }
        /// <summary>
        /// The constructor never sets idx, so it stays 0 until assigned.
        /// </summary>
        public int idx { get; set; }

        public StatModelMember(int pid, StatVarPredict pvarPredict, double pcoef, ObservableCollection<StatVarPredict> pvarsPredict)
        {
            id = pid;
            if (id == 0)
            {
                id = App.db.GetId("stat_modelmember");
            }

            varPredict = pvarPredict;
            coef = pcoef;
            varsPredict = pvarsPredict;
        }

        public void updateCoef(double pcoef)
        {
            coef = pcoef;
        }

        public string GetParamNm()
        {
            // Reads through varPredict.col, so a null varPredict or col throws here.
            string nm = varPredict.col.ParamNm;

            return nm;
        }
    }
}
