/*
 * Runs the server's main window. The constructor builds everything around one
 * ProximityServerConnection (dictman) and its space: module menus and toolbars, connection event
 * handlers, the input tree, the problems window and the 3D viewer. frmMain_Load then starts the
 * modules and the ModuleUpdater, and opens the connect dialog. The space, displays, volumes and
 * devices are kept in application Settings as XML, the last three as fragments joined by '|'.
 * Editors and tasks either save the live objects or reload them from Settings to throw edits away.
 * Closing the window only hides it to the tray unless ExitApplication set allowclose first.
 */
using System;
using ProximityToolkit.Module;
using ProximityToolkit.Networking;
using ProximityToolkit.Presence;
using ProximityToolkit.Visualization;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using System.Collections.Generic;
using ProximityServer.Controls;
using ProximityServer.Properties;

namespace ProximityServer {
	public partial class frmMain : Form {
		
    /// <summary>
    /// modulemanager must already have loaded its modules, because LoadedModules is read only once
    /// here. A module loaded later gets no menu or toolbar entries.
    /// </summary>
    public frmMain(ModuleManager modulemanager) {
      InitializeComponent();
      // When the running executable is devenv.exe, setup stops right after InitializeComponent, so
      // no connection, settings or timer exist in that case.
      if (Application.ExecutablePath.EndsWith("devenv.exe")) return;

      //Display some version information in the title bar
      System.Version v = System.Reflection.Assembly.GetAssembly(this.GetType()).GetName().Version;
      this.Text = "Proximity Server (v" + v.Major + "." + v.Minor + "." + v.Build + ")";

			// The Tag links the menu item to the toolbar it toggles; miToolbar_Click and
			// frmMain_Load read it. Module toolbars are linked the same way below.
			this.miRecordingToolbar.Tag = this.tsRecording;

      //Add toolbars and menu items of all successfully loaded Modules
      this.modulemanager = modulemanager;
      foreach (ModuleManager.Entry e in modulemanager.LoadedModules) {
        ToolStripMenuItem mi = new ToolStripMenuItem();
        //Add this Module's menu items
        mi.Text = e.Module.FriendlyName;
        // Each module gets one submenu under Module, named by FriendlyName, holding whatever
        // GetMenuItems returns.
        mi.DropDownItems.AddRange(e.Module.GetMenuItems());
        this.miModule.DropDownItems.Add(mi);
        //Add this Module's toolbars
        foreach (ToolStrip ts in e.Module.GetToolbars()) {
          // Module toolbars are joined to row 1 of the top panel, beside or after the built-in
          // rows.
          this.tscToolbars.TopToolStripPanel.Join(ts, 1);
          mi = new ToolStripMenuItem();
          // The module must give each toolbar a Tag, because its ToString becomes the menu text; a
          // null Tag throws here and stops construction.
          mi.Text = ts.Tag.ToString();
          mi.Tag = ts;
          // Starts checked because a freshly joined toolbar is visible. frmMain_Load re-syncs
          // every check after saved toolstrip settings are applied.
          mi.Checked = true;
          mi.Click += new EventHandler(miToolbar_Click);
          this.miToolbars.DropDownItems.Add(mi);
        }
      }

      //Handle DictionaryManager events
      dictman = new ProximityServerConnection();
      // The plain Connect item serves on the address and port saved at the last connection.
      dictman.ConnectToIP = System.Net.IPAddress.Parse(Settings.Default.LocalIP);
      // IPAddress.Parse throws FormatException on a malformed saved LocalIP, and nothing here
      // catches it.
      dictman.ConnectToPort = Settings.Default.LocalPort;
      // Every connection event ends in a SetConnectionState call with its own text, icon, default
      // action and visible menu items.
      dictman.Connected += new DictionaryConnectedHandler(dictionary_Connected);
      dictman.Reconnected += new EventHandler(dictionary_Reconnected);
      dictman.ConnectionLost += new EventHandler<GroupLab.Networking.DisconnectedEventArgs>(dictionary_ConnectionLost);
      dictman.ConnectionDropped += new EventHandler(dictionary_ConnectionDropped);
      dictman.ConnectionRefused += new EventHandler(dictionary_ConnectionRefused);
      dictman.Disconnected += new EventHandler(dictionary_Disconnected);
      dictman.Connecting += new EventHandler(dictionary_Connecting);
      dictman.Disconnecting += new EventHandler(dictionary_Disconnecting);
      dictman.ClientsChanged += new EventHandler(dictman_ClientsChanged);
      // These Session handlers change the recording toolbar buttons directly rather than through
      // ThreadSafeControlCall.
      dictman.Session.PlaybackStarted += new EventHandler(Session_PlaybackStarted);
      dictman.Session.PlaybackFinished += new EventHandler(Session_PlaybackFinished);
      dictman.Session.PlaybackEvent += new SessionPlaybackHandler(Session_PlaybackEvent);
      dictman.Session.RecordingStarted += new EventHandler(Session_RecordingStarted);
      dictman.Session.RecordingStopped += new EventHandler(Session_RecordingStopped);

      //Initialize the space to reflect settings
      space = dictman.Space;
      // Each data update advances the animated transmitting icon by one frame.
      space.DataUpdated += new PresenceHandler(space_DataUpdated);
      // A missing or malformed Room setting is only written to the console, and start-up goes on
      // with the space as it was.
      try {
        LoadSpaceSettings();
      } catch (Exception ex) {
        Console.WriteLine("Error loading Space: " + ex.Message);
      }

      //Load in resources
      this.moduleList1.ModuleManager = modulemanager;

      //Handle UI Setup
      InputTree.SelectionChanged += new InputTreeSelectionHandler(InputTree_SelectionChanged);
      // ShowTaskPanel and HideTaskPanel swap the right pane between the relation visualizer and a
      // task editor.
      inputTree1.ShowTaskPanel += new ShowTaskPanelHandler(inputTree1_ShowTaskPanel);
      inputTree1.HideTaskPanel += new EventHandler(inputTree1_HideTaskPanel);
      // Each *Changed event carries a keep flag. True saves the edited objects to Settings; false
      // reloads them from Settings, undoing the edit.
      inputTree1.SpaceChanged += new InputTreeChangeHandler(inputTree1_SpaceChanged);
      inputTree1.DisplaysChanged += new InputTreeChangeHandler(inputTree1_DisplaysChanged);
			inputTree1.VolumesChanged += new InputTreeChangeHandler(inputTree1_VolumesChanged);
      inputTree1.DevicesChanged += new InputTreeChangeHandler(inputTree1_DevicesChanged);
      // The handlers are attached before the space is assigned.
      inputTree1.Space = space;

      // One ProblemsWindow is created for the form's lifetime and only shown or hidden afterwards.
      this.probwindow = new ProblemsWindow();
      this.probwindow.Panel.ProblemsChanged += new EventHandler(probwindow_ProblemsChanged);
      this.probwindow.Panel.ModuleManager = modulemanager;

      //Handle Requested Tasks
      modulemanager.TaskRequested += new TaskRequestedHandler(modulemanager_TaskRequested);

      //Load Display Settings
      LoadDisplaySettings();
      // Displays, volumes and devices are restored after the room, in this order, each from its
      // own setting.
      LoadVolumeSettings();
      LoadDeviceSettings();

      //Configure the Proximity View
      this.proximitySpaceViewer1.Renderer = new SpaceViewRenderrer(modulemanager, space);
      this.proximitySpaceViewer1.Renderer.PreRender += new RenderHandler(Renderer_PreRender);
      space.ApplyRenderPerspective(proximitySpaceViewer1.Renderer);

      // Renderred lets the relation selector draw over each finished frame.
      space.Renderred += new RenderHandler(space_Renderred);

      //Handle new presences in the space
      space.PresenceAdded += new SpacePresenceHandler(space_PresenceAdded);

      // Start-up state: the status button's default action is "Connect to...", and only Connect
      // and Connect to are offered.
      SetConnectionState("Not connected.", Resources.disconnected, this.miConnectTo,
        "-", true, true, false, false);

      //Configure the Network Icon
      dimension = new FrameDimension(lblTransmitting.Image.FrameDimensionsList[0]);
      framecount = lblTransmitting.Image.GetFrameCount(dimension);

      // The timer only drives the flashing "Recording..." label, at the 250 ms interval set in the
      // designer.
      this.tmrFlash.Start();
    }

