/*
 * Stores an angle only as radians, and degree reads and writes convert on the fly. All arithmetic
 * and comparison operators work on the raw radian value and never wrap it into a range.
 */
using System;
using System.ComponentModel;

namespace ProximityToolkit
{
    public enum AngleUnit
    {
        Degrees,
        Radians
    }

    /// <summary>
    /// An angle, held in radians and readable in either unit.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(AngleTypeConverter))]
    public struct Angle
    {
        private double radians;

        public Angle(double value, AngleUnit unit)
        {
            // For example, 90 degrees is stored as 90 * π / 180 ≈ 1.5708 radians.
            radians = unit == AngleUnit.Degrees ? value * Math.PI / 180.0 : value;
        }

        public static Angle Angle0Degrees { get { return new Angle(0, AngleUnit.Degrees); } }
        public static Angle Angle90Degrees { get { return new Angle(90, AngleUnit.Degrees); } }
        public static Angle Angle180Degrees { get { return new Angle(180, AngleUnit.Degrees); } }
        /// <summary>
        /// NaN makes every comparison operator return false, even against itself.
        /// </summary>
        public static Angle Undefined { get { return new Angle(double.NaN, AngleUnit.Radians); } }

        public double Radians
        {
            get { return radians; }
            set { radians = value; }
        }

        public double Degrees
        {
            get { return radians * 180.0 / Math.PI; }
            set { radians = value * Math.PI / 180.0; }
        }

        public double GetValue(AngleUnit unit)
        {
            return unit == AngleUnit.Degrees ? Degrees : Radians;
        }

        /// <summary>
        /// Sets the angle whose tangent is opposite / adjacent, in the quadrant of the two sides.
        /// </summary>
        public void SetOppAdj(double opposite, double adjacent)
        {
            // Atan2 keeps the quadrant: SetOppAdj(1, -1) gives 135 degrees, not the -45 that the
            // quotient alone would give; results lie between -180 and 180 degrees.
            radians = Math.Atan2(opposite, adjacent);
        }

        public override string ToString()
        {
            return Degrees + " Degrees";
        }

        /// <summary>
        /// Nothing is normalised, so 270 + 180 degrees gives 450 degrees, and 360 degrees compares
        /// greater than 0 although both point the same way.
        /// </summary>
        public static Angle operator +(Angle a, Angle b) { return new Angle(a.radians + b.radians, AngleUnit.Radians); }
        public static Angle operator -(Angle a, Angle b) { return new Angle(a.radians - b.radians, AngleUnit.Radians); }
        public static Angle operator *(Angle a, double k) { return new Angle(a.radians * k, AngleUnit.Radians); }
        public static Angle operator /(Angle a, double k) { return new Angle(a.radians / k, AngleUnit.Radians); }
        public static bool operator <(Angle a, Angle b) { return a.radians < b.radians; }
        public static bool operator >(Angle a, Angle b) { return a.radians > b.radians; }
        public static bool operator <=(Angle a, Angle b) { return a.radians <= b.radians; }
        public static bool operator >=(Angle a, Angle b) { return a.radians >= b.radians; }
    }
}
