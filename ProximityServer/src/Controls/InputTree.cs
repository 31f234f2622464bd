/*
 * Shows a proximity space as a tree: a room root with Displays, Volumes, Devices and Presences
 * groups, each holding one node per object and nested nodes for its internal child nodes. Setting
 * Space builds the tree with InitTree and subscribes to the space's add, update and remove events.
 * Those handlers, and the per-node NodeAdded and NodeRemoved handlers, pass a method name to
 * ModuleManager.ThreadSafeControlCall to run AddPresence, UpdatePresence, RemovePresence, AddNode,
 * RemoveNode or SignalUpdated against this control. The nodes dictionary links each presence node
 * to its TreeNode, and every add and remove path reads it. Selecting a node rebuilds the context
 * menu and records the selection in a static field; the menu handlers act on that selection, raise
 * change events or hand task panels to the host.
 */
#region using statements

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Xml;

using ProximityToolkit;
using ProximityToolkit.Module;
using ProximityToolkit.Presence;

using ProximityServer;
using ProximityServer.Tasks;

#endregion

namespace ProximityServer.Controls
{
	/// <summary>
	/// Tree view of the displays, volumes, devices and presences in a proximity space.
	/// </summary>
	public class InputTree : System.Windows.Forms.UserControl
	{
        #region Static Fields

        /// <summary>
        /// Static, so it is shared by every InputTree instance: it holds whichever node was
        /// selected last in any of them. AfterSelect clears the old node's Selected flag before
        /// setting it on the new one, so at most one node it tracks is flagged.
        /// </summary>
        [NonSerialized]
        private static IPresenceNode selnode = null;

        /// <summary>
        /// Custom data format name under which ItemDrag packages the dragged IPresenceNode; a drop
        /// target must request this same string to get the node back.
        /// </summary>
        private const string DRAGDROP_FORMAT = "proximityspaceinput";

        #endregion

        #region Events

        /// <summary>
        /// Static backing delegate for a static event, so subscribers hear selections made in any
        /// InputTree instance; handlers receive the sending tree and the selected node's Tag, which
        /// is null for group nodes.
        /// </summary>
        private static InputTreeSelectionHandler selectionChanged;
        /// <summary>
        /// Occurs when the selected node changes
        /// </summary>
        public static event InputTreeSelectionHandler SelectionChanged 
        {
            // Synchronized on a static accessor locks on the type, which serializes combine and
            // remove on the shared delegate across threads.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { selectionChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { selectionChanged -= value; }
        }

        /// <summary>
        /// Raised with true after a space file is loaded, and with whether the result was OK when
        /// the space calibration panel completes.
        /// </summary>
        private InputTreeChangeHandler spaceChanged;
        /// <summary>
        /// Occurs when an item in the space changes
        /// </summary>
        public event InputTreeChangeHandler SpaceChanged
        {
            // On instance accessors Synchronized locks on this control, so concurrent subscribe
            // and unsubscribe calls cannot lose a delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { spaceChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { spaceChanged -= value; }
        }

        /// <summary>
        /// Raised after a display is created, loaded, loaded into, removed or renamed, and when a
        /// display mapping, calibration or reposition panel completes, with true only for an OK
        /// result there.
        /// </summary>
        private InputTreeChangeHandler displaysChanged;
        /// <summary>
        /// Occurs when a display is added/removed from the space
        /// </summary>
        public event InputTreeChangeHandler DisplaysChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { displaysChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { displaysChanged -= value; }
        }
        
        /// <summary>
        /// Same pattern as DisplaysChanged, for volume creation, loading, removal, renaming and the
        /// volume edit and reposition panels.
        /// </summary>
        private InputTreeChangeHandler volumesChanged;
        /// <summary>
        /// Occurs when a volume is added/removed from the space
        /// </summary>
        public event InputTreeChangeHandler VolumesChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { volumesChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { volumesChanged -= value; }
        }
        
        /// <summary>
        /// Same pattern as DisplaysChanged, for devices and the device calibration and reposition
        /// panels.
        /// </summary>
        private InputTreeChangeHandler devicesChanged;
        /// <summary>
        /// Occurs when a capture device is added/removed from the space
        /// </summary>
        public event InputTreeChangeHandler DevicesChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { devicesChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { devicesChanged -= value; }
        }

        /// <summary>
        /// The host receives the panel and is expected to display it; the Calibrate, Mapping and
        /// Edit entries check for a subscriber and create no panel when there is none.
        /// </summary>
        private ShowTaskPanelHandler showTaskPanel;
        /// <summary>
        /// Occurs when a task panel must be shown, to modify an input object
        /// </summary>
        public event ShowTaskPanelHandler ShowTaskPanel
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { showTaskPanel += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { showTaskPanel -= value; }
        }

        /// <summary>
        /// Raised by each task completion handler after its change event, so the host learns the
        /// outcome before it closes the panel.
        /// </summary>
        private EventHandler hideTaskPanel;
        /// <summary>
        /// Occurs when a task panel finishes
        /// </summary>
        public event EventHandler HideTaskPanel
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { hideTaskPanel += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { hideTaskPanel -= value; }
        }

        /// <summary>
        /// Raised by SignalUpdated with the Tag of the currently selected tree node.
        /// </summary>
        private InputTreeSelectionHandler dataUpdated;
        /// <summary>
        /// Occurs when a selected item has requested a render update
        /// </summary>
        public event InputTreeSelectionHandler DataUpdated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { dataUpdated += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { dataUpdated -= value; }
        }

        #endregion
        #region Fields

        #region Tree Management

        /// <summary>
        /// Root node for the space; its Tag is the space itself, which is how MakeContextMenu
        /// recognises it.
        /// </summary>
        private TreeNode tnRoom;
        /// <summary>
        /// The four group nodes have no Tag, so MakeContextMenu matches them by reference and
        /// BeforeLabelEdit refuses to rename them.
        /// </summary>
        private TreeNode tnDisplay;
        private TreeNode tnVolume;
        private TreeNode tnPresence;
        private TreeNode tnDevice;

        /// <summary>
        /// One entry per mirrored presence or internal node; CreateNode adds entries,
        /// RemovePresence and RemoveNode delete them, and the Space setter clears it together with
        /// the tree. Dictionary.Add throws on a duplicate key, so a node must not be passed to
        /// CreateNode twice.
        /// </summary>
        private Dictionary<IPresenceNode, TreeNode> nodes = new Dictionary<IPresenceNode, TreeNode>();
        private Dictionary<string, Image> nodeicons = new Dictionary<string, Image>();
        private Dictionary<string, int> nodeiconindexes = new Dictionary<string, int>();

        #endregion

        /// <summary>
        /// The Input Space we are editing
        /// </summary>
        private ProximitySpace space;

        #endregion

        #region Designer Additions

        /// <summary>
        /// Container that owns cmMenu through its constructor argument and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TreeView tvInputs;
        private System.Windows.Forms.ContextMenuStrip cmMenu;
        private System.Windows.Forms.OpenFileDialog ofdOpen;
        private System.Windows.Forms.SaveFileDialog sfdSave;

        #endregion

        #region Constructors
		
