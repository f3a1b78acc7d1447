/*
 * Edits a surface region on a construction face through the shared base helper, offering only size
 * gizmos and building a delete command for it.
 */
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Views.TwoD.RegionView.Behaviors.Helpers
{
    public class RectangularEmptyRegionEditHelper : RegionEditHelperBase
    {
        public RectangularEmptyRegionEditHelper(ConstructionFace face, SurfaceRegion tag, IZoomChangeNotifier context)
            : base(face, tag, context, RegionGizmoSet.SizeOnly)
        {
        }

        public override CommandBase GetRegionDeleteCommand()
        {
            // Deletes using the face and region held by the base, with the flag fixed to false.
            return new DeleteRegionCommand(Face, Tag, false);
        }
    }
}
