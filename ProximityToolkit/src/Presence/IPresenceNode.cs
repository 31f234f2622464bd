/*
 * Declares the event delegates for the presence tree and the space, and the interface that tree
 * nodes implement. PresenceNode implements it for presences and decorators, and PresenceProperty
 * for single values. Callers walk the tree through Nodes and HasNodes.
 */
using System.Collections.Generic;

namespace ProximityToolkit.Presence
{
    public delegate void PresenceNodeHandler(IPresenceNode parent, IPresenceNode child);
    public delegate void PresenceHandler(PresenceBase obj);
    public delegate void PresenceMarkerHandler(PresenceMarker marker);
    public delegate void PresencePointerHandler(PresencePointer pointer);
    public delegate void SpacePresenceHandler(ProximitySpace space, TrackedPresence item);
    public delegate void SpaceDisplayHandler(ProximitySpace space, DisplayPlane item);
    public delegate void SpaceVolumeHandler(ProximitySpace space, Volume item);
    public delegate void SpaceDeviceHandler(ProximitySpace space, CaptureDevice item);

    /// <summary>
    /// A node of the presence tree that the server shows: the space, its presences, their
    /// decorators and the values below them.
    /// </summary>
    public interface IPresenceNode
    {
        string Name { get; }
        string NodeType { get; }
        IEnumerable<IPresenceNode> Nodes { get; }
        bool HasNodes { get; }
        /// <summary>
        /// Returns the object an implementation locks around its child list: PresenceNode returns
        /// that list, and PresenceProperty returns itself.
        /// </summary>
        object GetNodeLock();
        event PresenceNodeHandler NodeAdded;
        event PresenceNodeHandler NodeRemoved;
        bool Selected { get; set; }
        /// <summary>
        /// A PresenceNode returns itself, while a PresenceProperty reads its target's property on
        /// each call.
        /// </summary>
        object Value { get; }
        bool IsProxy { get; }
    }
}
