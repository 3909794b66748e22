using System.Collections.Generic;

namespace dorvatra.models
{
    /// <summary>
    /// Soil type level of the regulation tree, holding one option per calculation method.
    /// </summary>
    public class RegOptionsST
    {
        /// <summary>
        /// Список параметров регламентации по всем методам расчета
        /// </summary>
        public List<RegOption> regOptions { get; set; }

        private int stid { get; set; }
        private string stnm { get; set; }

        public string stnmst
        {
            get
            {
                // Name is looked up in the dictionary by stnm; the empty setter exists only for
                // binding.
                return App.Dict.GetValue(stnm, "", false).ToString();
            }
            set { }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="pstnm">Наименование структурно-техногенного элемента</param>
        public RegOptionsST(int pstid, string pstnm)
        {
            stid = pstid;
            stnm = pstnm;
            regOptions = new List<RegOption>();
        }
    }
}
