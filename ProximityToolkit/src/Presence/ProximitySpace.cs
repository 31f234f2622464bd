/*
 * Keeps four registries alongside the node tree, for presences, displays, volumes and capture
 * devices, each keyed by name without regard to case. GetItem creates a missing entry under the
 * registry's lock, then attaches it as a child, joins it to any update in progress and raises the
 * matching Added event outside the lock. Removal and renaming follow the same pattern with the
 * Removed and Updated events. On a client, a dispatched key naming an unknown child creates it
 * through the same getters, and each dispatch is wrapped in its own update, whose end reports
 * every changed presence. The room's axes, view centre and fixed objects round-trip through XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using ProximityToolkit.Networking;
using ProximityToolkit.Visualization;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// The room: the root of the presence tree, holding the tracked presences, displays, volumes
    /// and capture devices, and the axes that orientations are measured against. Input modules
    /// update it between BeginUpdate and EndUpdate. The server's space is written to the shared
    /// dictionary (AddToSD, Publish); a client's spaces are mirrors that take it in
    /// (DispatchUpdate).
    /// </summary>
    [Description("The space that holds every presence.")]
    public class ProximitySpace : PresenceBase
    {
        /// <summary>
        /// Raised after the base render pass, so subscribers draw over the room.
        /// </summary>
        public event RenderHandler Renderred;
        public event SpacePresenceHandler PresenceAdded;
        public event SpacePresenceHandler PresenceUpdated;
        public event SpacePresenceHandler PresenceRemoved;
        public event SpaceDisplayHandler DisplayAdded;
        public event SpaceDisplayHandler DisplayUpdated;
        public event SpaceDisplayHandler DisplayRemoved;
        public event SpaceVolumeHandler VolumeAdded;
        public event SpaceVolumeHandler VolumeUpdated;
        public event SpaceVolumeHandler VolumeRemoved;
        public event SpaceDeviceHandler DeviceAdded;
        public event SpaceDeviceHandler DeviceUpdated;
        public event SpaceDeviceHandler DeviceRemoved;

        /// <summary>
        /// Case-insensitive keys: "Hand" and "HAND" name the same presence.
        /// </summary>
        private Dictionary<string, TrackedPresence> presences = new Dictionary<string, TrackedPresence>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, DisplayPlane> displays = new Dictionary<string, DisplayPlane>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, Volume> volumes = new Dictionary<string, Volume>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, CaptureDevice> devices = new Dictionary<string, CaptureDevice>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The default axes are front +Z, up +Y and right +X. PresencePointer measures its angles
        /// against them, and ApplyRenderPerspective uses the up axis.
        /// </summary>
        private Vector3 absfront = new Vector3(0, 0, 1);
        private Vector3 absup = new Vector3(0, 1, 0);
        private Vector3 absright = new Vector3(1, 0, 0);
        private Vector3 centre = new Vector3();
        private bool iscalibrating = false;
        /// <summary>
        /// Stays null until AddToSD or a client constructor sets it.
        /// </summary>
        private DictionaryManager connection = null;

        /// <summary>
        /// The server's space: it is not a proxy, and its name is "Room".
        /// </summary>
        public ProximitySpace()
            : base(null, "Room", false)
        {
            isvisible = true;
        }

        /// <summary>
        /// A client's mirror of a space; the default one takes the name of the first space that
        /// the dictionary holds.
        /// </summary>
        public ProximitySpace(DictionaryManager conn, bool isDefault)
            : base(null, "Room", true)
        {
            isvisible = true;
            // Unlike the named constructor, this one does not call SetEmbodied; that happens once
            // SetName gives the mirror a name.
            connection = conn;
        }

        /// <summary>A client's mirror of the named space.</summary>
        public ProximitySpace(DictionaryManager conn, string name)
            : base(null, name, true)
        {
            isvisible = true;
            connection = conn;
            SetEmbodied(true);
        }

        public override void SetName(string name)
        {
            // The name changes first, then SetEmbodied runs, leaving a renamed mirror in the same
            // state as one built by the named constructor.
            base.SetName(name);
            SetEmbodied(true);
        }

        /// <summary>
        /// Links the space to the shared dictionary: the server's space is written through the
        /// manager from then on; a client's mirror is only read from it.
        /// </summary>
        public void AddToSD(DictionaryManager dm)
        {
            connection = dm;
            // Only the server's space is attached for writing; a proxy keeps the manager just for
            // reading.
            if (!IsProxy) Attach(null, dm);
        }

        [Description("Gets the connection to the shared dictionary, or null.")]
        public DictionaryManager Connection
        {
            get { return connection; }
        }

        [Description("Writes the values of the space that changed since the last call to the shared dictionary.")]
        public void Publish()
        {
            Flush();
        }

        /// <summary>
        /// Takes a change of the shared dictionary into the mirror, as one update of the space.
        /// </summary>
        public override bool DispatchUpdate(string key, object value, bool removed)
        {
            BeginUpdate();
            // EndUpdate sits in finally, so the update is closed and OnEndUpdate runs even when
            // dispatch throws.
            try { return base.DispatchUpdate(key, value, removed); }
            finally { EndUpdate(); }
        }

        protected override bool OnDispatchUnhandled(string key, object value, bool removed)
        {
            Type type;
            string childname;
            GetChildSegment(key, out type, out childname);
            // A removal for an unknown child is not handled, so it never creates one.
            if (removed || type == null) return false;
            PresenceBase child = null;
            // Creating through the getters raises the Added events on the client as well.
            if (type == typeof(TrackedPresence)) child = GetPresence(childname);
            else if (type == typeof(DisplayPlane)) child = GetDisplay(childname);
            else if (type == typeof(Volume)) child = GetVolume(childname);
            else if (type == typeof(CaptureDevice)) child = GetDevice(childname);
            // A key of any other type leaves child null and returns false.
            return child != null && child.DispatchUpdate(key, value, removed);
        }

        internal override void RemoveChild(PresenceNode child)
        {
            // Removal is routed through the registries so that the dictionaries, the tree and the
            // Removed events stay in step; children of other kinds are ignored.
            if (child is TrackedPresence) RemovePresence(child.Name);
            else if (child is DisplayPlane) RemoveDisplay(child.Name);
            else if (child is Volume) RemoveVolume(child.Name);
            else if (child is CaptureDevice) RemoveDevice(child.Name);
        }

        public override string NodeType
        {
            get { return "room"; }
        }

        #region Axes and view
        [Description("Gets or sets the direction that counts as front in the room.")]
        public Vector3 AbsFront
        {
            get { return absfront; }
            set { absfront = value; }
        }

        [Description("Gets or sets the direction that counts as up in the room.")]
        public Vector3 AbsUp
        {
            get { return absup; }
            set { absup = value; }
        }

        [Description("Gets or sets the direction that counts as right in the room.")]
        public Vector3 AbsRight
        {
            get { return absright; }
            set { absright = value; }
        }

        [Description("Gets or sets the point the view of the room turns about.")]
        public Vector3 Centre
        {
            get { return centre; }
            set { centre = value; }
        }

        [Description("Gets or sets whether the room is being calibrated, so that the view follows its axes.")]
        public bool IsCalibrating
        {
            get { return iscalibrating; }
            set { iscalibrating = value; }
        }

        [Description("Points a view at the room: its up axis and its centre.")]
        public void ApplyRenderPerspective(IRenderMediator r)
        {
            // Only the up axis and the centre are applied; front and right do not affect the view.
            r.Up = absup;
            r.Centre = centre;
        }

        public override void Render(IRenderMediator r)
        {
            base.Render(r);
            if (Renderred != null) Renderred(r);
        }
        #endregion

        #region Collections
        public IEnumerable<TrackedPresence> Presences
        {
            // Each collection property returns a copy taken under the lock, so callers iterate
            // without holding it and may remove items while iterating, as ClearVolumes does.
            get { lock (presences) return new List<TrackedPresence>(presences.Values); }
        }

        public IEnumerable<DisplayPlane> Displays
        {
            get { lock (displays) return new List<DisplayPlane>(displays.Values); }
        }

        public IEnumerable<Volume> Volumes
        {
            get { lock (volumes) return new List<Volume>(volumes.Values); }
        }

        public IEnumerable<CaptureDevice> Devices
        {
            get { lock (devices) return new List<CaptureDevice>(devices.Values); }
        }

        public object DisplayLock
        {
            // This is the dictionary that the display add, remove and rename paths lock on. Code
            // holding it blocks those changes.
            get { return displays; }
        }

        /// <summary>
        /// Gets the item of the name from the collection, creating it (and raising the added
        /// event) when there is none.
        /// </summary>
        private T GetItem<T>(Dictionary<string, T> items, string name, Func<T> create, Delegate added) where T : PresenceBase
        {
            T item;
            lock (items)
            {
                // An existing item is returned without an event, so Added fires once per name.
                if (items.TryGetValue(name, out item)) return item;
                // The item is constructed while the registry lock is held.
                item = create();
                items.Add(name, item);
            }
            // Attaching and raising the event happen after the lock is released, so handlers run
            // without it held.
            AddNode(item);
            // An item created mid-update joins that update, so it is ended with its siblings.
            if (IsUpdating) item.BeginUpdate();
            // DynamicInvoke passes (space, item) to each handler and wraps any handler exception
            // in a TargetInvocationException.
            if (added != null) added.DynamicInvoke(this, item);
            return item;
        }

        private void RemoveItem<T>(Dictionary<string, T> items, string name, Delegate removed) where T : PresenceBase
        {
            T item;
            lock (items)
            {
                // An unknown name returns silently with no event.
                if (!items.TryGetValue(name, out item)) return;
                items.Remove(name);
            }
            RemoveNode(item);
            if (removed != null) removed.DynamicInvoke(this, item);
        }

        private void RenameItem<T>(Dictionary<string, T> items, string oldname, string newname, Delegate updated) where T : PresenceBase
        {
            T item;
            lock (items)
            {
                // No-op when the old name is missing or the new one is taken. Because keys ignore
                // case, renaming "a" to "A" also finds the new name taken and does nothing.
                if (!items.TryGetValue(oldname, out item) || items.ContainsKey(newname)) return;
                items.Remove(oldname);
                // The item is renamed between the remove and the add while the lock is held, so
                // other threads never see the item missing.
                item.SetName(newname);
                items.Add(newname, item);
            }
            if (updated != null) updated.DynamicInvoke(this, item);
        }

        [Description("Gets the presence of the name, creating it when there is none.")]
        public TrackedPresence GetPresence(string name)
        {
            // The factory runs only when no presence of that name exists.
            return GetItem(presences, name, () => new TrackedPresence(this, name), PresenceAdded);
        }

        [Description("Removes the presence of the name.")]
        public void RemovePresence(string name)
        {
            RemoveItem(presences, name, PresenceRemoved);
        }

        public bool HasDisplay(string name) { lock (displays) return displays.ContainsKey(name); }
        public bool HasVolume(string name) { lock (volumes) return volumes.ContainsKey(name); }
        public bool HasDevice(string name) { lock (devices) return devices.ContainsKey(name); }

        public DisplayPlane GetDisplay(string name)
        {
            return GetItem(displays, name, () => new DisplayPlane(this, name), DisplayAdded);
        }

        public Volume GetVolume(string name)
        {
            return GetItem(volumes, name, () => new Volume(this, name), VolumeAdded);
        }

        public CaptureDevice GetDevice(string name)
        {
            return GetItem(devices, name, () => new CaptureDevice(this, name), DeviceAdded);
        }

        [Description("Creates or updates the display that the XML element names.")]
        public DisplayPlane GetDisplay(XmlElement xe)
        {
            DisplayPlane d = GetDisplay(xe.GetAttribute("name"));
            // DisplayAdded fires for a new display before its XML is loaded; DisplayUpdated then
            // reports the loaded values.
            d.FromXML(xe);
            if (DisplayUpdated != null) DisplayUpdated(this, d);
            return d;
        }

        [Description("Creates or updates the volume that the XML element names.")]
        public Volume GetVolume(XmlElement xe)
        {
            Volume v = GetVolume(xe.GetAttribute("name"));
            v.FromXML(xe);
            if (VolumeUpdated != null) VolumeUpdated(this, v);
            return v;
        }

        [Description("Creates or updates the device that the XML element names.")]
        public CaptureDevice GetDevice(XmlElement xe)
        {
            CaptureDevice d = GetDevice(xe.GetAttribute("name"));
            d.FromXML(xe);
            if (DeviceUpdated != null) DeviceUpdated(this, d);
            return d;
        }

        public void RemoveDisplay(string name) { RemoveItem(displays, name, DisplayRemoved); }
        public void RemoveVolume(string name) { RemoveItem(volumes, name, VolumeRemoved); }
        public void RemoveDevice(string name) { RemoveItem(devices, name, DeviceRemoved); }

        public void RenameDisplay(string oldname, string newname) { RenameItem(displays, oldname, newname, DisplayUpdated); }
        public void RenameVolume(string oldname, string newname) { RenameItem(volumes, oldname, newname, VolumeUpdated); }
        public void RenameDevice(string oldname, string newname) { RenameItem(devices, oldname, newname, DeviceUpdated); }

        public void ClearVolumes()
        {
            // Iterates a snapshot, so removing during the loop is allowed.
            foreach (Volume v in Volumes) RemoveVolume(v.Name);
        }

        public void ClearDevices()
        {
            foreach (CaptureDevice d in Devices) RemoveDevice(d.Name);
        }
        #endregion

        /// <summary>
        /// Raises PresenceUpdated for each presence that took a value in the update just ended.
        /// </summary>
        protected override void OnEndUpdate()
        {
            // With no subscribers, the scan over presences is skipped.
            if (PresenceUpdated == null) return;
            foreach (TrackedPresence p in Presences)
                if (p.IsBranchModified) PresenceUpdated(this, p);
        }

        #region Xml Serialization
        [Description("Serializes the room's axes and view into an XML document.")]
        public XmlDocument ToXML()
        {
            XmlDocument xdoc = new XmlDocument();
            // The document's root element is named "space" and carries the room's name; FromXML
            // reads the axes from its child elements.
            XmlElement xe = xdoc.CreateElement("space");
            xdoc.AppendChild(xe);
            xe.SetAttribute("name", Name);
            AddElement(xe, "front", ToText(absfront));
            AddElement(xe, "up", ToText(absup));
            AddElement(xe, "right", ToText(absright));
            AddElement(xe, "centre", ToText(centre));
            return xdoc;
        }

        [Description("Serializes the room with its displays, volumes and devices into an XML document.")]
        public XmlDocument ToSchemeXML()
        {
            // Each object's own document is imported deep, since XmlDocument nodes cannot be
            // appended across documents.
            XmlDocument xdoc = ToXML();
            XmlElement xe = xdoc.DocumentElement;
            foreach (DisplayPlane d in Displays) xe.AppendChild(xdoc.ImportNode(d.ToXML().DocumentElement, true));
            foreach (Volume v in Volumes) xe.AppendChild(xdoc.ImportNode(v.ToXML().DocumentElement, true));
            foreach (CaptureDevice d in Devices) xe.AppendChild(xdoc.ImportNode(d.ToXML().DocumentElement, true));
            return xdoc;
        }

        [Description("Loads the room from an XML document: the axes and view it holds, and any displays, volumes and devices.")]
        public void FromXML(XmlDocument xdoc)
        {
            XmlElement xe = xdoc.DocumentElement;
            // Missing elements keep their current values, so a file that holds only some axes
            // overrides only those.
            if (xe["front"] != null) absfront = ParseVector(xe["front"].InnerText);
            if (xe["up"] != null) absup = ParseVector(xe["up"].InnerText);
            if (xe["right"] != null) absright = ParseVector(xe["right"].InnerText);
            if (xe["centre"] != null) centre = ParseVector(xe["centre"].InnerText);
            foreach (XmlNode xn in xe.ChildNodes)
            {
                XmlElement model = xn as XmlElement;
                // Skips non-element nodes and the axis elements; only children named "model" are
                // loaded.
                if (model == null || model.Name != "model") continue;
                string type = model.GetAttribute("type");
                // Types are compared by full name, such as ProximityToolkit.Presence.DisplayPlane.
                // Unknown types are ignored, and objects already in the room that the file does
                // not list are kept.
                if (type == typeof(DisplayPlane).ToString()) GetDisplay(model);
                else if (type == typeof(Volume).ToString()) GetVolume(model);
                else if (type == typeof(CaptureDevice).ToString()) GetDevice(model);
            }
        }
        #endregion
    }
}
