using System;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// Interface used to represent a joint in a kinematic skeleton.
    /// </summary>
    [System.ComponentModel.Description("Interface used to represent a joint in a kinematic skeleton.")]
    public interface IJoint
    {
        /// <summary>
        /// Name of the node.
        /// </summary>
        String Name { get; }


        /// <summary>
        /// Primary angle describing the position of this joint.
        /// </summary>
        Angle Angle { get; }


        /// <summary>
        /// Secondary angle of this joint.
        /// </summary>
        Angle SecondaryAngle { get; }


        /// <summary>
        /// Primary axis of rotation.
        /// </summary>
        Vector3 Axis { get; }


        /// <summary>
        /// Vector of translation in 3 dimensional space.
        /// </summary>
        Vector3 Translation { get; }
    }
}
