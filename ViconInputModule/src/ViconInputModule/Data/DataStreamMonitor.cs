using System;

namespace ViconInputModule.Data
{
    /// <summary>
    /// Occurs when the schema is updated.
    /// </summary>
    /// <param name="data">The updated channel information.</param>
    [System.ComponentModel.Description("Occurs when the schema is updated.")]
    public delegate void ViconSchemaNotifyHandler(String[] data);


    /// <summary>
    /// Occurs when the data is updated.
    /// </summary>
    /// <param name="data">The updated values.</param>
    [System.ComponentModel.Description("Occurs when the data is updated.")]
    public delegate void ViconDataNotifyHandler(double[] data, bool notify);


    /// <summary>
    /// Interface for a Vicon Data Source.
    /// </summary>
    [System.ComponentModel.Description("Interface for a Vicon Data Source.")]
    public interface IViconDataSource
    {
        /// <summary>
        /// Occurs upon receiving an update of Vicon data.
        /// </summary>
        event ViconDataNotifyHandler DataReceived;


        /// <summary>
        /// Occurs upon receiving an update of Vicon schema information.
        /// </summary>
        event ViconSchemaNotifyHandler SchemaReceived;
    }
}
