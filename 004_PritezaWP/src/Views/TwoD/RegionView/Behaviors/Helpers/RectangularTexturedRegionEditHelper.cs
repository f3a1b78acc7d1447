/*
 * Edits a surface region on a construction face through the shared base helper, limiting gizmos to
 * the size-only set and building its delete command.
 */
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Views.TwoD.RegionView.Behaviors.Helpers
{
    public class RectangularTexturedRegionEditHelper : RegionEditHelperBase
    {
        public RectangularTexturedRegionEditHelper(ConstructionFace face, SurfaceRegion tag, IZoomChangeNotifier context)
            : base(face, tag, context, RegionGizmoSet.SizeOnly)
        {
        }

        public override CommandBase GetRegionDeleteCommand()
        {
            // Passes the base's face and region on unchanged, with the flag always false.
            return new DeleteRegionCommand(Face, Tag, false);
        }
    }
}
