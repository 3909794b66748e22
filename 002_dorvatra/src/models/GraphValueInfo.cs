namespace dorvatra.models
{
    /// <summary>
    /// Describes a value that the FEA window can show: its caption, the mnemonic it is stored
    /// under in node and element values, and its unit.
    /// </summary>
    public class GraphValueInfo
    {
        /// <summary>
        /// Caption shown to the user
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Mnemonic of the value (ValueInfo.Mnemo)
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Unit caption; empty when the value has no unit
        /// </summary>
        public string Unit { get; set; }

        public GraphValueInfo(string pName, string pCode, string pUnit)
        {
            Name = pName;
            Code = pCode;
            Unit = pUnit ?? "";
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
