/*
 * Interactive tag fixed to a SurfaceRegion entity; it adds nothing else.
 */
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Drawing.Shapes
{
    public class RegionShapeTag : InteractiveItemTag<SurfaceRegion>
    {
        public RegionShapeTag(SurfaceRegion entity) : base(entity) { }
    }
}
