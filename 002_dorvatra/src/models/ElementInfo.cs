using System.Collections.Generic;
using System.Linq;

namespace dorvatra.models
{
    /// <summary>
    /// An element of a finite-element mesh: the numbers of its nodes (for the 8-node quadrilateral
    /// counterclockwise from the bottom-left corner: left side up, top, right side down, bottom
    /// middle), its centre (x, y, z) and its input and result values.
    /// </summary>
    public class ElementInfo
    {
        /// <summary>
        /// Element number, from 1
        /// </summary>
        public int num { get; set; }

        public double x { get; set; }

        public double y { get; set; }

        public double z { get; set; }

        /// <summary>
        /// Numbers of the element's nodes (NodeInfo.num)
        /// </summary>
        public List<int> nodeNums { get; set; }

        /// <summary>
        /// Input and result values of the element
        /// </summary>
        public List<ValueInfo> values { get; set; }

        /// <summary>
        /// Averaged soil type the element was assigned to (see NPTypeMapper); null until mapped
        /// </summary>
        public NPInfo NP { get; set; }

        /// <summary>
        /// The element is the top element of its column and takes the surface load
        /// </summary>
        public bool IsOnSurface { get; set; }

        /// <summary>
        /// Number of the averaged soil type (NPInfo.Num); 0 until mapped
        /// </summary>
        public int NPType { get; set; }

        /// <summary>
        /// The element takes part in the calculation
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// pNodeNums and pValues are copied, so the element does not share them with the caller.
        /// </summary>
        public ElementInfo(int pNum, double pX, double pY, double pZ, List<int> pNodeNums, List<ValueInfo> pValues,
            NPInfo pNP, bool pIsOnSurface, int pNPType, bool pActive)
        {
            num = pNum;
            x = pX;
            y = pY;
            z = pZ;
            nodeNums = pNodeNums != null ? new List<int>(pNodeNums) : new List<int>();
            values = new List<ValueInfo>();
            if (pValues != null)
            {
                foreach (ValueInfo vi in pValues)
                {
                    values.Add(new ValueInfo(vi.Mnemo, vi.Value, vi.Num));
                }
            }
            NP = pNP;
            IsOnSurface = pIsOnSurface;
            NPType = pNPType;
            Active = pActive;
        }

        /// <summary>
        /// Sets the value with this mnemonic, adding it when the element does not have it yet.
        /// </summary>
        public void AddValue(string pMnemo, double pValue)
        {
            ValueInfo vi = values.FirstOrDefault(x => x.Mnemo == pMnemo);
            if (vi != null)
            {
                vi.Value = pValue;
            }
            else
            {
                values.Add(new ValueInfo(pMnemo, pValue, values.Count + 1));
            }
        }

        /// <summary>
        /// Value with this mnemonic, or 0 when the element does not have it.
        /// </summary>
        public double GetValue(string pMnemo)
        {
            ValueInfo vi = values.FirstOrDefault(x => x.Mnemo == pMnemo);
            return vi != null ? vi.Value : 0;
        }
    }
}
