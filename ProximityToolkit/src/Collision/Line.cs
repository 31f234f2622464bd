/*
 * Models an infinite line as a location and a direction, which the full constructor keeps at unit
 * length. The line finds nearest points and is drawn or cloned through a transform.
 */
using System;
using System.ComponentModel;

using ProximityToolkit.Visualization;

namespace ProximityToolkit.Collision
{
    /// <summary>
    /// Collision class that represents an unbounded line through a point, with a unit direction.
    /// </summary>
    [Description("Collision class that represents an unbounded line.")]
    public class Line : CollisionBase, ICloneable
    {
        protected Vector3 location = new Vector3();
        protected Vector3 direction = new Vector3(1, 0, 0);

        public Line(ITransformNode transformparent)
            : base(transformparent)
        {
        }

        public Line(ITransformNode transformparent, Vector3 origin, Vector3 direction)
            : base(transformparent)
        {
            this.location = origin;
            // A unit direction lets NearestPoint use the dot product directly as a distance along
            // the line.
            this.direction = direction.Normalized;
        }

        public Vector3 Location
        {
            get { return location; }
        }

        public Vector3 Direction
        {
            get { return direction; }
        }

        [Description("Gets the nearest point on the line to the specified vector.")]
        public virtual Vector3 NearestPoint(Vector3 point)
        {
            // Projects the point onto the line: with location (0,0,0), direction (1,0,0) and point
            // (3,4,0), the dot product is 3 and the result is (3,0,0).
            return location + direction * (point - location).DotProduct(direction);
        }

        [Description("Renders the collidible volume.")]
        public override void RenderCollidible(IRenderMediator r)
        {
            // An unbounded line cannot be drawn, so it is drawn 100 scaled units each way.
            Vector3 reach = direction * r.ScaleFactor * 100;
            r.DrawLine(new Vector3[] { location - reach, location + reach }, false);
        }

        [Description("Clones the collision object.")]
        public override object Clone()
        {
            return new Line(TransformParent, location, direction);
        }

        [Description("Clones the collision object.")]
        public override ICollidible Clone(Matrix trans)
        {
            // The direction takes only the rotation part, since translation must not move a
            // direction; the constructor normalises it again after any scale.
            return new Line(TransformParent, trans.Apply(location), trans.Apply(direction, true, false));
        }
    }
}
