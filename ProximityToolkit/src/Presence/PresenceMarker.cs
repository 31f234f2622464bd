/*
 * Holds one marker's position. Updates pass through the confidence gate, and only visible ones
 * move the marker, so a hidden marker keeps its last location. The location is exposed as a named
 * child property, and the marker draws itself as a point.
 */
using System.ComponentModel;
using System.Drawing;

using ProximityToolkit.Visualization;

namespace ProximityToolkit.Presence
{
    /// <summary>Represents a single tracked marker of a presence.</summary>
    [Description("Represents a single tracked marker of a presence.")]
    public class PresenceMarker : PresenceBase, IMarker
    {
        private Vector3 location = new Vector3();

        public PresenceMarker(IPresenceNode parent, string name)
            : base(parent, name, parent.IsProxy)
        {
        }

        [Description("Gets the location of the marker.")]
        public Vector3 Location
        {
            get { return location; }
        }

        [Description("Updates the marker from a data source.")]
        public bool Update(float confidence, bool visible, bool absolute, Vector3 newlocation)
        {
            if (!Accept(confidence, visible, absolute)) return false;
            // The location is stored as given; the absolute flag reaches only Accept.
            if (visible) location = newlocation;
            return true;
        }

        protected override void InitProperties()
        {
            // The base properties are added first, then Location.
            base.InitProperties();
            AddNode(new PresenceProperty(this, this, "Location"));
        }

        public override void OnRender(IRenderMediator r)
        {
            if (IsVisible)
                r.DrawPoints(new Vector3[] { location }, BranchSelected ? 8f : 4f, BranchSelected ? Color.White : Color.Yellow);
        }

        public override string NodeType
        {
            get { return "marker"; }
        }
    }
}
