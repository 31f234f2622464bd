using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using ProximityToolkit.Networking;
using ProximityToolkit.Presence;
using ProximityToolkit.UI;

namespace ProximityToolkit
{
    /// <summary>Provides a way to create and manage Presences and their connection to a proximity server.</summary>
    [Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(IDesigner))]
    public class PresenceManager : UserControl
    {
        #region Constructor

        /// <summary>Creates a new instance of the PresenceManager class.</summary>
        public PresenceManager()
        {
            // The designer controls have to exist before Initialize runs.
            InitializeComponent();

            Initialize();
        }

        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.pnlBlank = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.pnlBlank.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBlank
            // 
            this.pnlBlank.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pnlBlank.Controls.Add(this.label2);
            this.pnlBlank.Controls.Add(this.label1);
            this.pnlBlank.Location = new System.Drawing.Point(-1, 57);
            this.pnlBlank.Name = "pnlBlank";
            this.pnlBlank.Size = new System.Drawing.Size(197, 85);
            this.pnlBlank.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoEllipsis = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(197, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "PresenceManager";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            this.label2.AutoEllipsis = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(0, 23);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(197, 62);
            this.label2.TabIndex = 1;
            this.label2.Text = "Drop PresenceControls and RelationControls into this area to define the Presences and Relations that your application will use.";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // PresenceManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.pnlBlank);
            this.Name = "PresenceManager";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Size = new System.Drawing.Size(195, 199);
            this.Load += new System.EventHandler(this.PresenceManager_Load);
            this.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.PresenceManager_ControlAdded);
            this.ControlRemoved += new System.Windows.Forms.ControlEventHandler(this.PresenceManager_ControlRemoved);
            this.pnlBlank.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel pnlBlank;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;

        #endregion

        #region Methods

        /// <summary>
        /// Forwards each static event to this instance's non-static event, and makes the first
        /// PresenceManager created the shared instance.
        /// </summary>
        private void Initialize()
        {
            ConnectionDropped += new EventHandler(PresenceManager_ConnectionDropped);
            ReadyChanged += new EventHandler(PresenceManager_ReadyChanged);
            Started += new EventHandler(PresenceManager_Started);
            Stopped += new EventHandler(PresenceManager_Stopped);
            Updated += new EventHandler(PresenceManager_Updated);
            Updating += new EventHandler(PresenceManager_Updating);

            // Only the first manager becomes the instance. Later managers still share the same
            // static connection.
            if (instance == null)
                instance = this;
        }

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            // Stops without waiting, so disposing does not block on the connection closing.
            if (isstarted)
                dictman.Stop(false);
            // The static events would otherwise keep reaching this disposed control.
            ConnectionDropped -= new EventHandler(PresenceManager_ConnectionDropped);
            ReadyChanged -= new EventHandler(PresenceManager_ReadyChanged);
            Started -= new EventHandler(PresenceManager_Started);
            Stopped -= new EventHandler(PresenceManager_Stopped);
            Updated -= new EventHandler(PresenceManager_Updated);
            Updating -= new EventHandler(PresenceManager_Updating);

            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>Gets the underlying ProximityClientConnection object.</summary>
        [Browsable(false)]
        [Description("Gets the client connection object.")]
        public ProximityClientConnection Connection
        {
            // Every PresenceManager returns the same static connection, so IP, Port, Start and
            // Stop affect all instances.
            get { return PresenceManager.dictman; }
        }

        /// <summary>Gets the underlying ProximitySpace object.</summary>
        [Browsable(false)]
        [Description("Gets the space object.")]
        public ProximitySpace Space
        {
            get { return PresenceManager.dictman.GetSpace(); }
        }

        #endregion

        #region Properties

        /// <returns>Whether the manager has started.</returns>
        [Browsable(false)]
        [Description("Gets whether the manager has started.")]
        public bool IsStarted
        {
            get { return isstarted; }
        }

        /// <returns>Whether the manager has started and all presences are ready for use.</returns>
        [Browsable(false)]
        [Description("Gets whether all presences are ready for use.")]
        public bool IsReady
        {
            get { return isready; }
        }

        /// <returns>Gets or sets the target IP address for the client to connect.</returns>
        [Category("Connection")]
        [Description("Gets or sets the target IP address for the client to connect.")]
        public IPAddress IP
        {
            get { return PresenceManager.dictman.ConnectToIP; }
            set { PresenceManager.dictman.ConnectToIP = value; }
        }

        /// <returns>Gets or sets the target Port for the client to connect.</returns>
        [Category("Connection")]
        [Description("Gets or sets the target Port for the client to connect.")]
        public int Port
        {
            get { return PresenceManager.dictman.ConnectToPort; }
            set { PresenceManager.dictman.ConnectToPort = value; }
        }

        private bool autodismissembodydialog = true;
        /// <returns>Gets or sets whether to automatically dismiss the embodiment dialog box when all registered presences are available.</returns>
        [Category("Connection")]
        [Description("Gets or sets whether to automatically dismiss the embodiment dialog box when all registered presences are available.")]
        public bool AutoDismissEmbodyDialog
        {
            get { return autodismissembodydialog; }
            set { autodismissembodydialog = value; }
        }

        private bool maintainembody = true;
        /// <returns>Gets or sets whether to display the embodiment dialog box if a presence loses embodiment during program
        /// execution.</returns>
        [Category("Connection")]
        [Description("Gets or sets whether to display the embodiment dialog box if a presence loses embodiment during program execution.")]
        public bool MaintainEmbodiment
        {
            get { return maintainembody; }
            set { maintainembody = value; }
        }

        private void InvokeDelegate(Delegate d, params object[] args)
        {
            if (d != null)
            {
                // Calls made off the UI thread are marshalled onto it and block until the handler
                // finishes. On the UI thread the handler is called directly.
                if (this.InvokeRequired)
                    this.Invoke(d, args);
                else
                    d.DynamicInvoke(args);   // runs every handler of a multicast delegate
            }
        }

        /// <summary>Tells this PresenceManager to attempt connecting to the server.</summary>
        [Description("Tells this PresenceManager to attempt connecting to the server.")]
        public bool Start()
        {
            // An already connected client returns the current state without showing the dialog
            // again.
            if (dictman.IsConnected)
                return isstarted;

            // Under Mono a hidden control has no window until its Handle is read, and without one
            // InvokeRequired is false on every thread, so the controls' events would run on the
            // network's thread; the windows are made here, on the thread that starts.
            IntPtr handle = Handle;
            foreach (Control c in Controls) handle = c.Handle;

            bool success = dictman.Start(true);
            if (!success)
                return false;

            frm = new EmbodimentDialog(this);
            // The dialog blocks until it closes. Only OK counts as started, and a cancel leaves
            // the client connected but not started.
            DialogResult d = frm.ShowDialog();
            frm.Close();
            frm.Dispose();
            isstarted = (d == DialogResult.OK);
            isready = isstarted;

            // Started is raised even when the dialog was cancelled. Subscribers have to check
            // IsStarted.
            // OnStarted follows from the Started handler added in Initialize.
            InvokeDelegate(Started, this, new EventArgs());
            
            return isstarted;
        }

        /// <summary>Disconnects the client.</summary>
        [Description("Disconnects the client.")]
        public void Stop()
        {
            Stop(true);
        }

        /// <summary>Disconnects the client.</summary>
        /// <param name="wait">Whether to wait for the connection to close.</param>
        [Description("Disconnects the client.")]
        public void Stop(bool wait)
        {
            dictman.Stop(wait);
            isstarted = false;
            isready = false;
            InvokeDelegate(Stopped, this, new EventArgs());
        }

        #endregion

        #region Events

        #region Static Events

        /// <summary>Occurs when the presence readiness status changes.</summary>
        [Category("Connection")]
        [Description("Occurs when the presence readiness status changes.")]
        public static event EventHandler ReadyChanged;

        /// <summary>Occurs when the client is started.</summary>
        [Category("Connection")]
        [Description("Occurs when the client is started.")]
        public static event EventHandler Started;

        /// <summary>Occurs when the client is stopped.</summary>
        [Category("Connection")]
        [Description("Occurs when the client is stopped.")]
        public static event EventHandler Stopped;

        /// <summary>Occurs if the connection cannot be reestablished.</summary>
        [Category("Connection")]
        [Description("Occurs if the connection cannot be reestablished.")]
        public static event EventHandler ConnectionDropped;

        /// <summary>Occurs when the space begins an update cycle.</summary>
        [Category("Connection")]
        [Description("Occurs when the space begins an update cycle.")]
        public static event EventHandler Updating;

        /// <summary>Occurs when the space completes an update cycle.</summary>
        [Category("Connection")]
        [Description("Occurs when the space completes an update cycle.")]
        public static event EventHandler Updated;
        
        #endregion

        #region Non-Static Events

        /// <summary>Occurs when the presence readiness status changes.</summary>
        [Category("Connection")]
        [Description("Occurs when the presence readiness status changes.")]
        public event EventHandler OnReadyChanged;

        /// <summary>Occurs when the client is started.</summary>
        [Category("Connection")]
        [Description("Occurs when the client is started.")]
        public event EventHandler OnStarted;

        /// <summary>Occurs when the client is stopped.</summary>
        [Category("Connection")]
        [Description("Occurs when the client is stopped.")]
        public event EventHandler OnStopped;

        /// <summary>Occurs if the connection cannot be reestablished.</summary>
        [Category("Connection")]
        [Description("Occurs if the connection cannot be reestablished.")]
        public event EventHandler OnConnectionDropped;

        /// <summary>Occurs when the space begins an update cycle.</summary>
        [Category("Connection")]
        [Description("Occurs when the space begins an update cycle.")]
        public event EventHandler OnUpdating;

        /// <summary>Occurs when the space completes an update cycle.</summary>
        [Category("Connection")]
        [Description("Occurs when the space completes an update cycle.")]
        public event EventHandler OnUpdated;

        #endregion

        #endregion

        #region Static Members

        static PresenceManager()
        {
            instance = null;
            dictman = null;
            dictmanlock = new object();

            // The static constructor runs only once, so the lock and null check always create the
            // connection.
            lock (dictmanlock)
            {
                if (dictman == null)
                    dictman = new ProximityClientConnection();
            }

            dictman.ConnectionLost += new EventHandler<GroupLab.Networking.DisconnectedEventArgs>(dictman_ConnectionLost);
            dictman.ConnectionDropped += new EventHandler(dictman_ConnectionDropped);

            // Handlers go on the space object as it exists now. A replaced space would stop
            // raising these events.
            dictman.GetSpace().DataUpdating += new PresenceHandler(Space_DataUpdating);
            dictman.GetSpace().DataUpdated += new PresenceHandler(Space_DataUpdated);
        }

        internal static PresenceManager instance;
        internal static ProximityClientConnection dictman;
        private static object dictmanlock;

        private static void dictman_ConnectionLost(object sender, GroupLab.Networking.DisconnectedEventArgs e)
        {
            // Expected disconnects, meaning ones that were asked for, are not retried.
            if (e.Expected)
                return;
            e.Retry = true;
            // Unexpected drops are retried after 1, 5, 10 and 30 seconds. If all four fail,
            // ConnectionDropped is raised.
            e.RetryIntervals = new TimeSpan[] { new TimeSpan(0, 0, 1),
                                                new TimeSpan(0, 0, 5),
                                                new TimeSpan(0, 0, 10),
                                                new TimeSpan(0, 0, 30)};
        }

        private static void dictman_ConnectionDropped(object sender, EventArgs e)
        {
            if (ConnectionDropped != null)
                ConnectionDropped(sender, e);
        }

        private static void Space_DataUpdating(PresenceBase obj)
        {
            if (Updating != null)
                Updating(obj, new EventArgs());
        }

        private static void Space_DataUpdated(PresenceBase obj)
        {
            if (Updated != null)
                Updated(obj, new EventArgs());
        }

        #endregion

        #region Internal Members

        private void PresenceManager_Updating(object sender, EventArgs e)
        {
            InvokeDelegate(OnUpdating, this, e);
        }

        private void PresenceManager_Updated(object sender, EventArgs e)
        {
            InvokeDelegate(OnUpdated, this, e);
        }

        private void PresenceManager_Stopped(object sender, EventArgs e)
        {
            InvokeDelegate(OnStopped, this, e);
        }

        private void PresenceManager_Started(object sender, EventArgs e)
        {
            InvokeDelegate(OnStarted, this, e);
        }

        private void PresenceManager_ReadyChanged(object sender, EventArgs e)
        {
            InvokeDelegate(OnReadyChanged, this, e);
        }

        private void PresenceManager_ConnectionDropped(object sender, EventArgs e)
        {
            // Waits for the close before notifying, so subscribers see the connection as already
            // stopped.
            Stop();
            InvokeDelegate(OnConnectionDropped, this, e);
        }

        #endregion

        #region Event Handlers

        private void PresenceManager_Load(object sender, EventArgs e)
        {
            if (!DesignMode)
                pnlBlank.Visible = false;
        }

        #endregion

        #region Helper Classes

        private EmbodimentDialog frm;

        /// <summary>
        /// Registered on the presences of this manager's controls. It comes on the network's thread
        /// and shows the dialog on this manager's, once for the losses that come while it is up.
        /// </summary>
        internal void p_EmbodimentChanged(PresenceBase obj)
        {
            // When MaintainEmbodiment is off, losing embodiment has no effect.
            if (!maintainembody || IsDisposed) return;
            if (InvokeRequired)
            {
                BeginInvoke(new PresenceHandler(p_EmbodimentChanged), obj);
                return;
            }
            if (obj.IsEmbodied || !isready) return;

            isready = false;
            frm = new EmbodimentDialog(this);

            // Cancel stops the client and exits the whole application.
            if (frm.ShowDialog() == DialogResult.Cancel)
            {
                Stop();
                Application.Exit();
            }
            frm.Dispose();

            // Ready again unless Cancel stopped the client.
            isready = isstarted;
        }

        private void PresenceManager_ControlAdded(object sender, ControlEventArgs e)
        {
            if (e.Control is PresenceControl || e.Control is RelationControl)
            {
                // Docking each control to the top and sending it to the back stacks new entries
                // below the earlier ones.
                e.Control.Dock = DockStyle.Top;
                e.Control.SendToBack();
                pnlBlank.Visible = false;
                return;
            }

            // Any other control type is removed again right away, with a message box shown at both
            // design time and run time.
            this.Controls.Remove(e.Control);
            System.Windows.Forms.MessageBox.Show("Only PresenceControls and RelationControls can be added to a PresenceManager.");
        }

        private void PresenceManager_ControlRemoved(object sender, ControlEventArgs e)
        {
            // The hint panel comes back only in the designer, and it reappears even if other
            // entries are still present.
            if (DesignMode)
                pnlBlank.Visible = true;
        }

        #endregion

        private bool isready;
        private bool isstarted;

    }
}
