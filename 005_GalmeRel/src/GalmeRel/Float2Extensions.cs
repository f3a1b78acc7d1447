using System;
using System.Linq;
using GalmeRel.Measurements;

namespace GalmeRel;

public static class Float2Extensions
{
    public static float[] AsArray(this Float2 f) => new[] { f.X, f.Y };

    /// <summary>
    ///     Returns the distance between vectors <paramref name="v1" /> and <paramref name="v2" />.
    /// </summary>
    /// <param name="v1">Vector one.</param>
    /// <param name="v2">Vector two.</param>
    /// <returns>Distance between both vectors.</returns>
    public static float Distance(this Float2 v1, Float2 v2) => Float2.Distance(v1, v2);

    /// <summary>
    ///     Returns the squared distance between vectors <paramref name="v1" /> and <paramref name="v2" />.
    /// </summary>
    /// <param name="v1">Vector one.</param>
    /// <param name="v2">Vector two.</param>
    /// <returns>Squared distance between both vectors.</returns>
    public static float DistanceSqr(this Float2 v1, Float2 v2) => Float2.DistanceSquared(v1, v2);

    public static Angle GetAngle(this Float2 v1, Float2 v2)
    {
        // The angle is signed and lies in (-π, π]. The first argument is the negated cross
        // product, so (1,0) to (0,1) gives atan2(-1, 0) = -π/2.
        var theta = (float)Math.Atan2(-v1.X * v2.Y + v1.Y * v2.X, v1.X * v2.X + v1.Y * v2.Y);
        return Angle.FromRadians(theta);
    }

    public static bool IsNaN(this Float2 v) => Float2.IsNaN(v);

    /// Checks whether <paramref name="v" /> is zero.
    public static bool IsZero(this Float2 v) => v.X == 0 && v.Y == 0;

    /// <summary>
    ///     Returns the squared length of vector <paramref name="v" />.
    /// </summary>
    /// <param name="v">A vector.</param>
    /// <returns>Squared length.</returns>
    public static float LengthSqr(this Float2 v) => v.LengthSquared();

    public static Float2 Rotate(this Float2 v, Angle alpha) => v.Rotate(alpha.ToRadians());

    public static Float2 Rotate(this Float2 v, float alphaRadians)
    {
        // A positive angle turns the vector counterclockwise: (1,0) rotated by π/2 gives about
        // (0,1), with float rounding error.
        var newX = v.X * MathF.Cos(alphaRadians) - v.Y * MathF.Sin(alphaRadians);
        var newY = v.X * MathF.Sin(alphaRadians) + v.Y * MathF.Cos(alphaRadians);
        return new Float2(newX, newY);
    }

    public static Float2 Translate(this Float2 v, Float2 by) => v.Add(by);

    public static Float2 Negate(this Float2 v) => new(-v.X, -v.Y);

    /// <summary>
    /// Rotation only pivots about the origin, so the vector is shifted by -around, rotated, then
    /// shifted back; swapping these steps moves the pivot.
    /// </summary>
    public static Float2 RotateAround(this Float2 v, Float2 around, Angle alpha) =>
        v.Subtract(around).Rotate(alpha).Add(around);

    public static Float2 RotateAround(this Float2 v, Float2 around, float alpha) =>
        v.Subtract(around).Rotate(alpha).Add(around);

    public static Float2 Round(this Float2 v, int digits) =>
        new((float)Math.Round(v.X, digits), (float)Math.Round(v.Y, digits));

    public static bool EqualsTo(this Float2[] v, Float2[] to)
    {
        // The length check must come first, because the lambda indexes to[i] for every i in v.
        if (v.Length != to.Length)
            return false;
        // Elements are compared exactly, with no tolerance.
        return !v.Where((t, i) => t != to[i]).Any();
    }

    public static Float2 DirectionTo(this Float2 from, Float2 to) => to.Subtract(from).Normalize();
}
