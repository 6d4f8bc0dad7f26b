// Stands in for IIS: the property cache of one metabase key (see DirectoryEntry.cs).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.DirectoryServices
{
    /// <summary>
    /// A key's properties by name (names ignore case); a name that is not set gives an empty list.
    /// </summary>
    public class PropertyCollection
    {
        private readonly Dictionary<string, PropertyValueCollection> values = new Dictionary<string, PropertyValueCollection>(StringComparer.OrdinalIgnoreCase);

        public PropertyValueCollection this[string propertyName]
        {
            get
            {
                PropertyValueCollection value;
                if (!values.TryGetValue(propertyName, out value))
                {
                    values[propertyName] = value = new PropertyValueCollection();
                }
                return value;
            }
        }

        public ICollection PropertyNames
        {
            get { return Names.ToList(); }
        }

        internal IEnumerable<string> Names
        {
            get { return values.Where(kv => kv.Value.Cast<object>().Any()).Select(kv => kv.Key); }
        }

        public bool Contains(string propertyName)
        {
            return Names.Contains(propertyName, StringComparer.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// The values of one property: one for most, several for lists such as ScriptMaps.
    /// </summary>
    public class PropertyValueCollection : IEnumerable
    {
        private readonly List<object> list = new List<object>();

        public object Value
        {
            get { return list.Count == 0 ? null : list.Count == 1 ? list[0] : list.ToArray(); }
            set
            {
                list.Clear();
                if (value is object[])
                {
                    list.AddRange((object[])value);
                }
                else if (value != null)
                {
                    list.Add(value);
                }
            }
        }

        public int Add(object value)
        {
            list.Add(value);
            return list.Count - 1;
        }

        public bool Contains(object value)
        {
            return list.Contains(value);
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }
}
