/*
 * Checks for the geometry types with expected values worked out by hand. These cover building,
 * inverting and taking apart Matrix values, right-handed axis rotations, angles between vectors,
 * Angle arithmetic and parsing, parented transform nodes, and the history properties that keep
 * past values. Near compares two vectors by their distance against a tolerance, and the presence
 * tests use it as well.
 */
using System;
using ProximityToolkit;
using Xunit;

namespace ProximityToolkit.Tests
{
    public class GeometryTests
    {
        /// <summary>
        /// Near passes when the distance between the two points is below tolerance, 1e-9 unless
        /// given. Rounding left by rotations and inverses therefore still passes, and a failure
        /// message prints both vectors.
        /// </summary>
        internal static void Near(Vector3 expected, Vector3 actual, double tolerance = 1e-9)
        {
            Assert.True(expected.Distance(actual) < tolerance, "expected " + expected + " but was " + actual);
        }

        [Fact]
        public void BasisMapsUnitAxesAndItsInverseMapsBack()
        {
            // Basis takes three axis vectors and then an origin. Unit x maps to origin plus first
            // axis, (5,6,7) + (2,0,0) = (7,6,7), and unit y maps to origin plus second axis,
            // (5,6,7) + (0,0,3) = (5,6,10).
            Matrix b = Matrix.Basis(new Vector3(2, 0, 0), new Vector3(0, 0, 3), new Vector3(0, -1, 0), new Vector3(5, 6, 7));
            Near(new Vector3(7, 6, 7), b.Apply(new Vector3(1, 0, 0)));
            Near(new Vector3(5, 6, 10), b.Apply(new Vector3(0, 1, 0)));
            // With the flags true, false the origin is not added, so unit x maps to the bare axis
            // (2,0,0).
            Near(new Vector3(2, 0, 0), b.Apply(new Vector3(1, 0, 0), true, false));
            Near(new Vector3(1, 2, 3), b.Inverse.Apply(b.Apply(new Vector3(1, 2, 3))));
            Near(new Vector3(5, 6, 7), Matrix.GetTranslation(b));
            // The scale is the length of each axis: |(2,0,0)| = 2, |(0,0,3)| = 3 and |(0,-1,0)| =
            // 1.
            Near(new Vector3(2, 3, 1), Matrix.GetScale(b));
            // With the axes as columns, the determinant is 2 × (0·0 − 3·(−1)) = 6, the product of
            // the scales.
            Assert.Equal(6, b.Determinant(), 9);
            // The matrix times its inverse must be the identity to 9 decimal places, checked entry
            // by entry over the 4×4 result.
            Matrix product = b * b.Inverse;
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    Assert.Equal(r == c ? 1 : 0, product[r, c], 9);
            // The second row is twice the first, so the determinant is 0. Reading Inverse then
            // throws InvalidOperationException instead of returning a matrix.
            Assert.Throws<InvalidOperationException>(() => new Matrix(new double[,] { { 1, 2 }, { 2, 4 } }).Inverse);
        }

        [Fact]
        public void AxisRotationsAreRightHandedAndComposeWithTranslation()
        {
            Angle quarter = new Angle(90, AngleUnit.Degrees);
            // These show the rotations are right-handed: 90° about Y sends x to −z, about Z sends
            // x to y, and about X sends y to z.
            Near(new Vector3(0, 0, -1), Matrix.RotateY(quarter).Apply(new Vector3(1, 0, 0)));
            Near(new Vector3(0, 1, 0), Matrix.RotateZ(quarter).Apply(new Vector3(1, 0, 0)));
            Near(new Vector3(0, 0, 1), Matrix.RotateX(quarter).Apply(new Vector3(0, 1, 0)));
            // The product applies the rotation first and the translation second. Unit x turns
            // about the axis (0,0,2), which is not of unit length but gives the same turn as
            // RotateZ, to (0,1,0). Adding (1,2,3) then gives (1,3,3).
            Matrix m = Matrix.Translation(new Vector3(1, 2, 3)) * Matrix.AxisRotation(quarter, new Vector3(0, 0, 2));
            Near(new Vector3(1, 3, 3), m.Apply(new Vector3(1, 0, 0)));
            // With only the first flag true, the translation is dropped and just the rotated
            // (0,1,0) remains.
            Near(new Vector3(0, 1, 0), m.Apply(new Vector3(1, 0, 0), true));
            // Multiplying by a vector turned into a column matrix gives the same result as Apply,
            // so the vectors are treated as columns.
            Near(new Vector3(0, 1, 0), (Matrix.RotateZ(quarter) * new Vector3(1, 0, 0).ToMatrix()).ToVector3());
            // The translation (1,2,3) comes out in entries 12 to 14, so with column vectors
            // ToArray lists the matrix one column at a time.
            Assert.Equal(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 1, 2, 3, 1 }, Matrix.Translation(new Vector3(1, 2, 3)).ToArray());
        }

