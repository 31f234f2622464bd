using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ProximityToolkit.Presence;
using ProximityToolkit.Properties;

namespace ProximityToolkit
{
	/// <summary>
	/// Designable UserControl to represent a Presence node within an embodiment configuration.
	/// </summary>
	public class PresenceControl : UserControl, IPresenceEventArgs
	{
		/// <summary>
		/// Created lazily by the Presence getter or when the manager starts, and cleared when
		/// PresenceName changes so the next access looks up the new name.
		/// </summary>
		internal PresenceBase presence;
		/// <summary>
		/// Guards the lazy creation in the Presence getter and PresenceManager_Started, and
		/// PresenceName's setter that disposes and clears presence.
		/// </summary>
		private object presencelock = new object();

		private PresenceType prestype = PresenceType.Presence;
		private bool isoptional = false;
		private Image icon;
		private string name = "";
		private RelationType monitor = RelationType.All;

		/// <summary>
		/// The args of the last update, which the IPresenceEventArgs properties below return; null
		/// or RelationType.None before the first.
		/// </summary>
		private PresenceEventArgs lastargs = null;


		/// <summary>
		/// Static registry of all live controls; each constructor adds itself and Dispose removes
		/// it, so a control never disposed stays listed.
		/// </summary>
		internal static List<PresenceControl> instances = new List<PresenceControl>();

		/// <summary>
		/// Initialize a PresenceControl.
		/// </summary>
		public PresenceControl()
		{
			InitializeComponent();
			Initialize();
		}

		#region Custom
		
		private void Initialize()
		{
			// Registration happens before any presence exists; the static manager events keep this
			// control referenced until it unsubscribes.
			instances.Add(this);

			PresenceManager.Started += new EventHandler(PresenceManager_Started);
			PresenceManager.Stopped += new EventHandler(PresenceManager_Stopped);
		}
		#endregion

		#region Overridable Methods

		/// <summary>
		/// remove this instance from our static list
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// Runs on both the disposing and finalizer paths, so the instance leaves the list
			// and stops following its presence and the manager either way.
			instances.Remove(this);
			PresenceManager.Started -= new EventHandler(PresenceManager_Started);
			PresenceManager.Stopped -= new EventHandler(PresenceManager_Stopped);
			if (presence != null)
			{
				presence.EmbodimentChanged -= presence_EmbodimentChanged;
				presence.DataUpdated -= presence_DataUpdated;
			}

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Properties

		/// <summary>Gets the current presence object.</summary>
		[Description("Gets the current presence object.")]
		[Browsable(false)]
		public PresenceBase Presence
		{
			get {
				// Reading Presence can trigger the lookup, so it may return null when the
				// manager's space has no entity of that name and type.
				lock(presencelock)
				{
					if (presence == null)
					{
						Instantiate();
					}
				}
				return presence;
			}
		}

		/// <summary>Gets or sets the name of the desired Presence.</summary>
		[Category("Presence")]
		[Description("Gets or sets the name of the desired Presence.")]
		public string PresenceName
		{
			get { return name;  }
			set
			{
				// Changing the name drops the current presence so the next read rebinds it; its
				// event handlers go away with the disposed object.
				if (name != value)
				{
					lock (presencelock)
					{
						if (presence != null)
						{
							presence.Dispose();
							presence = null;
						}
						name = value;
					}
					UpdateUI();
					InvokeDelegate(
						DetailsChanged
						, this, new EventArgs());
				}
			}
		}
		/// <summary>Gets or sets the type of the desired Presence.</summary>
		[Category("Presence")]
		[Description("Gets or sets the type of the desired Presence.")]
		public PresenceType PresenceType
		{
			get { return prestype;   }
			set
			{
				// Type and optional flag are frozen once connected and embodied, because the bound
				// presence was looked up with the old values.
				if (IsReady)
					throw new Exception("Presence manager cannot be set after Presence has been obtained.");
				if (prestype != value)
				{
					prestype = value;
					UpdateUI();
					InvokeDelegate(
						DetailsChanged
						, this, new EventArgs());
				}
			}
		}
		
