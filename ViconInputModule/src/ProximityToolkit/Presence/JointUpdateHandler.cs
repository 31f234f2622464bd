
/*
 * Declares callback signatures that each receive a single presence joint or stick.
 */
using ViconInputModule;
using ViconInputModule.Presence;

namespace ProximityToolkit.Presence
{
    public delegate void PresenceJointHandler(PresenceJoint joint);


    public delegate void PresenceStickHandler(PresenceStick stick);
}