        [Fact]
        public void InclineAzimuthAndRollAreMeasuredAgainstTheReferenceAxes()
        {
            Vector3 front = new Vector3(0, 0, 1), up = new Vector3(0, 1, 0), side = new Vector3(1, 0, 0);
            Angle incline, azimuth, roll;
            // Front is z, up is y and side is x. The target (1,1,0) rises 45° above the x–z plane,
            // and its flat part (1,0,0) lies along side, 90° from front. The up vector (−1,1,0)
            // lies in the target's vertical plane, which gives no roll.
            Vector3.GetInclineAzimuthRoll(front, up, side, new Vector3(1, 1, 0), new Vector3(-1, 1, 0), out incline, out azimuth, out roll);
            Assert.Equal(45, incline.Degrees, 9);
            Assert.Equal(90, azimuth.Degrees, 9);
            Assert.Equal(0, roll.Degrees, 9);

            // The target lies along front, and its length of 2 does not matter. Up is given as
            // side, a quarter turn from the reference up, so only the size of the roll is checked
            // and its sign is left open.
            Vector3.GetInclineAzimuthRoll(front, up, side, new Vector3(0, 0, 2), new Vector3(1, 0, 0), out incline, out azimuth, out roll);
            Assert.Equal(0, incline.Degrees, 9);
            Assert.Equal(0, azimuth.Degrees, 9);
            Assert.Equal(90, Math.Abs(roll.Degrees), 9);
        }

        [Fact]
        public void VectorAndAngleRules()
        {
            // AnglePS ignores length, so (1,0,0) and (0,0,5) are 90° apart. A zero vector gives 0°
            // rather than an error, and normalizing a zero vector gives back a zero vector.
            Assert.Equal(90, new Vector3(1, 0, 0).AnglePS(new Vector3(0, 0, 5)).Degrees, 9);
            Assert.Equal(0, new Vector3().AnglePS(new Vector3(1, 0, 0)).Degrees);
            Near(new Vector3(0, 0, 1), new Vector3(1, 0, 0).CrossProduct(new Vector3(0, 1, 0)));
            Near(new Vector3(), new Vector3().Normalized);
            Angle a = new Angle();
            // Opposite 1 and adjacent −1 give 135°, which lands in the second quadrant. The
            // quadrant therefore comes from both signs, as with atan2(1, −1).
            a.SetOppAdj(1, -1);
            Assert.Equal(135, a.Degrees, 9);
            Assert.True(Angle.Angle90Degrees + Angle.Angle90Degrees >= Angle.Angle180Degrees);
            // The text "90 degrees" parses to π/2 radians. If the result were not an Angle, the
            // expression would give 0 and the equality would fail instead of throwing a cast
            // error.
            Assert.Equal(Math.PI / 2, new AngleTypeConverter().ConvertFrom(null, null, "90 degrees") is Angle ? ((Angle)new AngleTypeConverter().ConvertFrom(null, null, "90 degrees")).Radians : 0, 9);
            // A number with no unit is rejected with InvalidCastException.
            Assert.Throws<InvalidCastException>(() => new AngleTypeConverter().ConvertFrom(null, null, "90"));
        }

        [Fact]
        public void TransformNodesChainTheirParentsTransforms()
        {
            var parent = new Node(Matrix.Translation(new Vector3(1, 0, 0)));
            var child = new Node(Matrix.Translation(new Vector3(0, 2, 0)), parent);
            Near(new Vector3(1, 2, 0), child.GlobalTransform.Apply(new Vector3()));
            // A node built with a null local transform still gives a 4-row GlobalTransform instead
            // of failing.
            Assert.Equal(4, new Node(null).GlobalTransform.Rows);
            // The child's origin, (1,2,0) in the room, seen from a node at (0,5,0) turned a quarter about Z.
            var other = new Node(Matrix.Translation(new Vector3(0, 5, 0)) * Matrix.RotateZ(new Angle(90, AngleUnit.Degrees)));
            // Seen from other, the point (1,2,0) first loses other's offset and becomes (1,−3,0).
            // It is then turned back a quarter about Z, sending (x,y) to (y,−x), which gives
            // (−3,−1,0).
            Near(new Vector3(-3, -1, 0), child.GetCoordinate(new Vector3(), other));
            // GetTransformation gives the same change of frame as one matrix, from the child's
            // local space into other's local space.
            Near(new Vector3(-3, -1, 0), TransformNodeBase.GetTransformation(child, other).Apply(new Vector3()));
        }

        private class Node : TransformNodeBase
        {
            /// <summary>
            /// Node is a minimal concrete TransformNodeBase. The base constructor links the parent,
            /// and the node then sets its fixed local transform.
            /// </summary>
            public Node(Matrix local, ITransformNode parent = null) : base(parent) { LocalTransform = local; }
        }

        [Fact]
        public void HistoryKeepsItsDepthSmoothsAndDerives()
        {
            var h = new Vector3HistoryProperty();
            h.Value = new Vector3(3, 0, 0);
            h.Value = new Vector3(6, 0, 0);
            h.Value = new Vector3(9, 0, 0);
            // Values arriving 3 apart give a derivative of (3,0,0) per step.
            Near(new Vector3(3, 0, 0), h.Derivative());
            h.SetSmoothFilter(new double[] { 1, 1, 1 });
            h.Value = new Vector3(12, 0, 0);
            h.Smooth = true;
            // Smooth is switched on after the values were stored, so smoothing is applied when
            // Value is read. Equal weights 1, 1, 1 average the last three, (6 + 9 + 12) / 3 = 9.
            Near(new Vector3(9, 0, 0), h.Value);
            h.Apply(Matrix.Translation(new Vector3(0, 1, 0)));
            // Apply moves the stored values themselves. h[2] is the newest value, 12, shifted to
            // (12,1,0), so only three values remain (6, 9, 12), indexed from the oldest.
            Near(new Vector3(12, 1, 0), h[2]);
            // A negative weight is rejected with ArgumentException. An empty smoothed angle
            // history reads as 0 radians.
            Assert.Throws<ArgumentException>(() => h.SetSmoothFilter(new double[] { 1, -1 }));
            var angles = new AngleHistoryProperty();
            angles.Smooth = true;
            Assert.Equal(0, angles.Value.Radians);
        }
    }
}
