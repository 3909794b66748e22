/*
 * Pairs a calculation method's id and name with a numeric result; the default constructor gives
 * zero and empty text.
 */
using System.Windows;

namespace dorvatra.models
{
    public class SlopeCalcMethod
    {
        public int id { get; set; }
        public string name { get; set; }
        public double value { get; set; }
        public SlopeCalcMethod() { id = 0; name = ""; value = 0.0; }
        public SlopeCalcMethod(int _id, string _name, double _value) { id = _id; name = _name; value = _value; }
    }
}
