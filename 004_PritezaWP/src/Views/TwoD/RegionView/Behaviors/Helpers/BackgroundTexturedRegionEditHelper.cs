/*
 * Edit helper for textured background regions: it has no gizmos, refuses every drag transform, and
 * deletes through DeleteRegionCommand with the flag set to true.
 */
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers.Gizmos;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.RegionView.Behaviors.Helpers
{
	public class BackgroundTexturedRegionEditHelper : RegionEditHelperBase
	{
		public BackgroundTexturedRegionEditHelper(ConstructionFace face, SurfaceRegion tag, IZoomChangeNotifier context)
			: base(face, tag, context, RegionGizmoSet.None)
		{
		}

		public override CommandBase GetRegionDeleteCommand()
		{
			return new DeleteRegionCommand(Face, Tag, true);
		}

		public override bool TryStartDragTransforming(HitTestResult2D[] hitTestResults, Distance2 mousePosition)
		{
			// Every drag attempt on this region is rejected.
			return false;
		}
	}
}
