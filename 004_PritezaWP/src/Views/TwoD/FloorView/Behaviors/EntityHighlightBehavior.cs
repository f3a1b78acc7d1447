/*
 * Registers the floor view's highlight helpers: selectable model types map to helpers for
 * selection highlighting and for hover, gizmo types map to gizmo hover helpers, and region types
 * and SanitaryMural are listed as ignored.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers.Gizmos;
using Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers.Helpers;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors
{
	internal class EntityHighlightBehavior : EntityHighlightBehaviorBase<FloorView>
	{
		public EntityHighlightBehavior()
		{
			// Each helper is created once and shared across the lookup tables below.
			var wallHelper = new FloorViewWallHighlightHelper();
			var muralHelper = new MuralHighlightHelper<FloorView>();
			var apertureHelper = new ApertureHighlightHelper<FloorView>();
			var wallKnotHelper = new WallKnotHighlightHelper<FloorView>();
			var sizeGizmoHelper = new SizeGizmoHighlightHelper<FloorView>();
			var rotationGizmoHelper = new RotationGizmoHighlightHelper<FloorView>();
			var roomObjectHelper = new RoomObjectHighlightHelper<FloorView>(Settings.RoomObjectPolygonHighlightColor, Settings.RoomObjectPolygonSelectedColor);
			var roofBevelHighlightHelper = new RoofBevelHighlightHelper<FloorView>();

			// Block and FreeMural share one mural helper instance.
			Helpers.Add(typeof(Block), muralHelper);
			Helpers.Add(typeof(FreeMural), muralHelper);
			Helpers.Add(typeof(Wall), wallHelper);
			Helpers.Add(typeof(Aperture), apertureHelper);
			Helpers.Add(typeof(RoomObject), roomObjectHelper);
			Helpers.Add(typeof(RoofBevel), roofBevelHighlightHelper);
			
			// Hover uses the same helper instances as selection.
			HoverHelpers.Add(typeof(Block), muralHelper);
			HoverHelpers.Add(typeof(FreeMural), muralHelper);
			HoverHelpers.Add(typeof(Wall), wallHelper);
			HoverHelpers.Add(typeof(Aperture), apertureHelper);
			HoverHelpers.Add(typeof(RoomObject), roomObjectHelper);
			HoverHelpers.Add(typeof(RoofBevel), roofBevelHighlightHelper);

			// Both wall knot types share one knot helper.
			GizmoHoverHelpers.Add(typeof(WallKnot1), wallKnotHelper);
			GizmoHoverHelpers.Add(typeof(WallKnot2), wallKnotHelper);
			GizmoHoverHelpers.Add(typeof(AttachableGizmo<SizeGizmo>), sizeGizmoHelper);
			GizmoHoverHelpers.Add(typeof(AttachableGizmo<RotationGizmo>), rotationGizmoHelper);

			// These types are registered in the base behaviour's ignored set.
			IgnoredTypes.Add(typeof(EmptyRegion));
			IgnoredTypes.Add(typeof(TiledSurfaceRegion));
			IgnoredTypes.Add(typeof(TexturedSurfaceRegion));
			IgnoredTypes.Add(typeof(SanitaryMural));
		}
	}
}
