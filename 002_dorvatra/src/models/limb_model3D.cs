/*
 * Pairs section types and 3D model types each with a Name, so every choice carries its own label.
 */
using System.Windows.Media.Media3D;

namespace dorvatra.models
{
    /// <summary>
    /// СЕКЦИИ + МОДЕЛИ 3Д
    /// </summary>
    public class SectionTypeInfo
    {
        public SectionType sectType { get; set; }
        public string Name { get; set; }
    }
    public class Model3DTypeInfo
    {
        public Model3DType modelType { get; set; }
        public string Name { get; set; }
    }
}
