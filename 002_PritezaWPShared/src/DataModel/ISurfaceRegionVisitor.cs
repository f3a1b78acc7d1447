/*
 * Visitor with one overload each for textured, tiled and empty surface regions.
 */
namespace Priteza.WP.Shared.DataModel
{
    public interface ISurfaceRegionVisitor
    {
        void Visit(TexturedSurfaceRegion region);

        void Visit(TiledSurfaceRegion region);

        void Visit(EmptyRegion region);
    }
}
