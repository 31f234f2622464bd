using System.Drawing;
using System.Windows.Forms;

using GroupLab.Networking;
using ProximityToolkit.Networking;

namespace ProximityServer
{
    /// <summary>Shows the keys and values of the server's shared dictionary as they change.</summary>
    public class frmDictionary : Form
    {
        public frmDictionary(ProximityServerConnection dictman)
        {
            Text = "Shared Dictionary";
            ClientSize = new Size(500, 400);
            DictionaryInspector inspector = new DictionaryInspector();
            inspector.Dock = DockStyle.Fill;
            Controls.Add(inspector);
            dictman.SetInspector(inspector);
        }
    }
}
