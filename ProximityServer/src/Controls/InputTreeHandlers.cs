using System;
using System.Windows.Forms;
using ProximityToolkit.Presence;
using ProximityToolkit;

namespace ProximityServer.Controls
{
	/// <summary>
	/// Delegate to raise when the input tree is completely done.
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="keep">Whether or not to use the items named in the TreeBox.</param>
	public delegate void InputTreeChangeHandler(InputTree sender, bool keep);

	/// <summary>
	/// Delegate to raise when a new item is selected in the tree.
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="ipn">The IPresenceNode associated with the selected item.</param>
	public delegate void InputTreeSelectionHandler(InputTree sender, IPresenceNode ipn);
}
