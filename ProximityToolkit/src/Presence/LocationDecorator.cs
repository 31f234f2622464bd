/*
 * Keeps a presence's location and derives its motion. Every accepted, visible update pushes a
 * location into a history; velocity is the derivative of the location history, and acceleration is
 * the derivative of the velocity history. The three stay in step only when locations arrive
 * through Update. A PresenceProperty child exposes the location by name.
 */
using System.ComponentModel;
using System.Drawing;

using ProximityToolkit.Visualization;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// Decorator to represent the location of a presence; velocity and acceleration follow from
    /// the change of location between updates.
    /// </summary>
    [Description("Decorator to represent the location of a presence.")]
    public class LocationDecorator : DecoratorBase, ILocatable, IVisible
    {
        private Vector3HistoryProperty locationhist = new Vector3HistoryProperty();
        private Vector3HistoryProperty velocityhist = new Vector3HistoryProperty();
        private Vector3HistoryProperty accelerationhist = new Vector3HistoryProperty();

        public LocationDecorator(IPresenceNode parent)
            : base(parent, "Location")
        {
            // Publishes this decorator's Location as a child property node.
            AddNode(new PresenceProperty(this, this, "Location"));
        }

        [Description("Gets the location of the presence.")]
        public Vector3 Location
        {
            get { return locationhist.Value; }
        }

        [Description("Gets the change of location over the last update.")]
        public Vector3 Velocity
        {
            get { return velocityhist.Value; }
        }

        [Description("Gets the change of velocity over the last update.")]
        public Vector3 Acceleration
        {
            get { return accelerationhist.Value; }
        }

        [Description("Updates the location of the presence.")]
        public bool Update(DecoratorUpdateArgs args, Vector3 newlocation)
        {
            // When a source of higher confidence already updated this decorator, nothing is
            // stored.
            if (!Update(args)) return false;
            // An accepted but invisible update leaves all three histories untouched, so the last
            // location and motion remain.
            if (IsVisible)
            {
                // Relative locations are carried into room coordinates by the global transform.
                locationhist.Value = args.IsAbsolute ? newlocation : GlobalTransform.Apply(newlocation);
                velocityhist.Value = locationhist.Derivative();
                // Order matters: each derivative is taken only after the history it reads has
                // received its new value.
                accelerationhist.Value = velocityhist.Derivative();
            }
            return true;
        }

        public override string ToString()
        {
            return "Location";
        }

        protected override void OnRender(IRenderMediator r)
        {
            if (IsVisible)
                r.DrawPoints(new Vector3[] { Location }, BranchSelected ? 10f : 6f, BranchSelected ? Color.White : Color.Lime);
        }
    }
}
