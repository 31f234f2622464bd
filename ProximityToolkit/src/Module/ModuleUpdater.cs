using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

using ProximityToolkit.Networking;
using ProximityToolkit.Presence;

namespace ProximityToolkit.Module
{
    public delegate void ModuleUpdaterHandler(ModuleUpdater sender, bool overflow);

    /// <summary>
    /// Updates the loaded modules continually on a thread of its own: each module when its
    /// interval has run out, all of them inside one update of the space, which is then published.
    /// </summary>
    [Description("Updates the loaded input modules continually.")]
    public class ModuleUpdater
    {
        /// <summary>
        /// More messages than this waiting to go out means the connection cannot keep up.
        /// </summary>
        public const int OverflowLimit = 500;

        [Description("Occurs after each update of the space, telling whether the connection is falling behind.")]
        public event ModuleUpdaterHandler Updated;

        private ModuleManager manager;
        private ProximitySpace space;
        private Thread thread = null;
        private volatile bool running = false;

        public ModuleUpdater(ModuleManager manager, ProximitySpace space)
        {
            this.manager = manager;
            this.space = space;
        }

        [Description("Starts updating on a thread of its own.")]
        public void RunAsynchronous()
        {
            running = true;
            thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Name = "ModuleUpdater";
            thread.Start();
        }

        [Description("Stops updating, after the update under way.")]
        public void Stop()
        {
            running = false;
            if (thread != null && thread != Thread.CurrentThread) thread.Join();
            thread = null;
        }

        private void Run()
        {
            Stopwatch clock = Stopwatch.StartNew();
            long last = 0;
            while (running)
            {
                int elapsed = (int)(clock.ElapsedMilliseconds - last);
                last += elapsed;
                if (Update(elapsed)) Publish();
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Counts the modules' intervals down and updates those that are due; false when none was.
        /// </summary>
        private bool Update(int elapsed)
        {
            lock (manager.UpdateLock)
            {
                List<ModuleManager.Entry> due = new List<ModuleManager.Entry>();
                foreach (ModuleManager.Entry e in manager.LoadedModules)
                {
                    e.remainingtime -= elapsed;
                    if (e.remainingtime <= 0) due.Add(e);
                }
                if (due.Count == 0) return false;
                space.BeginUpdate();
                try
                {
                    foreach (ModuleManager.Entry e in due)
                    {
                        e.remainingtime = e.Module.UpdateInterval;
                        e.Module.Update(space);
                    }
                }
                finally
                {
                    space.EndUpdate();
                }
                return true;
            }
        }

        /// <summary>
        /// Writes the space; while more is waiting to go out than the connection can send, live
        /// changes are held back (the connection's overflow mode).
        /// </summary>
        private void Publish()
        {
            DictionaryManager conn = space.Connection;
            if (conn != null) conn.OverflowMode = conn.PendingTransmission > OverflowLimit;
            space.Publish();
            if (Updated != null) Updated(this, conn != null && conn.OverflowMode);
        }
    }
}
