/*
 * A Windows Forms slot control holds one presence node, which the user assigns by dragging it onto
 * the slot's label; a node is accepted only if it matches the slot's required node type and value
 * type. Setting Monitor also sets Input to that node's root, which moves the DataUpdated
 * subscription to the new root. Root updates that report a modified branch are passed on through
 * the slot's own DataUpdated event. While the slot is empty, the static InputTree selection event
 * tints the label green or pink to preview whether the selected node would be accepted. Changing
 * PropertyType or ValueType rechecks the held node and clears it if it no longer fits, and a
 * right-click also clears it.
 */
using ProximityToolkit.Presence;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ProximityServer.Controls {

	public class MonitoringSlot : UserControl {

		#region member vars
		/// <summary>
		/// Drag data is read only under this format key; data in any other format is refused in
		/// DragEnter and ignored in DragDrop.
		/// </summary>
		private const string DRAGDROP_FORMAT = "proximityspaceinput";

		public event EventHandler InputChanged;
		public event EventHandler MonitorChanged;
		public event MonitorPresenceHandler DataUpdated;

		private PresenceBase input;
		private IPresenceNode selmonitor;
		/// <summary>
		/// An empty string means no type restriction, so IsPropertyAllowed accepts any node.
		/// </summary>
		private string proptype = "";
		private Type valuetype = null;
		private Font emptyfont;
		private Font selectedfont;

		#endregion

		#region metagrammar
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private Label lblInput;
		private ToolTip toolTip;

		#endregion

		/// <summary>
		/// Basic constructor
		/// </summary>
		public MonitoringSlot() {
			InitializeComponent();
			// When hosted in the designer process, the runtime setup below is skipped, so the
			// fonts stay null and no selection handler is attached.
			if (Application.ExecutablePath.EndsWith("devenv.exe")) return; // design mode

			this.Input = null;
			emptyfont = new Font(this.Font, FontStyle.Bold);
			selectedfont = new Font(this.Font.FontFamily, 12);
			lblInput.Image = ModuleIconCache.GetSmallImage(this.proptype);
			InputTree.SelectionChanged += new InputTreeSelectionHandler(InputTree_SelectionChanged);
		}

		protected override void Dispose(bool disposing) {
			this.Input = null; // remove the event handler
			// The selection event is static, so a disposed slot is taken off it here.
			InputTree.SelectionChanged -= new InputTreeSelectionHandler(InputTree_SelectionChanged);
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region placeholders
		/// <summary>
		/// Gets or sets the current input (the entire presence tree)
		/// </summary>
		public PresenceBase Input {
			get {
				return this.input;
			}
			set {
				// A same-reference assignment returns early, so InputChanged fires only on a real
				// change and input_Updated is never attached twice to one root.
				if (this.input == value) return;
				if (this.input != null) this.input.DataUpdated -= new PresenceHandler(input_Updated);
				this.input = value;
				if (this.input != null) this.input.DataUpdated += new PresenceHandler(input_Updated);
				if (this.InputChanged != null) this.InputChanged(this, new EventArgs()); 
			}
		}

		/// <summary>
		/// Default property that gets or sets the data on the display
		/// </summary>
		public IPresenceNode Monitor {
			get {
				return this.selmonitor;
			}
			set {
				if (this.selmonitor == value) return;
				// Restores the empty look (gray, 3D border, type icon) before the new node is
				// stored, so clearing or replacing a node never leaves the old styling behind.
				if (this.selmonitor != null) { 
					this.lblInput.BackColor = Color.LightGray;
					this.toolTip.SetToolTip(this.lblInput, "(none)");
					this.lblInput.Image = ModuleIconCache.GetSmallImage(this.proptype);
					this.lblInput.BorderStyle = BorderStyle.Fixed3D;
				}
				this.selmonitor = value;
				// Input follows the root of the new node, which moves the DataUpdated
				// subscription, so InputChanged can fire before MonitorChanged does.
				this.Input = PresenceProperty.GetPresenceRoot(this.selmonitor);
				if (this.selmonitor != null) { 
					this.toolTip.SetToolTip(this.lblInput, this.selmonitor.Name);
					this.lblInput.BackColor = Parent.BackColor;
					this.lblInput.Image = ModuleIconCache.GetSmallImage((this.selmonitor).NodeType);
					this.lblInput.BorderStyle = BorderStyle.None;
				}
				if (this.MonitorChanged != null) this.MonitorChanged(this, new EventArgs());
			}
		}

		public string PropertyType {
			get {
				return this.proptype;
			}
			set {
				if (this.proptype == value) return;
				this.proptype = value;
				// Clearing through the Monitor setter also resets the label and raises
				// MonitorChanged.
				if (!this.IsPropertyAllowed(this.Monitor)) this.Monitor = null;
				lblInput.Image = ModuleIconCache.GetSmallImage(this.proptype);
			}
		}

		public Type ValueType {
			get {
				return this.valuetype;
			}
			set {
				this.valuetype = value;
				if (!this.IsPropertyAllowed(this.Monitor)) this.Monitor = null;
			}
		}

		public string MonitorString {
			get {
				if (this.Input != null && this.Monitor != null) {
					// For example, root "Room" monitoring property "Location" gives
					// "Room.Location", while monitoring the root itself gives just "Room".
					if (this.Input == this.Monitor) return this.Input.Name;
					else return this.Input.Name + "." + this.Monitor.Name;
				} else if (this.Input != null) {
					return this.Input.Name;
				} else if (this.Monitor != null) {
					return this.Monitor.Name;
				} else {
					return "-";
				}
			}
		}
		#endregion

		/// <summary>
		/// With a type set, a property must match proptype exactly and, if valuetype is set, hold a
		/// non-null value of that type or a subclass. A presence base passes outright when
		/// valuetype is PresenceBase and otherwise gets the same checks. Any other node, including
		/// null, is rejected.
		/// </summary>
		private bool IsPropertyAllowed(IPresenceNode ipn) {
			if (this.proptype == string.Empty) return true; // everything is allowed if there is no type

			if (ipn is PresenceProperty) {
				PresenceProperty p = (PresenceProperty)ipn;
				if (p.NodeType != this.proptype) return false;
				if (this.valuetype == null) return true;
				return p.Value != null && ((p.Value.GetType() == this.valuetype) || (p.Value.GetType().IsSubclassOf(this.valuetype)));
			} else if (ipn is PresenceBase) {
				PresenceBase pb = (PresenceBase)ipn;

				if (this.valuetype == typeof(PresenceBase)) return true; // we relax the requirement for the node type
				if (pb.NodeType != this.proptype) return false;
				if (this.valuetype == null) return true;
				return (pb.Value.GetType() == this.valuetype) || (pb.Value.GetType().IsSubclassOf(this.valuetype));
			} else {
				return false; // unknown
			}
		}

	#region Event Handlers

		private void lblInput_DragEnter(object sender, DragEventArgs e) {
			if (e.Data.GetDataPresent(DRAGDROP_FORMAT)) {
				IPresenceNode p = (IPresenceNode)e.Data.GetData(DRAGDROP_FORMAT);
				// Copy allows the drop; None shows the no-drop cursor and keeps DragDrop from
				// firing for a disallowed node.
				e.Effect = (this.IsPropertyAllowed(p)) ? DragDropEffects.Copy : DragDropEffects.None;
			} else {
				e.Effect = DragDropEffects.None;
			}
		}

		private void lblInput_DragDrop(object sender, DragEventArgs e) {
			if (e.Data.GetDataPresent(DRAGDROP_FORMAT)) {
				// There is no type check here; DragEnter's effect is what keeps disallowed nodes
				// from reaching this point.
				this.Monitor = (IPresenceNode)e.Data.GetData(DRAGDROP_FORMAT);
			}
		}

		/// <summary>
		/// Clears out the input
		/// </summary>
		private void lblInput_MouseDown(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Right) {
				this.Monitor = null;
			}
		}

		private void input_Updated(PresenceBase presence) {
			// Only updates that modified the branch are relayed, so unchanged updates from the
			// root stay silent.
			if (presence.IsBranchModified && this.DataUpdated != null) {
				this.DataUpdated(this, presence);
			}
		}

		private void InputTree_SelectionChanged(InputTree sender, IPresenceNode pp) {
			// Once a node is held, the styling set by Monitor stays in place; only an empty slot
			// previews the selection.
			if (this.Monitor == null) {
				this.lblInput.BackColor = (IsPropertyAllowed(pp)) ? Color.LightGreen : Color.Pink;
			}
		}

		#endregion

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.lblInput = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// lblInput
			// 
			this.lblInput.AllowDrop = true;
			this.lblInput.AutoEllipsis = true;
			this.lblInput.BackColor = System.Drawing.Color.LightGray;
			this.lblInput.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblInput.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblInput.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblInput.ForeColor = System.Drawing.Color.Purple;
			this.lblInput.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblInput.Location = new System.Drawing.Point(0, 0);
			this.lblInput.Name = "lblInput";
			this.lblInput.Size = new System.Drawing.Size(24, 24);
			this.lblInput.TabIndex = 0;
			this.lblInput.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblInput.DragDrop += new System.Windows.Forms.DragEventHandler(this.lblInput_DragDrop);
			this.lblInput.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblInput_MouseDown);
			this.lblInput.DragEnter += new System.Windows.Forms.DragEventHandler(this.lblInput_DragEnter);
			// 
			// MonitoringSlot
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblInput);
			this.Name = "MonitoringSlot";
			this.Size = new System.Drawing.Size(24, 24);
			this.ResumeLayout(false);

		}
  #endregion

	}
}
