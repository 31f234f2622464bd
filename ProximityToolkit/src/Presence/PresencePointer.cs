/*
 * Tracks a pointing ray made of a location and a unit direction. It also keeps incline and azimuth
 * angles measured against the axes of the enclosing ProximitySpace. Data-source updates pass the
 * confidence gate; MergeUpdate takes another pointer's ray through a transformation without that
 * gate. Both paths end in Set, which normalizes the direction and recomputes the angles, so the
 * ray and its angles stay consistent. Location and direction are published as child properties,
 * and the pointer draws as a line.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using ProximityToolkit.Visualization;

namespace ProximityToolkit.Presence
{
    /// <summary>Represents a pointer of a presence: a location and the direction it points in.</summary>
    [Description("Represents a pointer of a presence.")]
    public class PresencePointer : PresenceBase, IPointer
    {
        private Vector3 location = new Vector3();
        /// <summary>
        /// Points along +X until the first update; the angles stay at their defaults until then.
        /// </summary>
        private Vector3 direction = new Vector3(1, 0, 0);
        private Angle incline = new Angle();
        private Angle azimuth = new Angle();
        /// <summary>
        /// Zero until set; this class stores the value but never reads it.
        /// </summary>
        private double touchdistance = 0;

        public PresencePointer(IPresenceNode parent, string name)
            : base(parent, name, parent.IsProxy)
        {
        }

        [Description("Gets the origin of the pointer.")]
        public Vector3 Location
        {
            get { return location; }
        }

        [Description("Gets the unit direction of the pointer.")]
        public Vector3 Direction
        {
            get { return direction; }
        }

        [Description("Gets the angle of the pointer above the horizontal plane.")]
        public Angle InclineAngle
        {
            get { return incline; }
        }

        [Description("Gets the angle of the pointer about the vertical axis.")]
        public Angle AzimuthAngle
        {
            get { return azimuth; }
        }

        [Description("Gets or sets the distance within which pointing at an object counts as touching it.")]
        public double TouchDistance
        {
            get { return touchdistance; }
            set { touchdistance = value; }
        }

        [Description("Updates the pointer from a data source.")]
        public bool Update(float confidence, bool visible, bool absolute, Vector3 newlocation, Vector3 newdirection)
        {
            if (!Accept(confidence, visible, absolute)) return false;
            // An accepted but invisible update keeps the previous ray.
            if (visible) Set(newlocation, newdirection);
            return true;
        }

        [Description("Takes the location and direction of another pointer, carried through a transformation.")]
        public void MergeUpdate(IPointer source, Matrix transform)
        {
            // Skips Accept, so the merged ray replaces this one whatever its confidence.
            Set(transform.Apply(source.Location), transform.Apply(source.Direction, true, false));
        }

        private void Set(Vector3 newlocation, Vector3 newdirection)
        {
            location = newlocation;
            direction = newdirection.Normalized;
            // Incline and azimuth are taken against the axes of the space the pointer is in.
            ProximitySpace ps = GetNodeRoot(typeof(ProximitySpace)) as ProximitySpace;
            Angle roll;
            // Without a ProximitySpace root, incline and azimuth keep their previous values while
            // location and direction change. The roll is computed but discarded.
            if (ps != null)
                Vector3.GetInclineAzimuthRoll(ps.AbsFront, ps.AbsUp, ps.AbsRight, direction, ps.AbsUp, out incline, out azimuth, out roll);
        }

        protected override void InitProperties()
        {
            base.InitProperties();
            AddNode(new PresenceProperty(this, this, "Location"));
            AddNode(new PresenceProperty(this, this, "Direction"));
        }

        public override void OnRender(IRenderMediator r)
        {
            if (IsVisible)
                r.DrawLine(new Vector3[] { location, location + direction * r.ScaleFactor * 50 }, BranchSelected ? 3f : 2f, BranchSelected ? Color.White : Color.Magenta);
        }

        public override string NodeType
        {
            get { return "pointer"; }
        }
    }
}
