/*
 * Pairs a soil type id with its mnemo; nm is looked up in App.Dict on every read, and chckd starts
 * false.
 */
using System.Windows;

namespace dorvatra.models
{
    public class SoilTypeClass
    {
        public int id { get; set; }
        public string mnemo { get; set; }
        public string nm { get { return App.Dict.GetValue(mnemo, "").ToString(); } }
        public bool chckd { get; set; }

        public SoilTypeClass(int pid, string pmnemo)
        {
            id = pid;
            mnemo = pmnemo;
            chckd = false;
        }
    }
}
