using System;
using GalmeRel.Measurements;

namespace GalmeRel
{
    public static class Float3Extensions
    {
        /// <summary>
        /// Right-handed cross product; for example X cross Y gives Z, and swapping the operands
        /// negates the result.
        /// </summary>
        public static Float3 Cross(this Float3 f, Float3 other)
        {
            return new Float3(
                f.Y * other.Z - f.Z * other.Y,
                f.Z * other.X - f.X * other.Z,
                f.X * other.Y - f.Y * other.X);
        }

        public static Float3 Round(this Float3 f, int digits = 0)
        {
            return new Float3(
                MathF.Round(f.X, digits), 
                MathF.Round(f.Y, digits), 
                MathF.Round(f.Z, digits));
        }

        /// <summary>
        ///     Returns a point around a pivot.
        ///     How to find rotated point position in 3D (x,y,z not projected to screen) if you have original 3D point position
        ///     and by how much you rotated the camera is spherical coordinates?
        ///     http://stackoverflow.com/questions/27775791/how-to-rotate-a-3d-point-in-space-about-another-point-in-cartesian-coordinates
        /// </summary>
        /// <param name="deltaPan">heading in radians</param>
        /// <param name="deltaTilt">elevation in in radians</param>
        public static Float3 RotateAroundPoint(this Float3 point, Float3 around, float deltaPan, float deltaTilt, out float r)
        {
            // Both the radius and the angles are taken relative to the pivot, and the pivot is
            // added back at the end, so the result stays at distance r from it.
            Float3 vec = point - around;
            r = (float) Math.Sqrt(vec.X*vec.X + vec.Y*vec.Y + vec.Z*vec.Z);
            // If the point coincides with the pivot, r is zero and this division gives NaN, which
            // then spreads to the whole result.
            double psi = Math.Acos(vec.Z/r);
            float omega;
            // Straight above or below the pivot the heading is undefined, so it is fixed at -pi/2
            // instead of taking Atan2 of zero components.
            if (MathHelper.EpsilonEquals(vec.Y, 0f, float.Epsilon) && MathHelper.EpsilonEquals(vec.X, 0f, float.Epsilon))
            {
                omega = -(float) (Math.PI*0.5f);
            }
            else
            {
                omega = MathF.Atan2(vec.Y, vec.X);
            }
            omega += deltaPan;
            psi += deltaTilt;
            // A tilt past the pole gives a negative polar angle; flipping its sign and turning the
            // heading by pi gives the same point with psi kept non-negative.
            if (psi < 0)
            {
                psi = -psi;
                omega += (float) Math.PI;
            }
            float x = (float) (r*Math.Sin(psi)*Math.Cos(omega));
            float y = (float) (r*Math.Sin(psi)*Math.Sin(omega));
            float z = (float)(r * Math.Cos(psi));

            x += around.X;
            y += around.Y;
            z += around.Z;
            return new Float3(x, y, z);
        }

        /// <summary>
        /// Rotates a point around a given 3D unit vector by angle counter-clockwise.
        /// </summary>
        public static Float3 RotateAround(this Float3 distance, Float3 axis, Angle angle)
        {
            Float4x4 rotation = Float4x4.RotationAxis(axis, angle);
            return distance.TransformCoordinate(rotation);
        }

        public static Float3 RotateAround(
            this Float3 v,
            Float3 point,
            Float3 normal,
            Angle angle)
        {
            // Shifts so the point becomes the origin, rotates about the normal through it, then
            // shifts back.
            return RotateAround(v.Subtract(point), normal, angle).Add(point);
        }
    }
}
