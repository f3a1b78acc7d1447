/*
 * Immutable bundle of one pointer location in three forms: 2D world coordinates, 3D world
 * coordinates and pixel coordinates, used by ToolMouseEvent and TouchEvent for snapped and
 * unsnapped positions.
 */
namespace Priteza.WP.Views.Input
{
    using GalmeRel;
    using Priteza.WP.Shared.DataModel;
    using GalmeRel.Measurements;

    public class PointEventPosition
    {
        public readonly Distance2 World2DPosition;
        public readonly Distance3 WorldPosition;
        public readonly Float2 PixelPosition;

        public PointEventPosition(Distance2 world2DPosition, Distance3 worldPosition, Float2 pixelPosition)
        {
            World2DPosition = world2DPosition;
            WorldPosition = worldPosition;
            PixelPosition = pixelPosition;
        }
    }
}
