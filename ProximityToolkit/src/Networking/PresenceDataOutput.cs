/*
 * Maintains a tree of named attribute sets and publishes it to a shared dictionary through a
 * DictionaryManager. Each node's path is built from its ancestors' keys, and a node with no
 * manager of its own uses the nearest ancestor's. Fill runs each node's FillData callback top-down
 * so values can be set through the indexer. Flush then writes each node's Map under its path,
 * adding it on the first connected flush and updating it afterwards only when an attribute
 * changed. Removing a child or disposing a node asks the manager to remove that path and
 * everything below it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GroupLab.Networking;
using System.Threading;
using System.Collections;

namespace ProximityToolkit.Networking
{
    public class PresenceDataOutput : IDisposable
    {
        public event PresenceDataOutputHandler FillData;
        
        /// <summary>
        /// The type's simple name, written as the "id" entry of the Map on the first flush.
        /// </summary>
        private string id    = "";
        private string key   = "";
        private Dictionary<string, DataAttribute> atts = new Dictionary<string, DataAttribute>();
        private GroupLab.Networking.Map map = new GroupLab.Networking.Map();
        private List<PresenceDataOutput> subkeys = new List<PresenceDataOutput>();
        private PresenceDataOutput parent = null;
        private DictionaryManager dictman = null;

        /// <summary>
        /// Becomes true after the first AddKey; later flushes use UpdateKey instead.
        /// </summary>
        private bool added = false;

        /// <summary>
        /// Guards the child list and the Map while children are added, removed, filled or flushed.
        /// </summary>
        public object DataLock = new object();

        public PresenceDataOutput(Type type, string key, PresenceDataOutputHandler callback)
        {
            id = type.Name;
            this.key = key;
            FillData += callback;
        }

        public void Dispose()
        {
            // Remove all associations from the dictionary.
            // The attributes live in the one Map at Path, so that key goes after the subtree.
            DictionaryManager dm = DictionaryManager;
            if (dm != null)
            {
                dm.RemoveKey(Path + "/*");
                dm.RemoveKey(Path);
            }
            atts.Clear();

            // Detaching from the parent comes after the key removal above, because Path and an
            // inherited DictionaryManager both depend on the parent link.
            if (parent != null)
                parent.RemoveSubkey(this);

            // RemoveSubkey shrinks the list, so the loop takes the first entry each time rather
            // than enumerating.
            while (subkeys.Count > 0)
                RemoveSubkey(subkeys[0]);
        }

        public object this[string key]
        {
            // A missing key and a stored null both return null; ContainsKey tells them apart.
            get { if (atts.ContainsKey(key)) return atts[key].Value; else return null; }
            set
            {
                // Reassigning an equal value leaves the attribute's modified flag unchanged, so it
                // triggers no update.
                if (atts.ContainsKey(key))
                    atts[key].Value = value;
                else
                {
                    DataAttribute element = new DataAttribute(key);
                    element.Value = value;
                    atts.Add(key, element);
                }
            }
        }

        public PresenceDataOutput Parent
        {
            get { return parent; }
        }

        public IEnumerable<PresenceDataOutput> Subkeys
        {
            get { return subkeys; }
        }

        public DictionaryManager DictionaryManager
        {
            get
            {
                // A node with no manager of its own uses its parent's, recursively, and gets null
                // when no ancestor has one.
                if (dictman == null)
                {
                    if (parent == null) return null;
                    else return parent.DictionaryManager;
                }
                return dictman;
            }
            set
            {
                dictman = value;
            }
        }

        public string Path
        {
            // For a root with key "room" and a child with key "person", the child's Path is
            // "/room/person".
            get { if (parent != null) return parent.Path + "/" + key; else return "/" + key; }
        }
        public string ID
        {
            get { return id; }
        }

        public bool Modified
        {
            get
            {
                foreach (DataAttribute da in atts.Values)
                    if (da.Modified) return true;
                return false;
            }
        }

        public void AddSubkey( PresenceDataOutput sub )
        {
            lock (DataLock)
            {
                subkeys.Add(sub);
                sub.SetParent(this);
            }
        }
        public void RemoveSubkey(PresenceDataOutput sub)
        {
            lock (DataLock)
            {
                // The path is captured before the parent link is cleared, since afterwards the
                // child's Path would start at "/" plus its own key.
                string subPath = sub.Path;
                subkeys.Remove(sub);
                if (sub.Parent == this) sub.SetParent(null);
                DictionaryManager dm = DictionaryManager;
                // Removes the child's whole subtree with a wildcard pattern under its path.
                // "/*" matches only the keys below subPath, so the child's own Map is removed
                // too, after its subtree.
                if (dm != null)
                {
                    dm.RemoveKey(subPath + "/*");
                    dm.RemoveKey(subPath);
                }
            }
        }
        internal void SetParent(PresenceDataOutput parent) { this.parent = parent; }
        internal void SetPath(string path) { key = path; }

        public void Fill()
        {
            // The callback runs outside the lock and before any child is filled, so a parent's
            // values are set before its children's.
            if (FillData != null) FillData(this);

            lock (DataLock)
            {
                foreach (PresenceDataOutput sub in subkeys)
                    sub.Fill();
            }
        }

        public void Flush()
        {
            DictionaryManager dm = DictionaryManager;
            // Nothing is written and no flags are cleared while disconnected.
            // Likewise with no manager here or on any ancestor.
            if (dm == null || dm.IsConnected == false) return;

            lock (DataLock)
            {
                // The first flush writes "id" plus every modified attribute into the Map and marks
                // each as flushed.
                if (added == false)
                {
                    map.Add("id", ID);

                    foreach (DataAttribute dat in atts.Values)
                    {
                        if (dat.Modified == false) continue;
                        map.Add(dat.Key, dat.Value);
                        dat.Flushed();
                    }
                    // Writes (here and below, and removals) go through the manager, so recording,
                    // playback and OverflowMode apply to them.
                    dm.AddKey(Path, map);
                    System.Console.WriteLine("Add: " + Path);
                    added = true;
                }
                else if (Modified)
                {
                    foreach (DataAttribute dat in atts.Values)
                    {
                        // Once any attribute has changed, every attribute is rewritten into the
                        // Map, not just the modified ones.
                        map[dat.Key] = dat.Value;
                        dat.Flushed();
                    }
                    dm.UpdateKey(Path, map);
                }

                Thread.Sleep(1);

                foreach (PresenceDataOutput sub in subkeys)
                {
                    sub.Flush();
                }
            }
        }

        public bool ContainsKey(string key)
        {
            return atts.ContainsKey(key);
        }

        public override string ToString()
        {
            return Path;
        }

        class DataAttribute
        {
            private string key      = "";
            private object value    = null;
            /// <summary>
            /// Starts true so a new attribute is sent on the next flush even when its value is
            /// null.
            /// </summary>
            private bool modified   = true;

            public DataAttribute(string key) { this.key = key; }
            
            public string Key
            {
                get { return key; }
            }

            public object Value
            {
                get { return value; }
                set
                {
                    // Both reference equality and Equals count as unchanged, so assigning a second
                    // boxed 5 over a stored 5 keeps the flag as it was.
                    if (this.value == value ||
                        (this.value != null && this.value.Equals(value))) return;
                    this.value = value;
                    modified = true;
                }
            }

            public bool Modified
            {
                get { return modified; }
            }

            /// <summary>
            /// Cleared by Flush once the value has been written into the Map.
            /// </summary>
            public void Flushed()
            {
                modified = false;
            }
        }
    }
}
