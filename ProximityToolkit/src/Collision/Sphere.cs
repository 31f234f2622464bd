using System;

namespace ProximityToolkit.Collision {
    /// <summary>
    /// Collision object representing a sphere.
    /// </summary>
    [System.ComponentModel.Description("Collision object representing a sphere.")]
    public class Sphere : CollisionBase,ICloneable {
        #region Member Variables

        /// <summary>
        /// Starts as identity, so a sphere made with only a transform parent is a unit sphere
        /// centred at the origin.
        /// </summary>
        protected Matrix basis = Matrix.Identity(4);

        #endregion 
        #region Constructors
        /// <summary>
        /// Constructs a sphere positioned about the transform.
        /// </summary>
        /// <param name="transformparent">The world transform parent.</param>
        public Sphere(ITransformNode transformparent)
            : base(transformparent) {
        }

        /// <summary>
        /// Constructs a sphere.
        /// </summary>
        /// <param name="transformparent">The world transform parent.</param>
        /// <param name="centroid">The sphere centroid.</param>
        /// <param name="radius">The sphere radius.</param>
        public Sphere(ITransformNode transformparent, Vector3 centroid, double radius)
            : base(transformparent) {
            Set(centroid, radius);
        }

        /// <summary>
        /// Constructs a sphere.
        /// </summary>
        /// <param name="transformparent">The world transform parent.</param>
        /// <param name="centroid">The sphere centroid.</param>
        /// <param name="radius">The sphere radiusin each axis.</param>
        public Sphere(ITransformNode transformparent, Vector3 centroid, Vector3 radius)
            : base(transformparent) {
            Set(centroid, radius);
        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the centroid of the sphere.
        /// </summary>
        [System.ComponentModel.Description("The center point of the sphere.")]
        public Vector3 Centroid {
            // Centre and radii both live in this one matrix, so setting the centre keeps the
            // current axes and radii.
            get { return Matrix.GetTranslation(basis); }
            set { Matrix.SetTranslation(basis, value); }
        }

        /// <summary>
        /// Gets the radius of the sphere in each axis.
        /// </summary>
        [System.ComponentModel.Description("The radius of the sphere about the centroid in the X, Y, and Z directions.")]
        public Vector3 Radius {
            // Radii come from the matrix scale, not the diagonal entries that XRadius, YRadius and
            // ZRadius read.
            get { return Matrix.GetScale(basis); }
        }

        /// <summary>
        /// Gets or sets the space of this sphere. 
        /// </summary>
        [System.ComponentModel.Description("The transformation matrix defining this sphere.")]
        public Matrix Basis {
            get { return basis; }
            set { basis = value; }
        }
        /// <summary>
        /// Gets the radius of the elliptoid along the X axis.
        /// </summary>
        [System.ComponentModel.Description("Gets the radius of the elliptoid along the X axis.")]
        public double XRadius {
            // This reads the diagonal entry directly. It equals the X radius only while the axes
            // are unrotated, as the two-argument Set overloads build them.
            get { return basis[0, 0]; }
        }

        /// <summary>
        /// Gets the radius of the elliptoid along the Y axis.
        /// </summary>
        [System.ComponentModel.Description("Gets the radius of the elliptoid along the Y axis.")]
        public double YRadius {
            get { return basis[1, 1]; }
        }

        /// <summary>
        /// Gets the radius of the elliptoid along the Z axis.
        /// </summary>
        [System.ComponentModel.Description("Gets the radius of the elliptoid along the Z axis.")]
        public double ZRadius {
            get { return basis[2, 2]; }
        }

        /// <summary>
        /// Gets the volume of the ellipsoid.
        /// </summary>
        [System.ComponentModel.Description("Gets the volume of the ellipsoid.")]
        public double Volume {
            get {
                // For radii 1, 2 and 3 this gives 4/3 * pi * 6 = 8 * pi, about 25.13. The diagonal
                // is used, so the same rotation rule as XRadius applies.
                return 4.0 / 3.0 * Math.PI * basis[0, 0] * basis[1, 1] * basis[2, 2];
            }
        }

        /// <summary>
        /// Gets whether the elliptoid is disc-shaped.
        /// </summary>
        [System.ComponentModel.Description("Gets whether the elliptoid is disc-shaped.")]
        public bool IsOblate {
            get {
                var radius = Radius;
                // Exact double equality is used, so radii 3, 3, 1 count as oblate, but 3,
                // 3.0000001, 1 count as scalene. Because the third radius must be strictly
                // smaller, IsOblate and IsProlate are never both true.
                if ((radius.X == radius.Y && radius.Z < radius.Y)
                 || (radius.X == radius.Z && radius.Y < radius.Z)
                 || (radius.Y == radius.Z && radius.X < radius.Y))
                    return true;
                else return false;

            }
        }

        /// <summary>
        /// Gets whether the elliptoid is football-shaped.
        /// </summary>
        [System.ComponentModel.Description("Gets whether the elliptoid is football-shaped.")]
        public bool IsProlate {
            get {
                var radius = Radius;
                // This mirrors IsOblate with the third radius strictly larger, so radii 1, 1, 3
                // count as prolate.
                if ((radius.X == radius.Y && radius.Z > radius.Y)
                 || (radius.X == radius.Z && radius.Y > radius.Z)
                 || (radius.Y == radius.Z && radius.X > radius.Y))
                    return true;
                else return false;

            }
        }

        /// <summary>
        /// Gets whether the elliptoid is sphere-shaped.
        /// </summary>
        [System.ComponentModel.Description("Gets whether the elliptoid is sphere-shaped.")]
        public bool IsSphere {
            get {
                var radius = Radius;
                // Exact equality again, so only radii set to the same value count as a sphere.
                return radius.X == radius.Y && radius.Y == radius.Z;
            }
        }


        /// <summary>
        /// Gets whether the elliptoid is scalene, meaning all three dimensions are unequal.
        /// </summary>
        [System.ComponentModel.Description("Gets whether the elliptoid is scalene, meaning all three dimensions are unequal.")]
        public bool IsScalene {
            get {
                var radius = Radius;
                // Any two equal radii make this false, so each shape is exactly one of sphere,
                // oblate, prolate or scalene.
                return radius.X != radius.Y && radius.Y != radius.Z && radius.X != radius.Z;

            }
        }

        /// <summary>
        /// Gets the surface area of the ellipsoid.
        /// </summary>
        [System.ComponentModel.Description("Gets the surface area of the ellipsoid.")]
        public double SurfaceArea {
            get {
                var radius = Radius;
                // For radius 2 this gives 16 * pi, about 50.27.
                if (IsSphere) return System.Math.PI * 4.0 * radius.X * radius.X;

                var e = 0.0;
                // The angle is taken from the ratio of the smallest to the largest radius, whichever
                // axes they lie on. The scalene case never uses it, because the approximation below
                // ignores it.
                var ratio = System.Math.Min(System.Math.Min(radius.X, radius.Y), radius.Z) / System.Math.Max(System.Math.Max(radius.X, radius.Y), radius.Z);
                if (IsOblate || IsProlate || IsScalene) e = System.Math.Acos(ratio);

                if (IsOblate) {
                    // For an oblate shape, a is the largest radius and b is the smallest.
                    var a = System.Math.Max(System.Math.Max(radius.X, radius.Y), radius.Z);
                    var b = System.Math.Min(System.Math.Min(radius.X, radius.Y), radius.Z);
                    var sine = System.Math.Sin(e);
                    // This is the inverse hyperbolic tangent of the sine, built from logarithms:
                    // 0.5 * ln((1 + s) / (1 - s)).
                    var arctanh = (System.Math.Log(1 + sine) - System.Math.Log(1 - sine)) / 2.0;
                    return 2.0 * System.Math.PI * (a * a + b * b * arctanh / sine);
                }
                if (IsProlate) {
                    // For a prolate shape the roles swap: a is the smallest radius and b is the
                    // largest.
                    var a = System.Math.Min(System.Math.Min(radius.X, radius.Y), radius.Z);
                    var b = System.Math.Max(System.Math.Max(radius.X, radius.Y), radius.Z);
                    return 2.0 * System.Math.PI * (a * a + b * b * e / System.Math.Tan(e));
                }
                // must be a triaxial ellipsoid; use an approximation
                var p = 1.6075;
                // This is the p-power mean approximation with p = 1.6075. For equal radii r it
                // reduces to 4 * pi * r * r, which matches the sphere case.
                var axp = System.Math.Pow(radius.X, p);
                var ayp = System.Math.Pow(radius.Y, p);
                var azp = System.Math.Pow(radius.Z, p);
                return System.Math.PI * 4.0 * System.Math.Pow((axp * ayp + axp * azp + ayp * azp) / 3.0, 1.0 / p);
            }
        }

        #endregion
        #region Methods
        /// <summary>
        /// Sets the geometry data.
        /// </summary>
        /// <param name="centroid">Sphere centroid.</param>
        /// <param name="radius">Sphere radius.</param>
        [System.ComponentModel.Description("Sets the geometry data.")]
        public void Set(Vector3 centroid, double radius) {
            // Equal radii on the three diagonal entries, with the centroid as translation.
            basis = Matrix.Basis(new Vector3(radius, 0.0, 0.0), new Vector3(0.0, radius, 0.0), new Vector3(0.0, 0.0, radius), centroid);
        }

        /// <summary>
        /// Sets the geometry data.
        /// </summary>
        /// <param name="centroid">The sphere centroid.</param>
        /// <param name="radius">The sphere radius in each axis.</param>
        [System.ComponentModel.Description("Sets the geometry data.")]
        public void Set(Vector3 centroid, Vector3 radius) {
            basis = Matrix.Basis(new Vector3(radius.X, 0.0, 0.0), new Vector3(0.0, radius.Y, 0.0), new Vector3(0.0, 0.0, radius.Z), centroid);
        }

        /// <summary>
        /// Sets the geometry data.
        /// </summary>
        /// <param name="centroid">Sphere centroid.</param>
        /// <param name="xaxis">Sphere x axis orientation and magnitude.</param>
        /// <param name="yaxis">Sphere y axis orientation and magnitude.</param>
        /// <param name="zaxis">Sphere z axis orientation and magnitude.</param>
        [System.ComponentModel.Description("Sets the geometry data.")]
        public void Set(Vector3 centroid, Vector3 xaxis, Vector3 yaxis, Vector3 zaxis) {
            // These axes may be rotated or skewed. Their lengths then set the radii, while the
            // diagonal readers return only the diagonal entries.
            basis = Matrix.Basis(xaxis, yaxis, zaxis, centroid);
        }

        /// <summary>
        /// Renders the collidible volume.
        /// </summary>
        /// <param name="r">Rendering instance.</param>
        [System.ComponentModel.Description("Renders the collidible volume.")]
        public override void RenderCollidible(ProximityToolkit.Visualization.IRenderMediator r) {
            // Push and pop keep the caller's matrix stack unchanged.
            r.PushMatrix();
            r.MultMatrix(basis);
            // A unit sphere is drawn, and the basis scales, orients and places it. The 8 by 8
            // tessellation is coarse and only meant for display.
            r.DrawSphere(1.0f, 8, 8);
            r.PopMatrix();
        }

        /// <summary>
        /// Gets whether a point is within the sphere.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>True if it is inside, false otherwise.</returns>
        [System.ComponentModel.Description("Gets whether a point is within the sphere.")]
        public bool Contains(Vector3 point) {
            // transform the point into ellipsoid coordinates
            var relative = basis.Inverse.Apply(point);
            // see if it is within the canonical sphere volume, which the inverse puts at the origin
            return relative.Magnitude <= 1.0;
        }

        /// <summary>
        /// Clones the collision object.
        /// </summary>
        /// <returns>Cloned collision object.</returns>
        [System.ComponentModel.Description("Clones the collision object.")]
        public override object Clone() {
            // The clone is rebuilt from centre and scale, so it always has unrotated axes, even if
            // this sphere was set from rotated axes.
            return new Sphere(this.TransformParent, Centroid, Radius);
        }

        /// <summary>
        /// Clones the collision object and transforms the clone.
        /// </summary>
        /// <param name="trans">Transform.</param>
        /// <returns>Cloned and transformed collision object.</returns>
        [System.ComponentModel.Description("Clones the collision object.")]
        public override ICollidible Clone(Matrix trans) {
            // Only the centre is transformed by the given matrix. Its rotation and scale do not
            // affect the clone, which keeps this sphere's radii.
            return new Sphere(this.TransformParent, trans.Apply(Centroid), this.Radius);
        }
        #endregion
    }
}
