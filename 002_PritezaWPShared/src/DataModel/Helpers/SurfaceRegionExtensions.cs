/*
 * Deep-copies a surface region by double dispatch. Clone passes a fresh SurfaceRegionCloner to
 * region.Accept, the Visit overload for the region's concrete type builds a new region of that
 * type, and Clone returns what that overload stored in Result. Area, transform and tiling schema
 * are cloned, while MaterialInfo and WorldTextureSize reach the copy without a Clone call.
 */
namespace Priteza.WP.Shared.DataModel.Helpers
{
    public static class SurfaceRegionExtensions
    {
        public static SurfaceRegion Clone(this SurfaceRegion region)
        {
            var cloner = new SurfaceRegionCloner();
            region.Accept(cloner);

            return cloner.Result;
        }

        private class SurfaceRegionCloner:ISurfaceRegionVisitor
        {
            public SurfaceRegion Result;

            public void Visit(TexturedSurfaceRegion region)
            {
                Result = new TexturedSurfaceRegion(
                    region.OriginalArea.Clone(),
                    region.Transform.Clone(),
                    region.MaterialInfo) {WorldTextureSize = region.WorldTextureSize};
            }

            public void Visit(TiledSurfaceRegion region)
            {
                Result = new TiledSurfaceRegion(
                    region.OriginalArea.Clone(),
                    region.Transform.Clone(),
                    region.TilingSchema.Clone());
            }

            public void Visit(EmptyRegion region)
            {
                Result = new EmptyRegion(
                    region.OriginalArea.Clone(),
                    region.Transform.Clone());
            }
        }
    }
}
