// Stand-in for the outside GroupLab.Networking library, written from the project's calls:
// Map is the string-keyed attribute bag that a presence node is stored as.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GroupLab.Networking
{
    [Serializable]
    public class Map
    {
        private readonly Dictionary<string, object> items = new Dictionary<string, object>();

        /// <summary>Adds a new key; like a Dictionary it throws when the key is already there.</summary>
        public void Add(string key, object value) { items.Add(key, value); }

        /// <summary>Gets (null when missing) or sets (adds or replaces) a value.</summary>
        public object this[string key]
        {
            get { object v; return items.TryGetValue(key, out v) ? v : null; }
            set { items[key] = value; }
        }

        public bool ContainsKey(string key) { return items.ContainsKey(key); }

        public override string ToString()
        {
            return "{" + string.Join(", ", items.OrderBy(p => p.Key, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + (p.Value == null ? "null" : p.Value.ToString())).ToArray()) + "}";
        }
    }
}