        /// <summary>
        /// Default Constructor (for Designer)
        /// </summary>
		public InputTree()
		{
            // The designer-generated setup has to run first because it creates tvInputs, which the
            // next lines use.
            InitializeComponent();

            // At design time the control is hosted by a process whose path ends in devenv.exe;
            // returning here keeps the designer from touching ModuleIconCache, so no image list is
            // set.
            if (Application.ExecutablePath.EndsWith("devenv.exe"))
            {
                return;
            }

            // Every node's ImageIndex comes from ModuleIconCache.GetIndex, so the tree must use
            // this same image list for the indices to match.
            this.tvInputs.ImageList = ModuleIconCache.MediumIcons;
		}

        /// <summary>
        /// Preferred constructor
        /// </summary>
        /// <param name="space">the space to create a tree for</param>
        public InputTree(ProximitySpace space)
        {
            // This constructor stores the space in the field directly rather than through the
            // Space property, so no tree is built and no space events are subscribed until Space
            // is assigned.
            InitializeComponent();
            this.tvInputs.ImageList = ModuleIconCache.MediumIcons;
            this.space = space;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Standard dispose pattern: managed components are released only when called from
            // Dispose, not from the finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Space Management

        /// <summary>
        /// The Input Space we are editing
        /// </summary>
        public ProximitySpace Space 
        { 
            get { return space; }
            // The setter detaches from the old space, clears the view, then builds and attaches to
            // the new one; assigning null only tears down.
            set 
            {
                // clean up if necessary
                if (space != null)
                {
                    // Removing a newly created delegate works because delegate equality compares
                    // target and method, so it matches the instance added earlier.
                    space.PresenceAdded -= new SpacePresenceHandler(space_EntityAdded);
                    space.PresenceUpdated -= new SpacePresenceHandler(space_EntityUpdated);
                    space.PresenceRemoved -= new SpacePresenceHandler(space_EntityRemoved);
                    space.DisplayAdded -= new SpaceDisplayHandler(space_DisplayAdded);
                    space.DisplayUpdated -= new SpaceDisplayHandler(space_DisplayUpdated);
                    space.DisplayRemoved -= new SpaceDisplayHandler(space_DisplayRemoved);
                    space.VolumeAdded -= new SpaceVolumeHandler(space_VolumeAdded);
                    space.VolumeUpdated -= new SpaceVolumeHandler(space_VolumeUpdated);
                    space.VolumeRemoved -= new SpaceVolumeHandler(space_VolumeRemoved);
                    space.DeviceAdded -= new SpaceDeviceHandler(space_DeviceAdded);
                    space.DeviceUpdated -= new SpaceDeviceHandler(space_DeviceUpdated);
                    space.DeviceRemoved -= new SpaceDeviceHandler(space_DeviceRemoved);

                    // Tree and map are cleared together so the map never points at TreeNodes that
                    // are no longer shown.
                    this.tvInputs.Nodes.Clear();
                    nodes.Clear();
                }

                space = value;

                // if there is a new space, fill in details if need be
                if (space != null)
                {
                    // The tree is built before subscribing so the group nodes AddPresence files
                    // into already exist when events start arriving.
                    InitTree();

                    space.PresenceAdded += new SpacePresenceHandler(space_EntityAdded);
                    space.PresenceUpdated += new SpacePresenceHandler(space_EntityUpdated);
                    space.PresenceRemoved += new SpacePresenceHandler(space_EntityRemoved);
                    space.DisplayAdded += new SpaceDisplayHandler(space_DisplayAdded);
                    space.DisplayUpdated += new SpaceDisplayHandler(space_DisplayUpdated);
                    space.DisplayRemoved += new SpaceDisplayHandler(space_DisplayRemoved);
                    space.VolumeAdded += new SpaceVolumeHandler(space_VolumeAdded);
                    space.VolumeUpdated += new SpaceVolumeHandler(space_VolumeUpdated);
                    space.VolumeRemoved += new SpaceVolumeHandler(space_VolumeRemoved);
                    space.DeviceAdded += new SpaceDeviceHandler(space_DeviceAdded);
                    space.DeviceUpdated += new SpaceDeviceHandler(space_DeviceUpdated);
                    space.DeviceRemoved += new SpaceDeviceHandler(space_DeviceRemoved);
                }
            }
        }

        /// <summary>
        /// Get the path to the currently selected item
        /// </summary>
        public string SelectedPath 
        {
            get
            {
                // No selection yields an empty string; otherwise PresenceProperty.GetInputPath
                // builds the path from the selected node's Tag.
                if (tvInputs.SelectedNode == null)
                {
                    return string.Empty;
                }
                else
                {
                    return PresenceProperty.GetInputPath((IPresenceNode)tvInputs.SelectedNode.Tag);
                }
            }
        }

        #endregion

        #region Control Management

        /// <summary>
        /// Builds the root and the groups Displays, Volumes, Devices and Presences, in that order,
        /// filling each from the space's current collections. It needs a non-null space and
        /// overwrites the group fields, so it is meant for an empty tree, as the Space setter
        /// arranges.
        /// </summary>
        public void InitTree()
        {
            // create nodes
            tnRoom = new TreeNode();
            this.tvInputs.Nodes.Add(tnRoom);
            tnRoom.Text = space.Name;
            tnRoom.ImageIndex = ModuleIconCache.GetIndex("room");
            tnRoom.SelectedImageIndex = tnRoom.ImageIndex;
            // The Tag is what MakeContextMenu tests with "is ProximitySpace" to offer the
            // space-level menu.
            tnRoom.Tag = space;

            tnDisplay = new TreeNode();
            tnRoom.Nodes.Add(tnDisplay);
            tnDisplay.Text = "Displays";
            tnDisplay.ImageIndex = ModuleIconCache.GetIndex("display");
            tnDisplay.SelectedImageIndex = tnDisplay.ImageIndex;
            // don't allow the user to select/edit this node
            tnDisplay.ForeColor = Color.Gray;

            // AddPresence routes a DisplayPlane into tnDisplay, so the group node has to exist
            // before this loop runs.
            foreach (DisplayPlane dp in space.Displays)
            {
                AddPresence(dp);
            }

            tnVolume = new TreeNode();
            tnRoom.Nodes.Add(tnVolume);
            tnVolume.Text = "Volumes";
            tnVolume.ImageIndex = ModuleIconCache.GetIndex("volume");
            tnVolume.SelectedImageIndex = tnVolume.ImageIndex;
            // don't allow the user to select/edit this node
            tnVolume.ForeColor = Color.Gray;

            foreach (Volume v in space.Volumes)
            {
                AddPresence(v);
            }

            tnDevice = new TreeNode();
            tnRoom.Nodes.Add(tnDevice);
            tnDevice.Text = "Devices";
            tnDevice.ImageIndex = ModuleIconCache.GetIndex("device");
            tnDevice.SelectedImageIndex = tnDevice.ImageIndex;
            // don't allow the user to select/edit this node
            tnDevice.ForeColor = Color.Gray;

            foreach (CaptureDevice cd in space.Devices)
            {
                AddPresence(cd);
            }

            // This runs before the Presences group is created; that group is expanded only by
            // AddPresence when a presence is filed into it.
            tvInputs.ExpandAll();

            tnPresence = new TreeNode();
            tnRoom.Nodes.Add(tnPresence);
            tnPresence.Text = "Presences";
            tnPresence.ImageIndex = ModuleIconCache.GetIndex("presence");
            tnPresence.SelectedImageIndex = tnPresence.ImageIndex;
            // don't allow the user to select/edit this node
            tnPresence.ForeColor = Color.Gray;

            foreach (TrackedPresence presence in space.Presences)
            {
                AddPresence(presence);
            }
        }

        /// <summary>
        /// Utility function to create a new node from a PresenceDataNode.
        /// </summary>
        /// <param name="ipn">Presence to create node for</param>
        /// <returns>New TreeNode</returns>
        private TreeNode CreateNode(IPresenceNode ipn)
        {
            // Label, Tag and icon come from the presence node, the icon being looked up by its
            // NodeType string.
            TreeNode tn = new TreeNode();
            tn.Text = ipn.Name;
            tn.Tag = ipn;
            tn.ImageIndex = ModuleIconCache.GetIndex(ipn.NodeType);
            tn.SelectedImageIndex = tn.ImageIndex;
            // Registering here is what lets later update and remove events find this TreeNode.
            nodes.Add(ipn, tn);

            return tn;
        }

        /// <summary>
        /// Add a tracked object to the representation
        /// </summary>
        /// <param name="p">Object to add</param>
        public void AddPresence(PresenceBase p)
        {
            // Reuses a registered TreeNode when there is one, otherwise creates and registers a
            // new one, then files it under the group for its type.
            TreeNode tn = null;
            if (nodes.ContainsKey(p))
            {
                tn = nodes[p];
            }
            else
            {
                tn = CreateNode(p);
            }

            // Purple is the starting color for every added object; UpdatePresence keeps it only
            // for IFixed objects and recolors the rest on their first update.
            tn.ForeColor = Color.Purple;

            // Type tests run in order DisplayPlane, Volume, CaptureDevice; anything else lands
            // under Presences.
            if (p is DisplayPlane)
            {
                tnDisplay.Nodes.Add(tn);
                tnDisplay.Expand();
            }
            else if (p is Volume)
            {
                tnVolume.Nodes.Add(tn);
                tnVolume.Expand();
            }
            else if (p is CaptureDevice)
            {
                tnDevice.Nodes.Add(tn);
                tnDevice.Expand();
            }
            else
            {
                tnPresence.Nodes.Add(tn);
                tnPresence.Expand();
            }

            // and add properties
            AddProperties(tn, p);
        }

        /// <summary>
        /// Utility function to parse properties and add nodes to 
        /// </summary>
        /// <param name="tn">Parent node</param>
        /// <param name="ipn">Parent object</param>
        private void AddProperties(TreeNode tn, IPresenceNode ipn)
        {
            // Children are enumerated under the object returned by GetNodeLock, the same lock
            // RemovePresence and RemoveNode take when they copy a child list. The walk is depth
            // first, and every child at every level is registered through CreateNode.
            lock (ipn.GetNodeLock())
            {
                foreach (IPresenceNode ipnChild in ipn.Nodes)
                {
                    TreeNode tnChild = CreateNode(ipnChild);
                    tn.Nodes.Add(tnChild);

                    // Only nodes reporting HasNodes are descended into, so leaf nodes get no
                    // AddProperties call and therefore no NodeAdded or NodeRemoved subscription
                    // here.
                    if (ipnChild.HasNodes)
                    {
                        AddProperties(tnChild, ipnChild);
                    }
                }
            }

            // Subscribing after the current children are mirrored means later additions and
            // removals arrive through p_NodeAdded and p_NodeRemoved; RemoveNode detaches these
            // handlers again.
            ipn.NodeAdded += new PresenceNodeHandler(p_NodeAdded);
            ipn.NodeRemoved += new PresenceNodeHandler(p_NodeRemoved);
        }

        /// <summary>
        /// Signal that a property has updated, and redraw if necessary
        /// </summary>
        /// <param name="p">object to update</param>
        public void UpdatePresence(PresenceBase p)
        {
            // An update for an object the tree has not seen is treated as an add, after which the
            // method returns without recoloring.
            if (!nodes.ContainsKey(p))
            {
                AddPresence(p);
                return;
            }

            TreeNode tn = nodes[p];
            tn.Text = p.Name;
            
            // Color rules in priority order: IFixed objects stay purple, a confidence of exactly
            // 1.0 gets normal text, an invisible object gets gray, and anything else is blended
            // between red and normal text. Each branch compares before assigning so an unchanged
            // color causes no repaint.
            if (p is IFixed)
            {
                if (tn.ForeColor != Color.Purple)
                {
                    tn.ForeColor = Color.Purple;
                }
            }
            else if (p.Confidence == 1.0f)
            {
                if (tn.ForeColor != SystemColors.ControlText)
                {
                    tn.ForeColor = SystemColors.ControlText;
                }
            }
            else if (!p.IsVisible)
            {
                if (tn.ForeColor != SystemColors.GrayText)
                {
                    tn.ForeColor = SystemColors.GrayText;
                }
            }
            else
            {
                // The weight is confidence squared and BlendColors gives red the weight 1 - f, so
                // low confidence is strongly red. With black ControlText and confidence 0.5, f is
                // 0.25 and the color is (191, 0, 0).
                Color col = BlendColors(Color.Red, SystemColors.ControlText, p.Confidence * p.Confidence);
                    
                // Sum of absolute channel differences between the shown color and the target
                // color.
                int diff = System.Math.Abs(tn.ForeColor.R - col.R)
                    + System.Math.Abs(tn.ForeColor.G - col.G)
                    + System.Math.Abs(tn.ForeColor.B - col.B);

                // Below 25 the node keeps its old color, which limits repaints. With black
                // ControlText, moving from confidence 0.5 to 0.55 changes f from 0.25 to 0.3025
                // and red from 191 to 177, a difference of 14, so nothing is repainted.
                if (diff >= 25)
                {
                    tn.ForeColor = col;
                }
            }
        }

        /// <summary>
        /// Remove object from representation
        /// </summary>
        /// <param name="p">object to remove</param>
        public void RemovePresence(PresenceBase p)
        {
            // An object not in the map is ignored. Its direct children are copied under its node
            // lock and removed outside it, because RemoveNode recurses and takes each child's own
            // lock while editing the map.
            if (nodes.ContainsKey(p))
            {
                TreeNode tn = nodes[p];
                List<IPresenceNode> properties = null;
                lock (p.GetNodeLock())
                {
                    properties = new List<IPresenceNode>(p.Nodes);
                }
                
                foreach (IPresenceNode ipn in properties)
                {
                    RemoveNode(ipn);
                }

                // TreeNode.Remove detaches the node and whatever is still under it, while the
                // recursive RemoveNode calls above have already dropped the child entries from the
                // map.
                tn.Remove();
                nodes.Remove(p);
            }
        }

        #endregion

        #region Data Settors

        /// <summary>
        /// Signal that a selected node has been updated (used for actions that are not
        /// propagated over events)
        /// </summary>
        public void SignalUpdated()
        {
            // Reads the tree's current selection, so it expects a node to be selected; for a group
            // node the event carries a null Tag.
            IPresenceNode ipn = (IPresenceNode)tvInputs.SelectedNode.Tag;

            if (dataUpdated != null)
            {
                dataUpdated(this, ipn);
            }
        }

        #region Internal Presence Nodes

        /// <summary>
        /// Add an internal component of a presence to the tree
        /// </summary>
        /// <param name="parent">The node to add child to</param>
        /// <param name="child">Child node to add</param>
        public void AddNode(IPresenceNode parent, IPresenceNode child)
        {
            // Ignores additions whose parent is not in the tree, since there is no TreeNode to
            // attach the child to.
            if (!nodes.ContainsKey(parent))
            {
                return;
            }

            TreeNode tnParent = nodes[parent];
            TreeNode tnChild = null;

            // A child that is already registered is left untouched; the method returns before
            // AddProperties, so nothing is subscribed twice along this path.
            if (nodes.ContainsKey(child))
            {
                tnChild = nodes[child];
                return; // already there
            }
            else
            {
                tnChild = CreateNode(child);
                tnParent.Nodes.Add(tnChild);
            }

            // Mirrors the new child's own subtree and subscribes it for further changes.
            AddProperties(tnChild, child);
        }

        /// <summary>
        /// Removes a node and its descendants, deepest first. The handlers are detached before
        /// recursing, and the child list is copied under the node's lock so the recursion does not
        /// enumerate a live collection. Unknown nodes are ignored.
        /// </summary>
        public void RemoveNode(IPresenceNode child)
        {
            if (!nodes.ContainsKey(child))
            {
                return;
            }

            child.NodeAdded -= new PresenceNodeHandler(p_NodeAdded);
            child.NodeRemoved -= new PresenceNodeHandler(p_NodeRemoved);

            // clean up any children
            if (child.HasNodes)
            {
                List<IPresenceNode> nodeList = null;
                lock (child.GetNodeLock())
                {
                    nodeList = new List<IPresenceNode>(child.Nodes);
                }

                foreach (IPresenceNode ipn in nodeList)
                {
                    RemoveNode(ipn);
                }
            }

            // The map lookup has to happen before the entry is deleted on the next line.
            nodes[child].Remove();
            nodes.Remove(child);
        }
        #endregion

        #endregion

        #region Context Menus and Selection

        /// <summary>
        /// Rebuilds the single shared menu for the node about to be selected. Group nodes are
        /// matched by reference before any Tag test because their Tag is null; then the root,
        /// displays, volumes and devices are matched by Tag type. Tracked presences and internal
        /// nodes get no items.
        /// </summary>
        private void MakeContextMenu(TreeNode tn)
        {
            cmMenu.Items.Clear();

            // is this the Displays node?
            if (tn == tnDisplay)
            {
                cmMenu.Items.Add("&New Display", ProximityServer.Properties.Resources.sym_add, display_New);
                cmMenu.Items.Add("&Load Display...", ProximityServer.Properties.Resources.sym_open, display_Load);
            }
            else if (tn == tnVolume)
            {
                cmMenu.Items.Add("&New Volume", ProximityServer.Properties.Resources.sym_add, volume_New);
                cmMenu.Items.Add("&Load Volume...", ProximityServer.Properties.Resources.sym_open, volume_Load);
            }
            else if (tn == tnDevice)
            {
                cmMenu.Items.Add("&New Device", ProximityServer.Properties.Resources.sym_add, device_New);
                cmMenu.Items.Add("&Load Device...", ProximityServer.Properties.Resources.sym_open, device_Load);
            }
            // is this the Space node?
            else if (tn.Tag is ProximitySpace)
            {
                cmMenu.Items.Add("&Calibrate", ProximityServer.Properties.Resources.sym_wrench, space_Calibrate);
                cmMenu.Items.Add("&Save...", ProximityServer.Properties.Resources.sym_save, space_Save);
                cmMenu.Items.Add("S&ave Scheme...", ProximityServer.Properties.Resources.sym_saveall, space_SaveScheme);
                cmMenu.Items.Add("&Load...", ProximityServer.Properties.Resources.sym_open, space_Load);
            }
            // is this a display?
            else if (tn.Tag is DisplayPlane)
            {
                cmMenu.Items.Add("M&apping", ProximityServer.Properties.Resources.sym_wrench, display_Define);
                // Calibrate is enabled only once the display reports IsMapped, so Mapping has to
                // be done first.
                cmMenu.Items.Add("&Calibrate", ProximityServer.Properties.Resources.sym_wrench, display_Calibrate).Enabled = ((DisplayPlane)tn.Tag).IsMapped;
                cmMenu.Items.Add("&Move/Rotate", ProximityServer.Properties.Resources.reposition_16x16, display_Move);
                // Add(string, Image, EventHandler) returns a ToolStripItem, and for a text entry
                // it is a ToolStripMenuItem, hence the cast. With CheckOnClick the check toggles
                // before Click fires, so presence_Show reads the new state.
                ToolStripMenuItem tsmi = (ToolStripMenuItem)cmMenu.Items.Add("S&how", null, presence_Show);
                tsmi.CheckOnClick = true;
                tsmi.Checked = ((PresenceBase)tn.Tag).RenderEnabled;
                // The ToolStrip creates a separator for an item whose text is "-".
                cmMenu.Items.Add("-");
                cmMenu.Items.Add("&Save...", ProximityServer.Properties.Resources.sym_save, display_Save);
                cmMenu.Items.Add("&Load Into...", ProximityServer.Properties.Resources.sym_open, display_LoadInto);
                cmMenu.Items.Add("-");
                cmMenu.Items.Add("&Remove", ProximityServer.Properties.Resources.sym_cancel, display_Remove);
            }
            // is this a volume?
            else if (tn.Tag is Volume)
            {
                cmMenu.Items.Add("&Edit", ProximityServer.Properties.Resources.sym_edit, volume_Edit);
                cmMenu.Items.Add("&Move/Rotate", ProximityServer.Properties.Resources.reposition_16x16, volume_Move);
                ToolStripMenuItem tsmi = (ToolStripMenuItem)cmMenu.Items.Add("S&how", null, presence_Show);
                tsmi.CheckOnClick = true;
                tsmi.Checked = ((PresenceBase)tn.Tag).RenderEnabled;
                cmMenu.Items.Add("-");
                cmMenu.Items.Add("&Save...", ProximityServer.Properties.Resources.sym_save, volume_Save);
                cmMenu.Items.Add("&Load Into...", ProximityServer.Properties.Resources.sym_open, volume_LoadInto);
                cmMenu.Items.Add("-");
                cmMenu.Items.Add("&Remove", ProximityServer.Properties.Resources.sym_cancel, volume_Remove);
            }
            // is this a device?
            else if (tn.Tag is CaptureDevice)
            {
                cmMenu.Items.Add("&Calibrate", ProximityServer.Properties.Resources.sym_wrench, device_Calibrate);
                cmMenu.Items.Add("&Move/Rotate", ProximityServer.Properties.Resources.reposition_16x16, device_Move);
                ToolStripMenuItem tsmi = (ToolStripMenuItem)cmMenu.Items.Add("S&how", null, presence_Show);
                tsmi.CheckOnClick = true;
                tsmi.Checked = ((PresenceBase)tn.Tag).RenderEnabled;
                cmMenu.Items.Add("-");
                cmMenu.Items.Add("&Save...", ProximityServer.Properties.Resources.sym_save, device_Save);
                cmMenu.Items.Add("&Load Into...", ProximityServer.Properties.Resources.sym_open, device_LoadInto);
                cmMenu.Items.Add("-");
                cmMenu.Items.Add("&Remove", ProximityServer.Properties.Resources.sym_cancel, device_Remove);
            }
            
            // The strip is attached only when something was added; the field always holds this
            // same cmMenu instance, which Clear empties on each call.
            if (cmMenu.Items.Count > 0)
            {
                tvInputs.ContextMenuStrip = cmMenu;
            }
        }

        /// <summary>
        /// Expands the root and each of its direct children; it assumes the tree has been built,
        /// since it indexes Nodes[0].
        /// </summary>
        public void RestoreView()
        {
            tvInputs.Nodes[0].Expand();
            foreach (TreeNode tn in tvInputs.Nodes[0].Nodes)
            {
                tn.Expand();
            }
        }

        /// <summary>
        /// the selected node
        /// </summary>
        public static IPresenceNode SelectedNode
        {
            // The last node selected in any instance; each context menu handler casts it to the
            // type of object its menu was built for.
            get { return selnode; }
        }

        #endregion

        #region Utility Function 

        /// <summary>
		/// Helper function to blend colors
		/// </summary>
		/// <param name="c1">Color 1</param>
		/// <param name="c2">Color 2</param>
		/// <param name="f">Factor (0-1)</param>
		/// <returns>Blended color</returns>
		private Color BlendColors(Color c1, Color c2, float f)
		{
			// f = 0 returns c1 and f = 1 returns c2, with alpha 255. FromArgb throws for
			// components outside 0 to 255, so f has to stay between 0 and 1.
			return Color.FromArgb((int)(c1.R * (1.0f - f) + c2.R * f),
                (int)(c1.G * (1.0f - f) + c2.G * f), (int)(c1.B * (1.0f - f) + c2.B * f));
		}

        #endregion

        #region Space Handlers

        /// <summary>
        /// A presence was added to the space
        /// </summary>
        /// <param name="space">Space we added to</param>
        /// <param name="item">Presence added</param>
        void space_EntityAdded(ProximitySpace space, TrackedPresence item)
        {
            // Space events may be raised off the UI thread, so the work is handed to
            // ThreadSafeControlCall with the target method named by string; renaming AddPresence,
            // UpdatePresence or RemovePresence means changing these strings too.
            ModuleManager.ThreadSafeControlCall(this, "AddPresence", new object[] { item });
        }

        /// <summary>
        /// A presence in the space was updated
        /// </summary>
        /// <param name="space">Space presence was updated in</param>
        /// <param name="item">Presence that was updated</param>
        void space_EntityUpdated(ProximitySpace space, TrackedPresence item)
        {
            // Routes to UpdatePresence, which also adds the presence if it is not in the tree yet.
            ModuleManager.ThreadSafeControlCall(this, "UpdatePresence", new object[] { item });
        }

        /// <summary>
        /// A presence was removed from the space
        /// </summary>
        /// <param name="space">Space presence removed from</param>
        /// <param name="item">Removed presence</param>
        void space_EntityRemoved(ProximitySpace space, TrackedPresence item)
        {
            // Routes to RemovePresence, which does nothing for an object the tree does not hold.
            ModuleManager.ThreadSafeControlCall(this, "RemovePresence", new object[] { item });
        }

        /// <summary>
        /// A display was added to the space
        /// </summary>
        /// <param name="space">Space display was added to</param>
        /// <param name="item">display added</param>
        void space_DisplayAdded(ProximitySpace space, DisplayPlane item)
        {
            // Display events use the same three public methods as presence events; AddPresence
            // picks the group by type.
            ModuleManager.ThreadSafeControlCall(this, "AddPresence", new object[] { item });
        }

        /// <summary>
        /// A display was updated in the space
        /// </summary>
        /// <param name="space">Space display was updated in</param>
        /// <param name="item">display updated</param>
        void space_DisplayUpdated(ProximitySpace space, DisplayPlane item)
        {
            ModuleManager.ThreadSafeControlCall(this, "UpdatePresence", new object[] { item });
        }

        /// <summary>
        /// A display was removed from the space
        /// </summary>
        /// <param name="space">Space display was removed from</param>
        /// <param name="item">display removed</param>
        void space_DisplayRemoved(ProximitySpace space, DisplayPlane item)
        {
            ModuleManager.ThreadSafeControlCall(this, "RemovePresence", new object[] { item });
        }

        /// <summary>
        /// A volumes was added to the space
        /// </summary>
        /// <param name="space">Space volume was added to</param>
        /// <param name="item">Volume added</param>
        void space_VolumeAdded(ProximitySpace space, Volume item)
        {
            // Volume events route the same way as display events.
            ModuleManager.ThreadSafeControlCall(this, "AddPresence", new object[] { item });
        }

        /// <summary>
        /// A volumes was updated in the space
        /// </summary>
        /// <param name="space">Space volume was updated in</param>
        /// <param name="item">Volume updated</param>
        void space_VolumeUpdated(ProximitySpace space, Volume item)
        {
            ModuleManager.ThreadSafeControlCall(this, "UpdatePresence", new object[] { item });
        }

        /// <summary>
        /// A volume was removed from the space
        /// </summary>
        /// <param name="space">Space volume was removed from</param>
        /// <param name="item">Volume removed</param>
        void space_VolumeRemoved(ProximitySpace space, Volume item)
        {
            ModuleManager.ThreadSafeControlCall(this, "RemovePresence", new object[] { item });
        }

        /// <summary>
        /// A device was added to the space
        /// </summary>
        /// <param name="space">Space device was added to</param>
        /// <param name="item">Device added</param>
        void space_DeviceAdded(ProximitySpace space, CaptureDevice item)
        {
            // Device events route the same way as display events.
            ModuleManager.ThreadSafeControlCall(this, "AddPresence", new object[] { item });
        }

        /// <summary>
        /// A device was updated in the space
        /// </summary>
        /// <param name="space">Space device was updated in</param>
        /// <param name="item">Device updated</param>
        void space_DeviceUpdated(ProximitySpace space, CaptureDevice item)
        {
            ModuleManager.ThreadSafeControlCall(this, "UpdatePresence", new object[] { item });
        }

        /// <summary>
        /// A device was removed from the space
        /// </summary>
        /// <param name="space">Space device was removed from</param>
        /// <param name="item">Device removed</param>
        void space_DeviceRemoved(ProximitySpace space, CaptureDevice item)
        {
            ModuleManager.ThreadSafeControlCall(this, "RemovePresence", new object[] { item });
        }

        #endregion

        #region Other Handlers

        /// <summary>
        /// Utility function to show the dialog for opening Presence Nodes
        /// </summary>
        /// <param name="type">name of type currently loading</param>
        /// <returns>XMLDocument of node to load, or null if the action was cancelled</returns>
        private XmlDocument OpenXML(string type)
        {
            // Shows the open dialog with a type-specific title and returns the parsed document.
            // Returns null when the user cancels or when parsing or reading fails, after showing
            // the error message, so callers only need a null check.
            ofdOpen.Title = "Open " + type + " Definition...";
            if (ofdOpen.ShowDialog() == DialogResult.OK)
            {

                XmlDocument xdoc = new XmlDocument();
                // read and process xml
                try
                {
                    // XmlDocument.Load throws for unreadable files and malformed XML; every
                    // exception is caught here.
                    xdoc.Load(ofdOpen.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while loading the file: " + ex.Message,
                        "XML Load Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return null;
                }

                // return doc to caller
                return xdoc;
                
            }

            return null;
        }

        /// <summary>
        /// Shows the save dialog and writes the document; any write error is reported in a message
        /// box rather than thrown to the menu handler.
        /// </summary>
        private void SaveXML(XmlDocument xdoc, string type)
        {
            sfdSave.Title = "Save " + type + " Definition...";
            if (sfdSave.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    xdoc.Save(sfdSave.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while loading the file: " + ex.Message,
                        "XML Load Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Subscribed in AfterSelect to the root presence of the selection; it marshals
        /// SignalUpdated so DataUpdated is raised on the control's thread.
        /// </summary>
        private void pres_Updated(PresenceBase obj)
        {
            ModuleManager.ThreadSafeControlCall(this, "SignalUpdated", new object[0]);
        }

        #region Node Events

        /// <summary>
        /// Marshals to AddNode, which ignores the call unless the parent is already in the tree.
        /// </summary>
        private void p_NodeAdded(IPresenceNode parent, IPresenceNode child)
        {
            ModuleManager.ThreadSafeControlCall(this, "AddNode", new object[] { parent, child });
        }

        /// <summary>
        /// The parent is not needed because RemoveNode finds the child's TreeNode through the map.
        /// </summary>
        private void p_NodeRemoved(IPresenceNode parent, IPresenceNode child)
        {
            ModuleManager.ThreadSafeControlCall(this, "RemoveNode", new object[] { child });
        }

        #endregion

        #endregion

        #region Context Handlers

        /// <summary>
        /// Picks the first free name in the sequence untitled1, untitled2 and so on; if untitled1
        /// and untitled2 exist, x ends at 3. The tree node itself arrives through the space's
        /// DisplayAdded handler, not from this method.
        /// </summary>
        private void display_New(object sender, EventArgs e)
        {
            int x = 1;
            while (space.HasDisplay("untitled" + x)) x++;
            space.GetDisplay("untitled" + x); // creates it in space
            if (displaysChanged != null)
            {
                displaysChanged(this, true);
            }
        }

        /// <summary>
        /// Files whose root element has no name attribute are ignored without a message. With a
        /// name clash the user is asked first; either way the same GetDisplay(XmlElement) call is
        /// made, and the dialog only decides whether it runs.
        /// </summary>
        private void display_Load(object sender, EventArgs e)
        {
            XmlDocument xdoc = OpenXML("Display");
            if (xdoc == null)
            {
                return;
            }

            if (xdoc.DocumentElement.Attributes["name"] != null)
            {
                string xmlname = xdoc.DocumentElement.Attributes["name"].InnerText;
                if (space.HasDisplay(xmlname))
                {
                    if (DialogResult.OK ==
                        MessageBox.Show("A display with the same name already exists.  Overwrite?", "Overwrite Display?",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                    {
                        space.GetDisplay(xdoc.DocumentElement);
                        if (displaysChanged != null)
                        {
                            displaysChanged(this, true);
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                else
                {
                    space.GetDisplay(xdoc.DocumentElement);
                    if (displaysChanged != null)
                    {
                        displaysChanged(this, true);
                    }
                }
            }
        }

        /// <summary>
        /// Same naming loop as display_New, for volumes.
        /// </summary>
        private void volume_New(object sender, EventArgs e)
        {
            int x = 1;
            while (space.HasVolume("untitled" + x)) x++;
            space.GetVolume("untitled" + x); // creates it in space
            if (volumesChanged != null)
            {
                volumesChanged(this, true);
            }
        }

        /// <summary>
        /// Same flow as display_Load, for volumes.
        /// </summary>
        private void volume_Load(object sender, EventArgs e)
        {
            XmlDocument xdoc = OpenXML("Volume");
            if (xdoc == null)
            {
                return;
            }

            if (xdoc.DocumentElement.Attributes["name"] != null)
            {
                string xmlname = xdoc.DocumentElement.Attributes["name"].InnerText;
                if (space.HasVolume(xmlname))
                {
                    if (DialogResult.OK ==
                        MessageBox.Show("A volume with the same name already exists.  Overwrite?", "Overwrite Volume?",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                    {
                        space.GetVolume(xdoc.DocumentElement);
                        if (volumesChanged != null)
                        {
                            volumesChanged(this, true);
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                else
                {
                    space.GetVolume(xdoc.DocumentElement);
                    if (volumesChanged != null)
                    {
                        volumesChanged(this, true);
                    }
                }
            }
        }

        /// <summary>
        /// Same naming loop as display_New, for devices.
        /// </summary>
        private void device_New(object sender, EventArgs e)
        {
            int x = 1;
            while (space.HasDevice("untitled" + x)) x++;
            space.GetDevice("untitled" + x); // creates it in space
            if (devicesChanged != null)
            {
                devicesChanged(this, true);
            }
        }

        /// <summary>
        /// Same flow as display_Load, for devices.
        /// </summary>
        private void device_Load(object sender, EventArgs e)
        {
            XmlDocument xdoc = OpenXML("Device");
            if (xdoc == null)
            {
                return;
            }

            if (xdoc.DocumentElement.Attributes["name"] != null)
            {
                string xmlname = xdoc.DocumentElement.Attributes["name"].InnerText;
                if (space.HasDevice(xmlname))
                {
                    if (DialogResult.OK ==
                        MessageBox.Show("A device with the same name already exists.  Overwrite?", "Overwrite Device?",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                    {
                        space.GetDevice(xdoc.DocumentElement);
                        if (devicesChanged != null)
                        {
                            devicesChanged(this, true);
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                else
                {
                    space.GetDevice(xdoc.DocumentElement);
                    if (devicesChanged != null)
                    {
                        devicesChanged(this, true);
                    }
                }
            }
        }

        /// <summary>
        /// Nothing happens without a host listening for ShowTaskPanel; the panel's Completed event
        /// is routed to spacetask_Completed.
        /// </summary>
        private void space_Calibrate(object sender, EventArgs e)
        {
            if (showTaskPanel != null)
            {
                SpaceCalibrationPanel pan = new SpaceCalibrationPanel(this.space);
                pan.Completed += new DialogResultHandler(spacetask_Completed);
                showTaskPanel(pan);
            }
        }

        /// <summary>
        /// SelectedNode is the root's Tag when this entry is offered, since the space menu is built
        /// only for the root node.
        /// </summary>
        private void space_Save(object sender, EventArgs e)
        {
            SaveXML(((ProximitySpace)SelectedNode).ToXML(), "Space");
        }

        /// <summary>
        /// Same dialog as Save, but writes the document returned by ToSchemeXML instead of ToXML.
        /// </summary>
        private void space_SaveScheme(object sender, EventArgs e)
        {
            SaveXML(((ProximitySpace)SelectedNode).ToSchemeXML(), "Space");
        }

        /// <summary>
        /// Loads into the existing space object rather than replacing it, then raises SpaceChanged
        /// with true.
        /// </summary>
        private void space_Load(object sender, EventArgs e)
        {
            XmlDocument xdoc = OpenXML("Space");
            if (xdoc == null)
            {
                return;
            }

            space.FromXML(xdoc);
            if (spaceChanged != null)
            {
                spaceChanged(this, true);
            }
        }

        /// <summary>
        /// Opens the mapping panel for the selected display; mapping, calibration and reposition
        /// all complete through displaytask_Finished.
        /// </summary>
        private void display_Define(object sender, EventArgs e)
        {
            if (showTaskPanel != null)
            {
                DisplayMappingPanel pan = new DisplayMappingPanel((DisplayPlane)SelectedNode);
                pan.Completed += new DialogResultHandler(displaytask_Finished);
                showTaskPanel(pan);
            }
        }
                
        private void display_Calibrate(object sender, EventArgs e)
        {
            if (showTaskPanel != null)
            {
                DisplayCalibrationPanel pan = new DisplayCalibrationPanel((DisplayPlane)SelectedNode);
                pan.Completed += new DialogResultHandler(displaytask_Finished);
                showTaskPanel(pan);
            }
        }

        /// <summary>
        /// The change flag is true only for an OK result; HideTaskPanel follows in every case.
        /// </summary>
        private void displaytask_Finished(ITaskPanel panel, DialogResult result)
        {
            if (displaysChanged != null)
            {
                displaysChanged(this, result == DialogResult.OK);
            }
            if (hideTaskPanel != null)
            {
                hideTaskPanel(this, new EventArgs());
            }
        }

        /// <summary>
        /// Same completion pattern as displaytask_Finished, reported through SpaceChanged.
        /// </summary>
        private void spacetask_Completed(ITaskPanel panel, DialogResult result)
        {
            if (spaceChanged != null)
            {
                spaceChanged(this, result == DialogResult.OK);
            }
            if (hideTaskPanel != null)
            {
                hideTaskPanel(this, new EventArgs());
            }
        }


        /// <summary>
        /// RepositionTask takes the selection as IFixed; completion reuses displaytask_Finished, so
        /// a reposition is reported through DisplaysChanged like mapping is.
        /// </summary>
        private void display_Move(object sender, EventArgs e)
        {
            RepositionTask pan = new RepositionTask((IFixed)SelectedNode);
            pan.Completed += new DialogResultHandler(displaytask_Finished);
            showTaskPanel(pan);
        }

        /// <summary>
        /// Writes the selected display's ToXML output through the shared save dialog.
        /// </summary>
        private void display_Save(object sender, EventArgs e)
        {
            SaveXML(((DisplayPlane)SelectedNode).ToXML(), "Display");
        }

        /// <summary>
        /// Loads the file into the selected display itself instead of creating or looking up a
        /// display by name.
        /// </summary>
        private void display_LoadInto(object sender, EventArgs e)
        {
            XmlDocument xdoc = OpenXML("Display");
            if (xdoc == null)
            {
                return;
            }
            ((DisplayPlane)SelectedNode).FromXML(xdoc);
            if (displaysChanged != null)
            {
                displaysChanged(this, true);
            }
        }

        /// <summary>
        /// Removal is by the display's Name after confirmation; this method does not touch the
        /// tree, which changes only through the DisplayRemoved handler.
        /// </summary>
        private void display_Remove(object sender, EventArgs e)
        {
            if (DialogResult.OK ==
                MessageBox.Show("You will lose any changes to this object.\n\nProceed?", "Remove Display?",
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
            {
                space.RemoveDisplay(((DisplayPlane)SelectedNode).Name);
                if (displaysChanged != null)
                {
                    displaysChanged(this, true);
                }
            }
        }

        /// <summary>
        /// Opens the volume editing panel; its completion goes to volumetask_Completed.
        /// </summary>
        private void volume_Edit(object sender, EventArgs e)
        {
            if (showTaskPanel != null)
            {
                FixedVolumeTaskPanel pan = new FixedVolumeTaskPanel((Volume)SelectedNode);
                pan.Completed += new DialogResultHandler(volumetask_Completed);
                showTaskPanel(pan);
            }
        }

        /// <summary>
        /// Same completion pattern as displaytask_Finished, reported through VolumesChanged.
        /// </summary>
        private void volumetask_Completed(ITaskPanel panel, DialogResult result)
        {
            if (volumesChanged != null)
            {
                volumesChanged(this, result == DialogResult.OK);
            }
            if (hideTaskPanel != null)
            {
                hideTaskPanel(this, new EventArgs());
            }
        }


        /// <summary>
        /// Reposition for a volume, reported through VolumesChanged when it completes.
        /// </summary>
        private void volume_Move(object sender, EventArgs e)
        {
            RepositionTask pan = new RepositionTask((IFixed)SelectedNode);
            pan.Completed += new DialogResultHandler(volumetask_Completed);
            showTaskPanel(pan);
        }

        /// <summary>
        /// Writes the selected volume's ToXML output through the shared save dialog.
        /// </summary>
        private void volume_Save(object sender, EventArgs e)
        {
            SaveXML(((Volume)SelectedNode).ToXML(), "Volume");
        }

        /// <summary>
        /// Loads into the selected volume rather than creating a new one.
        /// </summary>
        private void volume_LoadInto(object sender, EventArgs e)
        {
            XmlDocument xdoc = OpenXML("Volume");
            if (xdoc == null)
            {
                return;
            }
            ((Volume)SelectedNode).FromXML(xdoc);
            if (volumesChanged != null)
            {
                volumesChanged(this, true);
            }
        }

        /// <summary>
        /// Removes by Name after confirmation; the tree follows through the VolumeRemoved handler.
        /// </summary>
        private void volume_Remove(object sender, EventArgs e)
        {
            if (DialogResult.OK ==
                MessageBox.Show("You will lose any changes to this object.\n\nProceed?", "Remove Volume?",
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
            {
                space.RemoveVolume(((Volume)SelectedNode).Name);
                if (volumesChanged != null)
                {
                    volumesChanged(this, true);
                }
            }
        }

        /// <summary>
        /// Opens the device calibration panel; its completion goes to devicetask_Completed.
        /// </summary>
        private void device_Calibrate(object sender, EventArgs e)
        {
            if (showTaskPanel != null)
            {
                CaptureDeviceTaskPanel pan = new CaptureDeviceTaskPanel((CaptureDevice)SelectedNode);
                pan.Completed += new DialogResultHandler(devicetask_Completed);
                showTaskPanel(pan);
            }
        }

        /// <summary>
        /// Same completion pattern as displaytask_Finished, reported through DevicesChanged.
        /// </summary>
        private void devicetask_Completed(ITaskPanel panel, DialogResult result)
        {
            if (devicesChanged != null)
            {
                devicesChanged(this, result == DialogResult.OK);
            }
            if (hideTaskPanel != null)
            {
                hideTaskPanel(this, new EventArgs());
            }
        }


        /// <summary>
        /// Reposition for a device, reported through DevicesChanged when it completes.
        /// </summary>
        private void device_Move(object sender, EventArgs e)
        {
            RepositionTask pan = new RepositionTask((IFixed)SelectedNode);
            pan.Completed += new DialogResultHandler(devicetask_Completed);
            showTaskPanel(pan);
        }

        /// <summary>
        /// Writes the selected device's ToXML output through the shared save dialog.
        /// </summary>
        private void device_Save(object sender, EventArgs e)
        {
            SaveXML(((CaptureDevice)SelectedNode).ToXML(), "Device");
        }

        /// <summary>
        /// Loads into the selected device rather than creating a new one.
        /// </summary>
        private void device_LoadInto(object sender, EventArgs e)
        {
            XmlDocument xdoc = OpenXML("Device");
            if (xdoc == null)
            {
                return;
            }
            ((CaptureDevice)SelectedNode).FromXML(xdoc);
            if (devicesChanged != null)
            {
                devicesChanged(this, true);
            }
        }

        /// <summary>
        /// Removes by Name after confirmation; the tree follows through the DeviceRemoved handler.
        /// </summary>
        private void device_Remove(object sender, EventArgs e)
        {
            if (DialogResult.OK ==
                MessageBox.Show("You will lose any changes to this object.\n\nProceed?", "Remove Device?",
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
            {
                space.RemoveDevice(((CaptureDevice)SelectedNode).Name);
                if (devicesChanged != null)
                {
                    devicesChanged(this, true);
                }
            }
        }

        /// <summary>
        /// sender is the Show menu item; CheckOnClick has already flipped its check, and that value
        /// becomes the object's RenderEnabled.
        /// </summary>
        private void presence_Show(object sender, EventArgs e)
        {
            if (SelectedNode is PresenceBase)
            {
                ((PresenceBase)SelectedNode).RenderEnabled = ((ToolStripMenuItem)sender).Checked;
            }
        }

        #endregion

        #region UI Event Forwards

        /// <summary>
        /// Group nodes have no Tag and cannot be dragged; the root drags the space object.
        /// DoDragDrop does not return until the drop finishes or is cancelled.
        /// </summary>
        private void tvInputs_ItemDrag(object sender, ItemDragEventArgs e)
        {
            TreeNode tn = (TreeNode)e.Item;
            if (tn.Tag == null)
            {
                return;
            }

            DataObject dobj = new DataObject(DRAGDROP_FORMAT, (IPresenceNode)tn.Tag);
            this.tvInputs.DoDragDrop(dobj, DragDropEffects.All);
        }

        /// <summary>
        /// Tag is null for group nodes, so selnode may become null. Order matters: the old node's
        /// Selected flag is cleared, the new one is set, the static event fires, and only then is
        /// pres_Updated attached to the root presence of the new selection.
        /// </summary>
        private void tvInputs_AfterSelect(object sender, TreeViewEventArgs e)
        {
            IPresenceNode ipn = (IPresenceNode)e.Node.Tag;

            if (selnode != null)
            {
                selnode.Selected = false;
            }

            selnode = ipn;

            if (selnode != null)
            {
                selnode.Selected = true;
            }

            // signal event
            if (selectionChanged != null)
            {
                selectionChanged(this, ipn);
            }

            if (selnode != null)
            {
                // The subscription goes on the root presence rather than the selected internal
                // node, so data updates anywhere in that object lead to SignalUpdated.
                PresenceBase p = PresenceProperty.GetPresenceRoot(ipn);
                p.DataUpdated += new PresenceHandler(pres_Updated);
            }
        }

        /// <summary>
        /// Pairs with AfterSelect: the pres_Updated subscription on the outgoing selection's root
        /// presence is removed before the new one is added.
        /// </summary>
        private void tvInputs_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (tvInputs.SelectedNode != null)
            {
                IPresenceNode prevsel = (IPresenceNode)tvInputs.SelectedNode.Tag;
                PresenceBase p = PresenceProperty.GetPresenceRoot(prevsel);
                if (p != null)
                {
                    p.DataUpdated -= new PresenceHandler(pres_Updated);
                }
            }

        	// The menu is built for the node about to be selected, so it already matches when the
        	// strip opens after a right-click.
        	MakeContextMenu(e.Node);
        }

        /// <summary>
        /// A TreeView does not change its selection on right-click by itself; setting SelectedNode
        /// here fires BeforeSelect and AfterSelect, which rebuild the menu and update SelectedNode
        /// before the menu opens.
        /// </summary>
        private void tvInputs_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                TreeNode tn = tvInputs.GetNodeAt(e.Location);
                if (tn != null)
                {
                    tvInputs.SelectedNode = tn;
                }
            }
        }

        /// <summary>
        /// Only displays, volumes and devices can be renamed; group nodes (null Tag), tracked
        /// presences and internal nodes have the edit cancelled before it starts.
        /// </summary>
        private void tvInputs_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            IPresenceNode ipn = (IPresenceNode)e.Node.Tag;
            if (ipn is DisplayPlane || ipn is Volume || ipn is CaptureDevice)
            {
                e.CancelEdit = false;
            }
            else
            {
                e.CancelEdit = true;
            }
        }

        /// <summary>
        /// Label is null when the user leaves the text unchanged or cancels the edit, so the old
        /// text is kept.
        /// </summary>
        private void tvInputs_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Label == null)
            {
                e.CancelEdit = true;
                return;
            }

            IPresenceNode ipn = (IPresenceNode)e.Node.Tag;
            // The rename is keyed by the object's current Name and applied to the matching space
            // collection; the edit is not cancelled, so the tree keeps the new text.
            if (ipn is DisplayPlane) // update appropriate collection
            {
                space.RenameDisplay(ipn.Name, e.Label);
                if (displaysChanged != null)
                {
                    displaysChanged(this, true);
                }
            }
            else if (ipn is Volume)
            {
                space.RenameVolume(ipn.Name, e.Label);
                if (volumesChanged != null)
                {
                    volumesChanged(this, true);
                }
            }
            else if (ipn is CaptureDevice)
            {
                space.RenameDevice(ipn.Name, e.Label);
                if (devicesChanged != null)
                {
                    devicesChanged(this, true);
                }
            }
            else
            {
                e.CancelEdit = true;
                return; // do nothing!
            }
        }

        #endregion

        /// <summary>
        /// Designer-generated layout. LabelEdit enables the rename path, HideSelection false keeps
        /// the selection visible when focus leaves, and the two file dialogs share the *.3ML filter
        /// used by every load and save; their titles are replaced by OpenXML and SaveXML each time
        /// they are shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tvInputs = new System.Windows.Forms.TreeView();
            this.cmMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ofdOpen = new System.Windows.Forms.OpenFileDialog();
            this.sfdSave = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
            // 
            // tvInputs
            // 
            this.tvInputs.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tvInputs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvInputs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tvInputs.FullRowSelect = true;
            this.tvInputs.HideSelection = false;
            this.tvInputs.Indent = 18;
            this.tvInputs.ItemHeight = 26;
            this.tvInputs.LabelEdit = true;
            this.tvInputs.Location = new System.Drawing.Point(0, 0);
            this.tvInputs.Name = "tvInputs";
            this.tvInputs.PathSeparator = ".";
            this.tvInputs.ShowRootLines = false;
            this.tvInputs.Size = new System.Drawing.Size(215, 395);
            this.tvInputs.TabIndex = 1;
            this.tvInputs.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvInputs_AfterLabelEdit);
            this.tvInputs.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvInputs_AfterSelect);
            this.tvInputs.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvInputs_MouseDown);
            this.tvInputs.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvInputs_BeforeLabelEdit);
            this.tvInputs.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvInputs_BeforeSelect);
            this.tvInputs.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tvInputs_ItemDrag);
            // 
            // cmMenu
            // 
            this.cmMenu.Name = "cmMenu";
            this.cmMenu.Size = new System.Drawing.Size(61, 4);
            // 
            // ofdOpen
            // 
            this.ofdOpen.Filter = "3d XML Models (*.3ML)|*.3ML";
            this.ofdOpen.Title = "Import Fixed Volume";
            // 
            // sfdSave
            // 
            this.sfdSave.Filter = "3d XML Models (*.3ML)|*.3ML";
            this.sfdSave.Title = "Export Fixed Volume";
            // 
            // InputTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tvInputs);
            this.Name = "InputTree";
            this.Size = new System.Drawing.Size(215, 395);
            this.ResumeLayout(false);

        }
	}
}