    private void space_PresenceAdded(ProximitySpace space, ProximityToolkit.Presence.TrackedPresence item) {
      // Every new tracked presence has its model collision volume set to a sphere of radius 200 at
      // its local origin.
      item.ModelCollisionVolume = new ProximityToolkit.Collision.Sphere(null, new ProximityToolkit.Vector3(0,0,0), 200);
    }

    void inputTree1_HideTaskPanel(object sender, EventArgs e) {
      RestoreTaskList();
    }

    void inputTree1_ShowTaskPanel(ITaskPanel newtask) {
      // Only one task is active at a time, so a running task is cancelled before the new one is
      // considered.
      if (task != null) task.Cancel();

      //Add a new task panel
      Control c = newtask.AsControl;
      Panel actualpanel = new Panel();
      actualpanel.Dock = DockStyle.Fill;
      actualpanel.AutoScroll = true;
      // If AsControl is null, nothing is shown and task is not replaced.
      if (c != null) {
        task = newtask;

        Panel p = newtask.Buttons;
        // The task's button panel is taken out of its control and put straight into pnlTask, so it
        // stays outside the scrolling area.
        c.Controls.Remove(p);

        this.pnlTaskList.Visible = false;
        this.lblCurTask.Text = newtask.Title;
        actualpanel.Controls.Add(c);
        // With only Left|Top anchoring, the task control keeps its own size, and actualpanel's
        // AutoScroll adds scrollbars when it is larger.
        c.Anchor = AnchorStyles.Left | AnchorStyles.Top;

        this.pnlTask.Controls.Add(p);
        this.pnlTask.Controls.Add(actualpanel);

        // actualpanel is brought to the front so it docks last and fills whatever the title label
        // and the button panel leave.
        actualpanel.BringToFront();

        //Set to widest possible
        this.pnlRight.Width = 325;
        this.pnlTask.Visible = true;
      }
      this.pnlRight.ResumeLayout();
    }

