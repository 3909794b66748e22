/*
 * Describes one layer for the statistics: its name, uid, depth, class, soil type and the matrix
 * row numbers that StatModel uses as indices into the predictor and criterion columns.
 */
using dorvatra.common;
using System.Collections.Generic;
using System.Windows;

namespace dorvatra.models
{
    public class StatIGE
    {
        public string nm { get; set; }
        public int id { get; set; }
        public string uid { get; set; }
        public string classIdx { get; set; }
        public string classTxt { get; set; }
        public List<int> MatrixRowNums { get; set; }
        public int rowcount { get; set; }
        public bool disabled { get; set; }
        public SoilTypes soilType { get; set; }
        public List<SoilTypes> stList { get; set; }
        public double depth { get; set; }
        public bool chkd { get; set; }

        public StatIGE(string pnm, string puid, int pid, double pdepth, string pclassIdx, string pclassTxt, SoilTypes psoilType, int prowcount = 0, bool pdisabled = false, bool pchkd=true)
        {
            nm = pnm;
            uid = puid;
            // An empty name falls back to uid, while a null name stays null.
            if (nm == "")
            {
                nm = uid;
            }
            depth = pdepth;
            classIdx = pclassIdx;
            classTxt = pclassTxt;
            soilType = psoilType;
            disabled = pdisabled;
            MatrixRowNums = new List<int>();
            rowcount = prowcount;
            id = pid;
            // stList takes App.soiltypes.st as it stands at construction.
            stList = App.soiltypes.st;
            chkd = pchkd;
            // A fresh id is drawn from App.db.GetId only for id 0, after every other field has
            // been set.
            if (id == 0)
            {
                id = App.db.GetId("stat_ige");
            }
        }

    }
}
