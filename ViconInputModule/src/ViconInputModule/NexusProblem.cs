using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using ProximityToolkit.Module;

namespace ViconInputModule
{
    /// <summary>
    /// Raised when the Nexus program is not running. Activating it takes a running Nexus
    /// process, or else launches the program from the "nexuspath" setting.
    /// </summary>
    [Description("Request to launch the Vicon Nexus, or to detect that it runs.")]
    public class NexusProblem : ModuleRequest
    {
        private ViconInputModule module;

        public NexusProblem(ViconInputModule module, string label, string description, ModuleRequestSeverity severity)
            : base(module, label, description, severity)
        {
            this.module = module;
        }

        protected override void OnActivated()
        {
            Process[] processes = Process.GetProcessesByName(module.NexusExecutableName.Replace(".exe", ""));
            try
            {
                module.NexusProcess = (processes.Length > 0) ? processes[0] : Process.Start(Path.Combine(module.Settings["nexuspath"], module.NexusExecutableName));
            }
            catch (Win32Exception ex)
            {
                // The request stays open, so the user can fix the path and try again.
                MessageBox.Show("Could not launch " + module.NexusExecutableName + ": " + ex.Message, "Launch Vicon Nexus", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            SignalCompleted();
        }
    }
}
