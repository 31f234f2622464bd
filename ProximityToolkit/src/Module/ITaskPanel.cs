using System.Windows.Forms;

namespace ProximityToolkit.Module
{
    public delegate void DialogResultHandler(ITaskPanel panel, DialogResult result);

    /// <summary>
    /// A task that the server shows in its task area: its content, its buttons (docked apart from
    /// the content) and its title; it tells when the user finished it, with OK or Cancel.
    /// </summary>
    public interface ITaskPanel
    {
        event DialogResultHandler Completed;

        Control AsControl { get; }
        Panel Buttons { get; }
        string Title { get; }

        void Cancel();
    }
}
