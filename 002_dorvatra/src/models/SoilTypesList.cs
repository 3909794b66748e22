using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Media;
using DBUtil;

namespace dorvatra.models
{
    /// <summary>
    /// The soil types of table SOILTYPES held in memory (App.soiltypes): st are those of static
    /// probing (test type 1, classified by Ic), std those of dynamic probing (test type 2,
    /// classified by N); colours changed with SetSTColor are written by Save.
    /// </summary>
    public class SoilTypesList
    {
        public List<SoilTypes> st { get; set; }
        public List<SoilTypes> std { get; set; }
        private readonly List<SoilTypes> all = new List<SoilTypes>();

        public SoilTypesList()
        {
            st = new List<SoilTypes>();
            std = new List<SoilTypes>();
            ResultData rd = App.db.OpenSQLP("select id, icmin, icmax, color, link_testtypes, num, nmin, nmax, link_soiltypeclasses, mnemo, guid from soiltypes order by num", null, false, true);
            foreach (DataRow dr in rd.Data.Rows)
            {
                SoilTypes s = new SoilTypes(Helper.getInt(dr["id"]), Helper.getDbl(dr["icmin"]), Helper.getDbl(dr["icmax"]), dr["color"].ToString(),
                    Helper.getInt(dr["link_testtypes"]), Helper.getInt(dr["num"]), Helper.getInt(dr["nmin"]), Helper.getInt(dr["nmax"]),
                    Helper.getInt(dr["link_soiltypeclasses"]), dr["mnemo"].ToString(), dr["guid"].ToString());
                all.Add(s);
                if (s.testtype == 1)
                {
                    st.Add(s);
                }
                if (s.testtype == 2)
                {
                    std.Add(s);
                }
            }
        }

        /// <summary>
        /// The soil type with this id, or null.
        /// </summary>
        public SoilTypes GetSoilType(int pid)
        {
            return all.FirstOrDefault(s => s.id == pid);
        }

        /// <summary>
        /// The soil class (1 cohesive, 2 non-cohesive, 3 frozen) of the soil type, 0 when unknown.
        /// </summary>
        public int GetSoilTypeClass(int pid)
        {
            SoilTypes s = GetSoilType(pid);
            return s == null ? 0 : s.soiltypeclass;
        }

        /// <summary>
        /// The "A|R|G|B" colour of the soil type, "" when unknown.
        /// </summary>
        public string GetSoilTypeColor(int pid)
        {
            SoilTypes s = GetSoilType(pid);
            return s == null || s.color == null ? "" : s.color;
        }

        public void SetSTColor(int pid, Color pColor)
        {
            SoilTypes s = GetSoilType(pid);
            if (s != null)
            {
                s.clr = pColor;
            }
        }

        public void Save()
        {
            foreach (SoilTypes s in all)
            {
                s.Save();
            }
        }
    }
}
