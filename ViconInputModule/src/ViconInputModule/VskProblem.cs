using System.ComponentModel;
using System.Windows.Forms;

using ProximityToolkit.Module;

namespace ViconInputModule
{
    /// <summary>
    /// Raised when no skeleton (VSK) folder is set. Activating it asks for the folder, sets the
    /// "vskpath" setting and has the channels read again, so the subjects load their skeletons.
    /// </summary>
    [Description("Request to set the folder of the Vicon skeleton files.")]
    public class VskProblem : ModuleRequest
    {
        private ViconInputModule module;

        public VskProblem(ViconInputModule module, string label, string description, ModuleRequestSeverity severity)
            : base(module, label, description, severity)
        {
            this.module = module;
        }

        protected override void OnActivated()
        {
            using (FolderBrowserDialog d = new FolderBrowserDialog())
            {
                d.Description = "Choose the folder that holds the Vicon skeleton (VSK) files.";
                if (d.ShowDialog() != DialogResult.OK)
                    return;
                module.VSKPath = d.SelectedPath;
            }
            module.Connection.RequestSchemaUpdate();
            SignalCompleted();
        }
    }
}
