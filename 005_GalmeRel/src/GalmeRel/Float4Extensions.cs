using System;

namespace GalmeRel
{
    /// <summary>
    /// Colour conversions for Float4 (RGBA) and Float3 (RGB) with channels in 0 to 1.
    /// </summary>
    public static class Float4Extensions
    {
        /// <summary>
        /// Packs the colour as 0xAARRGGBB. With <paramref name="blendOnWhite" /> the colour is first
        /// composited over a white background by its alpha and returned opaque, for outputs that
        /// draw without transparency (PDF).
        /// </summary>
        public static int ToArgb(this Float4 c, bool blendOnWhite)
        {
            if (blendOnWhite)
            {
                var white = 1f - c.A;
                return Pack(1f, c.R * c.A + white, c.G * c.A + white, c.B * c.A + white);
            }

            return Pack(c.A, c.R, c.G, c.B);
        }

        /// <summary>
        /// Packs the colour as opaque 0xFFRRGGBB.
        /// </summary>
        public static int ToArgb(this Float3 c) => Pack(1f, c.X, c.Y, c.Z);

        private static int Pack(float a, float r, float g, float b)
        {
            return (ToByte(a) << 24) | (ToByte(r) << 16) | (ToByte(g) << 8) | ToByte(b);
        }

        private static int ToByte(float channel)
        {
            return (int)Math.Round(Math.Max(0f, Math.Min(1f, channel)) * 255f);
        }
    }
}
