/*
 * Configures the base highlight behavior for the navigation view by mapping data model types to
 * helpers. Each helper instance is created once and registered in both Helpers and HoverHelpers,
 * so a type highlights the same way in both. Block and FreeMural share one mural helper. Camera
 * marker wrappers go only into GizmoHoverHelpers, and region types and SanitaryMural are put in
 * IgnoredTypes.
 */
using System.Linq;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.NavigationView.Behaviors.HighlightHelpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers.Helpers;

namespace Priteza.WP.Views.TwoD.NavigationView.Behaviors
{
    internal class EntityHighlightBehavior : EntityHighlightBehaviorBase<NavigationView>
    {
        public EntityHighlightBehavior()
        {
            var wallHelper = new FloorViewWallHighlightHelper();
            var muralHelper = new MuralHighlightHelper<NavigationView>();
            var apertureHelper = new ApertureHighlightHelper<NavigationView>();
            // Room objects get the polygon highlight colour and the selected colour from Settings.
            var roomObjectHelper = new RoomObjectHighlightHelper<NavigationView>(Settings.RoomObjectPolygonHighlightColor, Settings.RoomObjectPolygonSelectedColor);
            var cameraMarkerHelper = new CameraMarkerHighlightHelper();
            var roofBevelHelper = new RoofBevelHighlightHelper<NavigationView>();
            
            Helpers.Add(typeof(Wall), wallHelper);
            Helpers.Add(typeof(Block), muralHelper);
            Helpers.Add(typeof(FreeMural), muralHelper);
            Helpers.Add(typeof(Aperture), apertureHelper);
            Helpers.Add(typeof(RoomObject), roomObjectHelper);
            Helpers.Add(typeof(RoofBevel), roofBevelHelper);

            HoverHelpers.Add(typeof(Wall), wallHelper);
            HoverHelpers.Add(typeof(Block), muralHelper);
            HoverHelpers.Add(typeof(FreeMural), muralHelper);
            HoverHelpers.Add(typeof(Aperture), apertureHelper);
            HoverHelpers.Add(typeof(RoomObject), roomObjectHelper);
            HoverHelpers.Add(typeof(RoofBevel), roofBevelHelper);

            // Both camera wrapper types map to the same helper, whose methods are empty, so
            // hovering the camera gizmo draws nothing extra.
            GizmoHoverHelpers.Add(typeof(View3DCameraMoveBehavior.PickableCameraWrapper), cameraMarkerHelper);
            GizmoHoverHelpers.Add(typeof(View3DCameraMoveBehavior.PickableCameraAngleWrapper), cameraMarkerHelper);

            IgnoredTypes.Add(typeof(EmptyRegion));
            IgnoredTypes.Add(typeof(TexturedSurfaceRegion));
            IgnoredTypes.Add(typeof(TiledSurfaceRegion));
            IgnoredTypes.Add(typeof(SanitaryMural));
        }
    }
}