		/// <summary>Gets or sets whether the Presence is optional for the operation of this application.</summary>
		[Category("Presence")]
		[Description("Gets or sets whether the Presence is optional for the operation of this application.")]
		public bool IsOptional
		{
			get { return isoptional;	}
			set
			{
				if (IsReady)
					throw new Exception("Presence manager cannot be set after Presence has been obtained.");
				if (isoptional != value)
				{
					isoptional = value;
					InvokeDelegate(
						DetailsChanged
						, this, new EventArgs());
				}
			}
		}

		/// <summary>Gets or sets the Icon Image for this presence, used in the Embodiment Dialog window.</summary>
		[Category("Presence")]
		[Description("Gets or sets the Icon Image for this presence, used in the Embodiment Dialog window.")]
		public Image CustomImage
		{
			get { return icon; }
			set
			{
				if (icon != value)
				{
					icon = value;
					UpdateUI();
					InvokeDelegate(
						DetailsChanged
						, this, new EventArgs());
				}
			}
		}
		/// <summary>Gets or sets the Icon Image for this presence, used in the Embodiment Dialog window.</summary>
		[Browsable(false)]
		[Description("Gets or sets the Icon Image for this presence, used in the Embodiment Dialog window.")]
		public Image IconImage
		{
			get
			{
				if (icon != null)
					return icon;
				// Falls back to the per-type icon; null if prestype matches none of the four
				// cases.
				return TypeIcon;
			}
		}
		/// <summary>Gets the icon image for the Presence Type.</summary>
		[Browsable(false)]
		[Description("Gets the icon image for the Presence Type.")]
		public Image TypeIcon
		{
			get
			{
				switch(prestype)
				{
					case PresenceType.Presence:
						return Resources.presence;
					case PresenceType.Display:
						return Resources.display;
					case PresenceType.Volume:
						return Resources._static;
					case PresenceType.Device:
						return Resources.capture;
				}
				return null;
			}
		}

		/// <summary>Gets or sets the automatic data monitoring aspects of this presence.</summary>
		[Category("Presence")]
		[Description("Gets or sets the automatic data monitoring aspects of this presence.")]
		public RelationType Monitor
		{
			get { return monitor;	}
			set { monitor = value; }
		}


		/// <summary>Indicates whether the Presence is ready for interaction.</summary>
		[Browsable(false)]
		[Description("Indicates whether the Presence is ready for interaction.")]
		public bool IsReady
		{
			// Ready needs all three: a connected dictionary, a looked-up presence, and that
			// presence being embodied.
			get { return PresenceManager.dictman.IsConnected && presence != null && presence.IsEmbodied; }
		}

		/// <summary>Gets the list of instances.</summary>
		[Browsable(false)]
		[Description("Gets the list of instances.")]
		public static PresenceControl[] Instances
		{
			get { return instances.ToArray(); }
		}

		#endregion

		#region UI
		private void PresenceControl_SizeChanged(object sender, EventArgs e)
		{
			SuspendLayout();
			// Keeps the icon square at the control's height and gives the label the rest of the
			// width, less a 6 pixel gap.
			pbIcon.Width = pbIcon.Height;
			lblName.Left = pbIcon.Width + 6;
			lblName.Width = Width - lblName.Left;
			ResumeLayout();
		}

		private void PresenceControl_ParentChanged(object sender, EventArgs e)
		{
			if (Parent == null)
				return;

			// Parent null occurs on removal and is allowed; any other parent type throws.
			if (Parent is PresenceManager)
				Dock = DockStyle.Top;
			else
				throw new Exception("PresenceControl must be added to a PresenceManager.");
		}
		#endregion

		#region Methods
		private void UpdateUI()
		{
			pbIcon.Image = IconImage;
			lblName.Text = name;
		}

		/// <summary>
		/// Callers hold presencelock; if the lookup returns null no handlers are attached and
		/// presence stays null.
		/// </summary>
		internal void Instantiate()
		{
			switch (prestype)
			{
					case PresenceType.Presence:
						presence = PresenceManager.instance.Space.GetPresence(name);
						break;
					case PresenceType.Display:
						presence = PresenceManager.instance.Space.GetDisplay(name);
						break;
					case PresenceType.Volume:
						presence = PresenceManager.instance.Space.GetVolume(name);
						break;
					case PresenceType.Device:
						presence = PresenceManager.instance.Space.GetDevice(name);
						break;
			}
			if (presence != null)
			{
				presence.EmbodimentChanged += new PresenceHandler(presence_EmbodimentChanged);
				presence.DataUpdated += new PresenceHandler(presence_DataUpdated);
				if (Parent is PresenceManager)
					presence.EmbodimentChanged += new PresenceHandler(((PresenceManager)Parent).p_EmbodimentChanged);
			}
		}
		
