namespace ProximityToolkit
{
    /// <summary>
    /// The kind of presence a PresenceControl asks the space for.
    /// </summary>
    public enum PresenceType
    {
        Presence,
        Display,
        Volume,
        Device,
        /// <summary>The paint program's name for a tracked presence: it binds like Presence.</summary>
        Embodiment = Presence
    }
}
