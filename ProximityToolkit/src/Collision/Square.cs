/*
 * Models a parallelogram patch of a plane, spanned from a top-left corner by an x edge and a y
 * edge. Each change goes through Set(Matrix). It updates the base plane and then recomputes the
 * four corners, the four edge segments and the center from the basis, so these cached values stay
 * in step. Width, Height and the 2D bounds come from the axes and corners, and Contains tests
 * points against those bounds in plane coordinates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using ProximityToolkit.Visualization;

namespace ProximityToolkit.Collision
{
    /// <summary>
    /// Collision class representing a plane bounded by 4 corners.
    /// </summary>
    [Description("Collision class representing a plane bounded by 4 corners.")]
    public class Square : Plane
    {
        /// <summary>
        /// Set refills this array in place. Corners hands out the same array, so callers see later
        /// changes and can alter it directly.
        /// </summary>
        private Vector3[] corners = new Vector3[4];
        private LineSegment[] edges = new LineSegment[4];
        internal Vector3 center = new Vector3();

        public Square(ITransformNode transformparent)
            : base(transformparent)
        {
        }

        public Square(ITransformNode transformparent, Vector3 topleft, Vector3 xedge, Vector3 yedge)
            : base(transformparent)
        {
            Set(topleft, xedge, yedge);
        }

        [Description("Returns the set of corners of the plane square.")]
        public Vector3[] Corners
        {
            get { return corners; }
        }

        [Description("Returns the collection of edges of the plane square.")]
        public IEnumerable<LineSegment> Edges
        {
            get { return edges; }
        }

        [Description("Returns the location of the center of the display in world coordinates.")]
        public Vector3 Center
        {
            get { return center; }
        }

        [Description("Returns the width of the display in world units.")]
        public double Width
        {
            get { return XAxis.Magnitude; }
        }

        [Description("Returns the height of the display in world units.")]
        public double Height
        {
            get { return YAxis.Magnitude; }
        }

        [Description("Returns the coordinates of the top left-hand corner of the display area, in plane coordinates.")]
        public PointF Location
        {
            get
            {
                // Gives the offset of the top-left corner from the plane's point, keeping only X
                // and Y and dropping Z.
                Vector3 cv = corners[0] - point;
                return new PointF((float)cv.X, (float)cv.Y);
            }
        }

        [Description("Returns the size of the display area in world units.")]
        public SizeF Size
        {
            get { return new SizeF((float)Width, (float)Height); }
        }

        [Description("Returns the bounds of the plane.")]
        public RectangleF Bounds
        {
            get { return new RectangleF(Location, Size); }
        }

        [Description("Gets the square area of the plane.")]
        public double Area
        {
            get { return Width * Height; }
        }

        [Description("Gets the surface area of the plane.")]
        public double SurfaceArea
        {
            get { return Width * Height; }
        }

        [Description("Retrieves the coordinate at the requested index, with bounds checking.")]
        public Vector3 GetCorner(int index)
        {
            if (index < 0 || index > 3)
            {
                // Indices outside 0 to 3 raise ArgumentException rather than the array's own index
                // exception.
                throw new ArgumentException("Invalid corner index.");
            }

            return corners[index];
        }

        [Description("Sets the geometry data.")]
        public override void Set(Vector3 topleft, Vector3 xedge, Vector3 yedge)
        {
            // Passes the two edges, their normalized cross product as the normal, and the top-left
            // corner as origin to Matrix.Basis, then defers to Set(Matrix).
            Set(Matrix.Basis(xedge, yedge, xedge.CrossProduct(yedge).Normalized, topleft));
        }

        [Description("Sets the geometry data.")]
        public override void Set(Matrix newbasis)
        {
            base.Set(newbasis);

            // Mapping the unit square's corners through the basis gives 0 as top-left, 1 as the
            // end of the x edge, 2 as the end of the y edge and 3 as the far diagonal corner.
            corners[0] = basis.Apply(new Vector3(0, 0, 0));
            corners[1] = basis.Apply(new Vector3(1, 0, 0));
            corners[2] = basis.Apply(new Vector3(0, 1, 0));
            corners[3] = basis.Apply(new Vector3(1, 1, 0));

            // Each edge joins a corner to its neighbour along x or y, and each is built with no
            // transform parent.
            this.edges[0] = new LineSegment(null, corners[0], corners[1]);
            this.edges[1] = new LineSegment(null, corners[0], corners[2]);
            this.edges[2] = new LineSegment(null, corners[1], corners[3]);
            this.edges[3] = new LineSegment(null, corners[2], corners[3]);

            // The center is the midpoint of the diagonal: corners (0,0,0) and (4,2,0) give
            // (2,1,0).
            this.center = corners[0] + (corners[3] - corners[0]) / 2;
        }

        [Description("Returns true if the given point (in plane coordinates) is contained within the display bounds.")]
        public bool Contains(Vector3 pt)
        {
            // Only X and Y are tested and Z is ignored. RectangleF.Contains includes the left and
            // top edges but excludes the right and bottom ones.
            return Bounds.Contains((float)pt.X, (float)pt.Y);
        }

        [Description("Renders the collidible volume.")]
        public override void RenderCollidible(IRenderMediator r)
        {
            Vector3 xa = XAxis / 2;
            Vector3 ya = YAxis / 2;

            r.DrawPoint(center);
            r.DrawPoint(corners[0]);
            // The normal marker is drawn from the center, 25 ScaleFactor units long.
            r.DrawLine(new Vector3[] { center, center + normal * r.ScaleFactor * 25 }, false);

            // The corners are ordered 0,1,3,2 so that consecutive points follow the outline rather
            // than cross the diagonal.
            r.DrawLine(new Vector3[] { corners[0], corners[1], corners[3], corners[2] }, true);
            // Half axes on both sides of the center make each cross line span the full width or
            // height.
            r.DrawLine(new Vector3[] { center - xa, center + xa }, false);
            r.DrawLine(new Vector3[] { center - ya, center + ya }, false);
        }

        #region ICloneable Members
        [Description("Clones the collision object.")]
        public override object Clone()
        {
            // Rebuilds the copy from the first corner and the current axes, which recomputes all
            // derived data in it.
            return new Square(TransformParent, Corners[0], XAxis, YAxis);
        }
        #endregion

        #region ICollidible Members
        [Description("Clones the collision object.")]
        public override ICollidible Clone(Matrix trans)
        {
            // The plane's point is mapped as a location and both axes go through the (true, false)
            // overload of Apply. The constructor's Set then rebuilds the corners in the
            // transformed frame.
            return new Square(TransformParent,
            trans.Apply(point),
            trans.Apply(XAxis, true, false),
            trans.Apply(YAxis, true, false));
        }
        #endregion
    }
}