		private void NotifyProximityData()
		{
			// The presence is read once, as PresenceName may clear it on another thread meanwhile.
			PresenceBase presence = this.presence;
			if (presence == null) return;
			// Each relation interface is queried only when that event has subscribers, so
			// unsubscribed relations cost nothing.
			PresenceEventArgs args = new PresenceEventArgs(presence, monitor);
			lastargs = args;

			object test;
			if (OnLocationUpdated != null)
			{
				test = presence.GetRelationInterface("ILocatable");
				if (test != null)
				{
					// Keeps a value the args may already hold and only fills it from the presence
					// when it is still null.
					if (args.ProxemicLocation == null)
						args.ProxemicLocation = (ILocatable)test;
					InvokeDelegate(
						OnLocationUpdated
						, presence, args.ProxemicLocation);
				}
			}

			if (OnDirectionUpdated != null)
			{
				test = presence.GetRelationInterface("IDirectable");
				if (test != null)
				{
					if (args.ProxemicDirection == null)
						args.ProxemicDirection = (IDirectable)test;
					InvokeDelegate(
						OnDirectionUpdated
						, presence, args.ProxemicDirection);
				}
			}

			if (OnOrientationUpdated != null)
			{
				test = presence.GetRelationInterface("IOrientable");
				if (test != null)
				{
					if (args.ProxemicOrientation == null)
						args.ProxemicOrientation = (IOrientable)test;
					InvokeDelegate(
						OnOrientationUpdated
						, presence, args.ProxemicOrientation);
				}
			}
			if (OnRotationUpdated != null)
			{
				test = presence.GetRelationInterface("IRotatable");
				if (test != null)
				{
					if (args.ProxemicRotation == null)
						args.ProxemicRotation = (IRotatable)test;
					InvokeDelegate(
						OnRotationUpdated
						, presence, args.ProxemicRotation);
				}
			}
			if (OnMotionUpdated != null)
			{
				test = presence.GetRelationInterface("IMovable");
				if (test != null)
				{
					if (args.ProxemicMotion == null)
						args.ProxemicMotion = (IMovable)test;
					InvokeDelegate(
						OnMotionUpdated
						, presence, args.ProxemicMotion);
				}

			}
			// OnUpdated always fires last, after every per-relation event, with the args filled in
			// above.
			InvokeDelegate(
				OnUpdated
				, presence, args);
		}

		#region Invoking
		private void PresenceManager_Stopped(object sender, EventArgs e)
		{
			InvokeDelegate(
				StatusChanged
				, this, e);
		}

		private void PresenceManager_Started(object sender, EventArgs e)
		{
			lock (presencelock)
			{
				if (presence == null)
				{
					Instantiate();
				}
			}
			InvokeDelegate(
				StatusChanged
				, this, e);
		}

		private void presence_EmbodimentChanged(PresenceBase obj)
		{
			// A presence that the server removed is not embodied again: the control follows the
			// one of its name that the space holds from then on.
			if (!obj.IsEmbodied && obj == presence)
				lock (presencelock) Instantiate();
			InvokeDelegate(
				StatusChanged
				, this, new EventArgs());
		}

		private void presence_DataUpdated(PresenceBase obj)
		{
			NotifyProximityData();
		}

		/// <summary>
		/// Events from presence updates may come off the UI thread; Invoke marshals them onto it
		/// and blocks until handlers finish.
		/// </summary>
		private void InvokeDelegate(Delegate d, params object[] args)
		{
			if (d != null)
			{
				if (InvokeRequired)
					Invoke(d, args);	// invoke it with the passed arguments
				else
					d.DynamicInvoke(args);	// runs every handler of a multicast delegate
			}
		}
		#endregion

