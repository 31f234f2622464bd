/*
 * Keeps a presence's named markers both in a name-keyed DataSet and as child nodes of the
 * decorator. GetMarker is the one place markers are created. It returns an existing child node of
 * that name or, only while in update mode, creates one, registers it in both places, puts it in
 * update mode and raises MarkerAdded. Update and remote dispatch both go through GetMarker, so an
 * update for an unknown name creates the marker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using ProximityToolkit.Visualization;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// Decorator to represent a collection of markers associated with a presence.
    /// </summary>
    [Description("Decorator to represent a collection of markers associated with a presence.")]
    public class MarkerDecorator : DecoratorBase, IMarkerCollection
    {
        [Description("Occurs when a marker is added to the collection.")]
        public event PresenceMarkerHandler MarkerAdded;

        private DataSet<IMarker> markers = new DataSet<IMarker>();

        public MarkerDecorator(IPresenceNode parent)
            : base(parent, "Markers")
        {
        }

        [Description("The collection of markers in this decorator.")]
        public IEnumerable<IMarker> Markers
        {
            get { return markers; }
        }

        [Description("Gets the marker at a particular index.")]
        public IMarker this[int index]
        {
            get { return markers[index]; }
        }

        [Description("Gets a new or existing marker with the specified name.")]
        public PresenceMarker GetMarker(string name)
        {
            IPresenceNode existing = GetNode(name);
            if (existing != null && existing is PresenceMarker)
            {
                return (PresenceMarker)existing;
            }
            else
            {
                // Creating a marker outside update mode throws, while returning an existing one
                // does not.
                if (!IsUpdating) { throw new Exception("Cannot modify value outside of update mode."); }
                PresenceMarker m = new PresenceMarker(this, name);
                // The marker is stored under its lower-cased name.
                markers.AddItem(m.Name.ToLower(), m);
                AddNode(m);
                // The new marker joins the decorator's update already in progress.
                if (IsUpdating) { m.BeginUpdate(); }
                if (MarkerAdded != null) { MarkerAdded(m); }
                return m;
            }
        }

        [Description("Updates a particular marker in this decorator.")]
        public bool Update(DecoratorUpdateArgs args, string markername, Vector3 newlocation)
        {
            PresenceMarker pm = GetMarker(markername);
            // Confidence, visibility and the absolute flag come from the shared args, and only the
            // location is specific to each marker.
            return pm.Update(args.Confidence, args.IsVisible, args.IsAbsolute, newlocation);
        }

        public override string ToString()
        {
            return Name;
        }

        [Description("Handle creating markers based on remote updates.")]
        protected override bool OnDispatchUnhandled(string key, object value, bool removed)
        {
            if (base.OnDispatchUnhandled(key, value, removed)) { return true; }

            // Removes this decorator's DictionaryKey from the key, trims slashes and splits off
            // the first path segment. For example, DictionaryKey + "/presencemarker_head/location"
            // yields the first segment presencemarker_head.
            string[] p = key.Replace(DictionaryKey, "").Trim('/').Split(new char[] { '/' }, 2);

            if (p.Length >= 1)
            {
                string[] marker = p[0].Split(new char[] { '_' }, 2);
                // The first segment must be the lower-cased class name presencemarker, an
                // underscore and the marker name. The whole original key is then passed to that
                // marker.
                if (marker.Length == 2 && marker[0].Equals(typeof(PresenceMarker).Name.ToLower()))
                {
                    return GetMarker(marker[1]).DispatchUpdate(key, value, removed);
                }
            }

            // Keys of any other shape stay unhandled.
            return false;
        }
        
        [Description("Callback that renders a visualization of this decorator's attributes.")]
        protected override void OnRender(IRenderMediator r)
        {
        }
    }
}
