using System;
using JetBrains.Annotations;

namespace GalmeRel
{
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;

        [Pure] public static float Abs(float v) => Math.Abs(v);

        /// <summary>
        /// Absolute difference of two angles in radians, taken the short way round, so the result
        /// lies in [0, π]: 0.1 and 2π - 0.1 are 0.2 apart.
        /// </summary>
        [Pure]
        public static float AngleDeltaAbs(float a, float b)
        {
            var delta = Math.Abs(a - b) % (2 * Pi);
            return delta > Pi ? 2 * Pi - delta : delta;
        }

        [Pure] public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;

        /// <summary>
        /// True when <paramref name="a" /> and <paramref name="b" /> differ by at most
        /// <paramref name="epsilon" />; an epsilon of zero asks for exact equality.
        /// </summary>
        [Pure] public static bool EpsilonEquals(float a, float b, float epsilon) => Math.Abs(a - b) <= epsilon;

        /// <summary>
        /// True when <paramref name="v" /> lies within <paramref name="epsilon" /> of a whole number.
        /// </summary>
        [Pure] public static bool IsIntegral(float v, float epsilon) => EpsilonEquals(v, (float)Math.Round(v), epsilon);

        [Pure] public static float Lerp(float a, float b, float t) => a + (b - a) * t;

        /// <summary>
        /// Maps <paramref name="v" /> linearly from the range [sourceStart, sourceEnd] onto
        /// [targetStart, targetEnd]. Note the order: the target range comes first, so
        /// Map(0.2, 0, 1, 0, 0.5) is 0.4.
        /// </summary>
        [Pure]
        public static float Map(float v, float targetStart, float targetEnd, float sourceStart, float sourceEnd)
        {
            return targetStart + (v - sourceStart) / (sourceEnd - sourceStart) * (targetEnd - targetStart);
        }

        public static void Swap<T>(ref T a, ref T b)
        {
            var tmp = a;
            a = b;
            b = tmp;
        }

        [Pure] public static float ToRadians(float degrees) => degrees * Pi / 180f;
    }
}
