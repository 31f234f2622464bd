using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ViconInputModule.UI
{
    /// <summary>
    /// Edits the module's settings: the address and port of the Nexus, the folder of the Nexus
    /// program and the folder of the skeleton (VSK) files. A field is saved when it is left; the
    /// address and port are read when the module starts.
    /// </summary>
    [Description("Property page of the Vicon input module's settings.")]
    public class ViconPropertyPage : UserControl
    {
        private ViconInputModule module;

        public ViconPropertyPage(ViconInputModule module)
        {
            this.module = module;
            Size = new Size(400, 120);
            AddField(0, "Nexus IP", "ip");
            AddField(1, "Nexus port", "port");
            AddField(2, "Nexus folder", "nexuspath");
            AddField(3, "VSK folder", "vskpath");
        }

        private void AddField(int row, string label, string key)
        {
            TextBox box = FormRows.Add(this, row, label, new TextBox { Text = module.Settings[key] });
            box.Validated += delegate { module.Settings[key] = box.Text; };
        }
    }
}
