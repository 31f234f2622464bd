/*
 * Keeps a segment as the base line's start and unit direction plus a length. Set derives all of
 * them from two endpoints, and End is recomputed from them on each read. Nearest-point queries are
 * clamped to the two ends.
 */
using System;
using System.ComponentModel;

using ProximityToolkit.Visualization;

namespace ProximityToolkit.Collision
{
    /// <summary>
    /// Collision class that represents a line bounded at both ends: Location is the start, Direction
    /// the unit direction towards End, and Length the distance between them.
    /// </summary>
    [Description("Collision class that represents a line bounded at both ends.")]
    public class LineSegment : Line, ICloneable
    {
        private double length = 0;

        public LineSegment(ITransformNode transformparent)
            : base(transformparent)
        {
            CollisionType = typeof(Line);
        }

        public LineSegment(ITransformNode transformparent, Vector3 start, Vector3 end)
            : base(transformparent)
        {
            CollisionType = typeof(Line);
            Set(start, end);
        }

        public Vector3 End
        {
            get { return location + direction * length; }
        }

        public double Length
        {
            get { return length; }
        }

        public void Set(Vector3 start, Vector3 end)
        {
            location = start;
            direction = (end - start).Normalized;
            // For example, start (1,1,0) and end (4,5,0) give the difference (3,4,0), direction
            // (0.6,0.8,0) and length 5.
            length = (end - start).Magnitude;
        }

        [Description("Gets the nearest point on the segment to the specified vector.")]
        public override Vector3 NearestPoint(Vector3 point)
        {
            // The projection is clamped to [0, Length]. With the segment above, point (10,10,0)
            // projects to 12.6 and is clamped to 5, giving End (4,5,0), while (0,0,0) projects to
            // -1.4 and gives the start.
            double t = Math.Max(0, Math.Min(length, (point - location).DotProduct(direction)));
            return location + direction * t;
        }

        [Description("Renders the collidible volume.")]
        public override void RenderCollidible(IRenderMediator r)
        {
            r.DrawLine(new Vector3[] { location, End }, false);
        }

        [Description("Clones the collision object.")]
        public override object Clone()
        {
            return new LineSegment(TransformParent, location, End);
        }

        [Description("Clones the collision object.")]
        public override ICollidible Clone(Matrix trans)
        {
            // Both endpoints take the full transform, so the clone's length follows any scale in
            // it.
            return new LineSegment(TransformParent, trans.Apply(location), trans.Apply(End));
        }
    }
}
