using ProximityToolkit;

namespace ViconInputModule.Data
{
    /// <summary>
    /// strut interface
    /// </summary>
    public interface IStrut
    {
        /// <summary>
        /// Display name of the strut.
        /// </summary>
        string Name { get; }

    }
}