    public void TickNetwork() {
      // The frame index wraps: with 8 frames, curframe goes 7 → 0.
      curframe = (curframe + 1) % framecount;
      this.lblTransmitting.Image.SelectActiveFrame(dimension, curframe);
    }

    void space_DataUpdated(PresenceBase obj) {
      // DataUpdated can be raised off the UI thread, so the frame advance is passed through
      // ThreadSafeControlCall to this window, which owns TickNetwork, instead of calling it directly.
      ModuleManager.ThreadSafeControlCall(this, "TickNetwork");
    }

    /// <summary>
    /// Dispose runs even when the form is disposed before Load, and updater is only created in
    /// frmMain_Load, so it is stopped only when Load has run.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (updater != null) {
        updater.Updated -= new ModuleUpdaterHandler(updater_Updated);
			  updater.Stop();
      }
			dictman.Stop(true);
			dictman.Dispose();
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    protected override void WndProc(ref Message m) {
      // Program.WM_SHOWME brings this window forward whether it is hidden in the tray, minimized
      // or just behind others.
      if (m.Msg == Program.WM_SHOWME) {
        // A window hidden in the tray is shown again first.
        if (!this.Visible) {
          ShowApplication();
        } else if (this.WindowState == FormWindowState.Minimized) {
          this.WindowState = FormWindowState.Maximized;
        }
        // Setting TopMost to true and straight back raises the window above others without leaving
        // it top-most; Activate then gives it focus.
        bool top = TopMost;
        TopMost = true;
        TopMost = top;
        Activate();
      } else {
        base.WndProc(ref m);
      }
    }

    #region Interface Updates and Setters
    //This function allows us to update all UI controls associated
    //with a specific connection state from any thread
    public void SetConnectionState(string text, Image icon, 
      ToolStripDropDownItem click, string ip, 
      bool connect, bool connectto, bool disconnect, bool cancel) {
        // Menu handlers disable tsbStatus while an action runs. Each state change enables it again
        // further down.
        tsbStatus.Image = icon;
        tsbStatus.Text = text;
        lblServerIP.Text = ip;
        miConnect.Visible = connect;
        miConnectTo.Visible = connectto;
        miDisconnect.Visible = disconnect;
        miCancel.Visible = cancel;
        // The click item becomes the status button's default action through its Tag, used by
        // tsbStatus_ButtonClick. A null click keeps the earlier default.
        if (click != null) {
          tsbStatus.Tag = click;
          tsbStatus.ToolTipText = click.Text;
        }
        tsbStatus.Enabled = true;

        // The transmitting icon shows only in connected states. Connected passes connect=false and
        // disconnect=true, so it shows; ConnectionLost passes both false, so it hides.
        this.lblTransmitting.Visible = disconnect && !connect;
    }

    public void LoadDisplaySettings() {
			
      // Every existing display counts as stale until a settings fragment applies to it.
      List<DisplayPlane> toremove = new List<DisplayPlane>();
      toremove.AddRange(space.Displays);

      string displays = Settings.Default.Displays;
      // RemoveEmptyEntries means an empty Displays setting applies nothing, so the loop below
      // removes every display.
      string[] dstrings = displays.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
      foreach (string s in dstrings) {

        XmlDocument x = new XmlDocument();
        x.XmlResolver = null;
        x.LoadXml(s);
        string name = "";
        if (x.DocumentElement.Attributes["name"] != null) {
          name = x.DocumentElement.Attributes["name"].InnerText;
        } else {
          // With no name attribute, the first free "untitledN" counting from 1 is used. If
          // untitled1 and untitled2 exist, the name is untitled3.
          int i = 1;
          while (space.HasDisplay(name = "untitled" + i)) i++;
        }
        DisplayPlane dis = space.GetDisplay(name);

        // A display whose XML fails to apply stays in toremove, so the cleanup loop below removes it
        // along with any display that was not in the settings.
        try {
          dis.FromXML(x);
          toremove.Remove(dis);
        } catch {
        }
      }
      //Remove displays that didn't come from settings file
      while (toremove.Count > 0) {
        // Removal goes by name, taking the first element each time until the list is empty.
        space.RemoveDisplay(toremove[0].Name);
        toremove.RemoveAt(0);
      }
    }

    public void SaveDisplaySettings() {
      string xml = "";
			// The display collection is enumerated under DisplayLock.
			lock (space.DisplayLock) {
				foreach (PresenceBase pb in space.Displays) {
					xml += ((DisplayPlane)pb).ToXML().OuterXml + "|";
				}
			}
      // Trim strips the separators at the ends. For example, "<a/>|<b/>|" becomes "<a/>|<b/>", the
      // format LoadDisplaySettings splits.
      xml = xml.Trim(new char[] { '|' });
      Settings.Default.Displays = xml;
      Settings.Default.Save();
    }

    public void SaveSpaceSettings() {
      // The whole space is stored as one XML string, which LoadSpaceSettings parses back with
      // external resolution turned off.
      Settings.Default.Room = space.ToXML().OuterXml;
      Settings.Default.Save();
    }

