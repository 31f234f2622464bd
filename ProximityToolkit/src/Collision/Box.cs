/*
 * Models a box collision volume as an origin corner plus three edge vectors. Set turns these into
 * a basis matrix and derives all eight corners by applying that basis to unit-cube coordinates. It
 * then builds six Square faces and the centroid from the stored corners. Every size, axis and area
 * member is recomputed from the corners on each read, so the corners array is the state everything
 * else depends on. Set must run before those members carry meaningful data, which the
 * five-argument constructor does and the one-argument constructor does not.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProximityToolkit.Visualization;

namespace ProximityToolkit.Collision {
    /// <summary>
    /// Corners are stored as the origin plus three edge vectors. Index 0 is the origin, 1 = +x, 2 =
    /// +y, 3 = +z, 4 = +y+z, 5 = +x+z, 6 = +x+y, 7 = +x+y+z.
    /// </summary>
    [Description("Collision class representing a 6-sided box.")]
    public class Box : CollisionBase, ICloneable {
        /// <summary>
        /// Built by Set from the three edges and the origin; applying it to a unit-cube coordinate
        /// yields the matching stored corner.
        /// </summary>
        protected Matrix basis;
        /// <summary>
        /// Indexed as the class summary describes; Set overwrites all eight entries, and the axis,
        /// size and face members read from here.
        /// </summary>
        protected Vector3[] corners = new Vector3[8];
        /// <summary>
        /// Filled by Set in bottom, front, top, back, right, left order, matching the indices used
        /// by the face properties.
        /// </summary>
        protected Square[] faces = new Square[6];
        protected Vector3 centroid = new Vector3();

        /// <summary>
        /// Leaves the box unset; Set must be called before corners, faces, centroid or sizes are
        /// read.
        /// </summary>
        public Box(ITransformNode transformparent) : base(transformparent) { }
        public Box(ITransformNode transformparent, Vector3 origin, Vector3 xedge, Vector3 yedge, Vector3 zedge) : base(transformparent) {
            Set(origin, xedge, yedge, zedge);
        }

        [Description("The collection of the corners of this cube.")]
        public IEnumerable<Vector3> Corners {
            get { return corners; }
        }

        [Description("The origin corner of the box.")]
        public Vector3 OriginCorner {
            get { return corners[0]; }
        }

        [Description("The Width-wise corner of the box.")]
        public Vector3 XCorner {
            get { return corners[1]; }
        }

        [Description("The Height-wise corner of the box.")]
        public Vector3 YCorner {
            get { return corners[2]; }
        }

        [Description("The Length-wise corner of the box.")]
        public Vector3 ZCorner {
            get { return corners[3]; }
        }

        [Description("The center point of the box.")]
        public Vector3 Centroid{
            get { return centroid; }
        }

        public Matrix Basis {
            get { return basis; }
        }

        [Description("The distance between the origin and 1st corner.")]
        public double Width {
            // Edge lengths are derived from the corners on each read, never cached; an x edge of
            // (3,4,0) gives a width of 5.
            get { return XAxis.Magnitude; }
        }

        [Description("The distance between the origin and 2nd corner.")]
        public double Height {
            get { return YAxis.Magnitude; }
        }

        [Description("The distance between the origin and 3rd corner.")]
        public double Length {
            get { return ZAxis.Magnitude; }
        }

        [Description("The vector from the origin to the 1st corner.")]
        public Vector3 XAxis {
            get { return corners[1] - corners[0]; }
        }

        [Description("The vector from the origin to the 2nd corner.")]
        public Vector3 YAxis {
            get { return corners[2] - corners[0]; }
        }

        [Description("The vector from the origin to the 3rd corner.")]
        public Vector3 ZAxis {
            get { return corners[3] - corners[0]; }
        }

        [Description("The collection of the faces of this cube.")]
        public IEnumerable<Square> Faces {
            get { return faces; }
        }

        [Description("The bottom face of this cube. Corners = (0, 1, 3, 5)")]
        public Square BottomFace {
            get { return faces[0]; }
        }

        [Description("The front face of this cube. Corners = (7, 6, 5, 1)")]
        public Square FrontFace {
            get { return faces[1]; }
        }

        [Description("The top face of this cube. Corners = (2, 6, 4, 7)")]
        public Square TopFace {
            get { return faces[2]; }
        }

        [Description("The back face of this cube. Corners = (2, 4, 0, 3)")]
        public Square BackFace {
            get { return faces[3]; }
        }

        [Description("The right face of this cube. Corners = (6, 2, 1, 0)")]
        public Square RightFace {
            get { return faces[4]; }
        }

        [Description("The left face of this cube. Corners = (4, 7, 3, 5)")]
        public Square LeftFace {
            get { return faces[5]; }
        }

        [Description("Gets the volume of the box.")]
        public double Volume {
            get {
                // Product of the three edge lengths; edges of length 2, 4 and 6 give 48.
                return Width * Length * Height;
            }
        }

        [Description("Gets the surface area of the box.")]
        public double SurfaceArea {
            get {
                // Twice the sum of the three pairwise edge products; for edges 2, 4 and 6 that is
                // 2*(8+12+24) = 88.
                return Width * Height * 2 + Width * Length * 2 + Height * Length * 2;
            }
        }

        [Description("Sets the box data using a corner/length representation.")]
        public void Set(Vector3 corner, Vector3 xlength, Vector3 ylength, Vector3 zlength) {
            // Each corner is the basis applied to its unit-cube coordinate, so the ones in (x, y,
            // z) pick which edges are added to the origin, matching the index layout in the class
            // summary.
            basis = Matrix.Basis(xlength, ylength, zlength, corner);
            corners[0] = basis.Apply(new Vector3(0, 0, 0));
            corners[1] = basis.Apply(new Vector3(1, 0, 0));
            corners[2] = basis.Apply(new Vector3(0, 1, 0));
            corners[3] = basis.Apply(new Vector3(0, 0, 1));
            corners[4] = basis.Apply(new Vector3(0, 1, 1));
            corners[5] = basis.Apply(new Vector3(1, 0, 1));
            corners[6] = basis.Apply(new Vector3(1, 1, 0));
            corners[7] = basis.Apply(new Vector3(1, 1, 1));

            // Faces are built only after every corner is set, because each face reads its anchor
            // and edges from the corners array.
            faces[0] = GetBottomSide();
            faces[1] = GetFrontSide();
            faces[2] = GetTopSide();
            faces[3] = GetBackSide();
            faces[4] = GetRightSide();
            faces[5] = GetLeftSide();

            // Midpoint of the diagonal from corner 0 to corner 7; with corner 0 at (1,2,3) and
            // corner 7 at (3,6,9) the centroid is (2,4,6).
            centroid = corners[0] + (corners[7] - corners[0]) / 2;
        }

        [Description("Gets the top face as a Square.")]
        Square GetTopSide() {
            // Each face is a Square created with a null parent, anchored at one corner with two
            // edge vectors taken as differences to neighbouring corners; here corner 2 with edges
            // toward corners 4 and 6.
            Square side = new Square(null);
            side.Set(corners[2], corners[4] - corners[2], corners[6] - corners[2]);
            return side;
        }

        [Description("Gets the bottom face as a Square.")]
        Square GetBottomSide() {
            Square side = new Square(null);
            side.Set(corners[0], corners[3] - corners[0], corners[1] - corners[0]);
            return side;
        }

        [Description("Gets the right face as a Square.")]
        Square GetRightSide() {
            Square side = new Square(null);
            side.Set(corners[6], corners[2] - corners[6], corners[1] - corners[6]);
            return side;
        }

        [Description("Gets the left face as a Square.")]
        Square GetLeftSide() {
            Square side = new Square(null);
            side.Set(corners[4], corners[7] - corners[4], corners[3] - corners[4]);
            return side;
        }

        [Description("Gets the front face as a Square.")]
        Square GetFrontSide() {
            Square side = new Square(null);
            side.Set(corners[7], corners[6] - corners[7], corners[5] - corners[7]);
            return side;
        }

        [Description("Gets the back face as a Square.")]
        Square GetBackSide() {
            Square side = new Square(null);
            side.Set(corners[2], corners[4] - corners[2], corners[0] - corners[2]);
            return side;
        }

        /// <summary>
        /// Draws each of the twelve edges exactly once across four polylines: the first open path
        /// covers seven edges, and the other three add 2-4-3, 4-7-6 and 7-5.
        /// </summary>
        [Description("Renders the collidible volume.")]
        public override void RenderCollidible(IRenderMediator r) {

            // bottom, front, top, and back sides
            r.DrawLine(new Vector3[]{ corners[0], corners[1], corners[6], corners[2], corners[0],
                                      corners[3], corners[5], corners[1] }, false);

            // right and left sides
            r.DrawLine(new Vector3[]{ corners[2], corners[4], corners[3] }, false);
            r.DrawLine(new Vector3[]{ corners[4], corners[7], corners[6] }, false);
            r.DrawLine(new Vector3[]{ corners[7], corners[5] }, false);
        }

        [Description("Creates an exact copy of this object with a different object reference.")]
        public override object Clone() {
            // Rebuilds from the origin and derived axis vectors, so the copy gets its own basis,
            // corners and faces while sharing the same transform parent reference.
            return new Box(TransformParent, corners[0], XAxis, YAxis, ZAxis);
        }

        [Description("Creates a copy of this object, applying the given transformation.")]
        public override ICollidible Clone(Matrix trans) {
            // The origin is transformed as a point, while the edge vectors go through the
            // three-argument Apply overload; the new box then recomputes every corner from those
            // results.
            return new Box(TransformParent, trans.Apply(corners[0]), trans.Apply(XAxis, true, false),
                           trans.Apply(YAxis, true, false), trans.Apply(ZAxis, true, false));
        }

    }
}
