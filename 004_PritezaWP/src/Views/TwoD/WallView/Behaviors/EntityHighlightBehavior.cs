/*
 * Sets up wall-view highlighting by filling the base class's tables, which map entity types to
 * highlight helpers. Helpers drives selection highlights, HoverHelpers drives hover, and
 * GizmoHoverHelpers covers wall knots and size gizmos. Block and FreeMural share one mural helper
 * instance, and both wall knot types share one knot helper. Region types and sanitary murals are
 * listed as ignored.
 */
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers;

using Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers.Helpers;

namespace Priteza.WP.Views.TwoD.WallView.Behaviors
{
	public class EntityHighlightBehavior : EntityHighlightBehaviorBase<global::Priteza.WP.Views.TwoD.WallView.WallView>
	{
		public EntityHighlightBehavior()
		{
			var wallHelper = new WallViewWallHighlightHelper();
			var muralHelper = new MuralHighlightHelper<global::Priteza.WP.Views.TwoD.WallView.WallView>();
			var apertureHelper = new ApertureHighlightHelper<global::Priteza.WP.Views.TwoD.WallView.WallView>();
			// Room objects get their own highlight and selection colours from settings.
			var roomObjectHelper = new RoomObjectHighlightHelper<global::Priteza.WP.Views.TwoD.WallView.WallView>(Settings.RectangularObjectHighlightColor, Settings.RectangularObjectSelectionColor);
			var wallKnotHelper = new WallKnotHighlightHelper<global::Priteza.WP.Views.TwoD.WallView.WallView>();
			var sizeGizmoHelper = new SizeGizmoHighlightHelper<global::Priteza.WP.Views.TwoD.WallView.WallView>();
			var roofBevelHighlightHelper = new RoofBevelHighlightHelper<global::Priteza.WP.Views.TwoD.WallView.WallView>();

			// Block and FreeMural register the same muralHelper instance, so both are highlighted
			// identically.
			Helpers.Add(typeof(Shared.DataModel.Block), muralHelper);
			Helpers.Add(typeof(Shared.DataModel.FreeMural), muralHelper);
			Helpers.Add(typeof(Shared.DataModel.Wall), wallHelper);
			Helpers.Add(typeof(Shared.DataModel.Aperture), apertureHelper);
			Helpers.Add(typeof(Shared.DataModel.RoomObject), roomObjectHelper);
			Helpers.Add(typeof(Shared.DataModel.RoofBevel), roofBevelHighlightHelper);

			HoverHelpers.Add(typeof(Shared.DataModel.Block), muralHelper);
			HoverHelpers.Add(typeof(Shared.DataModel.FreeMural), muralHelper);
			HoverHelpers.Add(typeof(Shared.DataModel.Wall), wallHelper);
			HoverHelpers.Add(typeof(Shared.DataModel.Aperture), apertureHelper);
			HoverHelpers.Add(typeof(Shared.DataModel.RoomObject), roomObjectHelper);
			HoverHelpers.Add(typeof (Shared.DataModel.RoofBevel), roofBevelHighlightHelper);

			// Wall knots appear only in the gizmo hover table, with both knot ends sharing one
			// helper.
			GizmoHoverHelpers.Add(typeof(Shared.DataModel.WallKnot1), wallKnotHelper);
			GizmoHoverHelpers.Add(typeof(Shared.DataModel.WallKnot2), wallKnotHelper);

			GizmoHoverHelpers.Add(typeof(AttachableGizmo<Helpers.Gizmos.WallViewSizeGizmo>), sizeGizmoHelper);

			// Surface regions and sanitary murals are listed as ignored, so this view gives them
			// no highlight.
			IgnoredTypes.Add(typeof(Shared.DataModel.EmptyRegion));
			IgnoredTypes.Add(typeof(Shared.DataModel.TiledSurfaceRegion));
			IgnoredTypes.Add(typeof(Shared.DataModel.TexturedSurfaceRegion));
			IgnoredTypes.Add(typeof(Shared.DataModel.SanitaryMural));
		}
	}
}
