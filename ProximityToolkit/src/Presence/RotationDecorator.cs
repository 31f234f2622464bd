/*
 * Keeps a presence's rotation as an axis plus an angle. Update runs the base decorator update
 * first and stops if that fails. Only while the presence is visible does it store the new angle
 * and an axis, mapping the axis through GlobalTransform when the args are not absolute.
 */
using System.ComponentModel;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// Decorator to represent the rotation of a presence as an angle about an axis.
    /// </summary>
    [Description("Decorator to represent the rotation of a presence.")]
    public class RotationDecorator : DecoratorBase, IRotatable, IVisible
    {
        private AngleHistoryProperty anglehist = new AngleHistoryProperty();
        /// <summary>
        /// The axis is (0, 1, 0) until the first visible update replaces it.
        /// </summary>
        private Vector3 axis = new Vector3(0, 1, 0);

        public RotationDecorator(IPresenceNode parent)
            : base(parent, "Rotation")
        {
        }

        [Description("Gets the angle of rotation about the axis.")]
        public Angle Angle
        {
            get { return anglehist.Value; }
        }

        [Description("Gets the axis of rotation.")]
        public Vector3 Axis
        {
            get { return axis; }
        }

        [Description("Updates the rotation of the presence.")]
        public bool Update(DecoratorUpdateArgs args, Vector3 newaxis, Angle newangle)
        {
            // When the base update fails, the axis and angle stay as they were and the caller gets
            // false.
            if (!Update(args)) return false;
            if (IsVisible)
            {
                // An absolute axis is stored as given; any other axis goes through
                // GlobalTransform.Apply first.
                axis = args.IsAbsolute ? newaxis : GlobalTransform.Apply(newaxis, true, false);
                anglehist.Value = newangle;
            }
            return true;
        }

        public override string ToString()
        {
            return "Rotation";
        }
    }
}
