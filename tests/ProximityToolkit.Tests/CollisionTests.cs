/*
 * Checks the Collision shapes against each other through CollidesWith and the result's Collides,
 * Contains, Distance, NearestPoint and IntersectPoint, using small fixed shapes whose answers can
 * be worked out by hand. Every shape is built with null as its first argument, and vectors are
 * compared with GeometryTests.Near. Ball places a sphere by centre and radius. Tile is a 2 × 2
 * square lying at height z with a corner at the origin, and Crate is a 2 × 2 × 2 box whose low
 * corner is (x, 0, 0).
 */
using ProximityToolkit;
using ProximityToolkit.Collision;
using Xunit;

namespace ProximityToolkit.Tests
{
    public class CollisionTests
    {
        private static Vector3 V(double x, double y, double z) { return new Vector3(x, y, z); }
        private static Sphere Ball(double x, double y, double z, double r) { return new Sphere(null, V(x, y, z), r); }
        // The unit square at height z in the XY plane, from (0,0) to (2,2).
        private static Square Tile(double z) { return new Square(null, V(0, 0, z), V(2, 0, 0), V(0, 2, 0)); }
        private static Box Crate(double x) { return new Box(null, V(x, 0, 0), V(2, 0, 0), V(0, 2, 0), V(0, 0, 2)); }

        [Fact]
        public void PointAgainstPointLineAndSegment()
        {
            Assert.True(new Point(null, V(1, 1, 1)).CollidesWith(new Point(null, V(1, 1, 1))).Collides);
            Assert.False(new Point(null, V(1, 1, 1)).CollidesWith(new Point(null, V(1, 1, 2))).Collides);
            // The same two vectors make an unbounded Line, which takes in (3, 0, 0), but a
            // LineSegment that stops at (2, 0, 0), which does not.
            Assert.True(new Point(null, V(3, 0, 0)).CollidesWith(new Line(null, V(0, 0, 0), V(2, 0, 0))).Collides);
            var segment = new LineSegment(null, V(0, 0, 0), V(2, 0, 0));
            Assert.False(new Point(null, V(3, 0, 0)).CollidesWith(segment).Collides);
            Assert.True(new Point(null, V(1, 0, 0)).CollidesWith(segment).Collides);
            // The nearest point to (3, 1, 0) is clamped to the segment's end (2, 0, 0).
            GeometryTests.Near(V(2, 0, 0), new Point(null, V(3, 1, 0)).CollidesWith(segment).NearestPoint);
            // A ray runs only forward from its start, so (-1, 0, 0) behind it misses.
            Assert.False(new Point(null, V(-1, 0, 0)).CollidesWith(new Ray(null, V(0, 0, 0), V(1, 0, 0))).Collides);
        }

        [Fact]
        public void PointAgainstSquarePlaneSphereAndBox()
        {
            Assert.True(new Point(null, V(1.5, 1.5, 0)).CollidesWith(Tile(0)).Collides);
            Assert.False(new Point(null, V(2.5, 1, 0)).CollidesWith(Tile(0)).Collides);
            var beside = new Point(null, V(3, 1, 0)).CollidesWith(Tile(0));
            GeometryTests.Near(V(2, 1, 0), beside.NearestPoint);
            // A point above the tile and beside it gets the same nearest point as one in its
            // plane: (3, 1, 1) drops to z = 0 and is clamped to the edge x = 2.
            GeometryTests.Near(V(2, 1, 0), new Point(null, V(3, 1, 1)).CollidesWith(Tile(0)).NearestPoint);
            // The plane is unbounded, so (9, 9, 0), far outside any 2 × 2 square, still collides.
            Assert.True(new Point(null, V(9, 9, 0)).CollidesWith(new Plane(null, V(0, 0, 0), V(1, 0, 0), V(0, 1, 0))).Collides);
            Assert.True(new Point(null, V(10, 1, 0)).CollidesWith(Ball(10, 0, 0, 2)).Collides);
            var off = new Point(null, V(10, 3, 0)).CollidesWith(Ball(10, 0, 0, 2));
            Assert.False(off.Collides);
            // (10, 3, 0) is 3 from the centre and the radius is 2, so Distance measures to the
            // surface: 3 − 2 = 1.
            Assert.Equal(1, off.Distance, 9);
            // (11, 1, 0) is √2 ≈ 1.41 from the centre, inside radius 2.
            Assert.True(Ball(10, 0, 0, 2).Contains(V(11, 1, 0)));
            Assert.True(new Point(null, V(5, 1.5, 1)).CollidesWith(Crate(4)).Collides);
            var outside = new Point(null, V(4.5, 3, 1)).CollidesWith(Crate(4));
            Assert.False(outside.Collides);
            // Crate(4) spans y 0 to 2, so y = 3 is clamped to 2 while x and z stay.
            GeometryTests.Near(V(4.5, 2, 1), outside.NearestPoint);
        }

