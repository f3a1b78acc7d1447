/*
 * Edit helper for tiled background regions that exposes only the offset gizmo. A drag starts
 * offsetting when the hit results contain that exact gizmo, and tiling key points are read from
 * the region's tiling schema. Deletion uses DeleteRegionCommand with the flag set to true.
 */
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Tiles;
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers.Gizmos;
using GalmeRel;
using GalmeRel.Measurements;
using OffsetGizmo = Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers.Gizmos.OffsetGizmo;

namespace Priteza.WP.Views.TwoD.RegionView.Behaviors.Helpers
{
	public class BackgroundTileRegionEditHelper : RegionEditHelperBase
	{
		public BackgroundTileRegionEditHelper(ConstructionFace face, TiledSurfaceRegion tag, IZoomChangeNotifier context)
			: base(face, tag, context, RegionGizmoSet.OffsetOnly)
		{
		}

		TiledSurfaceRegion Tag
		{
			// The as cast gives null if the base tag is not a TiledSurfaceRegion, even though the
			// constructor only accepts that type.
			get { return base.Tag as TiledSurfaceRegion; }
		}

		public override bool TryStartDragTransforming(HitTestResult2D[] hitTestResults, Distance2 mousePosition)
		{
			if (OffsetGizmo != null)
			{
				var myOffsetGizmo = OffsetGizmo;
				var hovered = hitTestResults.GetObjects<AttachableGizmo<OffsetGizmo>>();

				foreach (var result in hovered)
				{
					// A reference comparison ensures that offset gizmos belonging to other regions
					// do not start a drag here.
					if (ReferenceEquals(result.DatamodelItem.Gizmo, myOffsetGizmo))
					{
						CurrentState = TransformState.Offseting;
						// The stored position is the drag origin for the offset that follows.
						StoredMousePosition = mousePosition;
						return true;
					}
				}
			}
			return false;
		}

		public override CommandBase GetRegionDeleteCommand()
		{
			return new DeleteRegionCommand(Face, Tag, true);
		}

		protected override TilingRegionKeyPointParameters[] GetTilingRegionKeyPointsParameters()
		{
			var regionTag = Tag;

			// Key points come directly from the tiling schema of the tiled region.
			return regionTag.TilingSchema.GetTilingKeyPointParameters();
		}
	}
}
