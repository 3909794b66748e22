using System.Collections.Generic;
using System.Linq;

namespace dorvatra.models
{
    /// <summary>
    /// An averaged soil type of a finite-element model (the "np_types" of the Smith–Griffiths
    /// programs): its number and the input values averaged over the elements of the type.
    /// </summary>
    public class NPInfo
    {
        /// <summary>
        /// Type number, from 1 (ElementInfo.NPType)
        /// </summary>
        public int Num { get; set; }

        /// <summary>
        /// Averaged input values ("inp" mnemonics)
        /// </summary>
        public List<ValueInfo> values { get; set; }

        public NPInfo(int pNum, List<ValueInfo> pValues)
        {
            Num = pNum;
            values = pValues ?? new List<ValueInfo>();
        }

        /// <summary>
        /// Averaged value with this mnemonic, or 0 when the type has none.
        /// </summary>
        public double GetValue(string pMnemo)
        {
            ValueInfo vi = values.FirstOrDefault(x => x.Mnemo == pMnemo);
            return vi != null ? vi.Value : 0;
        }
    }
}