    public void LoadSpaceSettings() {
      XmlDocument xml = new XmlDocument();
      xml.XmlResolver = null;
      xml.LoadXml(Settings.Default.Room);
      space.FromXML(xml);
    }

    /// <summary>
    /// Controls.Clear also drops lblCurTask, so it is added back. The task is not cancelled here;
    /// only the reference is released.
    /// </summary>
    public void RestoreTaskList() {
      pnlTask.Visible = false;
      pnlTask.Controls.Clear();
      pnlTask.Controls.Add(this.lblCurTask);
      lblCurTask.Text = "No Task Selected";
      task = null;

      // 240 equals splRight.MinSize, the narrowest the splitter allows.
      this.pnlRight.Width = 240;

      pnlTaskList.Visible = true;
    }

    public void SaveVolumeSettings() {
      string xml = "";
			foreach (Volume v in space.Volumes) {
				// Volumes use the same '|'-joined fragment format as displays, minus the lock.
				xml += v.ToXML().OuterXml + "|";
			}
      xml = xml.TrimEnd(new char[] { '|' });
      Settings.Default.Volumes = xml;
      Settings.Default.Save();
    }

    public void LoadVolumeSettings() {
      // Clearing first makes the reload replace the volumes completely. A malformed fragment
      // throws XmlException out of this method, because nothing here catches it.
      space.ClearVolumes();
      string[] fragments = Settings.Default.Volumes.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
      foreach (string s in fragments) {
        XmlDocument x = new XmlDocument();
        x.XmlResolver = null;
        x.LoadXml(s);
        space.GetVolume(x.DocumentElement);
      }
    }

    public void SaveDeviceSettings() {
      string xml = "";
			foreach (CaptureDevice d in space.Devices) {
				Console.WriteLine(d.Name);
				// Devices are serialized like volumes; each name is also written to the console.
				xml += d.ToXML().OuterXml + "|";
			}
      xml = xml.TrimEnd(new char[] { '|' });
      Settings.Default.Devices = xml;
      Settings.Default.Save();
    }

    public void LoadDeviceSettings() {
      // As with volumes, the existing devices are cleared and rebuilt from the saved fragments.
      space.ClearDevices();
      string[] fragments = Settings.Default.Devices.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
      foreach (string s in fragments) {
        XmlDocument x = new XmlDocument();
        x.XmlResolver = null;
        x.LoadXml(s);
        space.GetDevice(x.DocumentElement);
      }
    }

    public void InitScreens() {
      // Earlier thumbnails are disposed before the dictionary is cleared, so rebuilding does not
      // keep old bitmaps alive.
      foreach (Bitmap b in screenimage.Values) {
        b.Dispose();
      }
      screenimage.Clear();
      // The desktop is captured once. Each screen's bounds are then cut from that one image and
      // scaled to a 256x256 thumbnail keyed by DeviceName.
      Bitmap desktop = (Bitmap)ScreenCapture.GetDesktopImage();
      foreach (Screen screen in Screen.AllScreens) {
        if (screenimage.ContainsKey(screen.DeviceName) &&
          screenimage[screen.DeviceName] != null) {
          screenimage[screen.DeviceName].Dispose();
          screenimage[screen.DeviceName] = null;
        }
        using (Bitmap part = desktop.Clone(screen.Bounds, desktop.PixelFormat)) {
          screenimage[screen.DeviceName] = new Bitmap(part, 256, 256);
        }
      }
      desktop.Dispose();
      desktop = null;
    }

    private void SetDataDisplay(object value) {
      this.txtDataValue.Text = "";
      if (value == null) return;
      // The selection font and colour are set before AppendText so the appended text takes them.
      // The first line is the value's type name in purple italics.
      this.txtDataValue.SelectionFont = new Font(txtDataValue.Font, FontStyle.Italic);
      this.txtDataValue.SelectionColor = Color.Purple;
      this.txtDataValue.AppendText(value.GetType().Name + "\n");

      this.txtDataValue.SelectionFont = new Font(txtDataValue.Font, FontStyle.Regular);
      this.txtDataValue.SelectionColor = txtDataValue.ForeColor;
      // Arrays are listed one element per line with an index. An int[] {4, 7} shows "Int32[]",
      // then "0: 4" and "1: 7". A null value only clears the box.
      if (value.GetType().IsArray) {
        int n = 0;
        foreach (object o in (Array)value) {
          this.txtDataValue.AppendText(n + ": " + o.ToString() + "\n");
          n++;
        }
      } else {
        this.txtDataValue.AppendText(value.ToString());
      }
    }

		public void HideApplication() {
			// The toolstrip layout is saved before hiding, and the window state is remembered so
			// ShowApplication can restore it. ShowInTaskbar is left alone: under Mono setting it
			// makes the window anew, which raises Load (the start-up) again.
			ToolStripManager.SaveSettings(this, "Toolstrips");
			this.prevstate = this.WindowState;
			this.WindowState = FormWindowState.Minimized;
			this.niTray.Visible = true;
			this.Hide();
		}

