namespace ProximityServer
{
    partial class frmLoadQuery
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.lblMessage = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.dgModules = new System.Windows.Forms.DataGridView();
            this.cModuleFile = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cLoad = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.pbIcon = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.dgModules)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(50, 9);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(262, 72);
            this.lblMessage.TabIndex = 0;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(209, 457);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(103, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // dgModules
            // 
            this.dgModules.AllowUserToAddRows = false;
            this.dgModules.AllowUserToDeleteRows = false;
            this.dgModules.AllowUserToResizeColumns = false;
            this.dgModules.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.dgModules.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dgModules.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgModules.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgModules.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.cModuleFile,
            this.cLoad});
            this.dgModules.Location = new System.Drawing.Point(12, 84);
            this.dgModules.Name = "dgModules";
            this.dgModules.RowHeadersVisible = false;
            this.dgModules.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgModules.Size = new System.Drawing.Size(300, 367);
            this.dgModules.TabIndex = 2;
            this.dgModules.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgModules_DataError);
            // 
            // cModuleFile
            // 
            this.cModuleFile.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.cModuleFile.HeaderText = "ModuleFile";
            this.cModuleFile.Name = "cModuleFile";
            this.cModuleFile.ReadOnly = true;
            this.cModuleFile.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // cLoad
            // 
            this.cLoad.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.cLoad.HeaderText = "Load";
            this.cLoad.Name = "cLoad";
            this.cLoad.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.cLoad.Width = 37;
            // 
            // pbIcon
            // 
            this.pbIcon.Location = new System.Drawing.Point(12, 9);
            this.pbIcon.Name = "pbIcon";
            this.pbIcon.Size = new System.Drawing.Size(32, 32);
            this.pbIcon.TabIndex = 3;
            this.pbIcon.TabStop = false;
            // 
            // frmLoadQuery
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(324, 492);
            this.ControlBox = false;
            this.Controls.Add(this.pbIcon);
            this.Controls.Add(this.dgModules);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "frmLoadQuery";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Loading Modules...";
            ((System.ComponentModel.ISupportInitialize)(this.dgModules)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.DataGridView dgModules;
        private System.Windows.Forms.DataGridViewTextBoxColumn cModuleFile;
        private System.Windows.Forms.DataGridViewCheckBoxColumn cLoad;
        private System.Windows.Forms.PictureBox pbIcon;
    }
}
