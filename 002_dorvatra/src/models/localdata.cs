/*
 * Holds in-memory records for units of measure and for parameter types; a unit's display name
 * comes from the application dictionary.
 */
using DBUtil;
using System.Data;

namespace dorvatra.models
{
    public class Unit
    {
        public int id { get; set; }
        public string mnemo { get; set; }
        public int parent { get; set; }
        public double ratio_parent { get; set; }
        /// <summary>
        /// Looked up in App.Dict by mnemo on every read and never stored, so a dictionary change
        /// shows on the next read.
        /// </summary>
        public string nm
        {
            get
            {
                return App.Dict.GetValue(mnemo, "", false).ToString();
            }
        }

        public Unit(int pid, string pmnemo, int pparent, double pratio_parent)
        {
            id = pid;
            mnemo = pmnemo;
            parent = pparent;
            ratio_parent = pratio_parent;
        }
    }

    /// <summary>
    /// Parameter type that also serves as an IGeoModelSrcData source; its properties are set only
    /// through the constructor.
    /// </summary>
    public class Paramtype : IGeoModelSrcData
    {
        public int id { get; private set; }
        public string parnm { get; private set; }
        public string parunt { get; private set; }
        public string utfnm { get; private set; }
        public string nm { get; private set; }
        public string unitsMnemo { get; private set; }
        public bool geomUse { get; private set; }
        public string mnemo { get; private set; }

        // Реализация IGeoModelSrcData
        public string Name { get { return parnm; } }
        /// <summary>
        /// These interface members are views of parnm and parunt, not separate values.
        /// </summary>
        public string unitsName { get { return parunt; } }

        public Paramtype(int pid, string pparnm, string pparunt, string putfnm, string pnm, string punitsmnemo, bool pgeomUse, string pmnemo)
        {
            id = pid;
            parnm = pparnm;
            parunt = pparunt;
            utfnm = putfnm;
            nm = pnm;
            unitsMnemo = punitsmnemo;
            geomUse = pgeomUse;
            mnemo = pmnemo;
        }
    }
}
