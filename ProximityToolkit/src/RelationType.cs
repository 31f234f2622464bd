using System;

namespace ProximityToolkit
{
    /// <summary>
    /// The relations between two presences, as flags.
    /// </summary>
    [Flags]
    public enum RelationType
    {
        None = 0,
        Location = 1,
        Direction = 2,
        Orientation = 4,
        Rotation = 8,
        Motion = 16,
        Pointing = 32,
        Collision = 64,
        All = Location | Direction | Orientation | Rotation | Motion | Pointing | Collision,
        /// <summary>The paint program's name for monitoring every relation.</summary>
        Touch = All,
        /// <summary>What a RelationControl reports while both presences are located, so that their
        /// distance is known.</summary>
        Proximity = 128
    }
}
