/*
 * A general rows-by-columns matrix of doubles with helpers for 4x4 transforms. It builds bases,
 * translations and axis rotations, reads axis columns and translation, inverts and takes
 * determinants by elimination with partial pivoting, exports column-major values and applies
 * itself to points or directions. Products compose right to left, so in (a * b).Apply(v) the
 * matrix b acts first. Values are fixed at construction except through SetTranslation, which
 * changes a matrix in place.
 */
using System;
using System.Collections.Generic;

namespace ProximityToolkit
{
    /// <summary>
    /// A rows x columns matrix. Transforms are 4x4 homogeneous matrices applied to column vectors
    /// (M * v), so a basis holds its axes in the columns and its origin in the last column.
    /// </summary>
    [Serializable]
    public class Matrix
    {
        private double[,] m;

        public Matrix(double[,] values)
        {
            // The array is copied, so later changes to the caller's array never reach this matrix.
            m = (double[,])values.Clone();
        }

        public int Rows { get { return m.GetLength(0); } }
        public int Columns { get { return m.GetLength(1); } }

        public double this[int row, int col]
        {
            get { return m[row, col]; }
        }

        public static Matrix Identity(int n)
        {
            double[,] v = new double[n, n];
            for (int i = 0; i < n; i++) v[i, i] = 1;
            return new Matrix(v);
        }

        public static Matrix Basis(Vector3 x, Vector3 y, Vector3 z, Vector3 origin)
        {
            // Each vector becomes a column, and the bottom row stays 0 0 0 1 so a point's
            // homogeneous w stays 1.
            return new Matrix(new double[,] {
                { x.X, y.X, z.X, origin.X },
                { x.Y, y.Y, z.Y, origin.Y },
                { x.Z, y.Z, z.Z, origin.Z },
                { 0, 0, 0, 1 } });
        }

        public static Matrix Translation(Vector3 v)
        {
            return Basis(new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1), v);
        }

        /// <summary>
        /// Rotation by the angle about the axis, right-handed.
        /// </summary>
        public static Matrix AxisRotation(Angle angle, Vector3 axis)
        {
            // The axis is normalised first, so its length does not scale the result. For example,
            // 90 degrees about (0,0,1) gives c = 0 and s = 1, and sends (1,0,0) to (0,1,0).
            Vector3 a = axis.Normalized;
            double c = Math.Cos(angle.Radians), s = Math.Sin(angle.Radians), t = 1 - c;
            return new Matrix(new double[,] {
                { t * a.X * a.X + c, t * a.X * a.Y - s * a.Z, t * a.X * a.Z + s * a.Y, 0 },
                { t * a.X * a.Y + s * a.Z, t * a.Y * a.Y + c, t * a.Y * a.Z - s * a.X, 0 },
                { t * a.X * a.Z - s * a.Y, t * a.Y * a.Z + s * a.X, t * a.Z * a.Z + c, 0 },
                { 0, 0, 0, 1 } });
        }

        public static Matrix RotateX(Angle angle) { return AxisRotation(angle, new Vector3(1, 0, 0)); }
        public static Matrix RotateY(Angle angle) { return AxisRotation(angle, new Vector3(0, 1, 0)); }
        public static Matrix RotateZ(Angle angle) { return AxisRotation(angle, new Vector3(0, 0, 1)); }

        public static Vector3 GetTranslation(Matrix t)
        {
            return new Vector3(t.m[0, 3], t.m[1, 3], t.m[2, 3]);
        }

        /// <summary>
        /// Writes into the given instance itself, so every holder of that matrix sees the new
        /// translation.
        /// </summary>
        public static void SetTranslation(Matrix t, Vector3 v)
        {
            t.m[0, 3] = v.X;
            t.m[1, 3] = v.Y;
            t.m[2, 3] = v.Z;
        }

        /// <summary>
        /// The lengths of the three axis columns.
        /// </summary>
        public static Vector3 GetScale(Matrix t)
        {
            // Rotation keeps column lengths, so only scale shows here; for example, a diagonal of
            // 2, 3, 4 gives (2, 3, 4).
            return new Vector3(t.XAxis.Magnitude, t.YAxis.Magnitude, t.ZAxis.Magnitude);
        }

        public Vector3 XAxis { get { return Column(0); } }
        public Vector3 YAxis { get { return Column(1); } }
        public Vector3 ZAxis { get { return Column(2); } }

        private Vector3 Column(int c)
        {
            return new Vector3(m[0, c], m[1, c], m[2, c]);
        }

        public Matrix Transposed
        {
            get
            {
                double[,] v = new double[Columns, Rows];
                for (int r = 0; r < Rows; r++)
                    for (int c = 0; c < Columns; c++)
                        v[c, r] = m[r, c];
                return new Matrix(v);
            }
        }

