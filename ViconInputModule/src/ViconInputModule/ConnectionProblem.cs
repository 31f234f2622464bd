using System.ComponentModel;

using ProximityToolkit.Module;

namespace ViconInputModule
{
    /// <summary>
    /// Raised when the connection to the Nexus could not be made or was lost. Activating it
    /// connects again; when that fails it shows the connection dialog, and an address that
    /// connects is kept in the module's settings.
    /// </summary>
    [Description("Request to connect to the Vicon Nexus.")]
    public class ConnectionProblem : ModuleRequest
    {
        private ViconInputModule module;

        public ConnectionProblem(ViconInputModule module, string label, string description, ModuleRequestSeverity severity)
            : base(module, label, description, severity)
        {
            this.module = module;
        }

        public ConnectionProblem(ViconInputModule module, string label, string description, ModuleRequestSeverity severity, ModuleRequest dependency)
            : base(module, label, description, severity, dependency)
        {
            this.module = module;
        }

        protected override void OnActivated()
        {
            ViconConnection conn = module.Connection;
            if (!conn.Connect())
                conn.ShowConnectionDialog();
            if (conn.IsConnected)
            {
                module.Settings["ip"] = conn.IP.ToString();
                module.Settings["port"] = conn.Port.ToString();
                SignalCompleted();
            }
        }
    }
}
