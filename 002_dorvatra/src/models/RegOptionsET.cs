/*
 * Groups the RegOptionsST soil groups under one element, identified by etid and etnm. etnmst
 * resolves etnm through App.Dict on each read and discards writes.
 */
using System.Collections.Generic;

namespace dorvatra.models
{
    public class RegOptionsET
    {
        /// <summary>
        /// Список структурно-техногенных элементов
        /// </summary>
        public List<RegOptionsST> regOptionsST { get; set; }

        public int etid { get; set; }
        public string etnm { get; set; }

        public string etnmst
        {
            get
            {
                return App.Dict.GetValue(etnm, "", false).ToString();
            }
            set { }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="petnm">Наименование конструктивного элемента</param>
        public RegOptionsET(int petid, string petnm)
        {
            etid = petid;
            etnm = petnm;
            // Starts empty; RegOptions fills it as it reads rows.
            regOptionsST = new List<RegOptionsST>();
        }
    }
}
