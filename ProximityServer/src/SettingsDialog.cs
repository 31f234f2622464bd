/*
 * Builds the server's settings form as one tab control: a General tab whose checkbox reads and
 * writes the NotifyProblems setting, then one tab for each loaded module holding that module's own
 * PropertyPage, or a short label when the module returns none. One Close button at the bottom ends
 * the dialog.
 */
using System.Drawing;
using System.Windows.Forms;

using ProximityToolkit.Module;
using ProximityServer.Properties;

namespace ProximityServer
{
    /// <summary>
    /// The server's settings: whether problems pop up on their own, and each loaded module's
    /// settings page. Modules save their settings themselves as they change.
    /// </summary>
    public class SettingsDialog : Form
    {
        public SettingsDialog(ModuleManager manager)
        {
            Text = "Settings";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(460, 400);

            TabControl tabs = new TabControl();
            tabs.Dock = DockStyle.Fill;
            TabPage general = new TabPage("General");
            CheckBox notify = new CheckBox { Text = "Show the problems window when a module reports a problem", Checked = Settings.Default.NotifyProblems, Location = new Point(10, 10), AutoSize = true };
            // Each toggle is stored and saved at once, so closing the dialog has nothing left to
            // apply.
            notify.CheckedChanged += (s, e) => { Settings.Default.NotifyProblems = notify.Checked; Settings.Default.Save(); };
            general.Controls.Add(notify);
            tabs.TabPages.Add(general);
            foreach (ModuleManager.Entry entry in manager.LoadedModules)
            {
                TabPage page = new TabPage(entry.Module.FriendlyName);
                Control settings = entry.Module.PropertyPage;
                // A module's page is docked to fill its tab, while the placeholder label keeps its
                // own size at the top left.
                if (settings == null) settings = new Label { Text = "This module has no settings.", AutoSize = true, Location = new Point(10, 10) };
                else settings.Dock = DockStyle.Fill;
                page.Controls.Add(settings);
                tabs.TabPages.Add(page);
            }
            Controls.Add(tabs);

            // Added after the fill-docked tabs, the bottom-docked button is laid out first, so the
            // tabs take only the space above it.
            Button close = new Button { Text = "Close", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(close);
            // Enter and Escape both press Close.
            AcceptButton = CancelButton = close;
            // The module pages belong to their modules and outlive the dialog.
            FormClosed += (s, e) => { foreach (TabPage p in tabs.TabPages) p.Controls.Clear(); };
        }
    }
}
