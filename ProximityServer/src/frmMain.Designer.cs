using System;
using ProximityToolkit.Module;
using ProximityToolkit.Networking;
using ProximityToolkit.Presence;
using ProximityToolkit.Visualization;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using ProximityServer.Controls;

namespace ProximityServer {
  partial class frmMain {

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblProblems = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblTransmitting = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblServer = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblServerIP = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblClients = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblClientCount = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblConnection = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsbStatus = new System.Windows.Forms.ToolStripSplitButton();
			this.miConnectTo = new System.Windows.Forms.ToolStripMenuItem();
			this.miConnect = new System.Windows.Forms.ToolStripMenuItem();
			this.miDisconnect = new System.Windows.Forms.ToolStripMenuItem();
			this.miCancel = new System.Windows.Forms.ToolStripMenuItem();
			this.btnClearRecording = new System.Windows.Forms.ToolStripButton();
			this.btnSaveRecording = new System.Windows.Forms.ToolStripButton();
			this.btnLoadRecording = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.btnRecord = new System.Windows.Forms.ToolStripButton();
			this.btnPlayRecording = new System.Windows.Forms.ToolStripButton();
			this.pbPlayback = new System.Windows.Forms.ToolStripProgressBar();
			this.btnLoopPlayback = new System.Windows.Forms.ToolStripButton();
			this.lblRecording = new System.Windows.Forms.ToolStripLabel();
			this.splLeft = new System.Windows.Forms.Splitter();
			this.splRight = new System.Windows.Forms.Splitter();
			this.lblData = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.lvTasks = new System.Windows.Forms.ListView();
			this.pnlData = new System.Windows.Forms.Panel();
			this.txtDataValue = new System.Windows.Forms.RichTextBox();
			this.lblDataLabel = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.pnlRight = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.pnlTaskList = new System.Windows.Forms.Panel();
			this.relationSelector1 = new ProximityServer.Controls.RelationSelector();
			this.label2 = new System.Windows.Forms.Label();
			this.pnlTask = new System.Windows.Forms.Panel();
			this.lblCurTask = new System.Windows.Forms.Label();
			this.tscToolbars = new System.Windows.Forms.ToolStripContainer();
			this.proximitySpaceViewer1 = new ProximityToolkit.Visualization.ProximitySpaceViewer();
			this.pnlLeft = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.inputTree1 = new ProximityServer.Controls.InputTree();
			this.moduleList1 = new ProximityServer.Controls.ModuleList();
			this.msMain = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.miDictionaryInspector = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
			this.miHide = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.miExit = new System.Windows.Forms.ToolStripMenuItem();
			this.miModule = new System.Windows.Forms.ToolStripMenuItem();
			this.miModuleSettings = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.miToolbars = new System.Windows.Forms.ToolStripMenuItem();
			this.miRecordingToolbar = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.miAbout = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.miGrouplabWebsite = new System.Windows.Forms.ToolStripMenuItem();
			this.miProxToolkitWebsite = new System.Windows.Forms.ToolStripMenuItem();
			this.tsRecording = new System.Windows.Forms.ToolStrip();
			this.label4 = new System.Windows.Forms.Label();
			this.tmrFlash = new System.Windows.Forms.Timer(this.components);
			this.niTray = new System.Windows.Forms.NotifyIcon(this.components);
			this.cmTray = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.miOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
			this.miExit2 = new System.Windows.Forms.ToolStripMenuItem();
			this.statusStrip1.SuspendLayout();
			this.pnlData.SuspendLayout();
			this.pnlRight.SuspendLayout();
			this.panel2.SuspendLayout();
			this.pnlTaskList.SuspendLayout();
			this.pnlTask.SuspendLayout();
			this.tscToolbars.ContentPanel.SuspendLayout();
			this.tscToolbars.TopToolStripPanel.SuspendLayout();
			this.tscToolbars.SuspendLayout();
			this.pnlLeft.SuspendLayout();
			this.panel3.SuspendLayout();
			this.msMain.SuspendLayout();
			this.tsRecording.SuspendLayout();
			this.cmTray.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus,
            this.lblProblems,
            this.lblTransmitting,
            this.lblServer,
            this.lblServerIP,
            this.lblClients,
            this.lblClientCount,
            this.lblConnection,
            this.tsbStatus});
			this.statusStrip1.Location = new System.Drawing.Point(0, 544);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(897, 25);
			this.statusStrip1.TabIndex = 2;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// lblStatus
			// 
			this.lblStatus.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
			this.lblStatus.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(354, 20);
			this.lblStatus.Spring = true;
			this.lblStatus.Text = "Ready.";
			this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblProblems
			// 
			this.lblProblems.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
			this.lblProblems.Image = global::ProximityServer.Properties.Resources.critical;
			this.lblProblems.Name = "lblProblems";
			this.lblProblems.Size = new System.Drawing.Size(90, 20);
			this.lblProblems.Text = "No Problems.";
			this.lblProblems.Visible = false;
			this.lblProblems.Click += new System.EventHandler(this.lblProblems_Click);
			// 
			// lblTransmitting
			// 
			this.lblTransmitting.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
			this.lblTransmitting.Image = global::ProximityServer.Properties.Resources.sym_loading;
			this.lblTransmitting.Name = "lblTransmitting";
			this.lblTransmitting.Size = new System.Drawing.Size(98, 20);
			this.lblTransmitting.Text = "Transmitting...";
			this.lblTransmitting.Visible = false;
			// 
			// lblServer
			// 
			this.lblServer.Name = "lblServer";
			this.lblServer.Size = new System.Drawing.Size(50, 20);
			this.lblServer.Text = "Address:";
			// 
			// lblServerIP
			// 
			this.lblServerIP.AutoSize = false;
			this.lblServerIP.AutoToolTip = true;
			this.lblServerIP.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
			this.lblServerIP.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblServerIP.Name = "lblServerIP";
			this.lblServerIP.Size = new System.Drawing.Size(100, 20);
			this.lblServerIP.Text = "-";
			this.lblServerIP.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblClients
			// 
			this.lblClients.Name = "lblClients";
			this.lblClients.Size = new System.Drawing.Size(43, 20);
			this.lblClients.Text = "Clients:";
			// 
			// lblClientCount
			// 
			this.lblClientCount.AutoSize = false;
			this.lblClientCount.AutoToolTip = true;
			this.lblClientCount.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
			this.lblClientCount.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblClientCount.Name = "lblClientCount";
			this.lblClientCount.Size = new System.Drawing.Size(35, 20);
			this.lblClientCount.Text = "0";
			this.lblClientCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblConnection
			// 
			this.lblConnection.AutoSize = false;
			this.lblConnection.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblConnection.Name = "lblConnection";
			this.lblConnection.Size = new System.Drawing.Size(100, 20);
			this.lblConnection.Text = "Connection:";
			this.lblConnection.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// tsbStatus
			// 
			this.tsbStatus.AutoSize = false;
			this.tsbStatus.DropDownButtonWidth = 25;
			this.tsbStatus.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miConnectTo,
            this.miConnect,
            this.miDisconnect,
            this.miCancel});
			this.tsbStatus.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tsbStatus.Image = global::ProximityServer.Properties.Resources.disconnected;
			this.tsbStatus.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tsbStatus.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbStatus.Name = "tsbStatus";
			this.tsbStatus.Size = new System.Drawing.Size(200, 23);
			this.tsbStatus.Text = "Not Connected";
			this.tsbStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tsbStatus.ButtonClick += new System.EventHandler(this.tsbStatus_ButtonClick);
			// 
			// miConnectTo
			// 
			this.miConnectTo.Image = global::ProximityServer.Properties.Resources.connected;
			this.miConnectTo.Name = "miConnectTo";
			this.miConnectTo.Size = new System.Drawing.Size(152, 22);
			this.miConnectTo.Text = "Connect to...";
			this.miConnectTo.Click += new System.EventHandler(this.miConnectTo_Click);
			// 
			// miConnect
			// 
			this.miConnect.Image = global::ProximityServer.Properties.Resources.connected;
			this.miConnect.Name = "miConnect";
			this.miConnect.Size = new System.Drawing.Size(152, 22);
			this.miConnect.Text = "Connect";
			this.miConnect.Click += new System.EventHandler(this.miConnect_Click);
			// 
			// miDisconnect
			// 
			this.miDisconnect.Image = global::ProximityServer.Properties.Resources.disconnected;
			this.miDisconnect.Name = "miDisconnect";
			this.miDisconnect.Size = new System.Drawing.Size(152, 22);
			this.miDisconnect.Text = "Disconnect";
			this.miDisconnect.Visible = false;
			this.miDisconnect.Click += new System.EventHandler(this.miDisconnect_Click);
			// 
			// miCancel
			// 
			this.miCancel.Image = global::ProximityServer.Properties.Resources.disconnected;
			this.miCancel.Name = "miCancel";
			this.miCancel.Size = new System.Drawing.Size(152, 22);
			this.miCancel.Text = "Cancel";
			this.miCancel.Visible = false;
			this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
			// 
			// btnClearRecording
			// 
			this.btnClearRecording.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnClearRecording.Enabled = false;
			this.btnClearRecording.Image = global::ProximityServer.Properties.Resources.sym_new;
			this.btnClearRecording.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnClearRecording.Name = "btnClearRecording";
			this.btnClearRecording.Size = new System.Drawing.Size(23, 22);
			this.btnClearRecording.ToolTipText = "New Recording";
			this.btnClearRecording.Click += new System.EventHandler(this.btnClearRecording_Click);
			// 
			// btnSaveRecording
			// 
			this.btnSaveRecording.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnSaveRecording.Enabled = false;
			this.btnSaveRecording.Image = global::ProximityServer.Properties.Resources.sym_save;
			this.btnSaveRecording.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnSaveRecording.Name = "btnSaveRecording";
			this.btnSaveRecording.Size = new System.Drawing.Size(23, 22);
			this.btnSaveRecording.TextDirection = System.Windows.Forms.ToolStripTextDirection.Vertical90;
			this.btnSaveRecording.ToolTipText = "Save Recording";
			this.btnSaveRecording.Click += new System.EventHandler(this.btnSaveRecording_Click);
			// 
			// btnLoadRecording
			// 
			this.btnLoadRecording.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnLoadRecording.Image = global::ProximityServer.Properties.Resources.sym_open;
			this.btnLoadRecording.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnLoadRecording.Name = "btnLoadRecording";
			this.btnLoadRecording.Size = new System.Drawing.Size(23, 22);
			this.btnLoadRecording.ToolTipText = "Load a Recording";
			this.btnLoadRecording.Click += new System.EventHandler(this.btnLoadRecording_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
			// 
			// btnRecord
			// 
			this.btnRecord.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnRecord.Image = global::ProximityServer.Properties.Resources.record_small;
			this.btnRecord.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnRecord.Name = "btnRecord";
			this.btnRecord.Size = new System.Drawing.Size(23, 22);
			this.btnRecord.Text = "toolStripButton1";
			this.btnRecord.ToolTipText = "Begin Recording";
			this.btnRecord.Click += new System.EventHandler(this.btnRecord_Click);
			// 
			// btnPlayRecording
			// 
			this.btnPlayRecording.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnPlayRecording.Enabled = false;
			this.btnPlayRecording.Image = global::ProximityServer.Properties.Resources.play;
			this.btnPlayRecording.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnPlayRecording.Name = "btnPlayRecording";
			this.btnPlayRecording.Size = new System.Drawing.Size(23, 22);
			this.btnPlayRecording.Text = "Play";
			this.btnPlayRecording.ToolTipText = "Begin Playback";
			this.btnPlayRecording.Click += new System.EventHandler(this.btnPlayRecording_Click);
			// 
			// pbPlayback
			// 
			this.pbPlayback.Name = "pbPlayback";
			this.pbPlayback.Size = new System.Drawing.Size(100, 22);
			this.pbPlayback.Visible = false;
			// 
			// btnLoopPlayback
			// 
			this.btnLoopPlayback.CheckOnClick = true;
			this.btnLoopPlayback.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnLoopPlayback.Enabled = false;
			this.btnLoopPlayback.Image = global::ProximityServer.Properties.Resources.loop;
			this.btnLoopPlayback.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnLoopPlayback.Name = "btnLoopPlayback";
			this.btnLoopPlayback.Size = new System.Drawing.Size(23, 22);
			this.btnLoopPlayback.ToolTipText = "Loop Playback";
			this.btnLoopPlayback.Click += new System.EventHandler(this.btnLoopPlayback_Click);
			// 
			// lblRecording
			// 
			this.lblRecording.ForeColor = System.Drawing.Color.Red;
			this.lblRecording.Image = global::ProximityServer.Properties.Resources.record_small;
			this.lblRecording.Name = "lblRecording";
			this.lblRecording.Size = new System.Drawing.Size(83, 22);
			this.lblRecording.Text = "Recording...";
			this.lblRecording.Visible = false;
			// 
			// splLeft
			// 
			this.splLeft.Location = new System.Drawing.Point(250, 0);
			this.splLeft.MinExtra = 200;
			this.splLeft.MinSize = 250;
			this.splLeft.Name = "splLeft";
			this.splLeft.Size = new System.Drawing.Size(3, 544);
			this.splLeft.TabIndex = 4;
			this.splLeft.TabStop = false;
			// 
			// splRight
			// 
			this.splRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.splRight.Location = new System.Drawing.Point(614, 0);
			this.splRight.MinExtra = 200;
			this.splRight.MinSize = 240;
			this.splRight.Name = "splRight";
			this.splRight.Size = new System.Drawing.Size(3, 544);
			this.splRight.TabIndex = 5;
			this.splRight.TabStop = false;
			// 
			// lblData
			// 
			this.lblData.BackColor = System.Drawing.Color.Red;
			this.lblData.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lblData.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblData.ForeColor = System.Drawing.Color.White;
			this.lblData.Location = new System.Drawing.Point(3, 410);
			this.lblData.Name = "lblData";
			this.lblData.Size = new System.Drawing.Size(236, 23);
			this.lblData.TabIndex = 6;
			this.lblData.Text = "Data Value";
			this.lblData.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblData.Visible = false;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.DodgerBlue;
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.White;
			this.label1.Location = new System.Drawing.Point(3, 132);
			this.label1.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(236, 23);
			this.label1.TabIndex = 4;
			this.label1.Text = "Presences";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lvTasks
			// 
			this.lvTasks.Activation = System.Windows.Forms.ItemActivation.OneClick;
			this.lvTasks.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lvTasks.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvTasks.HideSelection = false;
			this.lvTasks.HotTracking = true;
			this.lvTasks.HoverSelection = true;
			this.lvTasks.Location = new System.Drawing.Point(3, 3);
			this.lvTasks.MultiSelect = false;
			this.lvTasks.Name = "lvTasks";
			this.lvTasks.Size = new System.Drawing.Size(236, 530);
			this.lvTasks.TabIndex = 0;
			this.lvTasks.UseCompatibleStateImageBehavior = false;
			this.lvTasks.View = System.Windows.Forms.View.List;
			// 
			// pnlData
			// 
			this.pnlData.Controls.Add(this.txtDataValue);
			this.pnlData.Controls.Add(this.lblDataLabel);
			this.pnlData.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlData.Location = new System.Drawing.Point(3, 433);
			this.pnlData.Name = "pnlData";
			this.pnlData.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
			this.pnlData.Size = new System.Drawing.Size(236, 100);
			this.pnlData.TabIndex = 7;
			this.pnlData.Visible = false;
			// 
			// txtDataValue
			// 
			this.txtDataValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtDataValue.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtDataValue.Location = new System.Drawing.Point(3, 26);
			this.txtDataValue.Name = "txtDataValue";
			this.txtDataValue.Size = new System.Drawing.Size(230, 71);
			this.txtDataValue.TabIndex = 1;
			this.txtDataValue.Text = "";
			// 
			// lblDataLabel
			// 
			this.lblDataLabel.AutoEllipsis = true;
			this.lblDataLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblDataLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblDataLabel.Location = new System.Drawing.Point(3, 3);
			this.lblDataLabel.Name = "lblDataLabel";
			this.lblDataLabel.Size = new System.Drawing.Size(230, 23);
			this.lblDataLabel.TabIndex = 0;
			this.lblDataLabel.Text = "...";
			this.lblDataLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.MediumSeaGreen;
			this.label3.Dock = System.Windows.Forms.DockStyle.Top;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.ForeColor = System.Drawing.Color.White;
			this.label3.Location = new System.Drawing.Point(3, 3);
			this.label3.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(236, 23);
			this.label3.TabIndex = 10;
			this.label3.Text = "Modules";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pnlRight
			// 
			this.pnlRight.Controls.Add(this.panel2);
			this.pnlRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnlRight.Location = new System.Drawing.Point(617, 0);
			this.pnlRight.Name = "pnlRight";
			this.pnlRight.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
			this.pnlRight.Size = new System.Drawing.Size(280, 544);
			this.pnlRight.TabIndex = 6;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.Window;
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Controls.Add(this.pnlTaskList);
			this.panel2.Controls.Add(this.pnlTask);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(3, 3);
			this.panel2.Name = "panel2";
			this.panel2.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
			this.panel2.Size = new System.Drawing.Size(274, 538);
			this.panel2.TabIndex = 0;
			// 
			// pnlTaskList
			// 
			this.pnlTaskList.AutoScroll = true;
			this.pnlTaskList.Controls.Add(this.relationSelector1);
			this.pnlTaskList.Controls.Add(this.label2);
			this.pnlTaskList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlTaskList.Location = new System.Drawing.Point(3, 3);
			this.pnlTaskList.Name = "pnlTaskList";
			this.pnlTaskList.Size = new System.Drawing.Size(266, 530);
			this.pnlTaskList.TabIndex = 7;
			// 
			// relationSelector1
			// 
			this.relationSelector1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.relationSelector1.Location = new System.Drawing.Point(0, 23);
			this.relationSelector1.Name = "relationSelector1";
			this.relationSelector1.Size = new System.Drawing.Size(266, 507);
			this.relationSelector1.TabIndex = 7;
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.MediumPurple;
			this.label2.Dock = System.Windows.Forms.DockStyle.Top;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.ForeColor = System.Drawing.Color.White;
			this.label2.Location = new System.Drawing.Point(0, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(266, 23);
			this.label2.TabIndex = 6;
			this.label2.Text = "Relation Visualizer";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pnlTask
			// 
			this.pnlTask.AutoScroll = true;
			this.pnlTask.Controls.Add(this.lblCurTask);
			this.pnlTask.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlTask.Location = new System.Drawing.Point(3, 3);
			this.pnlTask.Name = "pnlTask";
			this.pnlTask.Size = new System.Drawing.Size(266, 530);
			this.pnlTask.TabIndex = 6;
			this.pnlTask.Visible = false;
			// 
			// lblCurTask
			// 
			this.lblCurTask.BackColor = System.Drawing.Color.MediumSeaGreen;
			this.lblCurTask.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblCurTask.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblCurTask.ForeColor = System.Drawing.Color.White;
			this.lblCurTask.Location = new System.Drawing.Point(0, 0);
			this.lblCurTask.Name = "lblCurTask";
			this.lblCurTask.Size = new System.Drawing.Size(266, 23);
			this.lblCurTask.TabIndex = 6;
			this.lblCurTask.Text = "Task";
			this.lblCurTask.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tscToolbars
			// 
			// 
			// tscToolbars.BottomToolStripPanel
			// 
			this.tscToolbars.BottomToolStripPanelVisible = false;
			// 
			// tscToolbars.ContentPanel
			// 
			this.tscToolbars.ContentPanel.Controls.Add(this.proximitySpaceViewer1);
			this.tscToolbars.ContentPanel.Controls.Add(this.splLeft);
			this.tscToolbars.ContentPanel.Controls.Add(this.splRight);
			this.tscToolbars.ContentPanel.Controls.Add(this.pnlRight);
			this.tscToolbars.ContentPanel.Controls.Add(this.pnlLeft);
			this.tscToolbars.ContentPanel.Controls.Add(this.statusStrip1);
			this.tscToolbars.ContentPanel.Size = new System.Drawing.Size(897, 569);
			this.tscToolbars.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tscToolbars.LeftToolStripPanelVisible = false;
			this.tscToolbars.Location = new System.Drawing.Point(0, 0);
			this.tscToolbars.Name = "tscToolbars";
			this.tscToolbars.RightToolStripPanelVisible = false;
			this.tscToolbars.Size = new System.Drawing.Size(897, 618);
			this.tscToolbars.TabIndex = 8;
			this.tscToolbars.Text = "toolStripContainer1";
			// 
			// tscToolbars.TopToolStripPanel
			// 
			this.tscToolbars.TopToolStripPanel.Controls.Add(this.msMain);
			this.tscToolbars.TopToolStripPanel.Controls.Add(this.tsRecording);
			// 
			// proximitySpaceViewer1
			// 
			this.proximitySpaceViewer1.BackColor = System.Drawing.Color.Black;
			this.proximitySpaceViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.proximitySpaceViewer1.Location = new System.Drawing.Point(253, 0);
			this.proximitySpaceViewer1.Name = "proximitySpaceViewer1";
			this.proximitySpaceViewer1.RefreshInterval = 50;
			this.proximitySpaceViewer1.Renderer = null;
			this.proximitySpaceViewer1.Size = new System.Drawing.Size(361, 544);
			this.proximitySpaceViewer1.TabIndex = 0;
			// 
			// pnlLeft
			// 
			this.pnlLeft.Controls.Add(this.panel3);
			this.pnlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.pnlLeft.Location = new System.Drawing.Point(0, 0);
			this.pnlLeft.Name = "pnlLeft";
			this.pnlLeft.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
			this.pnlLeft.Size = new System.Drawing.Size(250, 544);
			this.pnlLeft.TabIndex = 8;
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.SystemColors.Window;
			this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel3.Controls.Add(this.inputTree1);
			this.panel3.Controls.Add(this.lblData);
			this.panel3.Controls.Add(this.pnlData);
			this.panel3.Controls.Add(this.label1);
			this.panel3.Controls.Add(this.moduleList1);
			this.panel3.Controls.Add(this.label3);
			this.panel3.Controls.Add(this.lvTasks);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel3.Location = new System.Drawing.Point(3, 3);
			this.panel3.Name = "panel3";
			this.panel3.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
			this.panel3.Size = new System.Drawing.Size(244, 538);
			this.panel3.TabIndex = 0;
			// 
			// inputTree1
			// 
			this.inputTree1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.inputTree1.Location = new System.Drawing.Point(3, 155);
			this.inputTree1.Name = "inputTree1";
			this.inputTree1.Size = new System.Drawing.Size(236, 255);
			this.inputTree1.Space = null;
			this.inputTree1.TabIndex = 8;
			this.inputTree1.DataUpdated += new ProximityServer.Controls.InputTreeSelectionHandler(this.inputTree1_DataUpdated);
			// 
			// moduleList1
			// 
			this.moduleList1.Dock = System.Windows.Forms.DockStyle.Top;
			this.moduleList1.Location = new System.Drawing.Point(3, 26);
			this.moduleList1.ModuleManager = null;
			this.moduleList1.Name = "moduleList1";
			this.moduleList1.Size = new System.Drawing.Size(236, 106);
			this.moduleList1.TabIndex = 9;
			// 
			// msMain
			// 
			this.msMain.Dock = System.Windows.Forms.DockStyle.None;
			this.msMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.miModule,
            this.miToolbars,
            this.helpToolStripMenuItem});
			this.msMain.Location = new System.Drawing.Point(0, 0);
			this.msMain.Name = "msMain";
			this.msMain.Size = new System.Drawing.Size(897, 24);
			this.msMain.TabIndex = 5;
			this.msMain.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miDictionaryInspector,
            this.toolStripMenuItem5,
            this.miHide,
            this.toolStripMenuItem3,
            this.miExit});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
			this.fileToolStripMenuItem.Text = "&File";
			// 
			// miDictionaryInspector
			// 
			this.miDictionaryInspector.Image = global::ProximityServer.Properties.Resources.view_16x16;
			this.miDictionaryInspector.Name = "miDictionaryInspector";
			this.miDictionaryInspector.Size = new System.Drawing.Size(182, 22);
			this.miDictionaryInspector.Text = "Dictionary Inspector";
			this.miDictionaryInspector.Click += new System.EventHandler(this.btnDictionary_Click);
			// 
			// toolStripMenuItem5
			// 
			this.toolStripMenuItem5.Name = "toolStripMenuItem5";
			this.toolStripMenuItem5.Size = new System.Drawing.Size(179, 6);
			// 
			// miHide
			// 
			this.miHide.Name = "miHide";
			this.miHide.Size = new System.Drawing.Size(182, 22);
			this.miHide.Text = "Hide";
			this.miHide.Click += new System.EventHandler(this.miHide_Click);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Size = new System.Drawing.Size(179, 6);
			// 
			// miExit
			// 
			this.miExit.Image = global::ProximityServer.Properties.Resources.sym_cancel;
			this.miExit.Name = "miExit";
			this.miExit.Size = new System.Drawing.Size(182, 22);
			this.miExit.Text = "E&xit";
			this.miExit.Click += new System.EventHandler(this.miExit_Click);
			// 
			// miModule
			// 
			this.miModule.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miModuleSettings,
            this.toolStripMenuItem2});
			this.miModule.Name = "miModule";
			this.miModule.Size = new System.Drawing.Size(53, 20);
			this.miModule.Text = "&Module";
			// 
			// miModuleSettings
			// 
			this.miModuleSettings.Image = global::ProximityServer.Properties.Resources.sym_wrench;
			this.miModuleSettings.Name = "miModuleSettings";
			this.miModuleSettings.Size = new System.Drawing.Size(124, 22);
			this.miModuleSettings.Text = "&Settings";
			this.miModuleSettings.Click += new System.EventHandler(this.btnSettings_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(121, 6);
			// 
			// miToolbars
			// 
			this.miToolbars.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miRecordingToolbar});
			this.miToolbars.Name = "miToolbars";
			this.miToolbars.Size = new System.Drawing.Size(60, 20);
			this.miToolbars.Text = "&Toolbars";
			// 
			// miRecordingToolbar
			// 
			this.miRecordingToolbar.Checked = true;
			this.miRecordingToolbar.CheckState = System.Windows.Forms.CheckState.Checked;
			this.miRecordingToolbar.Name = "miRecordingToolbar";
			this.miRecordingToolbar.Size = new System.Drawing.Size(133, 22);
			this.miRecordingToolbar.Text = "Recording";
			this.miRecordingToolbar.Click += new System.EventHandler(this.miToolbar_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miAbout,
            this.toolStripMenuItem1,
            this.miGrouplabWebsite,
            this.miProxToolkitWebsite});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(40, 20);
			this.helpToolStripMenuItem.Text = "&Help";
			// 
			// miAbout
			// 
			this.miAbout.Image = global::ProximityServer.Properties.Resources.presence_16x16;
			this.miAbout.Name = "miAbout";
			this.miAbout.Size = new System.Drawing.Size(205, 22);
			this.miAbout.Text = "&About Proximity Server";
			this.miAbout.Click += new System.EventHandler(this.btnAbout_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(202, 6);
			// 
			// miGrouplabWebsite
			// 
			this.miGrouplabWebsite.Name = "miGrouplabWebsite";
			this.miGrouplabWebsite.Size = new System.Drawing.Size(205, 22);
			this.miGrouplabWebsite.Text = "&GroupLab Website";
			this.miGrouplabWebsite.Click += new System.EventHandler(this.miGrouplabWebsite_Click);
			// 
			// miProxToolkitWebsite
			// 
			this.miProxToolkitWebsite.Name = "miProxToolkitWebsite";
			this.miProxToolkitWebsite.Size = new System.Drawing.Size(205, 22);
			this.miProxToolkitWebsite.Text = "&Proximity Toolkit Website";
			this.miProxToolkitWebsite.Click += new System.EventHandler(this.miProxToolkitWebsite_Click);
			// 
			// tsRecording
			// 
			this.tsRecording.Dock = System.Windows.Forms.DockStyle.None;
			this.tsRecording.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblRecording,
            this.btnRecord,
            this.pbPlayback,
            this.btnPlayRecording,
            this.btnLoopPlayback,
            this.toolStripSeparator4,
            this.btnClearRecording,
            this.btnSaveRecording,
            this.btnLoadRecording});
			this.tsRecording.Location = new System.Drawing.Point(3, 24);
			this.tsRecording.Name = "tsRecording";
			this.tsRecording.Size = new System.Drawing.Size(156, 25);
			this.tsRecording.TabIndex = 4;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(50, 25);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(35, 13);
			this.label4.TabIndex = 0;
			this.label4.Text = "label4";
			// 
			// tmrFlash
			// 
			this.tmrFlash.Interval = 250;
			this.tmrFlash.Tick += new System.EventHandler(this.tmrFlash_Tick);
			// 
			// niTray
			// 
			this.niTray.ContextMenuStrip = this.cmTray;
            this.niTray.Icon = ((System.Drawing.Icon)(resources.GetObject("niTray.Icon")));
            this.niTray.Text = "Proximity Server";
			this.niTray.BalloonTipClicked += new System.EventHandler(this.lblProblems_Click);
			this.niTray.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.niTray_MouseDoubleClick);
			// 
			// cmTray
			// 
			this.cmTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miOpen,
            this.toolStripMenuItem4,
            this.miExit2});
			this.cmTray.Name = "cmTray";
			this.cmTray.Size = new System.Drawing.Size(115, 54);
			// 
			// miOpen
			// 
			this.miOpen.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.miOpen.Name = "miOpen";
			this.miOpen.Size = new System.Drawing.Size(114, 22);
			this.miOpen.Text = "&Open";
			this.miOpen.Click += new System.EventHandler(this.miOpen_Click);
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			this.toolStripMenuItem4.Size = new System.Drawing.Size(111, 6);
			// 
			// miExit2
			// 
			this.miExit2.Image = global::ProximityServer.Properties.Resources.sym_cancel;
			this.miExit2.Name = "miExit2";
			this.miExit2.Size = new System.Drawing.Size(114, 22);
			this.miExit2.Text = "E&xit";
			this.miExit2.Click += new System.EventHandler(this.miExit_Click);
			// 
			// frmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(897, 618);
			this.Controls.Add(this.tscToolbars);
			this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MainMenuStrip = this.msMain;
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Proximity Server";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmMain_KeyDown);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.pnlData.ResumeLayout(false);
			this.pnlRight.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.pnlTaskList.ResumeLayout(false);
			this.pnlTask.ResumeLayout(false);
			this.tscToolbars.ContentPanel.ResumeLayout(false);
			this.tscToolbars.ContentPanel.PerformLayout();
			this.tscToolbars.TopToolStripPanel.ResumeLayout(false);
			this.tscToolbars.TopToolStripPanel.PerformLayout();
			this.tscToolbars.ResumeLayout(false);
			this.tscToolbars.PerformLayout();
			this.pnlLeft.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.msMain.ResumeLayout(false);
			this.msMain.PerformLayout();
			this.tsRecording.ResumeLayout(false);
			this.tsRecording.PerformLayout();
			this.cmTray.ResumeLayout(false);
			this.ResumeLayout(false);
    }

		private ModuleManager modulemanager;
    private ProximityServerConnection dictman;
    private ProximityToolkit.Presence.ProximitySpace space;
    private ModuleUpdater updater;
    private ITaskPanel task;
		private Dictionary<string, Bitmap> screenimage = new Dictionary<string, Bitmap>();
		private frmDictionary dictwindow;
		private ProblemsWindow probwindow;
    private FormWindowState prevstate = FormWindowState.Maximized;

		FrameDimension dimension;
    int framecount;
    int curframe;
    #endregion

    private StatusStrip statusStrip1;
    private ToolStripStatusLabel lblServerIP;
    private ToolStripSplitButton tsbStatus;
    private ToolStripMenuItem miConnectTo;
    private ToolStripMenuItem miDisconnect;
    private ToolStripMenuItem miConnect;
    private ToolStripStatusLabel lblConnection;
    private ToolStripStatusLabel lblStatus;
    private ToolStripStatusLabel lblServer;
    private Splitter splLeft;
    private Splitter splRight;
		private ToolStripStatusLabel lblClients;
		private ToolStripStatusLabel lblClientCount;
		private ListView lvTasks;
		private ToolStripMenuItem miCancel;
		private Label label1;
		private Panel pnlRight;
    private Panel panel2;
		private Panel pnlTaskList;
		private Label label2;
		private InputTree inputTree1;
		private Label lblData;
		private Panel pnlData;
		private Label lblDataLabel;
		private RichTextBox txtDataValue;
		private ModuleList moduleList1;
		private Label label3;
    private ToolStripStatusLabel lblProblems;
    private Panel pnlTask;
    private Label lblCurTask;
		private RelationSelector relationSelector1;
    private ToolStripStatusLabel lblTransmitting;
    private ToolStripLabel lblRecording;
    private ToolStripButton btnRecord;
    private ToolStripButton btnPlayRecording;
    private ToolStripProgressBar pbPlayback;
		private ToolStripButton btnSaveRecording;
		private ToolStripButton btnLoadRecording;
		private ToolStripButton btnClearRecording;
    private ToolStripButton btnLoopPlayback;
    private ToolStripSeparator toolStripSeparator4;
		private ToolStripContainer tscToolbars;
		private Label label4;
		private ToolStrip tsRecording;
		private Timer tmrFlash;
		private NotifyIcon niTray;
		private MenuStrip msMain;
		private ToolStripMenuItem fileToolStripMenuItem;
		private ToolStripMenuItem miExit;
		private ToolStripMenuItem helpToolStripMenuItem;
		private ToolStripMenuItem miAbout;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem miGrouplabWebsite;
		private ToolStripMenuItem miProxToolkitWebsite;
		private ToolStripMenuItem miModule;
		private ToolStripMenuItem miModuleSettings;
		private ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem miToolbars;
		private ToolStripMenuItem miRecordingToolbar;
		private ToolStripMenuItem miHide;
		private ToolStripSeparator toolStripMenuItem3;
		private ContextMenuStrip cmTray;
		private ToolStripMenuItem miOpen;
		private ToolStripSeparator toolStripMenuItem4;
		private ToolStripMenuItem miExit2;
		private ToolStripMenuItem miDictionaryInspector;
		private ToolStripSeparator toolStripMenuItem5;
    private ProximitySpaceViewer proximitySpaceViewer1;
    private Panel pnlLeft;
    private Panel panel3;
    private bool allowclose = false;
	}
}
