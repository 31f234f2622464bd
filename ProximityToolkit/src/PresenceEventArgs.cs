/*
 * Declares the handler signatures for presence updates and the args that carry a presence's
 * relation interfaces. PresenceEventArgs takes a RelationType bit mask and, in its constructor,
 * looks up each requested interface on the presence by name, once. Relation is worked out again on
 * every read from which of the five properties are non-null, while RequestedRelation returns the
 * mask unchanged.
 */
using System.ComponentModel;

using ProximityToolkit.Presence;

namespace ProximityToolkit
{
    /// <summary>
    /// Each handler receives the presence together with the interface or args for the attribute
    /// that changed.
    /// </summary>
    public delegate void PresenceUpdateHandler(PresenceBase presence, PresenceEventArgs args);
    public delegate void LocationHandler(PresenceBase presence, ILocatable location);
    public delegate void DirectionHandler(PresenceBase presence, IDirectable direction);
    public delegate void OrientationHandler(PresenceBase presence, IOrientable orientation);
    public delegate void RotationHandler(PresenceBase presence, IRotatable rotation);
    public delegate void MotionHandler(PresenceBase presence, IMovable motion);

    /// <summary>
    /// The relation interfaces of one presence after an update.
    /// </summary>
    public interface IPresenceEventArgs
    {
        IDirectable ProxemicDirection { get; }
        ILocatable ProxemicLocation { get; }
        IMovable ProxemicMotion { get; }
        IOrientable ProxemicOrientation { get; }
        IRotatable ProxemicRotation { get; }
        /// <summary>
        /// Relation holds the attributes actually found; RequestedRelation holds those that were
        /// asked for.
        /// </summary>
        RelationType Relation { get; }
        RelationType RequestedRelation { get; }
    }

    /// <summary>
    /// The relation interfaces of one presence after an update: those requested are taken from the
    /// presence at once, and Relation tells which of them it has.
    /// </summary>
    [Description("The relation interfaces of a presence.")]
    public class PresenceEventArgs : IPresenceEventArgs
    {
        private RelationType requested;

        public PresenceEventArgs(PresenceBase presence, RelationType requested)
        {
            this.requested = requested;
            // Each bit is tested on its own. A lookup can return null, which keeps that bit out of
            // Relation; requesting Location and Motion from a presence that only has a location
            // gives Relation = Location.
            if ((requested & RelationType.Location) != 0) ProxemicLocation = (ILocatable)presence.GetRelationInterface("ILocatable");
            if ((requested & RelationType.Direction) != 0) ProxemicDirection = (IDirectable)presence.GetRelationInterface("IDirectable");
            if ((requested & RelationType.Orientation) != 0) ProxemicOrientation = (IOrientable)presence.GetRelationInterface("IOrientable");
            if ((requested & RelationType.Rotation) != 0) ProxemicRotation = (IRotatable)presence.GetRelationInterface("IRotatable");
            if ((requested & RelationType.Motion) != 0) ProxemicMotion = (IMovable)presence.GetRelationInterface("IMovable");
        }

        /// <summary>
        /// The setters are public, so assigning a property after construction changes what Relation
        /// reports.
        /// </summary>
        public IDirectable ProxemicDirection { get; set; }
        public ILocatable ProxemicLocation { get; set; }
        public IMovable ProxemicMotion { get; set; }
        public IOrientable ProxemicOrientation { get; set; }
        public IRotatable ProxemicRotation { get; set; }

        [Description("The relation attributes the presence has.")]
        public RelationType Relation
        {
            get
            {
                // Starts from None, so args with nothing found report None even when something was
                // requested.
                RelationType r = RelationType.None;
                if (ProxemicLocation != null) r |= RelationType.Location;
                if (ProxemicDirection != null) r |= RelationType.Direction;
                if (ProxemicOrientation != null) r |= RelationType.Orientation;
                if (ProxemicRotation != null) r |= RelationType.Rotation;
                if (ProxemicMotion != null) r |= RelationType.Motion;
                return r;
            }
        }

        [Description("The relation attributes requested.")]
        public RelationType RequestedRelation
        {
            get { return requested; }
        }
    }
}
