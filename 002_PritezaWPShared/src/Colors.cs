/*
 * Holds fixed RGBA colors as Float4 values whose four-argument constructor takes R, G, B, A in
 * that order. It also has helpers that build a color from a parameter. Gray, BlackAlpha and the
 * WithAlpha extension each return a new Float4 rather than changing an existing one.
 */
using System.Security.Cryptography;
using GalmeRel;

namespace Priteza.WP.Shared
{
    public static class Colors
    {
        public static readonly Float4 Black = new Float4(0f, 0f, 0f, 1f);
        public static readonly Float4 Blue = new Float4(0f, 0f, 1f, 1f);
        public static readonly Float4 Brown = new Float4(.5f, .3f, .2f, 1f);
        public static readonly Float4 Green = new Float4(0f, 1f, 0f, 1f);
        public static readonly Float4 Magenta = new Float4(1f, 0f, 1f, 1f);
		public static readonly Float4 Red = new Float4(1f, 0f, 0f, 1f);
        public static readonly Float4 White = new Float4(1f);
		public static readonly Float4 Empty = new Float4(0f);
		public static readonly Float4 Yellow = new Float4(1f, 1f, 0f, 1f);

		public static readonly Float4 Orange = new Float4(1f, 0.8f, 0f, 1f);
		public static readonly Float4 Pink = new Float4(0.86f, 0f, 1f, 1f);

        public static Float4 BlackAlpha(float alpha) { return new Float4(0f, 0f, 0f, alpha); }

        /// <summary>
        /// Turns darkness into one shared RGB level with no clamping: 0 gives white, 1 gives black
        /// and 0.25 gives a 0.75 gray.
        /// </summary>
        public static Float4 Gray(float darkness) 
        {
            var rgb = 1 - darkness;
            return new Float4(rgb, rgb, rgb, 1f);
        }

		public static Float4 WithAlpha(this Float4 color, float alpha)
		{
			return new Float4(color.R, color.G, color.B, alpha);
		}
	}
}
