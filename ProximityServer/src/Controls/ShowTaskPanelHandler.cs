/*
 * Declares the callback type used to request showing a module's task panel.
 */
using System.Windows.Forms;
using ProximityToolkit.Presence;
using ProximityToolkit;


namespace ProximityServer.Controls
{
    public delegate void ShowTaskPanelHandler(ProximityToolkit.Module.ITaskPanel task);
}
