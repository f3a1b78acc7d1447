using System;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.ThreeD.Helpers
{
    /// <summary>
    /// Converts between a view direction given as tilt and pan and the pair of up and forward
    /// vectors. Tilt lifts forward above the horizon (the camera passes minus its Tilt), pan turns
    /// it from minus Y towards plus X.
    /// </summary>
    public static class CameraHelper
    {
        public static void CalculateUpForward(Angle tilt, Angle pan, out Float3 up, out Float3 forward)
        {
            var t = tilt.ToRadians();
            var p = pan.ToRadians();
            forward = new Float3(MathF.Cos(t) * MathF.Sin(p), -MathF.Cos(t) * MathF.Cos(p), MathF.Sin(t));
            up = new Float3(-MathF.Sin(t) * MathF.Sin(p), MathF.Sin(t) * MathF.Cos(p), MathF.Cos(t));
        }

        /// <summary>
        /// The inverse of CalculateUpForward, in radians. When forward points straight up or down
        /// the pan is read from the up vector instead.
        /// </summary>
        public static void CalculateTiltPan(Float3 up, Float3 forward, out float tilt, out float pan)
        {
            forward = forward.Normalize();
            tilt = MathF.Asin(Math.Max(-1f, Math.Min(1f, forward.Z)));
            var horizontal = MathF.Sqrt(forward.X * forward.X + forward.Y * forward.Y);
            if (horizontal > 1e-5f)
            {
                pan = MathF.Atan2(forward.X, -forward.Y);
            }
            else if (forward.Z > 0)
            {
                pan = MathF.Atan2(-up.X, up.Y);
            }
            else
            {
                pan = MathF.Atan2(up.X, -up.Y);
            }
        }
    }
}
