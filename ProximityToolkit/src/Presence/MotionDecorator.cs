/*
 * Tracks a presence's velocity and acceleration, each kept in a history property. Update is the
 * main write path: once the base decorator accepts the update, it stores the vectors only while
 * the decorator is visible, either as given or mapped through GlobalTransform. The property
 * setters write directly but throw outside update mode. OnAbsoluteChanged and OnSetSmoothFilter
 * treat both histories alike when the frame or the filter changes.
 */
using System;
using System.ComponentModel;

using ProximityToolkit.Visualization;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// Decorator to represent the motion of a presence.
    /// </summary>
    [Description("Decorator to represent the motion of a presence.")]
    public class MotionDecorator : DecoratorBase, IMovable, IVisible
    {
        protected Vector3HistoryProperty velocityhist = new Vector3HistoryProperty();
        protected Vector3HistoryProperty accelerationhist = new Vector3HistoryProperty();

        public MotionDecorator(IPresenceNode parent)
            : base(parent, "Motion")
        {
            // Both histories use the same depth of 3.
            velocityhist.Depth = 3;
            accelerationhist.Depth = 3;
        }

        [Description("Gets the location of the presence, from its location decorator.")]
        public Vector3 Location
        {
            get
            {
                TrackedPresence p = parent as TrackedPresence;
                // For a TrackedPresence, the location comes from its LocationDecorator. Any other
                // parent falls back to the translation part of this decorator's GlobalTransform.
                return p == null ? Matrix.GetTranslation(GlobalTransform) : ((LocationDecorator)p.GetDecorator(typeof(LocationDecorator))).Location;
            }
        }

        [Description("Gets or sets the velocity vector representative of the presence.")]
        public Vector3 Velocity
        {
            get { return velocityhist.Value; }
            set
            {
                // Direct writes are allowed only in update mode, and an exception is thrown
                // outside it.
                if (!IsUpdating) { throw new Exception("Cannot modify value outside of update mode."); }
                velocityhist.Value = value;
            }
        }

        [Description("Gets the recent history of velocity values.")]
        public Vector3HistoryProperty VelocityHistory
        {
            get { return velocityhist; }
        }

        [Description("Gets or sets the acceleration vector representative of the presence.")]
        public Vector3 Acceleration
        {
            get { return accelerationhist.Value; }
            set
            {
                if (!IsUpdating) { throw new Exception("Cannot modify value outside of update mode."); }
                accelerationhist.Value = value;
            }
        }

        [Description("Gets the recent history of acceleration values.")]
        public Vector3HistoryProperty AccelerationHistory
        {
            get { return accelerationhist; }
        }

        [Description("Updates the motion data for this decorator.")]
        public bool Update(DecoratorUpdateArgs args, Vector3 newveloc, Vector3 newaccel)
        {
            // A rejected base update returns false and leaves both histories unchanged.
            if (!base.Update(args)) { return false; }
            // While the decorator is not visible, the call still returns true but records no new
            // values.
            if (IsVisible)
            {
                if (args.IsAbsolute)
                {
                    velocityhist.Value = newveloc;
                    accelerationhist.Value = newaccel;
                }
                else
                {
                    // Relative input is mapped through GlobalTransform with the same (true, false)
                    // Apply flags that OnAbsoluteChanged uses for the stored histories.
                    velocityhist.Value = GlobalTransform.Apply(newveloc, true, false);
                    accelerationhist.Value = GlobalTransform.Apply(newaccel, true, false);
                }
            }
            return true;
        }

        public override string ToString()
        {
            return "Motion";
        }

        [Description("Callback to handle a changed smoothing filter.")]
        protected override void OnSetSmoothFilter(double[] filter)
        {
            // Both histories share one filter, so velocity and acceleration are smoothed alike.
            velocityhist.SetSmoothFilter(filter);
            accelerationhist.SetSmoothFilter(filter);
        }

        [Description("Callback that renders a visualization of this decorator's attributes.")]
        protected override void OnRender(IRenderMediator r)
        {
        }

        [Description("Callback to handle transforming data to the correct coordinate system.")]
        protected override void OnAbsoluteChanged(Matrix trans)
        {
            // Re-maps the stored history values to match the new coordinate system, using the same
            // flags as Update.
            velocityhist.Apply(trans, true, false);
            accelerationhist.Apply(trans, true, false);
        }
    }
}
