/*
 * Models a ray that starts at its location and runs on without end along its direction.
 * Nearest-point queries therefore clamp to the start instead of extending backwards. Rendering,
 * projection and cloning all work from the location and direction held by the Line base.
 */
using System;
using System.ComponentModel;

using ProximityToolkit.Visualization;

namespace ProximityToolkit.Collision
{
    /// <summary>
    /// Collision class that represents a single-bounded line.
    /// </summary>
    [Description("Collision class that represents a single-bounded line.")]
    public class Ray : Line, ICloneable
    {
        public Ray(ITransformNode transformparent)
            : base(transformparent)
        {
            // Both constructors set the collision type to Line, not Ray.
            CollisionType = typeof(Line);
        }

        public Ray(ITransformNode transformparent, Vector3 origin, Vector3 direction)
            : base(transformparent, origin, direction)
        {
            CollisionType = typeof(Line);
        }

        [Description("Renders the collidible volume.")]
        public override void RenderCollidible(IRenderMediator r)
        {
            r.DrawPoint(location);
            // The ray is drawn as a segment 100 direction lengths long, scaled by the renderer's
            // ScaleFactor.
            r.DrawLine(new Vector3[] { location, location + direction * r.ScaleFactor * 100 }, false);
        }

        #region Line Members
        [Description("Gets the nearest point on the line to the specified vector.")]
        public override Vector3 NearestPoint(Vector3 point)
        {
            Vector3 v = point - location;
            // Projects onto the direction with t = v·d / |d|². With location (0,0,0), direction
            // (2,0,0) and point (4,3,0), t = 8 / 4 = 2, which gives (4,0,0).
            double t = v.DotProduct(Direction) / Math.Pow(Direction.Magnitude, 2);
            // Clamping at zero keeps the result on the ray. Point (-1,5,0) gives t = -0.5, which
            // becomes 0, so the location itself is returned.
            t = Math.Max(0, t);
            return location + t * direction;
        }
        #endregion

        #region ICloneable Members
        [Description("Clones the collision object.")]
        public override object Clone()
        {
            return new Ray(TransformParent, location, direction);
        }
        #endregion

        #region ICollidible Members
        [Description("Clones the collision object.")]
        public override ICollidible Clone(Matrix trans)
        {
            // The location is mapped as a point and the direction goes through the (true, false)
            // overload of Apply.
            return new Ray(TransformParent, trans.Apply(location), trans.Apply(direction, true, false));
        }
        #endregion
    }
}
