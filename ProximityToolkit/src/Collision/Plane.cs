using System;

namespace ProximityToolkit.Collision
{
    /// <summary>
    /// Collision class representing an unbounded plane.
    /// </summary>
    [System.ComponentModel.Description("Collision class representing an unbounded plane.")]
    public class Plane : CollisionBase, ICloneable
    {
        /// <summary>
        /// The basis maps plane coordinates to world coordinates: the X and Y columns span the
        /// surface, Z is the normal and the translation is the origin.
        /// </summary>
        protected Matrix basis = Matrix.Identity(4);
        /// <summary>
        /// Point and normal are cached from the basis by Set, so they must only change through Set
        /// to stay consistent with it.
        /// </summary>
        protected Vector3 point = new Vector3(), normal = new Vector3();

        /// <summary>
        /// Creats a new instance of a Plane class.
        /// </summary>
        /// <param name="transformparent">The transform parent of the plane</param>
        public Plane(ITransformNode transformparent)
            : base(transformparent)
        {
        }

        /// <summary>
        /// Creates a new instance of the Plane class.
        /// </summary>
        /// <param name="transformparent">Sets the transform parent for the plane.</param>
        /// <param name="point">Sets the centroid of the plane surface.</param>
        /// <param name="xaxis">Sets the X-axis of the plane surface.</param>
        /// <param name="yaxis">Sets the Y-axis of the plane surface.</param>
        public Plane(ITransformNode transformparent, Vector3 point, Vector3 xaxis, Vector3 yaxis) : base(transformparent)
        {
            Set(point, xaxis, yaxis);
        }

        /// <summary>
        /// Gets or sets the coordinate transformation for this plane.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the coordinate transformation for this plane.")]
        public Matrix Basis
        {
            get
            {
                return basis;
            }
            set
            {
                Set(value);
            }
        }

        /// <summary>
        /// Gets a representative normal to the plane surface.
        /// </summary>
        [System.ComponentModel.Description("Gets a representative normal to the plane surface.")]
        public ProximityToolkit.Vector3 Normal
        {
            get { return normal; }
        }

        /// <summary>
        /// Gets a representative point on the plane.
        /// </summary>
        [System.ComponentModel.Description("Gets a representative point on the plane.")]
        public ProximityToolkit.Vector3 Point
        {
            get { return point; }
        }

        /// <summary>
        /// Gets the X-axis that defines the plane coordinate space.
        /// </summary>
        [System.ComponentModel.Description("Gets the X-axis that defines the plane coordinate space.")]
        public ProximityToolkit.Vector3 XAxis
        {
            get { return basis.XAxis; }
        }

        /// <summary>
        /// Gets the Y-axis that defines the plane coordinate space.
        /// </summary>
        [System.ComponentModel.Description("Gets the Y-axis that defines the plane coordinate space.")]
        public ProximityToolkit.Vector3 YAxis
        {
            get { return basis.YAxis; }
        }

        /// <summary>
        /// Sets the plane geometry.
        /// </summary>
        /// <param name="newbasis">The new coordinate transformation for this plane.</param>
        [System.ComponentModel.Description("Sets the plane geometry.")]
        public virtual void Set(Matrix newbasis)
        {
            // A zero normal would make every dot-product test against this plane meaningless, so a
            // degenerate basis is refused here, before the fields are assigned.
            if (newbasis.ZAxis.Normalized.Magnitude == 0) { throw new Exception("Invalid surface normal."); }
            basis = newbasis;
            // The origin of plane space is the translation of the basis, so ToPlane(point) is
            // (0,0,0).
            point = Matrix.GetTranslation(newbasis);
            // The Z axis is normalised, so Normal is unit length even when the basis is scaled.
            // Only a zero Z axis is rejected above.
            normal = basis.ZAxis.Normalized;
        }

        /// <summary>
        /// Sets the plane geometry.
        /// </summary>
        /// <param name="point">The new centroid of the plane surface.</param>
        /// <param name="xaxis">The new X-axis of the plane surface.</param>
        /// <param name="yaxis">The new Y-axis of the plane surface.</param>
        [System.ComponentModel.Description("Sets the plane geometry.")]
        public virtual void Set(Vector3 point, Vector3 xaxis, Vector3 yaxis)
        {
            // Z is the unit cross product of the axes. Parallel or zero axes give a zero Z, which
            // throws inside Set(Matrix). X and Y keep their lengths, so they set the scale of
            // plane units.
            Set(Matrix.Basis(xaxis, yaxis, xaxis.CrossProduct(yaxis).Normalized, point));
        }

        /// <summary>
        /// Transforms a vector into this plane's coordinate space.
        /// </summary>
        /// <param name="v">The vector to transform</param>
        /// <returns>The transformed vector.</returns>
        [System.ComponentModel.Description("Transforms a vector into this plane's coordinate space.")]
        public Vector3 ToPlane(Vector3 v)
        {
            // The inverse is computed on every call. The Z of the result is the offset from the
            // surface in plane units, and it is 0 exactly on the plane.
            return basis.Inverse.Apply(v);
        }

        /// <summary>
        /// Transforms a vector out of this plane's coordinate space.
        /// </summary>
        /// <param name="v">The vector to transform</param>
        /// <returns>The transformed vector.</returns>
        [System.ComponentModel.Description("Transforms a vector out of this plane's coordinate space.")]
        public Vector3 FromPlane(Vector3 v)
        {
            return basis.Apply(v);
        }

        /// <summary>
        /// Renders the collidible volume.
        /// </summary>
        /// <param name="r">The graphics driver to use for rendering.</param>
        [System.ComponentModel.Description("Renders the collidible volume.")]
        public override void RenderCollidible(Visualization.IRenderMediator r)
        {
            // Axis guides are 100 units each way and the normal is 25 units, both multiplied by
            // the renderer scale factor so they keep a fixed screen size.
            Vector3 xax = (XAxis * r.ScaleFactor) * 100;
            Vector3 yax = (YAxis * r.ScaleFactor) * 100;

            r.DrawPoint(point);
            r.DrawLine(new Vector3[] { point, point + (normal * r.ScaleFactor) * 25 }, false);
            r.DrawLine(new Vector3[] { point - xax, point + xax }, false);
            r.DrawLine(new Vector3[] { point - yax, point + yax }, false);
        }

        /// <summary>
        /// Clones the collision object.
        /// </summary>
        /// <returns>A clone of the collision object.</returns>
        [System.ComponentModel.Description("Clones the collision object.")]
        public override object Clone()
        {
            // Rebuilds from point and axes rather than copying the basis, so the Z axis is
            // recomputed as the unit cross product.
            return new Plane(this.TransformParent, point, XAxis, YAxis);
        }

        /// <summary>
        /// Clones the collision object.
        /// </summary>
        /// <param name="trans">The transformation to apply to the cloned volume.</param>
        /// <returns>A clone of the collision object with the desired transformation.</returns>
        [System.ComponentModel.Description("Clones the collision object.")]
        public override ICollidible Clone(Matrix trans)
        {
            // Axes are transformed as directions (the flags given to Apply) while the point takes
            // the full transform, so translation moves only the origin.
            return new Plane(this.TransformParent, trans.Apply(point), trans.Apply(XAxis, true, false), trans.Apply(YAxis, true, false));
        }
    }
}
