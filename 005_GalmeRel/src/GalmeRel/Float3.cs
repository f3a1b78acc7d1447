using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalmeRel.Measurements;
using GalmeRel.Shapes2;
using JetBrains.Annotations;

namespace GalmeRel
{
    /// <summary>
    /// Three-component float vector. Matrices act on it as a row vector (v * M), see
    /// <see cref="Float4x4" />.
    /// </summary>
    public struct Float3 : IVector<Float3>, IEquatable<Float3>
    {
        public float X;
        public float Y;
        public float Z;

        public static readonly Float3 Zero = new Float3(0f, 0f, 0f);
        public static readonly Float3 UnitX = new Float3(1f, 0f, 0f);
        public static readonly Float3 UnitY = new Float3(0f, 1f, 0f);
        public static readonly Float3 UnitZ = new Float3(0f, 0f, 1f);
        public static readonly Float3 NaN = new Float3(float.NaN, float.NaN, float.NaN);

        public Float3(float value)
        {
            X = value;
            Y = value;
            Z = value;
        }

        public Float3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Float3(Float2 xy, float z)
        {
            X = xy.X;
            Y = xy.Y;
            Z = z;
        }

        public int Dimensions => 3;

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return X;
                    case 1: return Y;
                    case 2: return Z;
                    default: throw new ArgumentOutOfRangeException(nameof(index));
                }
            }
        }

        [Pure] public Float3 Add(Float3 other) => new Float3(X + other.X, Y + other.Y, Z + other.Z);

        [Pure] public Float3 Subtract(Float3 other) => new Float3(X - other.X, Y - other.Y, Z - other.Z);

        [Pure] public Float3 Scale(float factor) => new Float3(X * factor, Y * factor, Z * factor);

        /// <summary>
        /// A zero vector gives NaN components.
        /// </summary>
        [Pure] public Float3 Normalize() => this / Length();

        [Pure] public float Length() => MathF.Sqrt(LengthSquared());

        [Pure] public float LengthSquared() => X * X + Y * Y + Z * Z;

        [Pure] public Float2 XY() => new Float2(X, Y);

        [Pure]
        public Float3 Make(IEnumerable<float> components)
        {
            var c = components.Take(3).ToArray();
            return new Float3(c[0], c[1], c[2]);
        }

        [Pure]
        public Alpha.Range<Float3> SortComponents(Float3 other)
        {
            return new Alpha.Range<Float3>(
                new Float3(Math.Min(X, other.X), Math.Min(Y, other.Y), Math.Min(Z, other.Z)),
                new Float3(Math.Max(X, other.X), Math.Max(Y, other.Y), Math.Max(Z, other.Z)));
        }

        public string ConstructionString
        {
            get { return string.Format(CultureInfo.InvariantCulture, "new Float3({0:R}f, {1:R}f, {2:R}f)", X, Y, Z); }
        }

        /// <summary>
        /// Polar angle of the XY projection.
        /// </summary>
        [Pure] public Angle GetPolarAngle() => Angle.FromRadians(MathF.Atan2(Y, X));

        /// <summary>
        /// Signed angle that turns this vector onto <paramref name="other" />, counterclockwise
        /// when seen from the tip of <paramref name="normal" />; in (-π, π].
        /// </summary>
        [Pure]
        public Angle AngleTo(Float3 other, Float3 normal)
        {
            var sin = Dot(normal.Normalize(), Cross(this, other));
            var cos = Dot(this, other);
            return Angle.FromRadians(MathF.Atan2(sin, cos));
        }

        /// <summary>
        /// Angle between the two directions, in [0, π].
        /// </summary>
        [Pure]
        public Angle AngleToUnsigned(Float3 other)
        {
            var cos = Dot(this, other) / (Length() * other.Length());
            return Angle.FromRadians(MathF.Acos(Math.Max(-1f, Math.Min(1f, cos))));
        }

        [Pure] public Float3 TransformCoordinate(Float4x4 m) => TransformCoordinate(this, m);

        [Pure] public Float3 TransformNormal(Float4x4 m) => TransformNormal(this, m);

        /// <summary>
        /// Transforms the point (v, 1) and divides by the resulting w.
        /// </summary>
        [Pure]
        public static Float3 TransformCoordinate(Float3 v, Float4x4 m)
        {
            var x = v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41;
            var y = v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42;
            var z = v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43;
            var w = v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + m.M44;
            return new Float3(x / w, y / w, z / w);
        }

        /// <summary>
        /// Transforms the direction (v, 0): the translation row is ignored.
        /// </summary>
        [Pure]
        public static Float3 TransformNormal(Float3 v, Float4x4 m)
        {
            return new Float3(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33);
        }

        public static void Clamp(ref Float3 value, ref Float3 min, ref Float3 max, out Float3 result)
        {
            result = new Float3(
                Math.Min(Math.Max(value.X, min.X), max.X),
                Math.Min(Math.Max(value.Y, min.Y), max.Y),
                Math.Min(Math.Max(value.Z, min.Z), max.Z));
        }

        /// <summary>
        /// Right-handed: X cross Y gives Z.
        /// </summary>
        [Pure] public static Float3 Cross(Float3 a, Float3 b) => a.Cross(b);

        [Pure] public static float Dot(Float3 a, Float3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        [Pure] public static float DistanceSquared(Float3 a, Float3 b) => (a - b).LengthSquared();

        [Pure] public static bool IsNaN(Float3 v) => float.IsNaN(v.X) || float.IsNaN(v.Y) || float.IsNaN(v.Z);

        /// <summary>
        /// True when each component differs by at most <paramref name="epsilon" />.
        /// </summary>
        [Pure]
        public bool EpsilonEquals(Float3 other, float epsilon) =>
            MathHelper.EpsilonEquals(X, other.X, epsilon) &&
            MathHelper.EpsilonEquals(Y, other.Y, epsilon) &&
            MathHelper.EpsilonEquals(Z, other.Z, epsilon);

        [Pure] public bool Equals(Float3 other) => X == other.X && Y == other.Y && Z == other.Z;

        public override bool Equals(object obj) => obj is Float3 other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(X, Y, Z);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", X, Y, Z);

        public static Float3 operator +(Float3 a, Float3 b) => new Float3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Float3 operator -(Float3 a, Float3 b) => new Float3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Float3 operator -(Float3 a) => new Float3(-a.X, -a.Y, -a.Z);

        /// <summary>
        /// Component-wise product.
        /// </summary>
        public static Float3 operator *(Float3 a, Float3 b) => new Float3(a.X * b.X, a.Y * b.Y, a.Z * b.Z);

        /// <summary>
        /// Component-wise quotient.
        /// </summary>
        public static Float3 operator /(Float3 a, Float3 b) => new Float3(a.X / b.X, a.Y / b.Y, a.Z / b.Z);

        public static Float3 operator *(Float3 a, float b) => new Float3(a.X * b, a.Y * b, a.Z * b);

        public static Float3 operator *(float a, Float3 b) => new Float3(a * b.X, a * b.Y, a * b.Z);

        public static Float3 operator /(Float3 a, float b) => new Float3(a.X / b, a.Y / b, a.Z / b);

        public static bool operator ==(Float3 a, Float3 b) => a.Equals(b);

        public static bool operator !=(Float3 a, Float3 b) => !a.Equals(b);
    }
}
