/*
 * Shows the friendly names of the manager's loaded modules. Each time a manager is assigned, it
 * also registers node icons in ModuleIconCache: first the same presence bitmap for every built-in
 * node type, then each module's own small and medium icons.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ProximityToolkit.Module;
using ProximityServer.Properties;

namespace ProximityServer.Controls
{
    /// <summary>
    /// Lists the loaded input modules. Giving it the module manager also registers the icons of
    /// the tree's node types: the space's own, then each module's.
    /// </summary>
    public class ModuleList : UserControl
    {
        private static readonly string[] NodeTypes = { "room", "display", "volume", "device", "presence", "decorator", "data", "marker", "pointer" };

        private ListView list = new ListView();
        private ModuleManager manager = null;

        public ModuleList()
        {
            list.Dock = DockStyle.Fill;
            list.View = View.List;
            Controls.Add(list);
        }

        public ModuleManager ModuleManager
        {
            get { return manager; }
            set
            {
                manager = value;
                // The list is cleared before the null check, so assigning null empties it and
                // registers nothing.
                list.Items.Clear();
                if (manager == null) return;
                foreach (string key in NodeTypes)
                    ModuleIconCache.Add(key, Resources.presence_16x16, Resources.presence_16x16);
                foreach (ModuleManager.Entry e in manager.LoadedModules)
                {
                    Dictionary<string, Image> small = e.Module.GetSmallNodeIcons();
                    // The keys of the module's small icons decide which node types get registered;
                    // the medium icons come from a second call on the module.
                    ModuleIconCache.AddRange(small.Keys, small, e.Module.GetMediumNodeIcons());
                    list.Items.Add(e.Module.FriendlyName);
                }
            }
        }
    }
}
