using System.Collections.Generic;
using System.Linq;

namespace dorvatra.models
{
    /// <summary>
    /// A node of a finite-element mesh. On a 2D section X is the distance along the section and Z
    /// the height; Y is 0. newX, newY, newZ hold the displaced position once a calculation has
    /// produced one (all 0 until then).
    /// </summary>
    public class NodeInfo
    {
        /// <summary>
        /// Node number, from 1
        /// </summary>
        public int num { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        /// <summary>
        /// Displacement along X is prevented
        /// </summary>
        public bool fixX { get; set; }

        /// <summary>
        /// Displacement along Y is prevented
        /// </summary>
        public bool fixY { get; set; }

        /// <summary>
        /// Displacement along Z is prevented
        /// </summary>
        public bool fixZ { get; set; }

        /// <summary>
        /// Surface load at the node, MPa
        /// </summary>
        public double Load { get; set; }

        /// <summary>
        /// Input and result values of the node
        /// </summary>
        public List<ValueInfo> values { get; set; }

        public double newX { get; set; }

        public double newY { get; set; }

        public double newZ { get; set; }

        /// <summary>
        /// The node belongs to the top (surface) element of its column
        /// </summary>
        public bool IsOnSurface { get; set; }

        /// <summary>
        /// Soil type number of the node
        /// </summary>
        public int NPType { get; set; }

        /// <summary>
        /// Numbers of the elements that share the node
        /// </summary>
        public List<int> ElementNums { get; set; }

        /// <summary>
        /// The node takes part in the calculation
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// pValues is copied, so the node does not share its value list with the caller (an element
        /// built from the same list keeps its own values). pNewPoint (x, y, z) may be null.
        /// </summary>
        public NodeInfo(int pNum, double pX, double pY, double pZ, bool pFixX, bool pFixY, bool pFixZ, double pLoad,
            List<ValueInfo> pValues, double[] pNewPoint, bool pIsOnSurface, int pNPType, List<int> pElementNums, bool pActive)
        {
            num = pNum;
            X = pX;
            Y = pY;
            Z = pZ;
            fixX = pFixX;
            fixY = pFixY;
            fixZ = pFixZ;
            Load = pLoad;
            values = new List<ValueInfo>();
            if (pValues != null)
            {
                foreach (ValueInfo vi in pValues)
                {
                    values.Add(new ValueInfo(vi.Mnemo, vi.Value, vi.Num));
                }
            }
            if (pNewPoint != null && pNewPoint.Length >= 3)
            {
                SetNewPoint(pNewPoint[0], pNewPoint[1], pNewPoint[2]);
            }
            IsOnSurface = pIsOnSurface;
            NPType = pNPType;
            ElementNums = pElementNums != null ? new List<int>(pElementNums) : new List<int>();
            Active = pActive;
        }

        /// <summary>
        /// Sets the value with this mnemonic, adding it when the node does not have it yet.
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
        /// Stores the displaced position of the node.
        /// </summary>
        public void SetNewPoint(double pX, double pY, double pZ)
        {
            newX = pX;
            newY = pY;
            newZ = pZ;
        }
    }
}
