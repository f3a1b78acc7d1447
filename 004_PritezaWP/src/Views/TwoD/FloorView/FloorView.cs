/*
 * Keeps a 2D floor plan view in step with the room model. The constructor subscribes to the update
 * manager's added, removed and invalidated notifications for walls, roof bevels, room objects,
 * murals, apertures, regions, the floor and construction faces, and passes each one to the
 * matching drawing-layer call. A room invalidation rebuilds every shape instead. Tiling is drawn
 * only while a flag set from event-bus messages is true, and each tiling refresh clears the old
 * tiling first.
 */
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Views.TwoD.FloorView
{
    public class FloorView : View2DBase<FloorView>
    {
        /// <summary>
        /// Whether floor tiling is drawn. It starts false, so no tiling appears until a matching
        /// bus event sets it.
        /// </summary>
        private bool _drawTiling;
        /// <summary>
        /// Pulls the bool carried by DrawTilesInFloorOrWallView events off the tool event bus for
        /// OnBusEventPushed.
        /// </summary>
        private readonly Alpha.ItemCarrierMatcher<Alpha.IEvent, Priteza.WP.Views.TwoD.Helpers.DrawTilesInFloorOrWallView, bool> _drawTiledMatcher =
            new Alpha.ItemCarrierMatcher<Alpha.IEvent, Priteza.WP.Views.TwoD.Helpers.DrawTilesInFloorOrWallView, bool>(null);

        public FloorView(Framework framework, Priteza.WP.Views.Input.IUiAdapter uiAdapter) : base(framework, uiAdapter)
        {
            // A room invalidation rebuilds all shapes rather than patching single entities.
            AddSubscription(UpdatesManager.RoomInvalidated.Subscribe(WeakEventHandle, new System.Action(RecreateShapes)));

            // After each wall add, remove or refresh, the area dimension is recomputed from the
            // whole room.
            AddSubscription(UpdatesManager.Wall.Added.Subscribe(WeakEventHandle, (Wall wall) =>
            {
                ViewLayer.AddWall(wall);
                ViewLayer.UpdateAreaDimension(Framework.Room);
            }));
            AddSubscription(UpdatesManager.Wall.Removed.Subscribe(WeakEventHandle, (Wall wall) =>
            {
                ViewLayer.RemoveWallPolygon(wall);
                ViewLayer.UpdateAreaDimension(Framework.Room);
            }));
            AddSubscription(UpdatesManager.Wall.Invalidated.Subscribe(WeakEventHandle, (Wall wall) =>
            {
                ViewLayer.RefreshWall(wall);
                ViewLayer.UpdateAreaDimension(Framework.Room);
            }));

            // Adding or removing a roof bevel rebuilds every bevel from the room, while an
            // invalidation only refreshes them.
            AddSubscription(UpdatesManager.RoofBevel.Added.Subscribe(WeakEventHandle, (RoofBevel roofBevel) => ViewLayer.RecreateRoofBevels(Framework.Room)));
            AddSubscription(UpdatesManager.RoofBevel.Removed.Subscribe(WeakEventHandle, (RoofBevel roofBevel) => ViewLayer.RecreateRoofBevels(Framework.Room)));
            AddSubscription(UpdatesManager.RoofBevel.Invalidated.Subscribe(WeakEventHandle, (RoofBevel roofBevel) => ViewLayer.RefreshRoofBevels(Framework.Room)));

            AddSubscription(UpdatesManager.RoomObject.Added.Subscribe(WeakEventHandle, (RoomObject roomObject) => ViewLayer.AddRoomObject(roomObject)));
            AddSubscription(UpdatesManager.RoomObject.Removed.Subscribe(WeakEventHandle, (RoomObject roomObject) => ViewLayer.RemoveRoomObject(roomObject)));
            AddSubscription(UpdatesManager.RoomObject.Invalidated.Subscribe(WeakEventHandle, (RoomObject roomObject) => ViewLayer.RefreshRoomObject(roomObject)));

            AddSubscription(UpdatesManager.Mural.Added.Subscribe(WeakEventHandle, (Mural mural) => ViewLayer.AddMural(mural)));
            AddSubscription(UpdatesManager.Mural.Removed.Subscribe(WeakEventHandle, (Mural mural) => ViewLayer.RemoveMural(mural)));
            AddSubscription(UpdatesManager.Mural.Invalidated.Subscribe(WeakEventHandle, (Mural mural) => ViewLayer.RefreshMural(mural)));

            AddSubscription(UpdatesManager.Aperture.Added.Subscribe(WeakEventHandle, (Aperture aperture) => ViewLayer.AddAperture(aperture)));
            AddSubscription(UpdatesManager.Aperture.Removed.Subscribe(WeakEventHandle, (Aperture aperture) => ViewLayer.RemoveAperture(aperture)));
            AddSubscription(UpdatesManager.Aperture.Invalidated.Subscribe(WeakEventHandle, (Aperture aperture) => ViewLayer.RefreshAperture(aperture)));

            // Faces are compared by reference, so only the floor's own face triggers a tiling
            // refresh.
            AddSubscription(UpdatesManager.ConstructionFace.Invalidated.Subscribe(WeakEventHandle, (ConstructionFace face) =>
            {
                if (ReferenceEquals(Framework.Room.Floor.Face, face))
                    RefreshTiling();
            }));
            // A floor change redraws tiling only while it is shown.
            AddSubscription(UpdatesManager.Floor.Invalidated.Subscribe(WeakEventHandle, (Floor floor) =>
            {
                if (_drawTiling)
                    RefreshTiling();
            }));

            // One handler serves region invalidate, add and remove. Only regions contained in the
            // floor face cause a refresh, and with tiling off that refresh just clears it.
            System.Action<SurfaceRegion> onRegionChanged = region =>
            {
                if (Framework.Room.Floor.Face.ContainsRegion(region))
                    RefreshTiling();
            };
            AddSubscription(UpdatesManager.Region.Invalidated.Subscribe(WeakEventHandle, onRegionChanged));
            AddSubscription(UpdatesManager.Region.Added.Subscribe(WeakEventHandle, onRegionChanged));
            AddSubscription(UpdatesManager.Region.Removed.Subscribe(WeakEventHandle, onRegionChanged));

            // Bus messages switch tiling on or off through OnBusEventPushed.
            ToolManager.EventBus.EventPushed += OnBusEventPushed;
        }

        private FloorViewDrawingLayer<FloorView> ViewLayer
        {
            // MakeViewDrawingLayer returns a FloorViewDrawingLayer. If ViewDrawingLayer held any
            // other type, this cast would throw InvalidCastException.
            get { return (FloorViewDrawingLayer<FloorView>)(object)ViewDrawingLayer; }
        }

        private void RecreateShapes()
        {
            // Rebuilds walls, murals, objects, apertures and bevels, then the area dimension.
            // Highlighting is refreshed last, after the new shapes exist.
            var room = Framework.Room;
            ViewLayer.RecreateWallPolygons(room.Walls);
            ViewLayer.RecreateMuralPolygons(room.Murals);
            ViewLayer.RecreateRoomObjects(room.Objects);
            ViewLayer.RecreateApertures(room.Apertures);
            ViewLayer.RecreateRoofBevels(room);
            ViewLayer.UpdateAreaDimension(room);
            ToolManager.RefreshHighlight();
        }

        /// <summary>
        /// An iterator, so each enumeration creates fresh behavior instances. The wall outline uses
        /// the configured wall stroke thickness.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<ToolBehaviorBase<FloorView>> GetStaticBehaviors()
        {
            yield return new Priteza.WP.Views.TwoD.Universal.WallFloor.EntitySelectBehavior2D<FloorView>();
            yield return new Priteza.WP.Views.TwoD.Universal.WallFloor.ZoomOffsetBehavior<FloorView>();
            yield return new Priteza.WP.Views.TwoD.Universal.FloorNavigation.WallOutlineBehavior<FloorView>(Settings.WallStrokeThickness, false);
        }

        public override GalmeRel.CoordinateSpace2d GetCoordinateSpace()
        {
            // The view plane is the model's XY plane, with its origin at zero and unit X and Y
            // axes.
            return new GalmeRel.CoordinateSpace2d(GalmeRel.Measurements.Distance3.Zero, new GalmeRel.Float3(1f, 0f, 0f), new GalmeRel.Float3(0f, 1f, 0f));
        }

        protected override IDrawingLayer<Priteza.WP.Drawing.Shapes.IUiAdapterShape> MakeViewDrawingLayer()
        {
            // Takes one pick tolerance per entity kind from the settings, in the order
            // ToleranceSet expects.
            var tolerances = new ToleranceSet(Settings.RoofBevelPickTolerance, Settings.WallPickTolerance, Settings.BlockPickTolerance,
                Settings.AperturePickTolerance, Settings.SaniPickTolerance, Settings.RegionPickTolerance);
            return new FloorViewDrawingLayer<FloorView>(this, tolerances, "Floor view drawing layer");
        }

        public override Priteza.WP.Views.TwoD.Universal.WallFloor.EntityHighlightBehaviorBase<FloorView> GetHighlightBehavior()
        {
            return new Priteza.WP.Views.TwoD.FloorView.Behaviors.EntityHighlightBehavior();
        }

        private void OnBusEventPushed(Alpha.IEvent @event)
        {
            bool drawTiling;
            // Events that don't match are ignored. A match stores the new flag and redraws at
            // once, so switching off removes the tiling and switching on draws it.
            if (_drawTiledMatcher.TryMatch(@event, out drawTiling))
            {
                _drawTiling = drawTiling;
                RefreshTiling();
            }
        }

        private void RefreshTiling()
        {
            // Removing first keeps repeated refreshes from stacking tiling. Example: with the flag
            // false, only the removal runs; with it true, the tiling is redrawn for the current
            // floor.
            ViewLayer.RemoveTiling();
            if (_drawTiling)
                ViewLayer.DrawTiling(Framework.Room.Floor);
        }

        public void ShowRoofing()
        {
            // Roofing visibility is handled entirely by the drawing layer.
            ViewLayer.ShowRoofing();
        }

        public void HideRoofing()
        {
            ViewLayer.HideRoofing();
        }
    }
}
