/*
 * Stores an angle as a single float in degrees, built through FromDegrees or FromRadians and read
 * back with ToDegrees or ToRadians. Arithmetic and ordering operators work directly on the degree
 * value without wrapping, so 350 + 20 gives 370. Normalization happens only when requested:
 * NormalizeAngle maps into the atan2 range of -180 to 180 degrees, while NormalizeAngle2 shifts
 * into a 360-degree window that starts at a given angle. Parse and ToString use radians, whereas
 * ParseDegrees and TryParseDegrees read degrees.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using JetBrains.Annotations;

namespace GalmeRel.Measurements
{
    [DebuggerDisplay("{_value}")]
    public struct Angle
    {
        /// <summary>
        /// Held in degrees, and every radian value is derived from it through ToRadians.
        /// </summary>
        private readonly float _value;

        public static readonly Angle Zero = Angle.FromDegrees(0);
        public static readonly Angle PI = Angle.FromDegrees(180f);

        private Angle(float value)
        {
            _value = value;
        }

        #region Conversions

        [Pure] public float ToDegrees() => _value;

        [Pure] public float ToRadians() => MathF.PI * _value / 180;

        #endregion

        #region Constructions

        [Pure]
        public static Angle FromDegrees(float angle)
        {
            return new Angle(angle);
        }

        [Pure]
        public static Angle FromRadians(float angle)
        {
            return new Angle(angle / MathF.PI * 180);
        }

        [Pure] public bool IsPositive() => this._value > 0;
        [Pure] public bool IsNegative() => this._value < 0;

        #endregion

        #region Operations

        [Pure] public bool EpsilonEquals(Angle other, Angle epsilon) => MathHelper.EpsilonEquals(this._value, other._value, epsilon._value);

        [Pure]
        public static Angle operator +(Angle angle1, Angle angle2)
        {
            return new Angle(angle1._value + angle2._value);
        }

        [Pure]
        public static Angle operator -(Angle angle1, Angle angle2)
        {
            return new Angle(angle1._value - angle2._value);
        }

        [Pure]
        public static Angle operator *(Angle angle1, float value)
        {
            return new Angle(angle1._value * value);
        }

        [Pure]
        public static bool operator <(Angle angle1, Angle angle2)
        {
            return angle1._value < angle2._value;
        }

        [Pure]
        public static bool operator >(Angle angle1, Angle angle2)
        {
            return angle1._value > angle2._value;
        }

        [Pure]
        public static bool operator <=(Angle angle1, Angle angle2)
        {
            return angle1._value <= angle2._value;
        }

        [Pure]
        public static bool operator >=(Angle angle1, Angle angle2)
        {
            return angle1._value >= angle2._value;
        }

        [Pure]
        public Angle Abs()
        {
            return new Angle(Math.Abs(_value));
        }

        [Pure]
        public Angle AbsDeltaTo(Angle rotation)
        {
            // Both angles are converted to radians for MathHelper.AngleDeltaAbs, and the result is
            // converted back into degrees.
            return Angle.FromRadians(MathHelper.AngleDeltaAbs(this.ToRadians(), rotation.ToRadians()));
        }

        [Pure]
        public static bool AreSameAbsDelta(Angle angle1, Angle angle2, float epsilon)
        {
            // Both angles are normalized first, and epsilon is compared against the delta in
            // radians, so it must be given in radians even though Angle stores degrees.
            return MathHelper.AngleDeltaAbs(NormalizeAngle(angle1).ToRadians(), NormalizeAngle(angle2).ToRadians()) <= epsilon;
        }

        [Pure]
        public static Angle operator /(Angle angle1, float value)
        {
            return new Angle(angle1._value / value);
        }

        [Pure]
        public static Angle operator -(Angle angle)
        {
            return new Angle(-angle._value);
        }


        #endregion

        #region Parsing & Serialization & ToString

        /// <summary>
        /// Parse reads its text as radians, matching ToString, so a value written by ToString
        /// parses back to the same angle; ParseDegrees is the one for degree text.
        /// </summary>
        public static Angle Parse(string s, CultureInfo cultureInfo)
        {
            return FromRadians(float.Parse(s, cultureInfo));
        }
        public static bool TryParseDegrees(string s, out Angle angle, CultureInfo cultureInfo)
        {
            // NumberStyles.Any accepts more input forms, such as currency symbols and exponents,
            // than the default styles used by ParseDegrees.
            if (float.TryParse(s, System.Globalization.NumberStyles.Any, cultureInfo, out float degrees))
            {
                angle = FromDegrees(degrees);
                return true;
            }
            // When parsing fails, the out value is the default angle of zero degrees.
            angle = new Angle();
            return false;
        }
        public static Angle ParseDegrees(string s, CultureInfo cultureInfo)
        {
            return FromDegrees(float.Parse(s, cultureInfo));
        }

        public string ToString(CultureInfo cultureInfo)
        {
            return this.ToRadians().ToString(cultureInfo);
        }

        #endregion

        #region Utilities

        public static Angle NormalizeAngle(Angle angle)
        {
            // The atan2 of the sine and cosine gives the equivalent angle between -pi and pi; for
            // example, 270 degrees becomes -90 degrees.
            return Angle.FromRadians((float)Math.Atan2(Math.Sin(angle.ToRadians()), Math.Cos(angle.ToRadians())));
        }

        public Angle NormalizeAngle2(Angle start)
        {
            float c = 360.0f;
            float start_angle = start.ToDegrees();
            float end_angle = ToDegrees();

            // Example: this is 370 and start is -180, so distance is 550, floor(550/360) is 1, and
            // 550 - 360 - 180 gives 10; results fall in [start, start + 360).
            float distance = (end_angle - start_angle);
            return FromDegrees(distance - MathF.Floor(distance / c) * c + start_angle);
        }

        #endregion

        [Pure]
        public static bool operator ==(Angle one, Angle two)
        {
            return MathHelper.EpsilonEquals(one.ToDegrees(), two.ToDegrees(), float.Epsilon);
        }

        [Pure]
        public static bool operator !=(Angle one, Angle two)
        {
            return MathHelper.EpsilonEquals(one.ToDegrees(), two.ToDegrees(), float.Epsilon) == false;
        }

        [Pure]
        [SuppressMessage("ReSharper", "CompareOfFloatsByEqualityOperator")]
        public bool IsAcute()
        {
            //get angle normalized with respect to horizontal on positive x side
            float normalizedAngleInDegrees = NormalizeAngle2(Angle.FromDegrees(-180)).ToDegrees();
            // After the shift into [-180, 180), acute means strictly between -90 and 90 degrees,
            // so 90 and -90 themselves are not acute; for example, 300 becomes -60 and counts as
            // acute.
            return normalizedAngleInDegrees > -90 && normalizedAngleInDegrees < 90;
        }

        [Pure]
        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }
    }
}
