using System;

using ProximityToolkit;

namespace ViconInputModule.Data
{
    /// <summary>
    /// Interface for a stick.
    /// </summary>
    [System.ComponentModel.Description("Interface for a stick.")]
    public interface IStick
    {
        /// <summary>
        /// Name of the node.
        /// </summary>
        String Name { get; }


        /// <summary>
        /// First point that determines the bone.
        /// </summary>
        Vector3 PointA { get; }


        /// <summary>
        /// Second point that determines the bone.
        /// </summary>
        Vector3 PointB { get; }
    }
}
