using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using ProximityToolkit.Module;
using ProximityServer.Properties;

namespace ProximityServer
{
    /// <summary>
    /// Starts the server once per machine: a second start asks the running one to show itself
    /// (WM_SHOWME) and ends. The input modules come from the Modules folder beside the program,
    /// after the user has chosen which new, changed or missing ones to load.
    /// </summary>
    static class Program
    {
        public static readonly int WM_SHOWME = RegisterShowMe();

        [DllImport("user32")]
        private static extern int RegisterWindowMessage(string message);

        [DllImport("user32")]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        /// <summary>
        /// Where there is no user32 (Mono on Linux), the message is a fixed one of the application
        /// range, and a second start cannot reach the first.
        /// </summary>
        private static int RegisterShowMe()
        {
            try { return RegisterWindowMessage("WM_SHOWME"); }
            catch (Exception) { return 0x8001; }
        }

        [STAThread]
        static void Main()
        {
            bool first;
            using (Mutex mutex = new Mutex(true, "ProximityServer", out first))
            {
                if (!first)
                {
                    try { PostMessage((IntPtr)0xFFFF, WM_SHOWME, IntPtr.Zero, IntPtr.Zero); }
                    catch (Exception) { }
                    return;
                }
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // Mono's settings store writes a setting that still holds its default as an empty value
                // on a Save, so each one is set to its value before the module manager's first Save.
                foreach (SettingsProperty p in Settings.Default.Properties) Settings.Default[p.Name] = Settings.Default[p.Name];

                ModuleManager mm = new ModuleManager();
                mm.SettingRequested += name => Settings.Default[name];
                mm.SettingUpdated += (name, value) => { Settings.Default[name] = value; Settings.Default.Save(); };
                mm.NotifyNewModules += entries => Query("New Modules", "These input modules are new. Check the ones to load.", entries, true, true);
                mm.NotifyUpdatedModules += entries => Query("Changed Modules", "These input modules have changed since they were last loaded. Check the ones to load.", entries, true, true);
                mm.NotifyMissingModules += entries => Query("Missing Modules", "These input modules are no longer in the Modules folder.", entries, false, false);
                mm.LoadFailed += entry => MessageBox.Show(entry.FileInfo.Name + " could not be loaded:\n" + entry.LoadFailedReason.Message,
                    "Module Load Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);

                DirectoryInfo modules = Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Modules"));
                mm.Load(modules, "*.dll", false);
                Application.Run(new frmMain(mm));
                mm.Dispose();
            }
        }

        private static void Query(string caption, string message, List<ModuleManager.Entry> entries, bool defaultload, bool enableselect)
        {
            using (frmLoadQuery q = new frmLoadQuery(caption, message, SystemIcons.Question.ToBitmap(), entries, defaultload, enableselect))
                q.ShowDialog();
        }
    }
}
