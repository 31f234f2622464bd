/*
 * Holds the displays a presence carries as child DisplayPlane nodes keyed by name. An update names
 * a display. GetDisplay returns the existing child, or creates and attaches a new one, so the
 * first update for an unseen name both creates and places it. On a client, a dispatched key naming
 * an absent DisplayPlane child is handled the same way before the value is passed on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// Decorator to represent the displays that a presence carries, each a DisplayPlane that moves
    /// with it.
    /// </summary>
    [Description("Decorator to represent the displays carried by a presence.")]
    public class DisplayDecorator : DecoratorBase
    {
        public DisplayDecorator(IPresenceNode parent)
            : base(parent, "Displays")
        {
        }

        [Description("The displays of this decorator.")]
        public IEnumerable<DisplayPlane> Displays
        {
            get
            {
                // Children of any other kind are skipped. The enumeration is lazy, so it reads
                // Nodes while the caller iterates.
                foreach (IPresenceNode n in Nodes)
                    if (n is DisplayPlane) yield return (DisplayPlane)n;
            }
        }

        [Description("Updates a display from its corners: top left, top right, bottom left and bottom right.")]
        public bool Update(DecoratorUpdateArgs args, string displayname, Vector3[] corners)
        {
            // Only the first three corners are used by DisplayPlane.Update; the fourth is ignored.
            return GetDisplay(displayname).Update(args.Confidence, args.IsVisible, args.IsAbsolute, corners);
        }

        private DisplayPlane GetDisplay(string displayname)
        {
            DisplayPlane display = GetNode(displayname) as DisplayPlane;
            if (display == null)
            {
                display = new DisplayPlane(this, displayname);
                AddNode(display);
                // A display created in the middle of an update is put into the same update state
                // as its siblings.
                if (IsUpdating) display.BeginUpdate();
            }
            return display;
        }

        /// <summary>
        /// On a client, a display that the decorator does not hold yet is added.
        /// </summary>
        protected override bool OnDispatchUnhandled(string key, object value, bool removed)
        {
            Type type;
            string childname;
            GetChildSegment(key, out type, out childname);
            // Removals and keys for other child types stay unhandled, so a removal never creates a
            // display.
            if (removed || type != typeof(DisplayPlane)) return false;
            return GetDisplay(childname).DispatchUpdate(key, value, removed);
        }

        public override string ToString()
        {
            return "Displays";
        }
    }
}
