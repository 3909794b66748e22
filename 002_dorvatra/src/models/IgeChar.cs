/*
 * Holds column-keyed characteristic values as strings. IgeChar provides a virtual Col_num. OneChar
 * adds a single value X, and ThreeChar adds three values: XH, XI and XII.
 */
namespace dorvatra.models
{
    public class IgeChar
    {
        public virtual string Col_num { get; set; }
    }

    /// <summary>
    /// Класс для одного характеристического параметра.
    /// </summary>
    public class OneChar : IgeChar
    {
        public OneChar(string num, string x)
        {
            this.Col_num = num;
            this.X = x;
        }
        
        /// <summary>
        /// The override is an auto-property with its own storage, so Col_num reads and writes go
        /// through it, not through the base's property.
        /// </summary>
        public override string Col_num { get; set; }
        
        public string X { get; set; }
    }

    /// <summary>
    /// Класс для трех характеристических параметра.
    /// </summary>
    public class ThreeChar : IgeChar
    {
        public ThreeChar(string num, string xh, string xi, string xii)
        {
            this.Col_num = num;
            this.XH = xh;
            this.XI = xi;
            this.XII = xii;
        }
        
        public override string Col_num { get; set; }
        
        public string XH { get; set; }

        public string XI { get; set; }

        public string XII { get; set; }
    }
}
