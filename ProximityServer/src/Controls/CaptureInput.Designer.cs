namespace ProximityServer.Controls
{
    partial class CaptureInput
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnCapture = new System.Windows.Forms.Button();
            this.tmrCountdown = new System.Windows.Forms.Timer(this.components);
            this.v3iValue = new ProximityToolkit.UI.Vector3Input();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.liNow = new System.Windows.Forms.ToolStripMenuItem();
            this.liCountdown = new System.Windows.Forms.ToolStripMenuItem();
            this.liCountdown5 = new System.Windows.Forms.ToolStripMenuItem();
            this.liCountdown10 = new System.Windows.Forms.ToolStripMenuItem();
            this.liCountdown30 = new System.Windows.Forms.ToolStripMenuItem();
            this.liContinuous = new System.Windows.Forms.ToolStripMenuItem();
            this.monitoringSlot1 = new MonitoringSlot();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCapture
            // 
            this.btnCapture.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnCapture.Enabled = false;
            this.btnCapture.Image = global::ProximityServer.Properties.Resources.capture_16x16;
            this.btnCapture.Location = new System.Drawing.Point(24, 0);
            this.btnCapture.Name = "btnCapture";
            this.btnCapture.Size = new System.Drawing.Size(24, 25);
            this.btnCapture.TabIndex = 6;
            this.btnCapture.UseVisualStyleBackColor = true;
            this.btnCapture.Click += new System.EventHandler(this.btnCapture_Click);
            // 
            // tmrCountdown
            // 
            this.tmrCountdown.Interval = 1000;
            this.tmrCountdown.Tick += new System.EventHandler(this.tmrCountdown_Tick);
            // 
            // v3iValue
            // 
            this.v3iValue.DecimalPlaces = 1;
            this.v3iValue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.v3iValue.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.v3iValue.Location = new System.Drawing.Point(48, 0);
            this.v3iValue.MinimumSize = new System.Drawing.Size(150, 20);
            this.v3iValue.Name = "v3iValue";
            this.v3iValue.Size = new System.Drawing.Size(273, 25);
            this.v3iValue.TabIndex = 5;
            this.v3iValue.ValueUpdated += new System.EventHandler(this.v3iValue_ValueUpdated);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.liNow,
            this.liCountdown,
            this.liContinuous});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(153, 92);
            // 
            // liNow
            // 
            this.liNow.Image = global::ProximityServer.Properties.Resources.capture_16x16;
            this.liNow.Name = "liNow";
            this.liNow.Size = new System.Drawing.Size(152, 22);
            this.liNow.Text = "Capture Now";
            this.liNow.Click += new System.EventHandler(this.liNow_Click);
            // 
            // liCountdown
            // 
            this.liCountdown.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.liCountdown5,
            this.liCountdown10,
            this.liCountdown30});
            this.liCountdown.Image = global::ProximityServer.Properties.Resources.sym_refresh;
            this.liCountdown.Name = "liCountdown";
            this.liCountdown.Size = new System.Drawing.Size(152, 22);
            this.liCountdown.Text = "Countdown";
            // 
            // liCountdown5
            // 
            this.liCountdown5.Name = "liCountdown5";
            this.liCountdown5.Size = new System.Drawing.Size(132, 22);
            this.liCountdown5.Tag = "5";
            this.liCountdown5.Text = "5 seconds";
            this.liCountdown5.Click += new System.EventHandler(this.liCountdown_Click);
            // 
            // liCountdown10
            // 
            this.liCountdown10.Name = "liCountdown10";
            this.liCountdown10.Size = new System.Drawing.Size(132, 22);
            this.liCountdown10.Tag = "10";
            this.liCountdown10.Text = "10 seconds";
            this.liCountdown10.Click += new System.EventHandler(this.liCountdown_Click);
            // 
            // liCountdown30
            // 
            this.liCountdown30.Name = "liCountdown30";
            this.liCountdown30.Size = new System.Drawing.Size(132, 22);
            this.liCountdown30.Tag = "30";
            this.liCountdown30.Text = "30 seconds";
            this.liCountdown30.Click += new System.EventHandler(this.liCountdown_Click);
            // 
            // liContinuous
            // 
            this.liContinuous.CheckOnClick = true;
            this.liContinuous.Image = global::ProximityServer.Properties.Resources.record_small;
            this.liContinuous.Name = "liContinuous";
            this.liContinuous.Size = new System.Drawing.Size(152, 22);
            this.liContinuous.Text = "Continuous";
            this.liContinuous.Click += new System.EventHandler(this.liContinuous_Click);
            // 
            // monitoringSlot1
            // 
            this.monitoringSlot1.Dock = System.Windows.Forms.DockStyle.Left;
            this.monitoringSlot1.Input = null;
            this.monitoringSlot1.Location = new System.Drawing.Point(0, 0);
            this.monitoringSlot1.Monitor = null;
            this.monitoringSlot1.Name = "monitoringSlot1";
            this.monitoringSlot1.PropertyType = "data";
            this.monitoringSlot1.Size = new System.Drawing.Size(24, 25);
            this.monitoringSlot1.TabIndex = 7;
            this.monitoringSlot1.ValueType = null;
            this.monitoringSlot1.DataUpdated += new MonitorPresenceHandler(this.slot_InputUpdated);
            this.monitoringSlot1.MonitorChanged += new System.EventHandler(this.slot_MonitorChanged);
            // 
            // CaptureInput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.v3iValue);
            this.Controls.Add(this.btnCapture);
            this.Controls.Add(this.monitoringSlot1);
            this.MinimumSize = new System.Drawing.Size(150, 22);
            this.Name = "CaptureInput";
            this.Size = new System.Drawing.Size(321, 25);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnCapture;
        private System.Windows.Forms.Timer tmrCountdown;
        private ProximityToolkit.UI.Vector3Input v3iValue;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem liNow;
        private System.Windows.Forms.ToolStripMenuItem liCountdown;
        private System.Windows.Forms.ToolStripMenuItem liCountdown5;
        private System.Windows.Forms.ToolStripMenuItem liCountdown10;
        private System.Windows.Forms.ToolStripMenuItem liCountdown30;
        private System.Windows.Forms.ToolStripMenuItem liContinuous;
        private MonitoringSlot monitoringSlot1;
    }
}
