using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace dorvatra.models
{
    /// <summary>
    /// Groups the active elements of a mesh into averaged soil types. Elements that carry the soil
    /// behaviour type index (inpPRM_IC) are grouped by its zone (bounds 1.31, 2.05, 2.6, 2.95 and
    /// 3.6); otherwise elements with the same input values, rounded to one decimal, form a type.
    /// Types are numbered from 1 in ascending zone order (or in order of first appearance), each
    /// element gets its type in NPType, and every type gets the input values averaged over its
    /// elements. The load (inpLoad) is not a soil property and is left out.
    /// </summary>
    public class NPTypeMapper
    {
        private const string IcMnemo = "inpPRM_IC";
        private const string LoadMnemo = "inpLoad";
        private static readonly double[] IcZoneBounds = { 1.31, 2.05, 2.6, 2.95, 3.6 };

        private readonly List<ElementInfo> _Elements;

        /// <summary>
        /// Averaged soil types found by Map
        /// </summary>
        public List<NPInfo> NPList { get; private set; }

        public NPTypeMapper(List<ElementInfo> pElements)
        {
            _Elements = pElements ?? new List<ElementInfo>();
            NPList = new List<NPInfo>();
        }

        /// <summary>
        /// Builds NPList and sets NPType (and NP) of every active element.
        /// </summary>
        public void Map()
        {
            NPList = new List<NPInfo>();
            var groups = new List<KeyValuePair<string, List<ElementInfo>>>();
            foreach (ElementInfo ei in _Elements.Where(x => x.Active).OrderBy(x => x.num))
            {
                string key = GetTypeKey(ei);
                int idx = groups.FindIndex(g => g.Key == key);
                if (idx < 0)
                {
                    groups.Add(new KeyValuePair<string, List<ElementInfo>>(key, new List<ElementInfo>()));
                    idx = groups.Count - 1;
                }
                groups[idx].Value.Add(ei);
            }
            // Ic zone keys sort in zone order; signature keys keep their order of appearance.
            if (groups.All(g => g.Key.StartsWith("IC")))
            {
                groups = groups.OrderBy(g => g.Key, StringComparer.Ordinal).ToList();
            }

            int num = 1;
            foreach (var group in groups)
            {
                var mnemos = new List<string>();
                foreach (ElementInfo ei in group.Value)
                {
                    foreach (ValueInfo vi in ei.values)
                    {
                        if (IsSoilValue(vi.Mnemo) && !mnemos.Contains(vi.Mnemo))
                        {
                            mnemos.Add(vi.Mnemo);
                        }
                    }
                }
                var avg = new List<ValueInfo>();
                int valnum = 1;
                foreach (string mnemo in mnemos)
                {
                    var vals = group.Value.SelectMany(e => e.values.Where(v => v.Mnemo == mnemo)).Select(v => v.Value).ToList();
                    avg.Add(new ValueInfo(mnemo, vals.Count > 0 ? vals.Average() : 0, valnum++));
                }
                var np = new NPInfo(num, avg);
                NPList.Add(np);
                foreach (ElementInfo ei in group.Value)
                {
                    ei.NPType = num;
                    ei.NP = np;
                }
                num++;
            }
        }

        private static bool IsSoilValue(string pMnemo)
        {
            return pMnemo != null && pMnemo.StartsWith("inp") && pMnemo != LoadMnemo;
        }

        private static string GetTypeKey(ElementInfo pElement)
        {
            ValueInfo ic = pElement.values.FirstOrDefault(x => x.Mnemo == IcMnemo);
            if (ic != null)
            {
                int zone = 1;
                while (zone <= IcZoneBounds.Length && ic.Value >= IcZoneBounds[zone - 1])
                {
                    zone++;
                }
                return "IC" + zone.ToString(CultureInfo.InvariantCulture);
            }
            return string.Join(";", pElement.values
                .Where(x => IsSoilValue(x.Mnemo))
                .OrderBy(x => x.Mnemo, StringComparer.Ordinal)
                .Select(x => x.Mnemo + "=" + Math.Round(x.Value, 1).ToString(CultureInfo.InvariantCulture)));
        }
    }
}