		public void ShowApplication() {
			// The window is shown first, the tray icon is hidden, and the state saved by
			// HideApplication is restored. RestoreView then restores the input tree's view.
			this.Show();
			this.niTray.Visible = false;
			this.WindowState = prevstate;
			inputTree1.RestoreView();
		}

		private void ExitApplication() {
			// allowclose lets frmMain_FormClosing pass the close through. Any other close only
			// hides the window to the tray.
			allowclose = true;
			Close();
		}
    #endregion

    #region Dictionary Server Handling
    private void dictionary_Connected(object sender, string ip, int port) {
      ModuleManager.ThreadSafeControlCall(this, "SetConnectionState", 
        "Connected", Resources.connected, this.miDisconnect, 
        ip, false, true, true, false);

      // The address and port are saved only on a successful connection, and the constructor reads
      // them back for the plain Connect item.
      Settings.Default.LocalIP = ip;
      Settings.Default.LocalPort = port;
      Settings.Default.Save();
    }

    private void dictionary_Disconnected(object sender, EventArgs e) {
      ModuleManager.ThreadSafeControlCall(this, "SetConnectionState", 
        "Disconnected", Resources.disconnected, 
        this.miConnect, "-", true, true, false, false);
    }

    private void dictionary_ConnectionLost(object sender, GroupLab.Networking.DisconnectedEventArgs e) {
      // While reconnecting, Cancel is the only item and the default action, and the address shows
      // "...".
      ModuleManager.ThreadSafeControlCall(this, "SetConnectionState", 
        "Connection Lost - Attempting to Reconnect...", 
        Resources.disconnecting, this.miCancel, "...", 
        false, false, false, true);
    }

    private void dictionary_Reconnected(object sender, EventArgs e) {
      ModuleManager.ThreadSafeControlCall(this, "SetConnectionState", 
        "Reconnected", Resources.connected, this.miDisconnect, 
        dictman.ConnectToIP.ToString(), false, true, true, false);
    }

    private void dictionary_ConnectionRefused(object sender, EventArgs e) {
      // After a refusal, Connect is hidden and the default becomes "Connect to..." so a different
      // address can be chosen.
      ModuleManager.ThreadSafeControlCall(this, "SetConnectionState", 
        "Connection Refused", Resources.disconnected, 
        this.miConnectTo, "-", false, true, false, false);
    }

    private void dictionary_ConnectionDropped(object sender, EventArgs e) {
      ModuleManager.ThreadSafeControlCall(this, "SetConnectionState", 
        "Connection Dropped", Resources.disconnected, 
        this.miConnect, "-", true, true, false, false);
    }

    private void dictionary_Disconnecting(object sender, EventArgs e) {
      // Disconnecting and Connecting call SetConnectionState directly, not through
      // ThreadSafeControlCall. Disconnecting passes a null click, so the previous default action
      // stays.
      SetConnectionState("Disconnecting...", Resources.disconnecting, 
        null, "...", false, false, false, false);
    }

    private void dictionary_Connecting(object sender, EventArgs e) {
      SetConnectionState("Connecting...", Resources.connecting,
          this.miCancel, "...", false, false, false, true);
    }

    private void dictman_ClientsChanged(object sender, EventArgs e) {
      // Only the label's Text is updated, through ThreadSafeComponentCall.
      ModuleManager.ThreadSafeComponentCall(
        this.lblClientCount, "Text", dictman.ConnectedCount.ToString());
    }

    #endregion

    #region Form and Menu Items
    private void frmMain_Load(object sender, EventArgs e) {
      // The saved toolstrip layout is applied before the toolbar checks are synced below, so the
      // checks match the restored visibility.
      ToolStripManager.LoadSettings(this, "Toolstrips");
      // Mono lays out the top toolbar panel only once it exists, a toolbar to a row in tab order,
      // and sizes it to one row: the menu is put first and the panel is kept as high as its rows.
      msMain.TabIndex = 0;
      ToolStripPanel top = tscToolbars.TopToolStripPanel;
      top.PerformLayout();
      // The panel's minimum height is the bottom of its last row. Rows ending at 24 and 49 give a
      // height of 49.
      top.MinimumSize = new Size(0, top.Rows[top.Rows.Length - 1].Bounds.Bottom);
			msMain.Visible = true;
			statusStrip1.Visible = true;

			foreach (ToolStripMenuItem mi in miToolbars.DropDownItems) {
				mi.Checked = (mi.Tag != null && mi.Tag is ToolStrip && ((ToolStrip)mi.Tag).Visible);
			}

      //Let everybody know we're open for business
      modulemanager.Begin();

      //Begin Continual Updater
      updater = new ModuleUpdater(modulemanager, this.space);
      updater.Updated += new ModuleUpdaterHandler(updater_Updated);
      updater.RunAsynchronous();

      // Start-up ends by opening the "Connect to..." dialog.
      miConnectTo.PerformClick();
    }

