using System;
using GalmeRel.Measurements;
using JetBrains.Annotations;

namespace GalmeRel
{
    /// <summary>
    /// 4x4 matrix for row vectors: a point is transformed as (x, y, z, 1) * M, so the translation
    /// sits in M41..M43 and A * B applies A first, then B. Rotations turn counterclockwise about
    /// their axis (right-hand rule) for a positive angle in radians.
    /// </summary>
    public struct Float4x4
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public Float4x4(
            float m11, float m12, float m13, float m14,
            float m21, float m22, float m23, float m24,
            float m31, float m32, float m33, float m34,
            float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        /// <summary>
        /// this * other: transforms by this matrix first, then by <paramref name="other" />.
        /// </summary>
        [Pure]
        public Float4x4 Multiply(Float4x4 other)
        {
            Multiply(ref this, ref other, out var result);
            return result;
        }

        public static void Multiply(ref Float4x4 a, ref Float4x4 b, out Float4x4 result)
        {
            result = new Float4x4(
                a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41,
                a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42,
                a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43,
                a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44,

                a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41,
                a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42,
                a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43,
                a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44,

                a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41,
                a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42,
                a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43,
                a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44,

                a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41,
                a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42,
                a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43,
                a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44);
        }

        public static Float4x4 operator *(Float4x4 a, Float4x4 b)
        {
            Multiply(ref a, ref b, out var result);
            return result;
        }

        [Pure]
        public static Float4x4 Translation(Float3 v)
        {
            return new Float4x4(
                1, 0, 0, 0,
                0, 1, 0, 0,
                0, 0, 1, 0,
                v.X, v.Y, v.Z, 1);
        }

        [Pure]
        public static Float4x4 Scaling(Float3 scale)
        {
            return new Float4x4(
                scale.X, 0, 0, 0,
                0, scale.Y, 0, 0,
                0, 0, scale.Z, 0,
                0, 0, 0, 1);
        }

        /// <summary>
        /// Turns Y towards Z.
        /// </summary>
        [Pure]
        public static Float4x4 RotationX(float angle)
        {
            var c = MathF.Cos(angle);
            var s = MathF.Sin(angle);
            return new Float4x4(
                1, 0, 0, 0,
                0, c, s, 0,
                0, -s, c, 0,
                0, 0, 0, 1);
        }

        /// <summary>
        /// Turns Z towards X.
        /// </summary>
        [Pure]
        public static Float4x4 RotationY(float angle)
        {
            var c = MathF.Cos(angle);
            var s = MathF.Sin(angle);
            return new Float4x4(
                c, 0, -s, 0,
                0, 1, 0, 0,
                s, 0, c, 0,
                0, 0, 0, 1);
        }

        /// <summary>
        /// Turns X towards Y.
        /// </summary>
        [Pure]
        public static Float4x4 RotationZ(float angle)
        {
            var c = MathF.Cos(angle);
            var s = MathF.Sin(angle);
            return new Float4x4(
                c, s, 0, 0,
                -s, c, 0, 0,
                0, 0, 1, 0,
                0, 0, 0, 1);
        }

        /// <summary>
        /// Rotation about an axis through the origin; the axis need not be unit length.
        /// </summary>
        [Pure]
        public static Float4x4 RotationAxis(Float3 axis, Angle angle)
        {
            return RotationAxis(axis, angle.ToRadians());
        }

        /// <summary>
        /// The same rotation written in the column-vector layout, that is the transpose of
        /// <see cref="RotationAxis(Float3, Angle)" />. Applied to row vectors it turns them by
        /// -<paramref name="angle" /> about <paramref name="axis" />; the camera orbit code relies on
        /// that (it passes the axis and angle already flipped).
        /// </summary>
        [Pure]
        public static Float4x4 BuildPriteZaRotationMatrix(Float3 axis, float angle)
        {
            return RotationAxis(axis, -angle);
        }

        private static Float4x4 RotationAxis(Float3 axis, float radians)
        {
            var n = axis.Normalize();
            var c = MathF.Cos(radians);
            var s = MathF.Sin(radians);
            var t = 1f - c;
            return new Float4x4(
                c + n.X * n.X * t, n.X * n.Y * t + n.Z * s, n.X * n.Z * t - n.Y * s, 0,
                n.X * n.Y * t - n.Z * s, c + n.Y * n.Y * t, n.Y * n.Z * t + n.X * s, 0,
                n.X * n.Z * t + n.Y * s, n.Y * n.Z * t - n.X * s, c + n.Z * n.Z * t, 0,
                0, 0, 0, 1);
        }

        /// <summary>
        /// Left-handed view matrix: the eye goes to the origin, the view direction to +Z, up to +Y
        /// and up cross direction to +X.
        /// </summary>
        [Pure]
        public static Float4x4 LookAtLH(Float3 eye, Float3 target, Float3 up)
        {
            var zAxis = (target - eye).Normalize();
            var xAxis = Float3.Cross(up, zAxis).Normalize();
            var yAxis = Float3.Cross(zAxis, xAxis);
            return new Float4x4(
                xAxis.X, yAxis.X, zAxis.X, 0,
                xAxis.Y, yAxis.Y, zAxis.Y, 0,
                xAxis.Z, yAxis.Z, zAxis.Z, 0,
                -Float3.Dot(xAxis, eye), -Float3.Dot(yAxis, eye), -Float3.Dot(zAxis, eye), 1);
        }

        /// <summary>
        /// Left-handed perspective projection: <paramref name="fov" /> is the vertical field of view
        /// in radians and <paramref name="aspect" /> width over height. View depth znear maps to
        /// z/w = 0 and zfar to z/w = 1; w is the view depth.
        /// </summary>
        [Pure]
        public static Float4x4 PerspectiveFovLH(float fov, float aspect, float znear, float zfar)
        {
            var yScale = 1f / MathF.Tan(fov / 2f);
            var xScale = yScale / aspect;
            var depth = zfar / (zfar - znear);
            return new Float4x4(
                xScale, 0, 0, 0,
                0, yScale, 0, 0,
                0, 0, depth, 1,
                0, 0, -znear * depth, 0);
        }
    }
}
