namespace ProximityPaint
{
	partial class Form1
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Disposes resources used by the form.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProximityPaint.Form1));
			this.colorMenu = new ProximityPaint.SideMenu(this.components);
			this.shadeMenu = new ProximityPaint.SideMenu(this.components);
			this.presenceManager1 = new ProximityToolkit.PresenceManager();
			this.HatToDisplay = new ProximityToolkit.RelationControl();
			this.Hat = new ProximityToolkit.PresenceControl();
			this.Display = new ProximityToolkit.PresenceControl();
			this.PencilToDisplay = new ProximityToolkit.RelationControl();
			this.Pencil = new ProximityToolkit.PresenceControl();
			this.presenceManager1.SuspendLayout();
			this.SuspendLayout();
			// 
			// colorMenu
			// 
			this.colorMenu.Alignment = System.Windows.Forms.DockStyle.Left;
			this.colorMenu.BarSize = 100;
			this.colorMenu.ItemShape = ProximityPaint.SideMenu.MenuItemShape.Round;
			this.colorMenu.MaximumOpacity = 255;
			this.colorMenu.MinimumOpacity = 0;
			this.colorMenu.MinimumVisibleDistance = 200;
			this.colorMenu.ParentControl = this;
			this.colorMenu.SelectedIndex = -1;
			this.colorMenu.SelectedItem = null;
			this.colorMenu.SelectionChanged += new System.EventHandler(this.colorMenu_SelectionChanged);
			this.colorMenu.HoverChanged += new System.EventHandler(this.shadeMenu_HoverChanged);
			// 
			// shadeMenu
			// 
			this.shadeMenu.Alignment = System.Windows.Forms.DockStyle.Right;
			this.shadeMenu.BarSize = 90;
			this.shadeMenu.ItemShape = ProximityPaint.SideMenu.MenuItemShape.Round;
			this.shadeMenu.MaximumOpacity = 255;
			this.shadeMenu.MinimumOpacity = 0;
			this.shadeMenu.MinimumVisibleDistance = 200;
			this.shadeMenu.ParentControl = this;
			this.shadeMenu.SelectedIndex = -1;
			this.shadeMenu.SelectedItem = null;
			this.shadeMenu.SelectionChanged += new System.EventHandler(this.shadeMenu_SelectionChanged);
			this.shadeMenu.HoverChanged += new System.EventHandler(this.shadeMenu_HoverChanged);
			// 
			// presenceManager1
			// 
			this.presenceManager1.AutoDismissEmbodyDialog = true;
			this.presenceManager1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.presenceManager1.Controls.Add(this.HatToDisplay);
			this.presenceManager1.Controls.Add(this.PencilToDisplay);
			this.presenceManager1.Controls.Add(this.Display);
			this.presenceManager1.Controls.Add(this.Hat);
			this.presenceManager1.Controls.Add(this.Pencil);
			this.presenceManager1.IP = System.Net.IPAddress.Parse(global::ProximityPaint.Properties.Settings.Default.ServerIP);
			this.presenceManager1.Location = new System.Drawing.Point(12, 12);
			this.presenceManager1.MaintainEmbodiment = true;
			this.presenceManager1.Name = "presenceManager1";
			this.presenceManager1.Padding = new System.Windows.Forms.Padding(3);
			this.presenceManager1.Port = global::ProximityPaint.Properties.Settings.Default.ServerPort;
			this.presenceManager1.Size = new System.Drawing.Size(195, 199);
			this.presenceManager1.TabIndex = 0;
			this.presenceManager1.Visible = false;
			this.presenceManager1.OnUpdated += new System.EventHandler(this.presenceManager1_OnUpdated);
			// 
			// HatToDisplay
			// 
			this.HatToDisplay.A = this.Hat;
			this.HatToDisplay.B = this.Display;
			this.HatToDisplay.Dock = System.Windows.Forms.DockStyle.Top;
			this.HatToDisplay.Location = new System.Drawing.Point(3, 111);
			this.HatToDisplay.Monitor = ProximityToolkit.RelationType.Touch;
			this.HatToDisplay.Name = "HatToDisplay";
			this.HatToDisplay.Size = new System.Drawing.Size(187, 24);
			this.HatToDisplay.TabIndex = 4;
			this.HatToDisplay.OnUpdated += new ProximityToolkit.RelationHandler(this.HatToDisplay_OnUpdated);
			this.HatToDisplay.OnPointingUpdated += new ProximityToolkit.PointingRelationHandler(this.HatToDisplay_OnPointingUpdated);
			// 
			// Hat
			// 
			this.Hat.CustomImage = null;
			this.Hat.Dock = System.Windows.Forms.DockStyle.Top;
			this.Hat.Enabled = false;
			this.Hat.IsOptional = false;
			this.Hat.Location = new System.Drawing.Point(3, 31);
			this.Hat.Monitor = ProximityToolkit.RelationType.Touch;
			this.Hat.Name = "Hat";
			this.Hat.PresenceName = "WhiteHat";
			this.Hat.PresenceType = ProximityToolkit.PresenceType.Embodiment;
			this.Hat.Size = new System.Drawing.Size(187, 28);
			this.Hat.TabIndex = 1;
			// 
			// Display
			// 
			this.Display.CustomImage = null;
			this.Display.Dock = System.Windows.Forms.DockStyle.Top;
			this.Display.Enabled = false;
			this.Display.IsOptional = false;
			this.Display.Location = new System.Drawing.Point(3, 59);
			this.Display.Monitor = ProximityToolkit.RelationType.Touch;
			this.Display.Name = "Display";
			this.Display.PresenceName = "SmartBoard";
			this.Display.PresenceType = ProximityToolkit.PresenceType.Display;
			this.Display.Size = new System.Drawing.Size(187, 28);
			this.Display.TabIndex = 2;
			// 
			// PencilToDisplay
			// 
			this.PencilToDisplay.A = this.Pencil;
			this.PencilToDisplay.B = this.Display;
			this.PencilToDisplay.Dock = System.Windows.Forms.DockStyle.Top;
			this.PencilToDisplay.Location = new System.Drawing.Point(3, 87);
			this.PencilToDisplay.Monitor = ProximityToolkit.RelationType.Pointing;
			this.PencilToDisplay.Name = "PencilToDisplay";
			this.PencilToDisplay.Size = new System.Drawing.Size(187, 24);
			this.PencilToDisplay.TabIndex = 3;
			this.PencilToDisplay.OnUpdated += new ProximityToolkit.RelationHandler(this.PencilToDisplay_OnUpdated);
			this.PencilToDisplay.OnPointingUpdated += new ProximityToolkit.PointingRelationHandler(this.PencilToDisplay_OnPointingUpdated);
			// 
			// Pencil
			// 
			this.Pencil.CustomImage = null;
			this.Pencil.Dock = System.Windows.Forms.DockStyle.Top;
			this.Pencil.Enabled = false;
			this.Pencil.IsOptional = false;
			this.Pencil.Location = new System.Drawing.Point(3, 3);
			this.Pencil.Monitor = ProximityToolkit.RelationType.Touch;
			this.Pencil.Name = "Pencil";
			this.Pencil.PresenceName = "Pencil";
			this.Pencil.PresenceType = ProximityToolkit.PresenceType.Embodiment;
			this.Pencil.Size = new System.Drawing.Size(187, 28);
			this.Pencil.TabIndex = 0;
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(435, 290);
			this.Controls.Add(this.presenceManager1);
			this.DoubleBuffered = true;
			this.Name = "Form1";
			this.Text = "ViconDraw";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.Form1_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
			this.presenceManager1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private ProximityPaint.SideMenu colorMenu;
		private ProximityPaint.SideMenu shadeMenu;
		private ProximityToolkit.PresenceManager presenceManager1;
		private ProximityToolkit.PresenceControl Pencil;
		private ProximityToolkit.PresenceControl Display;
		private ProximityToolkit.PresenceControl Hat;
		private ProximityToolkit.RelationControl HatToDisplay;
		private ProximityToolkit.RelationControl PencilToDisplay;
	}
}