        [Fact]
        public void BoxCornersAndFacesCoverTheBox()
        {
            var box = Crate(0);
            foreach (Square face in box.Faces)
            {
                // Each face's centre lies 1 from the box centre (1, 1, 1), and each face's area is
                // 2 × 2 = 4.
                Assert.Equal(1, face.Center.Distance(V(1, 1, 1)), 9);
                Assert.Equal(4, face.Width * face.Height, 9);
            }
            // Segments that reach in from outside, start at the centre and leave, or end just
            // inside all count as colliding.
            Assert.True(new LineSegment(null, V(-1, 1, 1), V(0.5, 1, 1)).CollidesWith(box).Collides);
            Assert.True(new LineSegment(null, V(1, 1, 1), V(1, 1, 3)).CollidesWith(box).Collides);
            Assert.True(new LineSegment(null, V(3, 1, 1), V(1.5, 1, 1)).CollidesWith(box).Collides);
        }

        [Fact]
        public void LineAgainstLineSquareAndPlane()
        {
            var crossing = new Line(null, V(1, -1, 0), V(0, 1, 0)).CollidesWith(new Line(null, V(0, 0, 0), V(1, 0, 0)));
            Assert.True(crossing.Collides);
            // x = 1 along y meets the x axis at (1, 0, 0).
            GeometryTests.Near(V(1, 0, 0), crossing.IntersectPoint);
            // These lines are skew, one at z = 1 and one at z = 0, so they never meet.
            Assert.False(new Line(null, V(0, 0, 1), V(0, 1, 0)).CollidesWith(new Line(null, V(0, 0, 0), V(1, 0, 0))).Collides);
            // (0, 0, 0) + t(1, 1, 0) and (2, 0, 0) + s(-1, 1, 0) meet at (1, 1, 0) with t = s = 1.
            Assert.True(new Line(null, V(0, 0, 0), V(1, 1, 0)).CollidesWith(new Line(null, V(2, 0, 0), V(-1, 1, 0))).Collides);
            var hit = new Ray(null, V(1, 1, 5), V(0, 0, -1)).CollidesWith(Tile(0));
            Assert.True(hit.Collides);
            GeometryTests.Near(V(1, 1, 0), hit.IntersectPoint);
            Assert.False(new Ray(null, V(1, 1, 5), V(0, 0, 1)).CollidesWith(Tile(0)).Collides);
            // Straight down at x = 3 passes the tile, whose x runs only to 2.
            Assert.False(new Ray(null, V(3, 1, 5), V(0, 0, -1)).CollidesWith(Tile(0)).Collides);
            Assert.True(new LineSegment(null, V(5, 5, -1), V(5, 5, 1)).CollidesWith(new Plane(null, V(0, 0, 0), V(1, 0, 0), V(0, 1, 0))).Collides);
            // The segment spans z 1 to 2 and never reaches z = 0.
            Assert.False(new LineSegment(null, V(5, 5, 1), V(5, 5, 2)).CollidesWith(new Plane(null, V(0, 0, 0), V(1, 0, 0), V(0, 1, 0))).Collides);
        }

        [Fact]
        public void LineAgainstSphere()
        {
            var through = new Line(null, V(-10, 10, 0), V(1, 0, 0)).CollidesWith(Ball(0, 10, 0, 2));
            Assert.True(through.Collides);
            // The line enters and leaves the ball at x = −2 and x = 2; Abs accepts either point.
            Assert.Equal(2, System.Math.Abs(through.IntersectPoint.X), 9);
            Assert.True(new Line(null, V(-10, 11, 0), V(1, 0, 0)).CollidesWith(Ball(0, 10, 0, 2)).Collides);
            // y = 11 lies 1 from the centre and inside radius 2, while y = 13 lies 3 away and
            // misses.
            Assert.False(new Line(null, V(-10, 13, 0), V(1, 0, 0)).CollidesWith(Ball(0, 10, 0, 2)).Collides);
            Assert.False(new Ray(null, V(-10, 10, 0), V(-1, 0, 0)).CollidesWith(Ball(0, 10, 0, 2)).Collides);
            var inside = new LineSegment(null, V(-1, 10, 0), V(1, 10, 0)).CollidesWith(Ball(0, 10, 0, 2));
            // The whole segment, from x = −1 to 1, lies within radius 2, so Contains is set.
            Assert.True(inside.Contains);
        }

