using System;

namespace ViconInputModule.Presence
{
    /// <summary>
    /// The type of joint.
    /// </summary>
    [System.ComponentModel.Description("The type of joint.")]
    public enum JointType
    {
        /// <summary>
        /// Represents an invalid or unset joint type.
        /// </summary>
        [System.ComponentModel.Description("Represents an invalid or unset joint type.")]
        None = 0,


        /// <summary>
        /// Represents a joint with six degrees of freedom. Translation and euler angle rotation are available as DoubleAttributes.
        /// </summary>
        [System.ComponentModel.Description("Represents a joint with six degrees of freedom. Translation and euler angle rotation are available as DoubleAttributes.")]
        Free = 1,


        /// <summary>
        /// Represents a joint with three degrees of freedom. Translation and euler angle rotation are available as DoubleAttributes.
        /// </summary>
        [System.ComponentModel.Description("Represents a joint with three degrees of freedom. Translation and euler angle rotation are available as DoubleAttributes.")]
        Ball = 2,


        /// <summary>
        /// Represents a joint with two degrees of freedom. Axial translation and rotation are available as a core Attribute of type Double.
        /// </summary>
        [System.ComponentModel.Description("Represents a joint with two degrees of freedom. Axial translation and rotation are available as a core Attribute of type Double.")]
        Cylindrical = 3,


        /// <summary>
        /// Represents a joint with one degree of freedom (About one axis). Rotation is available as a core Attribute of type Double.
        /// </summary>
        [System.ComponentModel.Description("Represents a joint with one degree of freedom (About one axis). Rotation is available as a core Attribute of type Double.")]
        Hinge = 4,
    }
}
