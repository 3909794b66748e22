// Plain stand-in for FastReport .NET (the report engine of Fast Reports Inc.), which is not served
// here. The object model holds the report as the program builds it or loads it (.frx). Prepare,
// Show, Print and the PDF and XLSX exports are plain: no FastReport layout or rendering, only the
// report's texts (data fields filled in) page by page and line by line, shown in the preview as
// text, printed and written to PDF as lines of text, and to .xlsx one line a row.
using System.Collections.Generic;
using System.Linq;

namespace FastReport
{
    /// <summary>
    /// Base of every report object: a name and a rectangle (in pixels at 96 dpi, relative to the
    /// containing band or table).
    /// </summary>
    public abstract class ComponentBase
    {
        private static readonly Dictionary<string, int> nameCounters = new Dictionary<string, int>();

        public string Name { get; set; }

        public virtual float Left { get; set; }

        public virtual float Top { get; set; }

        public virtual float Width { get; set; }

        public virtual float Height { get; set; }

        /// <summary>
        /// Gives the object a name not used before in this process: its type name and a number,
        /// e.g. "TextObject12".
        /// </summary>
        public void CreateUniqueName()
        {
            var typeName = GetType().Name;
            lock (nameCounters)
            {
                int n;
                nameCounters.TryGetValue(typeName, out n);
                n++;
                nameCounters[typeName] = n;
                Name = typeName + n;
            }
        }

        /// <summary>
        /// The objects directly inside this one.
        /// </summary>
        internal virtual IEnumerable<ComponentBase> ChildObjects
        {
            get { return Enumerable.Empty<ComponentBase>(); }
        }

        /// <summary>
        /// This object or the first object inside it (depth first) with the given name, else null.
        /// </summary>
        internal ComponentBase Find(string name)
        {
            if (Name == name)
            {
                return this;
            }
            foreach (var child in ChildObjects)
            {
                var found = child?.Find(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
