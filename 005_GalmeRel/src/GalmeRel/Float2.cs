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
    /// Two-component float vector. Operations return new values; only the fields are writable.
    /// </summary>
    public struct Float2 : IVector<Float2>, IEquatable<Float2>
    {
        public float X;
        public float Y;

        public static readonly Float2 Zero = new Float2(0f, 0f);
        public static readonly Float2 UnitX = new Float2(1f, 0f);
        public static readonly Float2 UnitY = new Float2(0f, 1f);
        public static readonly Float2 NaN = new Float2(float.NaN, float.NaN);

        /// <summary>
        /// Orders vectors by the sum of their components, then by X; with an epsilon, values that
        /// close count as equal.
        /// </summary>
        public static Alpha.IEpsilonComparer<Float2> ComponentsSumComparer = new SumComparer();

        private static readonly Random _random = new Random();

        public Float2(float value)
        {
            X = value;
            Y = value;
        }

        public Float2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public int Dimensions => 2;

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return X;
                    case 1: return Y;
                    default: throw new ArgumentOutOfRangeException(nameof(index));
                }
            }
        }

        [Pure] public Float2 Add(Float2 other) => new Float2(X + other.X, Y + other.Y);

        [Pure] public Float2 Add(float f) => new Float2(X + f, Y + f);

        [Pure] public Float2 Subtract(Float2 other) => new Float2(X - other.X, Y - other.Y);

        [Pure] public Float2 Scale(float factor) => new Float2(X * factor, Y * factor);

        [Pure] public Float2 Scale(Float2 factor) => new Float2(X * factor.X, Y * factor.Y);

        [Pure] public Float2 Multiply(Float2 other) => new Float2(X * other.X, Y * other.Y);

        [Pure] public Float2 Divide(Float2 f) => new Float2(X / f.X, Y / f.Y);

        /// <summary>
        /// A zero vector gives NaN components.
        /// </summary>
        [Pure] public Float2 Normalize() => this / Length();

        [Pure] public float Length() => MathF.Sqrt(X * X + Y * Y);

        [Pure] public float LengthSquared() => X * X + Y * Y;

        [Pure] public float DistanceTo(Float2 other) => Distance(this, other);

        [Pure] public Float2 Abs() => new Float2(Math.Abs(X), Math.Abs(Y));

        /// <summary>
        /// The vector turned a quarter counterclockwise as the plan shows it, y down: (1,0) gives
        /// (0,-1). The wall faces are cut to their length with it.
        /// </summary>
        [Pure] public Float2 CcwOrt() => new Float2(Y, -X);

        /// <summary>
        /// The vector turned a quarter clockwise as the plan shows it: (1,0) gives (0,1).
        /// </summary>
        [Pure] public Float2 CwOrt() => new Float2(-Y, X);

        /// <summary>
        /// Angle from the positive X axis, counterclockwise, in (-π, π].
        /// </summary>
        [Pure] public Angle GetPolarAngle() => Angle.FromRadians(MathF.Atan2(Y, X));

        [Pure]
        public Float2 Make(IEnumerable<float> components)
        {
            var c = components.Take(2).ToArray();
            return new Float2(c[0], c[1]);
        }

        [Pure]
        public Alpha.Range<Float2> SortComponents(Float2 other)
        {
            return new Alpha.Range<Float2>(
                new Float2(Math.Min(X, other.X), Math.Min(Y, other.Y)),
                new Float2(Math.Max(X, other.X), Math.Max(Y, other.Y)));
        }

        public string ConstructionString
        {
            get { return string.Format(CultureInfo.InvariantCulture, "new Float2({0:R}f, {1:R}f)", X, Y); }
        }

        /// <summary>
        /// True when each component differs by at most <paramref name="epsilon" />.
        /// </summary>
        [Pure]
        public bool EpsilonEquals(Float2 other, float epsilon) => EpsilonEquals(other.X, other.Y, epsilon);

        [Pure]
        public bool EpsilonEquals(float x, float y, float epsilon) =>
            MathHelper.EpsilonEquals(X, x, epsilon) && MathHelper.EpsilonEquals(Y, y, epsilon);

        [Pure] public bool Equals(Float2 other) => X == other.X && Y == other.Y;

        public override bool Equals(object obj) => obj is Float2 other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(X, Y);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0}, {1})", X, Y);

        [Pure] public static float Distance(Float2 a, Float2 b) => MathF.Sqrt(DistanceSquared(a, b));

        [Pure]
        public static float DistanceSquared(Float2 a, Float2 b)
        {
            var dx = a.X - b.X;
            var dy = a.Y - b.Y;
            return dx * dx + dy * dy;
        }

        [Pure] public static float Dot(Float2 a, Float2 b) => a.X * b.X + a.Y * b.Y;

        [Pure]
        public static Float2 FromPolarCoordinates(Angle angle, float length)
        {
            var radians = angle.ToRadians();
            return new Float2(MathF.Cos(radians) * length, MathF.Sin(radians) * length);
        }

        [Pure] public static bool IsNaN(Float2 v) => float.IsNaN(v.X) || float.IsNaN(v.Y);

        [Pure] public static Float2 Lerp(Float2 a, Float2 b, float t) => new Float2(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);

        /// <summary>
        /// Vector with components drawn uniformly from [-1, 1).
        /// </summary>
        public static Float2 MakeRandom()
        {
            lock (_random)
            {
                return new Float2((float)_random.NextDouble() * 2 - 1, (float)_random.NextDouble() * 2 - 1);
            }
        }

        public static Float2 operator +(Float2 a, Float2 b) => new Float2(a.X + b.X, a.Y + b.Y);

        public static Float2 operator -(Float2 a, Float2 b) => new Float2(a.X - b.X, a.Y - b.Y);

        public static Float2 operator -(Float2 a) => new Float2(-a.X, -a.Y);

        /// <summary>
        /// Dot product; the component-wise product is <see cref="Multiply" />.
        /// </summary>
        public static float operator *(Float2 a, Float2 b) => Dot(a, b);

        public static Float2 operator *(Float2 a, float b) => new Float2(a.X * b, a.Y * b);

        public static Float2 operator *(float a, Float2 b) => new Float2(a * b.X, a * b.Y);

        public static Float2 operator /(Float2 a, float b) => new Float2(a.X / b, a.Y / b);

        /// <summary>
        /// Component-wise: <paramref name="a" /> divided by each component.
        /// </summary>
        public static Float2 operator /(float a, Float2 b) => new Float2(a / b.X, a / b.Y);

        public static bool operator ==(Float2 a, Float2 b) => a.Equals(b);

        public static bool operator !=(Float2 a, Float2 b) => !a.Equals(b);

        private class SumComparer : Alpha.IEpsilonComparer<Float2>
        {
            public int Compare(Float2 x, Float2 y) => Compare(x, y, 0f);

            public int Compare(Float2 x, Float2 y, float epsilon)
            {
                var bySum = CompareWithin(x.X + x.Y, y.X + y.Y, epsilon);
                return bySum != 0 ? bySum : CompareWithin(x.X, y.X, epsilon);
            }

            private static int CompareWithin(float a, float b, float epsilon)
            {
                if (MathHelper.EpsilonEquals(a, b, epsilon))
                    return 0;
                return a < b ? -1 : 1;
            }
        }
    }
}
