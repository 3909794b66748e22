/*
 * Holds a plan object's type, name and X, Y position.
 */
namespace dorvatra.forms
{
    public class PlanObject
    {
        public string ObjectType { get; set; }
        public string ObjectName { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }
}
