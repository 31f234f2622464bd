using ProximityToolkit;
using ViconInputModule.Data;

namespace ViconInputModule
{
    /// <summary>
    /// Occurs when a Vicon subject is added or removed.
    /// </summary>
    /// <param name="sender">The Vicon Data Processor that generated this event.</param>
    /// <param name="subject">The Vicon subject added or removed.</param>
    [System.ComponentModel.Description("Occurs when a subject is added or removed.")]
    public delegate void ViconSubjectHandler(ViconDataProcessor sender, ViconSubject subject);
}
