using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using ProximityToolkit.Module;

namespace ProximityServer
{
    /// <summary>
    /// The window that lists the modules' open requests. Closing it only hides it, since the main
    /// window keeps the one instance.
    /// </summary>
    public class ProblemsWindow : Form
    {
        private ProblemPanel panel = new ProblemPanel();

        public ProblemsWindow()
        {
            Text = "Problems";
            ClientSize = new Size(420, 240);
            ShowInTaskbar = false;
            panel.Dock = DockStyle.Fill;
            Controls.Add(panel);
        }

        public ProblemPanel Panel
        {
            get { return panel; }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }

    /// <summary>
    /// Lists the requests the modules raise. Clicking one activates it; a request is dropped when
    /// it is fixed, and one that waits for others is greyed until they are.
    /// </summary>
    public class ProblemPanel : UserControl
    {
        public event EventHandler ProblemsChanged;

        private ListView list = new ListView();
        private ModuleManager manager = null;
        private SynchronizationContext ui;

        public ProblemPanel()
        {
            list.Dock = DockStyle.Fill;
            list.View = View.Details;
            list.FullRowSelect = true;
            list.Columns.Add("Request", 140);
            list.Columns.Add("Description", 260);
            list.ItemActivate += (s, e) => { foreach (ListViewItem i in list.SelectedItems) ((ModuleRequest)i.Tag).Activate(); };
            Controls.Add(list);
            ui = SynchronizationContext.Current;
        }

        public ModuleManager ModuleManager
        {
            get { return manager; }
            set
            {
                if (manager != null) manager.TaskRequested -= Add;
                manager = value;
                if (manager != null) manager.TaskRequested += Add;
            }
        }

        public int ProblemCount
        {
            get { return Count(true); }
        }

        public int WarningCount
        {
            get { return Count(false); }
        }

        private int Count(bool problems)
        {
            int n = 0;
            foreach (ListViewItem i in list.Items)
                if ((((ModuleRequest)i.Tag).Severity == ModuleRequestSeverity.Problem) == problems) n++;
            return n;
        }

        /// <summary>
        /// Requests come from the modules' threads; the list changes on the thread that made it
        /// (InvokeRequired cannot tell before the window is first shown).
        /// </summary>
        private void OnUiThread(MethodInvoker call)
        {
            if (SynchronizationContext.Current != ui) ui.Post(delegate { call(); }, null);
            else call();
        }

        private void Add(ModuleRequest request)
        {
            OnUiThread(delegate
            {
                ListViewItem item = new ListViewItem(new string[] { request.Label, request.Description });
                item.Tag = request;
                list.Items.Add(item);
                request.Fixed += r => OnUiThread(delegate { list.Items.Remove(item); Changed(); });
                request.DependencyChanged += r => OnUiThread(Changed);
                Changed();
            });
        }

        private void Changed()
        {
            foreach (ListViewItem i in list.Items)
                i.ForeColor = ((ModuleRequest)i.Tag).IsDependent ? SystemColors.GrayText : SystemColors.WindowText;
            if (ProblemsChanged != null) ProblemsChanged(this, EventArgs.Empty);
        }
    }
}
