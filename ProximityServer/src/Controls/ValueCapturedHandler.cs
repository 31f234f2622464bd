using System.Windows.Forms;
using ProximityToolkit.Presence;
using ProximityToolkit;

namespace ProximityServer.Controls
{
	/// <summary>
	/// Called when a value is captured during this capture mode.
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="ipn">The IPresenceNode being captured.</param>
	public delegate Vector3 ValueCapturedHandler(CaptureInput sender, IPresenceNode ipn);
}
