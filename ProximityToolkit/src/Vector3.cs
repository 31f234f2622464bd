using System;

namespace ProximityToolkit
{
    /// <summary>
    /// A point or direction in 3D space. A value type: copies are independent.
    /// </summary>
    [Serializable]
    public struct Vector3
    {
        public Vector3(double x, double y, double z) : this()
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public double Magnitude
        {
            get { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        /// <summary>
        /// A unit-length copy; the zero vector stays zero.
        /// </summary>
        public Vector3 Normalized
        {
            get
            {
                double m = Magnitude;
                return m == 0 ? this : this / m;
            }
        }

        public void Normalize()
        {
            this = Normalized;
        }

        public Vector3 FlattenedXZ
        {
            get { return new Vector3(X, 0, Z); }
        }

        public Vector3 FlattenedXY
        {
            get { return new Vector3(X, Y, 0); }
        }

        public double DotProduct(Vector3 v)
        {
            return X * v.X + Y * v.Y + Z * v.Z;
        }

        public Vector3 CrossProduct(Vector3 v)
        {
            return new Vector3(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        }

        /// <summary>
        /// The unsigned angle between the two vectors (0 to 180 degrees); zero if either is zero.
        /// </summary>
        public Angle AnglePS(Vector3 v)
        {
            double m = Magnitude * v.Magnitude;
            if (m == 0) return new Angle();
            return new Angle(Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(v) / m))), AngleUnit.Radians);
        }

        public double Distance(Vector3 v)
        {
            return (this - v).Magnitude;
        }

        public Vector3 Rounded(int decimals)
        {
            return new Vector3(Math.Round(X, decimals), Math.Round(Y, decimals), Math.Round(Z, decimals));
        }

        /// <summary>
        /// The homogeneous column (x, y, z, 1).
        /// </summary>
        public Matrix ToMatrix()
        {
            return new Matrix(new double[,] { { X }, { Y }, { Z }, { 1 } });
        }

        public static Vector3 MidPoint(Vector3 a, Vector3 b)
        {
            return (a + b) / 2;
        }

        /// <summary>
        /// Incline (elevation of front above the plane of refFront and refSide), azimuth (angle of
        /// the flattened front from refFront, positive towards refSide) and roll (turn of up about
        /// front, from the up that has no sideways part), all measured against the three reference
        /// axes.
        /// </summary>
        public static void GetInclineAzimuthRoll(Vector3 refFront, Vector3 refUp, Vector3 refSide, Vector3 front, Vector3 up,
            out Angle incline, out Angle azimuth, out Angle roll)
        {
            refFront = refFront.Normalized; refUp = refUp.Normalized; refSide = refSide.Normalized;
            double f = front.DotProduct(refFront), u = front.DotProduct(refUp), s = front.DotProduct(refSide);
            incline = new Angle(Math.Atan2(u, Math.Sqrt(f * f + s * s)), AngleUnit.Radians);
            azimuth = new Angle(Math.Atan2(s, f), AngleUnit.Radians);

            // The level side direction is perpendicular to front and the reference up; roll is the
            // angle of the given up out of the level plane around front.
            Vector3 fn = front.Normalized;
            Vector3 side = refUp.CrossProduct(fn);
            if (side.Magnitude == 0) side = refSide;
            side.Normalize();
            Vector3 levelup = fn.CrossProduct(side);
            Vector3 upn = (up - fn * up.DotProduct(fn)).Normalized;
            roll = new Angle(Math.Atan2(upn.DotProduct(side), upn.DotProduct(levelup)), AngleUnit.Radians);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3 && this == (Vector3)obj;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() << 7) ^ (Z.GetHashCode() << 14);
        }

        public override string ToString()
        {
            return "(" + X.ToString("N1") + ", " + Y.ToString("N1") + ", " + Z.ToString("N1") + ")";
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator *(Vector3 a, double k) { return new Vector3(a.X * k, a.Y * k, a.Z * k); }
        public static Vector3 operator *(double k, Vector3 a) { return a * k; }
        public static Vector3 operator /(Vector3 a, double k) { return new Vector3(a.X / k, a.Y / k, a.Z / k); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
    }
}
