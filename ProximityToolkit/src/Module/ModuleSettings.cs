using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ProximityToolkit.Module
{
    public delegate void ModuleSettingUpdatedHandler(ModuleSettings sender, ModuleSettingUpdatedEventArgs e);

    /// <summary>Tells which setting of a module changed, and whether the change was saved.</summary>
    public class ModuleSettingUpdatedEventArgs : EventArgs
    {
        public ModuleSettingUpdatedEventArgs(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; private set; }
        public string Value { get; private set; }
        public bool Saved { get; set; }
    }

    /// <summary>
    /// The settings of one input module, stored among those of every module as the segment
    /// "ID(key=value;key=value)", with keys and values escaped.
    /// </summary>
    [Description("The settings of an input module.")]
    public class ModuleSettings
    {
        private ProximityInputModule owner;
        private Dictionary<string, string> values = new Dictionary<string, string>();

        public ModuleSettings(ProximityInputModule owner)
        {
            this.owner = owner;
        }

        public ProximityInputModule Owner
        {
            get { return owner; }
        }

        /// <summary>
        /// Gets a setting ("" when it is unknown) or sets it, which tells the owner's listeners.
        /// </summary>
        public string this[string key]
        {
            get { string v; return values.TryGetValue(key, out v) ? v : ""; }
            set
            {
                values[key] = value;
                owner.OnSettingUpdated(this, new ModuleSettingUpdatedEventArgs(key, value));
            }
        }

        /// <summary>Gives a setting its default unless it already holds a value.</summary>
        public void Define(string key, string defaultvalue)
        {
            if (!values.ContainsKey(key)) values[key] = defaultvalue;
        }

        /// <summary>Takes this module's segment out of the settings of every module, joined with '|'.</summary>
        public void Load(string allsettings)
        {
            string prefix = owner.ID.ToString() + "(";
            foreach (string segment in (allsettings ?? "").Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!segment.StartsWith(prefix) || !segment.EndsWith(")")) continue;
                string body = segment.Substring(prefix.Length, segment.Length - prefix.Length - 1);
                foreach (string pair in body.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] kv = pair.Split('=');
                    values[Uri.UnescapeDataString(kv[0])] = Uri.UnescapeDataString(kv[1]);
                }
            }
        }

        public override string ToString()
        {
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, string> kv in values)
                pairs.Add(Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value));
            return owner.ID.ToString() + "(" + string.Join(";", pairs.ToArray()) + ")";
        }
    }
}