        /// <summary>
        /// The inverse by Gauss-Jordan elimination; a singular matrix throws.
        /// </summary>
        public Matrix Inverse
        {
            get
            {
                // Gauss-Jordan: the same row operations that turn a copy of the matrix into the
                // identity turn the identity into the inverse.
                int n = Rows;
                double[,] a = (double[,])m.Clone();
                double[,] inv = Identity(n).m;
                for (int col = 0; col < n; col++)
                {
                    int pivot = col;
                    for (int r = col + 1; r < n; r++)
                        if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col])) pivot = r;
                    if (a[pivot, col] == 0) throw new InvalidOperationException("The matrix is singular.");
                    // Both arrays swap together so their row operations stay in step.
                    SwapRows(a, col, pivot);
                    SwapRows(inv, col, pivot);
                    double p = a[col, col];
                    for (int c = 0; c < n; c++) { a[col, c] /= p; inv[col, c] /= p; }
                    // Clearing the column in the rows both above and below the pivot yields the
                    // reduced form, so no back substitution is needed.
                    for (int r = 0; r < n; r++)
                    {
                        if (r == col) continue;
                        double f = a[r, col];
                        for (int c = 0; c < n; c++) { a[r, c] -= f * a[col, c]; inv[r, c] -= f * inv[col, c]; }
                    }
                }
                return new Matrix(inv);
            }
        }

        private static void SwapRows(double[,] a, int r1, int r2)
        {
            for (int c = 0; c < a.GetLength(1); c++)
            {
                double t = a[r1, c];
                a[r1, c] = a[r2, c];
                a[r2, c] = t;
            }
        }

        /// <summary>
        /// The determinant of a square matrix, by elimination.
        /// </summary>
        public double Determinant()
        {
            int n = Rows;
            double[,] a = (double[,])m.Clone();
            double det = 1;
            // Reduces a copy to upper-triangular form, and the determinant is the product of the
            // pivots, negated once for each row swap. For example, {{0,1},{1,0}} swaps once to -1,
            // then multiplies by pivots 1 and 1, giving -1.
            for (int col = 0; col < n; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < n; r++)
                    if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col])) pivot = r;
                // A column with no nonzero entry on or below the diagonal means the matrix is
                // singular, so 0 is returned.
                if (a[pivot, col] == 0) return 0;
                if (pivot != col) { SwapRows(a, col, pivot); det = -det; }
                det *= a[col, col];
                for (int r = col + 1; r < n; r++)
                {
                    double f = a[r, col] / a[col, col];
                    // Columns left of col are already zero in these rows, so they are skipped.
                    for (int c = col; c < n; c++) a[r, c] -= f * a[col, c];
                }
            }
            return det;
        }

        /// <summary>
        /// The first three values of a column or row vector.
        /// </summary>
        public Vector3 ToVector3()
        {
            // Needs at least three values in the chosen column or row.
            return Columns == 1 ? Column(0) : new Vector3(m[0, 0], m[0, 1], m[0, 2]);
        }

        /// <summary>
        /// The values in column-major order, as OpenGL loads them.
        /// </summary>
        public double[] ToArray()
        {
            // For a 4x4 transform, index c * 4 + r puts the translation column at indices 12, 13
            // and 14.
            double[] v = new double[Rows * Columns];
            for (int c = 0; c < Columns; c++)
                for (int r = 0; r < Rows; r++)
                    v[c * Rows + r] = m[r, c];
            return v;
        }

        public Vector3 Apply(Vector3 point)
        {
            return Apply(point, true, true);
        }

        /// <summary>
        /// Applies the rotation part, the translation part or both to the vector.
        /// </summary>
        public Vector3 Apply(Vector3 v, bool rotation, bool translation)
        {
            // The upper-left 3x3 block applies, so any scale or shear in it acts too; the bottom
            // row is ignored, so there is no perspective divide.
            if (rotation)
                v = new Vector3(m[0, 0] * v.X + m[0, 1] * v.Y + m[0, 2] * v.Z,
                                m[1, 0] * v.X + m[1, 1] * v.Y + m[1, 2] * v.Z,
                                m[2, 0] * v.X + m[2, 1] * v.Y + m[2, 2] * v.Z);
            // Translation is added only when a fourth column exists, so a 3x3 matrix applies just
            // its block.
            if (translation && Columns > 3)
                v += GetTranslation(this);
            return v;
        }

        /// <summary>
        /// Applies the matrix to a direction: true leaves the translation out.
        /// </summary>
        public Vector3 Apply(Vector3 v, bool direction)
        {
            return Apply(v, true, !direction);
        }

        public Vector3[] Apply(Vector3[] points)
        {
            return Array.ConvertAll(points, p => Apply(p));
        }

        public List<Vector3> Apply(List<Vector3> points)
        {
            return points.ConvertAll(p => Apply(p));
        }

        public List<Vector3> Apply(List<Vector3> points, bool rotation, bool translation)
        {
            return points.ConvertAll(p => Apply(p, rotation, translation));
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            // The product has a.Rows rows and b.Columns columns, and each cell sums over the
            // shared inner size.
            if (a.Columns != b.Rows) throw new ArgumentException("The matrix sizes do not match.");
            double[,] v = new double[a.Rows, b.Columns];
            for (int r = 0; r < a.Rows; r++)
                for (int c = 0; c < b.Columns; c++)
                    for (int k = 0; k < a.Columns; k++)
                        v[r, c] += a.m[r, k] * b.m[k, c];
            return new Matrix(v);
        }
    }
}