    void updater_Updated(ModuleUpdater sender, bool overflow) {
      // The warning icon changes only when the overflow flag differs from whether an icon is
      // shown, so steady updates make no cross-thread property calls.
      if (overflow != (lblConnection.Image != null)) {
        ModuleManager.ThreadSafeObjectCall(this, lblConnection, "Image", overflow ? Resources.warning : null);
        ModuleManager.ThreadSafeObjectCall(this, lblConnection, "ToolTipText", 
          overflow ? "The server is experiencing some lag which may degrade client performance." : "");
      }

      // The viewer is refreshed once per updater pass.
      ModuleManager.ThreadSafeControlCall(proximitySpaceViewer1, "Refresh");
    }

    private void miConnectTo_Click(object sender, EventArgs e) {
      // The status button stays disabled until SetConnectionState runs for the next state, or
      // until the dialog is cancelled.
      tsbStatus.Enabled = false;
      ConnectDialog cd = new ConnectDialog();
      if (cd.ShowDialog() == DialogResult.OK) {
        dictman.Start(cd.SelectedIP.ToString(), cd.SelectedPort, false);
      } else {
        tsbStatus.Enabled = true;
      }
    }

    private void miConnect_Click(object sender, EventArgs e) {
      tsbStatus.Enabled = false;
      dictman.Start(false);
    }

    private void miDisconnect_Click(object sender, EventArgs e) {
      tsbStatus.Enabled = false;
      dictman.Stop(false);
    }

    private void miCancel_Click(object sender, EventArgs e) {
      tsbStatus.Enabled = false;
      dictman.Stop(false);
    }

    private void tsbStatus_ButtonClick(object sender, EventArgs e) {
      // The status button runs whatever item SetConnectionState last stored in its Tag.
      if (tsbStatus.Tag is ToolStripDropDownItem) {
        tsbStatus.Enabled = false;
        ((ToolStripDropDownItem)tsbStatus.Tag).PerformClick();
      }
    }

    private void btnSettings_Click(object sender, EventArgs e) {
      SettingsDialog sd = new SettingsDialog(this.modulemanager);
      // The settings dialog is modal and is disposed once it closes.
      sd.ShowDialog();
      sd.Dispose();
      sd = null;
    }

    private void Renderer_PreRender(IRenderMediator r) {
      //Apply Camera Settings
      if (space.IsCalibrating) {
        space.ApplyRenderPerspective(r);
      }
    }

    private void space_Renderred(IRenderMediator r) {
			//Visualization of relations
			if (relationSelector1.Enabled) {
				relationSelector1.Render(r);
			}
    }

		private void AddDisplayTask_Finished(ModuleTask task) {
			// A successful task stores the edited displays, and a failed one reloads them from
			// Settings. Either way, the right pane returns to the relation visualizer.
			if (task.Successful) SaveDisplaySettings();
			else LoadDisplaySettings();
      RestoreTaskList();
		}

		private void FixedVolumeTask_Finished(ModuleTask task) {
			// The same save-or-reload rule as displays, applied to volumes.
			if (task.Successful) SaveVolumeSettings();
			else LoadVolumeSettings();
      RestoreTaskList();
		}

    private void CaptureDeviceTask_Finished(ModuleTask task) {
      // The same save-or-reload rule as displays, applied to capture devices.
      if (task.Successful) SaveDeviceSettings();
      else LoadDeviceSettings();
      RestoreTaskList();
    }

    private void btnDictionary_Click(object sender, EventArgs e) {
      // The dictionary window is reused until disposed; after that, a new one is created for
      // dictman.
      if (dictwindow != null && !dictwindow.IsDisposed) {
        if (!dictwindow.Visible) dictwindow.Show();
        dictwindow.BringToFront();
      } else {
        dictwindow = new frmDictionary(dictman);
        dictwindow.Show();
      }
    }

    #endregion

    #region InputTree and Related Events
    void InputTree_SelectionChanged(InputTree sender, IPresenceNode ipn) {
      //Update the Data Display
      if (ipn != null && ipn is PresenceProperty) {
        PresenceProperty prop = (PresenceProperty)ipn;
        this.lblDataLabel.Text = sender.SelectedPath;
        SetDataDisplay(prop.Value);
        this.lblData.Visible = true;
        this.pnlData.Visible = true;
      } else {
        this.txtDataValue.Text = "";
        this.lblData.Visible = false;
        this.pnlData.Visible = false;
      }
    }

    void inputTree1_DataUpdated(InputTree sender, IPresenceNode ipn) {
      //Update the Data Display
      if (ipn != null && ipn is PresenceProperty) {
        PresenceProperty prop = (PresenceProperty)ipn;
        SetDataDisplay(prop.Value);
      }
    }

    void probwindow_ProblemsChanged(object sender, EventArgs e) {
      int problems = probwindow.Panel.ProblemCount;
      int warnings = probwindow.Panel.WarningCount;
      // Critical wins over warning for the icon. With 2 problems and 1 warning, the text is "2
      // Problem(s) | 1 Warning(s)" with the critical icon.
      if (problems > 0) this.lblProblems.Image = Resources.critical;
      else if (warnings > 0) this.lblProblems.Image = Resources.warning;

      if (problems > 0 && warnings > 0) {
        this.lblProblems.Text = problems + " Problem(s) | " + warnings + " Warning(s)";
      } else if (problems > 0) {
        this.lblProblems.Text = problems + " Problem(s)";
      } else if (warnings > 0) {
        this.lblProblems.Text = warnings + " Warning(s)";
      }
      // When both counts are zero, the label is hidden and its text and icon are left as they
      // were.
      this.lblProblems.Visible = (problems + warnings > 0);

      if ((problems + warnings) > 0) {
        // The window opens on its own only if NotifyProblems is set, but it is always hidden once
        // everything clears.
        if (Settings.Default.NotifyProblems) {
          probwindow.Show();
          probwindow.BringToFront();
        }
      } else {
        probwindow.Hide();
      }
    }

