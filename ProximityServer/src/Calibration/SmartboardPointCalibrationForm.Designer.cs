namespace ProximityServer.Calibration
{
	partial class SmartboardPointCalibrationForm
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
			Finished = null;
			CalibrationUpdated = null;

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmartboardPointCalibrationForm));
			this.lblStep = new System.Windows.Forms.Label();
			this.lblInstructions = new System.Windows.Forms.Label();
			this.pnlStep2 = new System.Windows.Forms.Panel();
			this.btnNext2 = new System.Windows.Forms.Button();
			this.pnlStep3 = new System.Windows.Forms.Panel();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.btnNext1 = new System.Windows.Forms.Button();
			this.btnCancel1 = new System.Windows.Forms.Button();
			this.pnlStep1 = new System.Windows.Forms.Panel();
			this.pbIcon = new System.Windows.Forms.PictureBox();
			this.pnlStep2.SuspendLayout();
			this.pnlStep3.SuspendLayout();
			this.pnlStep1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// lblStep
			// 
			this.lblStep.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblStep.Location = new System.Drawing.Point(3, 0);
			this.lblStep.Name = "lblStep";
			this.lblStep.Size = new System.Drawing.Size(97, 72);
			this.lblStep.TabIndex = 0;
			this.lblStep.Text = "Step 2:";
			this.lblStep.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblInstructions
			// 
			this.lblInstructions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblInstructions.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblInstructions.Location = new System.Drawing.Point(106, 0);
			this.lblInstructions.Name = "lblInstructions";
			this.lblInstructions.Size = new System.Drawing.Size(510, 69);
			this.lblInstructions.TabIndex = 0;
			this.lblInstructions.Text = "Position and expand this window to encompass the desired area of the display.";
			this.lblInstructions.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pnlStep2
			// 
			this.pnlStep2.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.pnlStep2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlStep2.Controls.Add(this.btnNext2);
			this.pnlStep2.Controls.Add(this.lblStep);
			this.pnlStep2.Controls.Add(this.lblInstructions);
			this.pnlStep2.Location = new System.Drawing.Point(12, 66);
			this.pnlStep2.Name = "pnlStep2";
			this.pnlStep2.Size = new System.Drawing.Size(618, 116);
			this.pnlStep2.TabIndex = 1;
			this.pnlStep2.Visible = false;
			// 
			// btnNext2
			// 
			this.btnNext2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnNext2.Location = new System.Drawing.Point(475, 74);
			this.btnNext2.Name = "btnNext2";
			this.btnNext2.Size = new System.Drawing.Size(138, 37);
			this.btnNext2.TabIndex = 36;
			this.btnNext2.Text = "Next >>";
			this.btnNext2.UseVisualStyleBackColor = true;
			this.btnNext2.Click += new System.EventHandler(this.pnlStep2_Click);
			// 
			// pnlStep3
			// 
			this.pnlStep3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlStep3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlStep3.Controls.Add(this.label3);
			this.pnlStep3.Controls.Add(this.label4);
			this.pnlStep3.Location = new System.Drawing.Point(12, 68);
			this.pnlStep3.Name = "pnlStep3";
			this.pnlStep3.Size = new System.Drawing.Size(618, 169);
			this.pnlStep3.TabIndex = 3;
			this.pnlStep3.Visible = false;
			this.pnlStep3.MouseEnter += new System.EventHandler(this.pnlStep3_MouseEnter);
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new System.Drawing.Point(3, 0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(97, 167);
			this.label3.TabIndex = 36;
			this.label3.Text = "Step 3:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label3.MouseEnter += new System.EventHandler(this.pnlStep3_MouseEnter);
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label4.Location = new System.Drawing.Point(106, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(508, 167);
			this.label4.TabIndex = 35;
			this.label4.Text = resources.GetString("label4.Text");
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label4.MouseEnter += new System.EventHandler(this.pnlStep3_MouseEnter);
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(74, 3);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(540, 178);
			this.label2.TabIndex = 33;
			this.label2.Text = "Welcome to the Smartboard Display Calibration wizard.\r\n\r\nThis wizard will guide you through the steps necessary to define the position of a Smartboard Display within your capture volume.";
			// 
			// btnNext1
			// 
			this.btnNext1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnNext1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnNext1.Location = new System.Drawing.Point(476, 184);
			this.btnNext1.Name = "btnNext1";
			this.btnNext1.Size = new System.Drawing.Size(138, 37);
			this.btnNext1.TabIndex = 35;
			this.btnNext1.Text = "Next >>";
			this.btnNext1.UseVisualStyleBackColor = true;
			this.btnNext1.Click += new System.EventHandler(this.btnNext2_Click);
			// 
			// btnCancel1
			// 
			this.btnCancel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnCancel1.Location = new System.Drawing.Point(332, 184);
			this.btnCancel1.Name = "btnCancel1";
			this.btnCancel1.Size = new System.Drawing.Size(138, 37);
			this.btnCancel1.TabIndex = 36;
			this.btnCancel1.Text = "Cancel";
			this.btnCancel1.UseVisualStyleBackColor = true;
			this.btnCancel1.Click += new System.EventHandler(this.btnCancel2_Click);
			// 
			// pnlStep1
			// 
			this.pnlStep1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlStep1.Controls.Add(this.pbIcon);
			this.pnlStep1.Controls.Add(this.btnCancel1);
			this.pnlStep1.Controls.Add(this.btnNext1);
			this.pnlStep1.Controls.Add(this.label2);
			this.pnlStep1.Location = new System.Drawing.Point(12, 12);
			this.pnlStep1.Name = "pnlStep1";
			this.pnlStep1.Size = new System.Drawing.Size(618, 225);
			this.pnlStep1.TabIndex = 2;
			// 
			// pbIcon
			// 
			this.pbIcon.Image = global::ProximityServer.Properties.Resources.task;
			this.pbIcon.Location = new System.Drawing.Point(4, 3);
			this.pbIcon.Name = "pbIcon";
			this.pbIcon.Size = new System.Drawing.Size(64, 64);
			this.pbIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbIcon.TabIndex = 37;
			this.pbIcon.TabStop = false;
			// 
			// SmartboardPointCalibrationForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(642, 249);
			this.Controls.Add(this.pnlStep1);
			this.Controls.Add(this.pnlStep3);
			this.Controls.Add(this.pnlStep2);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Name = "SmartboardPointCalibrationForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Smartboard Calibration";
			this.TopMost = true;
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.DisplayPlanePointCalibrationForm_Paint);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DisplayPlanePointCalibrationForm_MouseDown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SmartboardPointCalibrationForm_FormClosing);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DisplayPlanePointCalibrationForm_KeyDown);
			this.pnlStep2.ResumeLayout(false);
			this.pnlStep3.ResumeLayout(false);
			this.pnlStep1.ResumeLayout(false);
			this.pnlStep1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbIcon)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Label lblStep;
		private System.Windows.Forms.Label lblInstructions;
		private System.Windows.Forms.Panel pnlStep2;
		private System.Windows.Forms.Button btnNext2;
		private System.Windows.Forms.Panel pnlStep3;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnNext1;
		private System.Windows.Forms.Button btnCancel1;
		private System.Windows.Forms.Panel pnlStep1;
		private System.Windows.Forms.PictureBox pbIcon;
	}
}
