using System;
using GalmeRel.Measurements;

namespace GalmeRel
{
    public static class AngleExtensions
    {
        /// <summary>
        /// Reads the number as degrees: (90f).Degrees() is a right angle.
        /// </summary>
        public static Angle Degrees(this float degrees) => Angle.FromDegrees(degrees);

        public static float Sin(this Angle a) => MathF.Sin(a.ToRadians());
    }
}