    private void lblProblems_Click(object sender, EventArgs e) {
      // Also used for clicks on the tray balloon.
      probwindow.Show();
      probwindow.BringToFront();
    }

    //Handle InputTree data modifications
    void inputTree1_SpaceChanged(InputTree sender, bool keep) {
      if (keep) SaveSpaceSettings();
      else LoadSpaceSettings();
    }

    void inputTree1_DisplaysChanged(InputTree sender, bool keep) {
      if (keep) SaveDisplaySettings();
      else LoadDisplaySettings();
    }

    void inputTree1_VolumesChanged(InputTree sender, bool keep) {
      if (keep) SaveVolumeSettings();
      else LoadVolumeSettings();
    }

    void inputTree1_DevicesChanged(InputTree sender, bool keep) {
      if (keep) SaveDeviceSettings();
      else LoadDeviceSettings();
    }
    #endregion

    #region Recording and Playback Controls
    private void btnRecord_Click(object sender, EventArgs e) {
      // This only asks the session to start or stop. Button changes come from
      // Session_RecordingStarted and Session_RecordingStopped.
      if (dictman.Session.IsRecording) {
        dictman.Session.EndRecording();
      } else {
        dictman.Session.BeginRecording();
      }
    }

    private void btnPlayRecording_Click(object sender, EventArgs e) {
      if (dictman.Session.IsPlaying) {
        dictman.Session.EndPlayback();
      } else {
        dictman.Session.BeginPlayback();
      }
    }

    private void btnSaveRecording_Click(object sender, EventArgs e) {
      // Save stays disabled while the dialog is open and is enabled again afterwards, even if the
      // dialog was cancelled.
      this.btnSaveRecording.Enabled = false;
      SaveFileDialog sfd = new SaveFileDialog();
      sfd.Filter = "DAT Files (*.dat)|*.dat";
      if (sfd.ShowDialog() == DialogResult.OK) {
        dictman.Session.SaveToFile(new System.IO.FileInfo(sfd.FileName));
      }
      this.btnSaveRecording.Enabled = true;
    }

    private void btnLoadRecording_Click(object sender, EventArgs e) {
      OpenFileDialog ofd = new OpenFileDialog();
      ofd.Filter = "DAT Files (*.dat)|*.dat";
      if (ofd.ShowDialog() == DialogResult.OK) {
        // The buttons change only if the file loaded, and only when it has entries. Save is not
        // enabled by a load.
        if (dictman.Session.LoadFromFile(new System.IO.FileInfo(ofd.FileName))) {
          this.btnPlayRecording.Enabled = (dictman.Session.EntryCount > 0);
          this.btnLoopPlayback.Enabled = this.btnPlayRecording.Enabled;
          this.btnClearRecording.Enabled = (dictman.Session.EntryCount > 0);
        }
      }
    }

    private void btnLoopPlayback_Click(object sender, EventArgs e) {
      dictman.Session.PlayLoop = this.btnLoopPlayback.Checked;
    }

    private void btnClearRecording_Click(object sender, EventArgs e) {
      if (DialogResult.OK == MessageBox.Show(
        "You will lose any unsaved recording data.  Proceed?",
        "Clear Data?", MessageBoxButtons.OKCancel,
        MessageBoxIcon.Question)) {
        // Clearing disables every playback and file button; Load stays enabled so another file can
        // be opened.
        dictman.Session.ClearData();
        this.btnPlayRecording.Enabled = false;
        this.btnLoopPlayback.Enabled = false;
        this.btnSaveRecording.Enabled = false;
        this.btnClearRecording.Enabled = false;
      }
    }

    void Session_RecordingStarted(object sender, EventArgs e) {
      // While recording, only the record/stop button stays usable.
      this.btnPlayRecording.Enabled = false;
      this.btnLoadRecording.Enabled = false;
      this.btnSaveRecording.Enabled = false;
      this.btnClearRecording.Enabled = false;
      this.btnLoopPlayback.Enabled = false;
      this.btnRecord.Image = Resources.stop;
      this.lblRecording.Visible = true;
      this.btnRecord.ToolTipText = "Stop Recording";
    }

    void Session_RecordingStopped(object sender, EventArgs e) {
      this.btnRecord.Image = Resources.record_small;
      this.btnRecord.ToolTipText = "Begin Recording";
      this.lblRecording.Visible = false;

      // Each button is enabled only if the recording produced at least one entry.
      this.btnPlayRecording.Enabled = (dictman.Session.EntryCount > 0);
      this.btnLoadRecording.Enabled = true;
      this.btnSaveRecording.Enabled = (dictman.Session.EntryCount > 0);
      this.btnClearRecording.Enabled = (dictman.Session.EntryCount > 0);
      this.btnLoopPlayback.Enabled = (dictman.Session.EntryCount > 0);
    }

