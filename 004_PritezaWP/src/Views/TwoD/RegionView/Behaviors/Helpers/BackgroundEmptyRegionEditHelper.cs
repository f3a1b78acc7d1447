/*
 * Edit helper for empty background regions: it shows no gizmos, never starts a drag transform, and
 * deletes the region through DeleteRegionCommand with the flag set to true.
 */
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers.Gizmos;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.RegionView.Behaviors.Helpers
{
    public class BackgroundEmptyRegionEditHelper : RegionEditHelperBase
    {
        public BackgroundEmptyRegionEditHelper(ConstructionFace face, SurfaceRegion tag, IZoomChangeNotifier context)
            : base(face, tag, context, RegionGizmoSet.None)
        {
        }

        public override CommandBase GetRegionDeleteCommand()
        {
            return new DeleteRegionCommand(Face, Tag, true);
        }

        public override bool TryStartDragTransforming(HitTestResult2D[] hitTestResults, Distance2 mousePosition)
        {
            // Returning false means no hit can begin moving, sizing or rotating this region.
            return false;
        }
    }
}
