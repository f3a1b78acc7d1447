using System;
using System.Globalization;
using JetBrains.Annotations;

namespace GalmeRel
{
    /// <summary>
    /// Four-component float vector, mostly used as an RGBA colour with channels in 0 to 1.
    /// </summary>
    public struct Float4 : IEquatable<Float4>
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public static readonly Float4 Zero = new Float4(0f);

        public Float4(float value)
        {
            X = value;
            Y = value;
            Z = value;
            W = value;
        }

        public Float4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public Float4(Float3 xyz, float w)
        {
            X = xyz.X;
            Y = xyz.Y;
            Z = xyz.Z;
            W = w;
        }

        public float R => X;
        public float G => Y;
        public float B => Z;
        public float A => W;

        [Pure] public Float3 RGB() => new Float3(X, Y, Z);

        [Pure] public bool Equals(Float4 other) => X == other.X && Y == other.Y && Z == other.Z && W == other.W;

        public override bool Equals(object obj) => obj is Float4 other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(X, Y, Z, W);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2}, {3})", X, Y, Z, W);

        public static Float4 operator *(Float4 a, float b) => new Float4(a.X * b, a.Y * b, a.Z * b, a.W * b);

        public static Float4 operator /(Float4 a, float b) => new Float4(a.X / b, a.Y / b, a.Z / b, a.W / b);

        public static bool operator ==(Float4 a, Float4 b) => a.Equals(b);

        public static bool operator !=(Float4 a, Float4 b) => !a.Equals(b);
    }
}
