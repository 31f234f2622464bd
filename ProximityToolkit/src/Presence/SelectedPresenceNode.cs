using ProximityToolkit;
using ProximityToolkit.Presence;

namespace ProximityToolkit.Presence {
    /// <summary>
    /// Wrapper class to store the Presence Node that is currently selected by the user.
    /// </summary>
    [System.ComponentModel.Description("Wrapper class to store the Presence Node that is currently selected by the user.")]
    public class SelectedPresenceNode {

        /// <summary>
        /// The Presence Node that is currently selected by the user.
        /// </summary>
        [System.ComponentModel.Description("The Presence Node that is currently selected by the user.")]
        public static IPresenceNode Value;

    }
}