        [Fact]
        public void SurfacesAgainstEachOther()
        {
            // This square stands at x = 1 with y from 1 to 3 and z from −1 to 1, so it crosses
            // Tile(0) where y runs from 1 to 2.
            var upright = new Square(null, V(1, 1, -1), V(0, 0, 2), V(0, 2, 0));
            Assert.True(upright.CollidesWith(Tile(0)).Collides);
            Assert.False(Tile(1).CollidesWith(Tile(0)).Collides);
            Assert.True(upright.CollidesWith(new Plane(null, V(0, 0, 0), V(1, 0, 0), V(0, 1, 0))).Collides);
            Assert.True(new Plane(null, V(0, 0, 0), V(1, 0, 0), V(0, 1, 0)).CollidesWith(new Plane(null, V(0, 0, 0), V(0, 0, 1), V(0, 1, 0))).Collides);
            // Parallel planes 3 apart never meet, while the perpendicular pair above does.
            Assert.False(new Plane(null, V(0, 0, 0), V(1, 0, 0), V(0, 1, 0)).CollidesWith(new Plane(null, V(0, 0, 3), V(1, 0, 0), V(0, 1, 0))).Collides);
            Assert.True(Tile(0).CollidesWith(Ball(1, 1, 1, 1.5)).Collides);
            Assert.False(Tile(0).CollidesWith(Ball(5, 1, 1, 1.5)).Collides);
            // A ball at x = 5 is 3 past the tile's edge, more than its radius of 1.5, yet only 1
            // above the unbounded plane, so it meets the plane but not the tile.
            Assert.True(new Plane(null, V(0, 0, 0), V(1, 0, 0), V(0, 1, 0)).CollidesWith(Ball(5, 1, 1, 1.5)).Collides);
            Assert.True(upright.CollidesWith(Crate(0)).Collides);
            Assert.False(Tile(5).CollidesWith(Crate(0)).Collides);
            // Tile(5) lies above the crate's top at z = 2, while the plane z = 1 cuts through it.
            Assert.True(new Plane(null, V(0, 0, 1), V(1, 0, 0), V(0, 1, 0)).CollidesWith(Crate(0)).Collides);
        }

        [Fact]
        public void SpheresAndBoxes()
        {
            var apart = Ball(10, 0, 0, 2).CollidesWith(Ball(15, 0, 0, 2));
            Assert.False(apart.Collides);
            var touching = Ball(10, 0, 0, 2).CollidesWith(Ball(13, 0, 0, 2));
            Assert.True(touching.Collides);
            // 11.5 lies halfway between the centres 10 and 13, which with equal radii is also the
            // middle of the overlap from 11 to 12.
            GeometryTests.Near(V(11.5, 0, 0), touching.NearestPoint);
            Assert.True(Ball(10, 0, 0, 5).CollidesWith(Ball(11, 0, 0, 2)).Contains);
            // 1 + 2 = 3 fits within radius 5, but 3 + 3 = 6 does not, so the second ball only
            // overlaps.
            Assert.False(Ball(10, 0, 0, 5).CollidesWith(Ball(13, 0, 0, 3)).Contains);
            // Cloning with a translation of (0, 5, 0) moves the centroid from (1, 0, 0) to (1, 5,
            // 0).
            GeometryTests.Near(V(1, 5, 0), ((Sphere)Ball(1, 0, 0, 2).Clone(Matrix.Translation(V(0, 5, 0)))).Centroid);
            // The expected areas are those of spheroids with semi-axes 1, 3, 3 (oblate: 2π·9 ≈
            // 56.55 plus about 11.75) and 3, 1, 1 (prolate).
            Assert.Equal(68.2962, new Sphere(null, V(0, 0, 0), V(1, 3, 3)).SurfaceArea, 4);
            Assert.Equal(30.8937, new Sphere(null, V(0, 0, 0), V(3, 1, 1)).SurfaceArea, 4);
            // The ball at x = 3 with radius 1.5 reaches x = 1.5, inside the crate's face at x = 2,
            // while the one at 9 stays clear.
            Assert.True(Ball(3, 1, 1, 1.5).CollidesWith(Crate(0)).Collides);
            Assert.False(Ball(9, 1, 1, 1.5).CollidesWith(Crate(0)).Collides);
            // Crate(0) spans x 0 to 2 and Crate(1) spans 1 to 3, so they overlap, while Crate(5)
            // starts at 5.
            Assert.True(Crate(0).CollidesWith(Crate(1)).Collides);
            Assert.False(Crate(0).CollidesWith(Crate(5)).Collides);
        }
    }
}
