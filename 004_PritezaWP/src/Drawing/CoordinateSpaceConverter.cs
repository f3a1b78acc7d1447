/*
 * Maps points and lengths between three spaces. Pixel space counts display pixels. Screen space is
 * physical distance on the display, the pixel count times the pixel size. World space is the
 * screen distance divided by the scale, shifted by the world position of the screen's top-left
 * corner. Most overloads default the pixel size to Settings.ScreenPixelSize and chain
 * PixelToScreen then ScreenToWorld, or WorldToScreen then ScreenToPixel. Private array overloads
 * apply the same formulas to raw floats in native units.
 */
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Drawing.Shapes.Helpers;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Drawing
{
    public static class CoordinateSpaceConverter
    {
        public static float GetScaleForOneCmPerPixel()
        {
            // A pixel covers pixelSize/scale of world, so scale = pixelSize / 1 cm makes each
            // pixel span exactly 1 cm; for example, 0.25 mm pixels give a scale of 0.025.
            return Settings.ScreenPixelSize/Distance.FromCM(1);
        }

        public static Distance2 PixelOffsetToWorldOffset(Float2 pixelOffset, float zoom)
        {
            // The offset is negated and no top-left shift applies, so a drag of +10 pixels yields
            // a world offset of -10 × pixelSize / zoom.
            return PixelToWorld(-pixelOffset, zoom, Distance2.Zero);
        }
        public static Distance2 PixelToScreen(Float2 pointPixel)
        {
            return PixelToScreen(pointPixel, Settings.ScreenPixelSize);
        }
        public static Distance2 PixelToScreen(Float2 pointPixel, Distance pixelSize)
        {
            return new Distance2(pixelSize, pixelSize)*pointPixel;
        }
        public static Distance2 PixelToWorld(Float2 pointPixel, float scale, Distance2 offset)
        {
            return PixelToWorld(pointPixel, scale, offset, Settings.ScreenPixelSize);
        }
        public static Distance2 PixelToWorld(Float2 pointPixel, float scale, Distance2 offset, Distance pixelSize)
        {
            Distance2 pointScreen = PixelToScreen(pointPixel, pixelSize);
            Distance2 pointWorld = ScreenToWorld(pointScreen, scale, offset);
            return pointWorld;
        }
        public static Float2 ScreenToPixel(Distance2 point)
        {
            return ScreenToPixel(point, Settings.ScreenPixelSize);
        }
		public static Float2 ScreenToPixel(Distance2 point, Distance pixelSize)
		{
			return point / new Distance2(pixelSize, pixelSize);
		}
        private static void ScreenToPixel(ref Float2[] points, ref Distance pixelSize, out Float2[] transfomed)
        {
            transfomed = new Float2[points.Length];
            for (var i = 0; i < points.Length; i++)
            {
                // The points are raw floats in native units, so the pixel size is converted to
                // native units before the division.
                transfomed[i] = points[i]/pixelSize.ToNativeUnits();
            }
        }
        public static Distance2 ScreenToWorld(Distance2 pointScreen, float scale, Distance2 screenTopLeft)
        {
            // This is the inverse of WorldToScreen: divide by the scale first, then add the
            // top-left.
            return pointScreen/scale + screenTopLeft;
        }
        public static Distance ScreenToWorld(Distance distance, float scale)
        {
            // A length has no position, so only the scale applies and the top-left offset is not
            // involved.
            return distance/scale;
        }
        public static float WorldDistanceMmToPixelDistance(float worldOffsetMm, float zoom)
        {
            // With the top-left at -mm and the point at zero, the result is (0 + mm) × zoom /
            // pixelSize, a positive pixel length; for example, 10 mm at zoom 1 with 0.25 mm pixels
            // gives 40 pixels.
            return WorldToPixel(Distance2.Zero, zoom, Distance2.FromMM(-worldOffsetMm, 0)).X;
        }
        public static float WorldOffsetToPixelOffset(Distance worldOffset, float zoom)
        {
            return WorldOffsetToPixelOffset(new Distance2(worldOffset, Distance.Zero), zoom).X;
        }
        public static Float2 WorldOffsetToPixelOffset(Distance2 worldOffset, float zoom)
        {
            // The offset is used as the top-left, so the result is -offset × zoom / pixelSize.
            // This has the opposite sign to WorldDistanceMmToPixelDistance and matches the
            // negation in PixelOffsetToWorldOffset.
            return WorldToPixel(Distance2.Zero, zoom, worldOffset);
        }
        public static Float2 WorldToPixel(Distance2 worldPoint, float scale, Distance2 screenTopLeftWorld, Distance pixelSize)
        {
            Distance2 pointScreen = WorldToScreen(worldPoint, scale, screenTopLeftWorld);
            Float2 pointPixel = ScreenToPixel(pointScreen, pixelSize);
            return pointPixel;
        }
        private static Float2[] WorldToPixel(ref Float2[] worldPoints, ref float scale, ref Float2 screenTopLeftWorld, ref Distance pixelSize)
        {
            Float2[] pointsPixel;

            var screen = WorldToScreen(ref worldPoints, ref scale, ref screenTopLeftWorld);
            ScreenToPixel(ref screen, ref pixelSize, out pointsPixel);
            return pointsPixel;
        }
        public static Float2 WorldMmToPixel(Float2 worldPointMm, float scale, Distance2 screenTopLeftWorld)
        {
            // Works in plain millimetre floats instead of Distance values; for example, point (30,
            // 0) mm, top-left (10, 0) mm, scale 2 and 0.5 mm pixels give pixel (80, 0).
            var screenX = (worldPointMm.X - screenTopLeftWorld.X.ToMM())*scale;
            var screenY = (worldPointMm.Y - screenTopLeftWorld.Y.ToMM())*scale;

            var pixelSize = Settings.ScreenPixelSize.ToMM();
            var pixX = screenX/pixelSize;
            var pixY = screenY/pixelSize;

            return new Float2(pixX, pixY);
        }
        public static Float2 WorldToPixel(Distance2 worldPoint, float scale, Distance2 screenTopLeftWorld)
        {
            return WorldToPixel(worldPoint, scale, screenTopLeftWorld, Settings.ScreenPixelSize);
        }
        internal static Float2[] WorldToPixel(ref Float2[] worldPoints, float scale, Float2 screenTopLeftWorld)
        {
            // Settings.ScreenPixelSize must be a field here, because C# cannot pass a property by
            // ref.
            return WorldToPixel(ref worldPoints, ref scale, ref screenTopLeftWorld, ref Settings.ScreenPixelSize);
        }
        public static Distance2 WorldToScreen(Distance2 point, float scale, Distance2 screenTopLeft)
        {
            // Subtracting in native units before scaling puts the world top-left at screen origin
            // (0, 0).
            var x = (point.X.ToNativeUnits() - screenTopLeft.X.ToNativeUnits())*scale;
            var y = (point.Y.ToNativeUnits() - screenTopLeft.Y.ToNativeUnits())*scale;
            
            return Distance2.FromNativeUnits(x, y);
        }
        private static Float2[] WorldToScreen(ref Float2[] points, ref float scale, ref Float2 screenTopLeft)
        {
            var forScreen = new Float2[points.Length];
            for (var i = 0; i < points.Length; i++)
            {
                var x = (points[i].X - screenTopLeft.X)*scale;
                var y = (points[i].Y - screenTopLeft.Y)*scale;
                forScreen[i] = new Float2(x, y);
            }
            return forScreen;
        }
        public static Distance WorldToScreen(Distance distance, float scale)
        {
            return distance*scale;
        }
    }
}
