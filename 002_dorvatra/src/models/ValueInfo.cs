namespace dorvatra.models
{
    /// <summary>
    /// One named value of a finite-element node, element or soil type, e.g. "u" (horizontal
    /// displacement) or "inpCHR_E" (input modulus; input values carry the prefix "inp").
    /// </summary>
    public class ValueInfo
    {
        /// <summary>
        /// Mnemonic of the value
        /// </summary>
        public string Mnemo { get; set; }

        /// <summary>
        /// The value itself
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// Position of the value in the list it was created for (from 1)
        /// </summary>
        public int Num { get; set; }

        public ValueInfo(string pMnemo, double pValue, int pNum)
        {
            Mnemo = pMnemo;
            Value = pValue;
            Num = pNum;
        }
    }
}
