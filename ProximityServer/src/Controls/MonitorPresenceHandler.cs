using System.Windows.Forms;
using ProximityToolkit.Presence;

namespace ProximityServer.Controls
{
	/// <summary>
	/// Raised when the presence has changed.
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="presence">The presence node in question.</param>
	public delegate void MonitorPresenceHandler(MonitoringSlot sender, PresenceBase presence);
}