		#region IPresenceEventArgs Members
		[Browsable(false)]
		[Description("The set of attributes related to direction.")]
		public IDirectable ProxemicDirection
		{
			get { return lastargs == null ? null : lastargs.ProxemicDirection; }
		}
		[Browsable(false)]
		[Description("The set of attributes related to location.")]
		public ILocatable ProxemicLocation
		{
			get { return lastargs == null ? null : lastargs.ProxemicLocation; }
		}
		[Browsable(false)]
		[Description("The set of attributes related to motion.")]
		public IMovable ProxemicMotion
		{
			get { return lastargs == null ? null : lastargs.ProxemicMotion; }
		}
		[Browsable(false)]
		[Description("The set of attributes related to orientation.")]
		public IOrientable ProxemicOrientation
		{
			get { return lastargs == null ? null : lastargs.ProxemicOrientation; }
		}
		[Browsable(false)]
		[Description("The valid relation attributes returned.")]
		public RelationType Relation
		{
			get { return lastargs == null ? RelationType.None : lastargs.Relation; }
		}
		[Browsable(false)]
		[Description("The original relation attributes requested.")]
		public RelationType RequestedRelation
		{
			get { return lastargs == null ? RelationType.None : lastargs.RequestedRelation; }
		}
		[Browsable(false)]
		[Description("The set of attributes related to rotation.")]
		public IRotatable ProxemicRotation
		{
			get { return lastargs == null ? null : lastargs.ProxemicRotation; }
		}
		#endregion

		#endregion

		#region Events

		/// <summary>
		/// Occurs when presence has been detected as changed, either by use, command, status or whatever.
		/// </summary>
		public event EventHandler StatusChanged;
		/// <summary>
		/// Occurs when presence has details changed (i.e. appears that something has been changed in the data).
		/// </summary>
		public event EventHandler DetailsChanged;

		#region Updated Events
		/// <summary>
		/// Occurs after all other relation events have been fired, and receives all proximity data calculated.
		/// </summary>
		[Category("Presence")]
		[Description("Occurs after all other relation events have been fired, and receives all proximity data calculated.")]
		public event PresenceUpdateHandler OnUpdated;
		/// <summary>
		/// Occurs when the Location relation is updated.
		/// </summary>
		[Description("Occurs when the Location relation is updated.")]
		public event LocationHandler OnLocationUpdated;
		/// <summary>
		/// Occurs when the Direction relation is updated.
		/// </summary>
		[Description("Occurs when the Direction relation is updated.")]
		public event DirectionHandler OnDirectionUpdated;
		/// <summary>
		/// Occurs when the Orientation relation is updated.
		/// </summary>
		[Description("Occurs when the Orientation relation is updated.")]
		public event OrientationHandler OnOrientationUpdated;
		/// <summary>
		/// Occurs when the Rotation relation is updated.
		/// </summary>
		[Description("Occurs when the Rotation relation is updated.")]
		public event RotationHandler OnRotationUpdated;
		/// <summary>
		/// Occurs when the Motion relation is updated.
		/// </summary>
		[Description("Occurs when the Motion relation is updated.")]
		public event MotionHandler OnMotionUpdated;
		#endregion
		#endregion

		#region Component Designer generated code

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.PictureBox pbIcon;
		private System.Windows.Forms.Label lblName;

		private void InitializeComponent()
		{
			this.pbIcon = new System.Windows.Forms.PictureBox();
			this.lblName = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pbIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// pbIcon
			// 
			this.pbIcon.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.pbIcon.Image = global::ProximityToolkit.Properties.Resources.presence;
			this.pbIcon.Location = new System.Drawing.Point(0, 0);
			this.pbIcon.Name = "pbIcon";
			this.pbIcon.Size = new System.Drawing.Size(32, 32);
			this.pbIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pbIcon.TabIndex = 0;
			this.pbIcon.TabStop = false;
			// 
			// lblName
			// 
			this.lblName.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.lblName.AutoEllipsis = true;
			this.lblName.Location = new System.Drawing.Point(38, 6);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(121, 19);
			this.lblName.TabIndex = 1;
			this.lblName.Text = "Presence";
			this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// PresenceControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.pbIcon);
			this.Enabled = false;
			this.Name = "PresenceControl";
			this.Size = new System.Drawing.Size(159, 32);
			this.ParentChanged += new System.EventHandler(this.PresenceControl_ParentChanged);
			this.SizeChanged += new System.EventHandler(this.PresenceControl_SizeChanged);
			((System.ComponentModel.ISupportInitialize)(this.pbIcon)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
