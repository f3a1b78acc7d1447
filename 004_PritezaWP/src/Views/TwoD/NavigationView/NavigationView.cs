/*
 * Shows the room in plan as a 2D navigation view, projected onto the XY plane. Walls, murals, room
 * objects and apertures are drawn by a floor-view drawing layer that uses the navigation-view pick
 * tolerances. The constructor subscribes to room-wide and per-entity add, remove and invalidate
 * notifications. Each handler updates the matching shapes in that layer and then reframes the
 * view, so the whole room stays in sight. Its static behaviors add the camera-marker tool, entity
 * selection, wall outlines and active-wall highlighting.
 */
namespace Priteza.WP.Views.TwoD.NavigationView
{
    using System.Collections.Generic;

    using Priteza.WP.Views.TwoD.Universal.FloorNavigation;
    using Priteza.WP.Views.TwoD.Universal.WallFloor;
    using Priteza.WP.Views.TwoD.FloorView;
    using Shared.DataModel;
    using Input;
    using Behaviors;
    using Drawing.Shapes;
    using GalmeRel;
    using GalmeRel.Measurements;
    using TwoD.NavigationView.Behaviors;

    public class NavigationView : View2DBase<NavigationView>
    {

        /// <summary>
        /// The cast holds because MakeViewDrawingLayer creates a FloorViewDrawingLayer of this
        /// type.
        /// </summary>
        private FloorViewDrawingLayer<NavigationView> ViewLayer => (FloorViewDrawingLayer<NavigationView>)this.ViewDrawingLayer;

        public NavigationView(Framework framework, IUiAdapter uiAdapter)
            : base(framework, uiAdapter)
        {
            // A room invalidation rebuilds every shape before reframing; the per-entity handlers
            // below touch only the changed item.
            this.AddSubscription(this.UpdatesManager.RoomInvalidated
                .Subscribe(this.WeakEventHandle, () =>
                {
                    RecreateShapes();
                    UpdateZoom();
                }));
            // Every handler ends with UpdateZoom, so any added, removed or changed item triggers a
            // reframe.
            this.AddSubscription(this.UpdatesManager.Wall.Added
                .Subscribe(this.WeakEventHandle, wall =>
                {
                    this.ViewLayer.AddWall(wall);
                    UpdateZoom();
                }));
            this.AddSubscription(this.UpdatesManager.Wall.Removed
                .Subscribe(this.WeakEventHandle, wall =>
                {
                    this.ViewLayer.RemoveWallPolygon(wall);
                    UpdateZoom();
                }));
            this.AddSubscription(this.UpdatesManager.Wall.Invalidated
                .Subscribe(this.WeakEventHandle, wall =>
                {
                    this.ViewLayer.RefreshWall(wall);
                    UpdateZoom();
                }));
            this.AddSubscription(this.UpdatesManager.RoomObject.Added
                .Subscribe(this.WeakEventHandle, wall =>
                {
                    this.ViewLayer.AddRoomObject(wall);
                    UpdateZoom();
                }));
            this.AddSubscription(this.UpdatesManager.RoomObject.Removed
                .Subscribe(this.WeakEventHandle, wall =>
                {
                    this.ViewLayer.RemoveRoomObject(wall);
                    UpdateZoom();
                }));
            this.AddSubscription(this.UpdatesManager.RoomObject.Invalidated
                .Subscribe(this.WeakEventHandle, wall =>
                {
                    this.ViewLayer.RefreshRoomObject(wall);
                    UpdateZoom();
                }));
            this.AddSubscription(this.UpdatesManager.Mural.Added
                .Subscribe(this.WeakEventHandle, wall =>
                {
                    this.ViewLayer.AddMural(wall);
                    UpdateZoom();
                }));
            this.AddSubscription(this.UpdatesManager.Mural.Removed
                .Subscribe(this.WeakEventHandle, wall =>
                {
                    this.ViewLayer.RemoveMural(wall);
                    UpdateZoom();
                }));
            this.AddSubscription(this.UpdatesManager.Mural.Invalidated
                .Subscribe(this.WeakEventHandle, wall =>
                {
                    this.ViewLayer.RefreshMural(wall);
                    UpdateZoom();
                }));
            this.AddSubscription(this.UpdatesManager.Aperture.Added
                .Subscribe(this.WeakEventHandle, ape =>
                {
                    this.ViewLayer.AddAperture(ape);
                    UpdateZoom();
                }));
            this.AddSubscription(this.UpdatesManager.Aperture.Removed
                .Subscribe(this.WeakEventHandle, ape =>
                {
                    this.ViewLayer.RemoveAperture(ape);
                    UpdateZoom();
                }));
            this.AddSubscription(this.UpdatesManager.Aperture.Invalidated
                .Subscribe(this.WeakEventHandle, ape =>
                {
                    this.ViewLayer.RefreshAperture(ape);
                    UpdateZoom();
                }));
        }

        /// <summary>
        /// Frames all content, using the animator and the extra scale from settings. It is called
        /// after every content change, on camera-changed events, and when a touch drag ends in the
        /// camera behavior.
        /// </summary>
        internal void UpdateZoom()
        {
            ZoomOffsetHelper.FrameAll(this, Framework.Animator, true, Settings.NavigationViewAdditionalScale);
        }

        public void RecreateShapes()
        {
            // Rebuilds all four shape groups from the room's current collections, then refreshes
            // highlighting so it applies to the new shapes.
            this.ViewLayer.RecreateWallPolygons(Framework.Room.Walls);
            this.ViewLayer.RecreateMuralPolygons(Framework.Room.Murals);
            this.ViewLayer.RecreateRoomObjects(Framework.Room.Objects);
            this.ViewLayer.RecreateApertures(Framework.Room.Apertures);

            ToolManager.RefreshHighlight();
        }

        public override IEnumerable<ToolBehaviorBase<NavigationView>> GetStaticBehaviors()
        {
            // The camera-marker tool is the first behavior in this sequence.
            yield return new View3DCameraMoveBehavior();
            yield return new EntitySelectBehavior();
            yield return new WallOutlineBehavior<NavigationView>(Settings.WallStrokeThickness, false);
            yield return new ActiveWallHighlightBehavior();
        }

        public override CoordinateSpace2d GetCoordinateSpace()
        {
            // Origin at zero, with the X and Y axes as the plane's axes, giving a top-down
            // projection that matches the XY projection the camera markers use.
            return new CoordinateSpace2d(Distance3.Zero, new Float3(1, 0, 0), new Float3(0, 1, 0));
        }

        protected override IDrawingLayer<IUiAdapterShape> MakeViewDrawingLayer()
        {
            // Each entity kind gets its own pick tolerance from the navigation-view settings.
            return new FloorViewDrawingLayer<NavigationView>(this, new ToleranceSet(
                Settings.NavigationViewRoofBevelPickTolerance,
                Settings.NavigationViewWallPickTolerance,
                Settings.NavigationViewBlockPickTolerance,
                Settings.NavigationViewAperturePickTolerance,
                Settings.NavigationViewRoomObjectPickTolerance,
                Settings.NavigationViewRegionPickTolerance), "Navigation view drawing layer");
        }

        public override EntityHighlightBehaviorBase<NavigationView> GetHighlightBehavior()
        {
            // A new highlight behavior instance is returned on each call.
            return new EntityHighlightBehavior();
        }
    }
}
