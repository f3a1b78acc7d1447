/*
 * Configures highlighting for the region view. A single region highlighter serves empty, textured
 * and tiled regions for both selection and hover. The size, rotation and pin gizmos each get their
 * own hover highlighter. Walls, roof bevels and offset gizmos are put on the ignored list.
 */
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers.Gizmos;
using Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers;
using GalmeRel.Measurements;
using Priteza.WP.Views.TwoD.RegionView.Behaviors.Helpers;

namespace Priteza.WP.Views.TwoD.RegionView.Behaviors
{
	internal class EntityHighlightBehavior : EntityHighlightBehaviorBase<RegionView>
	{
		public EntityHighlightBehavior()
		{
			// This one instance is shared by all six region entries below.
			var regionHighlighter = new RegionHighlightHelper<RegionView>();

			var regionSizeHighlighter = new RegionSizeGizmoHighlightHelper();

			var regionRotationHighlighter = new RegionRotationGizmoHighlightHelper();

			var regionKeyPointHighlighter = new RegionKeyPointGizmoHighlightHelper();

			//standard items
			Helpers.Add(typeof(EmptyRegion), regionHighlighter);
			Helpers.Add(typeof(TexturedSurfaceRegion), regionHighlighter);
			Helpers.Add(typeof(TiledSurfaceRegion), regionHighlighter);

			//hover support
			HoverHelpers.Add(typeof(EmptyRegion), regionHighlighter);
			HoverHelpers.Add(typeof(TexturedSurfaceRegion), regionHighlighter);
			HoverHelpers.Add(typeof(TiledSurfaceRegion), regionHighlighter);

			//gizmo support
			GizmoHoverHelpers.Add(typeof(AttachableGizmo<SizeGizmo>), regionSizeHighlighter);
			GizmoHoverHelpers.Add(typeof(AttachableGizmo<RotationGizmo>), regionRotationHighlighter);
			GizmoHoverHelpers.Add(typeof(AttachableGizmo<PinGizmo>), regionKeyPointHighlighter);

			IgnoredTypes.Add(typeof(Wall));
			IgnoredTypes.Add(typeof(RoofBevel));
			// Offset gizmos are ignored, so they receive no highlight from this behavior.
			IgnoredTypes.Add(typeof(AttachableGizmo<OffsetGizmo>));
		}
	}
}
