using System;

namespace ViconInputModule
{
    /// <summary>
    /// Occurs when the connection is resetted and a problem is served.
    /// </summary>
    /// <param name="conn">The Vicon connection, possibly for debugging or prompt the user of the issue.</param>
    /// <param name="ex">The exception which was thrown, introducing the connection problem.</param>
    public delegate void ConnectionProblemHandler(ViconConnection conn, System.Exception ex);
}