    void Session_PlaybackStarted(object sender, EventArgs e) {
      this.btnRecord.Enabled = false;
      this.btnLoadRecording.Enabled = false;
      this.btnSaveRecording.Enabled = false;
      this.btnClearRecording.Enabled = false;
      this.btnLoopPlayback.Enabled = false;
      this.btnPlayRecording.Image = Resources.stop;
      this.btnPlayRecording.ToolTipText = "Stop Playback";
      this.pbPlayback.Visible = true;
      // The bar runs from 0 to the entry count; Session_PlaybackEvent moves it to
      // PlaybackPosition.
      this.pbPlayback.Maximum = dictman.Session.EntryCount;
    }

    void Session_PlaybackFinished(object sender, EventArgs e) {
      this.btnPlayRecording.Image = Resources.play;
      this.btnPlayRecording.ToolTipText = "Start Playback";
      // Unlike RecordingStopped, this enables every button without checking EntryCount.
      this.btnRecord.Enabled = true;
      this.btnLoadRecording.Enabled = true;
      this.btnSaveRecording.Enabled = true;
      this.btnClearRecording.Enabled = true;
      this.btnLoopPlayback.Enabled = true;
      this.pbPlayback.Visible = false;
    }

    void Session_PlaybackEvent(ProximitySession session, string key, object value, bool removal) {
      this.pbPlayback.Value = session.PlaybackPosition;
    }

    private void tmrFlash_Tick(object sender, EventArgs e) {
      if (this.lblRecording.Visible) {
        // The label swaps between red and ControlDark on each 250 ms tick, so one full flash takes
        // 500 ms.
        if (this.lblRecording.ForeColor == SystemColors.ControlDark) {
          this.lblRecording.ForeColor = Color.Red;
        } else {
          this.lblRecording.ForeColor = SystemColors.ControlDark;
        }
      }
    }
    private void frmMain_KeyDown(object sender, KeyEventArgs e) {
      // KeyPreview lets the form see keys first. Escape stops a recording or playback in progress,
      // and Ctrl+R or Ctrl+P start one only when neither is running.
      if (e.KeyCode == Keys.Escape) {
        if (dictman.Session.IsRecording) {
          btnRecord.PerformClick();
          e.Handled = true;
        } else if (dictman.Session.IsPlaying) {
          btnPlayRecording.PerformClick();
          e.Handled = true;
        }
      } else if (e.KeyCode == Keys.R && e.Control &&
        !dictman.Session.IsRecording && !dictman.Session.IsPlaying) {
        btnRecord.PerformClick();
        e.Handled = true;
      } else if (e.KeyCode == Keys.P && e.Control &&
         !dictman.Session.IsPlaying && !dictman.Session.IsRecording) {
        btnPlayRecording.PerformClick();
        e.Handled = true;
      }
    }
    #endregion

		private void btnAbout_Click(object sender, EventArgs e) {
			frmAbout ab = new frmAbout();
			ab.ShowDialog();
			ab = null;
		}

		private void frmMain_FormClosing(object sender, FormClosingEventArgs e) {
			// Closing the window any way other than ExitApplication is cancelled and hides it to
			// the tray.
			if (!allowclose) {
				e.Cancel = true;
				this.HideApplication();
			}
		}

		private void miHide_Click(object sender, EventArgs e) {
			HideApplication();
		}

		private void miOpen_Click(object sender, EventArgs e) {
			ShowApplication();
		}

		private void miExit_Click(object sender, EventArgs e) {
			ExitApplication();
		}

		private void miGrouplabWebsite_Click(object sender, EventArgs e) {
			System.Diagnostics.Process.Start("iexplore", "http://research-lab.example");
		}

		private void miProxToolkitWebsite_Click(object sender, EventArgs e) {
			System.Diagnostics.Process.Start("iexplore", "http://research-lab.example/cookbook/index.php/Toolkits/ProximityToolkit");
		}

		private void miToolbar_Click(object sender, EventArgs e) {
			//Toggle a toolbar
			ToolStripMenuItem mi = (ToolStripMenuItem)sender;
			if (mi.Tag is ToolStrip) {
				ToolStrip ts = (ToolStrip)mi.Tag;
				// The menu check follows the toolbar's new visibility.
				ts.Visible = !ts.Visible;
				mi.Checked = ts.Visible;
			}
		}

		private void niTray_MouseDoubleClick(object sender, MouseEventArgs e) {
			ShowApplication();
		}

		#region From modulemanager

		private void modulemanager_TaskRequested(ModuleRequest task) {
			//Fire an event to notify the user that something is going on
			if (niTray.Visible && !task.IsDependent) {
				niTray.ShowBalloonTip(5000, task.Label, task.Description,
					task.Severity == ModuleRequestSeverity.Standard ? ToolTipIcon.Warning : ToolTipIcon.Error);
			}
		}

		#endregion
  }
}
