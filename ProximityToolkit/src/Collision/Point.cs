/*
 * Holds one location, set only in the constructor, which is drawn as a point and cloned either as
 * it is or moved by a transform.
 */
using System;
using System.ComponentModel;

using ProximityToolkit.Visualization;

namespace ProximityToolkit.Collision
{
    /// <summary>
    /// Collision class that represents a single point.
    /// </summary>
    [Description("Collision class that represents a single point.")]
    public class Point : CollisionBase, ICloneable
    {
        private Vector3 location;

        public Point(ITransformNode transformparent, Vector3 location)
            : base(transformparent)
        {
            this.location = location;
        }

        public Vector3 Location
        {
            get { return location; }
        }

        [Description("Renders the collidible volume.")]
        public override void RenderCollidible(IRenderMediator r)
        {
            r.DrawPoint(location);
        }

        [Description("Clones the collision object.")]
        public override object Clone()
        {
            return new Point(TransformParent, location);
        }

        [Description("Clones the collision object.")]
        public override ICollidible Clone(Matrix trans)
        {
            // Both the rotation and the translation of the transform apply, and the clone keeps
            // the same transform parent.
            return new Point(TransformParent, trans.Apply(location));
        }
    }
}
