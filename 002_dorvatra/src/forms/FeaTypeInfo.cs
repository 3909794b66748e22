using dorvatra.models;
using System.Collections.Generic;

namespace dorvatra.forms
{
    /// <summary>
    /// A kind of finite-element analysis offered in the FEA window: its type, caption, the
    /// calculation type it belongs to and the result values it can show.
    /// </summary>
    public class FeaTypeInfo
    {
        public FeaType FType { get; private set; }

        /// <summary>
        /// Caption shown to the user
        /// </summary>
        public string Name { get; private set; }

        public CalcType CalcType { get; private set; }

        /// <summary>
        /// Result values of the analysis, in display order
        /// </summary>
        public List<GraphValueInfo> ValueInfoList { get; private set; }

        public FeaTypeInfo(FeaType pFType, string pName, CalcType pCalcType)
        {
            FType = pFType;
            Name = pName;
            CalcType = pCalcType;
            ValueInfoList = new List<GraphValueInfo>();
        }

        public void AddValueInfo(GraphValueInfo pValueInfo)
        {
            ValueInfoList.Add(pValueInfo);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
