/*
 * Holds one checkbox entry: an id, a caption, and whether it is checked and enabled.
 */
namespace dorvatra.models
{
    /// <summary>
    /// Статус элемента CheckBox
    /// </summary>
    public class CheckList
    {
        public int id { get; set; }
        public string Name { get; set; }
        public bool IsChecked { get; set; }
        public bool IsEnabled { get; set; }
    }
}
