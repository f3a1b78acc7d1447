/*
 * Shows one wall of the current room in 2D. It keeps the current Wall and builds or patches a
 * drawing layer's shapes (wall, murals, room objects, apertures, roof bevels, tiling) as update
 * events arrive. The constructor subscribes to room, wall, object, mural, roof-bevel, aperture,
 * zoom, selection, face and region events. Add and invalidate handlers check proximity to, or
 * binding with, the current wall before touching the layer, while removals are passed on
 * unfiltered. Setting Wall to a different wall triggers a full rebuild, null clears the wall
 * drawing, and tiling appears only after an event-bus message turns it on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using GalmeRel._2d.Priteza.Geom2D;
using GalmeRel.Measurements;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.WallView.Behaviors;
using Geom2D = Priteza.Geom2D.Shapes;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.DataModel;

namespace Priteza.WP.Views.TwoD.WallView
{
    public class WallView : View2DBase<WallView>
    {
        public WallView(Framework framework, IUiAdapter uiAdapter)
            : base(framework, uiAdapter)
        {
            // Room is re-read before the Contains check so the check runs against the fresh room.
            // If the wall is gone, setting Wall to null clears its drawing, and RecreateShapes
            // then still runs with a null Wall.
            AddSubscription(UpdatesManager.RoomInvalidated.Subscribe(WeakEventHandle, () =>
            {
                Room = Framework.Room;
                if (!Room.Walls.Contains(Wall))
                {
                    Wall = null;
                }
                RecreateShapes();
            }));

            AddSubscription(UpdatesManager.Wall.Invalidated.Subscribe(WeakEventHandle, wall =>
            {
                if (ReferenceEquals(Wall, wall))
                {
                    ViewLayer.RefreshWall(wall);
                }
            }));

            // When the shown wall is removed, the view falls back to the room's last wall.
            // LastOrDefault yields null for a wall-less room, which clears the wall drawing.
            AddSubscription(UpdatesManager.Wall.Removed.Subscribe(WeakEventHandle, wall =>
            {
                if (ReferenceEquals(Wall, wall))
                {
                    ChangeWall(framework.Room.Walls.LastOrDefault());
                }
            }));

            // An added wall only fills an empty view and never replaces a wall already shown. The
            // room's last wall is picked rather than the event's argument.
            AddSubscription(UpdatesManager.Wall.Added.Subscribe(WeakEventHandle, wall =>
            {
                if (Wall == null)
                {
                    ChangeWall(framework.Room.Walls.LastOrDefault());
                }
            }));

            AddSubscription(UpdatesManager.RoomObject.Added.Subscribe(WeakEventHandle, roomObject =>
            {
                if (Framework.Room.Indicators.IsObjectInProximityWith(roomObject, Wall))
                {
                    ViewLayer.AddOrUpdateRoomObject(roomObject);
                }
            }));

            // Removal is not filtered by proximity, so the layer may be asked to remove objects it
            // never drew.
            AddSubscription(UpdatesManager.RoomObject.Removed.Subscribe(WeakEventHandle, roomObject =>
                                                                                             ViewLayer.RemoveRoomObject(roomObject)));

            // Proximity is re-checked on every invalidation. An object moved away from the wall is
            // dropped, and one moved next to it is added.
            AddSubscription(UpdatesManager.RoomObject.Invalidated.Subscribe(WeakEventHandle, roomObject =>
            {
                if (Framework.Room.Indicators.IsObjectInProximityWith(roomObject, Wall))
                {
                    ViewLayer.AddOrUpdateRoomObject(roomObject);
                }
                else
                {
                    ViewLayer.RemoveRoomObject(roomObject);
                }
            }));

            AddSubscription(UpdatesManager.Mural.Added.Subscribe(WeakEventHandle, block =>
            {
                if (Framework.Room.Indicators.IsObjectInProximityWith(block, Wall))
                {
                    ViewLayer.AddOrUpdateMural(block);
                }
            }));

            AddSubscription(UpdatesManager.Mural.Removed.Subscribe(WeakEventHandle,
                                                                   mural => ViewLayer.RemoveMural(mural)));

            // Same add-or-remove rule as for room objects, applied to murals.
            AddSubscription(UpdatesManager.Mural.Invalidated.Subscribe(WeakEventHandle, block =>
            {
                if (Framework.Room.Indicators.IsObjectInProximityWith(block, Wall))
                {
                    ViewLayer.AddOrUpdateMural(block);
                }
                else
                {
                    ViewLayer.RemoveMural(block);
                }
            }));

            // Incremental roof-bevel and aperture events test IsBoundToDirect, while
            // RecreateShapes selects them with IsBoundTo.
            AddSubscription(UpdatesManager.RoofBevel.Invalidated.Subscribe(WeakEventHandle, roof =>
            {
                if (roof.IsBoundToDirect(Wall, Framework.Room))
                {
                    ViewLayer.RefreshRoofBevel(roof);
                }
            }));

            AddSubscription(UpdatesManager.RoofBevel.Added.Subscribe(WeakEventHandle, roof =>
            {
                if (roof.IsBoundToDirect(Wall, Framework.Room))
                {
                    ViewLayer.AddRoofBevel(roof);
                }
            }));

            AddSubscription(UpdatesManager.RoofBevel.Removed.Subscribe(WeakEventHandle,
                                                                       roof => ViewLayer.RemoveRoofBevel(roof)));

            AddSubscription(UpdatesManager.Aperture.Added.Subscribe(WeakEventHandle, ape =>
            {
                if (ape.IsBoundToDirect(Wall, Framework.Room))
                {
                    ViewLayer.AddAperture(ape);
                }
            }));

            AddSubscription(UpdatesManager.Aperture.Removed.Subscribe(WeakEventHandle,
                                                                      ape => ViewLayer.RemoveAperture(ape)));

            // Only apertures bound to the current wall are refreshed; unbound ones are neither
            // added nor removed here.
            AddSubscription(UpdatesManager.Aperture.Invalidated.Subscribe(WeakEventHandle, ape =>
            {
                if (ape.IsBoundToDirect(Wall, Framework.Room))
                {
                    ViewLayer.RefreshAperture(ape);
                }
            }));

            // A zoom change redraws only the wall shape, not the objects, murals or tiling.
            AddSubscription(ZoomChanged.Subscribe(WeakEventHandle,
                                                  zoom => ViewLayer.RefreshWall(Wall)));

            // Follows the selection: picking a different wall makes it the shown wall and frames
            // the view with a 1.2 factor. Selecting the same wall, or anything that is not a wall,
            // leaves the view as it is.
            AddSubscription(framework.SelectionManager.SelectionChanged.Subscribe(WeakEventHandle, () =>
            {
                var selectedWall = framework.SelectionManager.GetSelection<Wall>();
                if (selectedWall != null &&
                    !ReferenceEquals(selectedWall, Wall))
                {
                    Wall = selectedWall;
                    ZoomOffsetHelper.FrameAll(this, Framework.Animator, true, 1.2f);
                }
            }));

            // Only invalidation of the room floor's face redraws the tiling; other faces are
            // ignored.
            AddSubscription(UpdatesManager.ConstructionFace.Invalidated.Subscribe(WeakEventHandle,
                                                                       face =>
                                                                           {
                                                                               if (ReferenceEquals(Framework.Room.Floor.Face,
                                                                                                   face))
                                                                               {
                                                                                   RefreshTiling();
                                                                               }
                                                                           }));
            // One handler serves the invalidated, added and removed region events. It acts only on
            // regions contained in the floor face.
            var regionChangedAction = new Action<SurfaceRegion>(region =>
                                                                {
                                                                    if (Framework.Room.Floor.Face.ContainsRegion(region))
                                                                    {
                                                                        RefreshTiling();
                                                                    }
                                                                });
            AddSubscription(UpdatesManager.Region.Invalidated.Subscribe(WeakEventHandle, regionChangedAction));
            AddSubscription(UpdatesManager.Region.Added.Subscribe(WeakEventHandle, regionChangedAction));
            AddSubscription(UpdatesManager.Region.Removed.Subscribe(WeakEventHandle, regionChangedAction));

            // Wall stays null after construction until a wall event or a selection sets it.
            Room = Framework.Room;
            // This handler is attached directly with += instead of through AddSubscription.
            ToolManager.EventBus.EventPushed += OnBusEventPushed;
        }

        #region Properties

        public Wall Wall
        {
            get { return _wall; }
            // wallChanged is computed before the field is overwritten. Assigning the same wall
            // again skips the rebuild but still raises WallChanged, and assigning null always
            // removes the wall drawing.
            private set
            {
                var wallChanged = !ReferenceEquals(_wall, value);
                _wall = value;
                if (_wall == null)
                {
                    ViewLayer.RemoveWall();
                }
                else if (wallChanged)
                {
                    RecreateShapes();
                    RefreshTiling();
                }
                if (WallChanged != null)
                {
                    WallChanged();
                }
            }
        }

        /// <summary>
        /// Raised after every assignment of Wall, including null and the same wall.
        /// </summary>
        public event Action WallChanged;

        /// <summary>
        /// Set in the constructor and on room invalidation. RecreateShapes filters with this Room's
        /// indicators but draws from Framework.Room's collections.
        /// </summary>
        public Room Room;

        /// <summary>
        /// The cast holds because MakeViewDrawingLayer creates a WallViewDrawingLayer.
        /// </summary>
        private WallViewDrawingLayer ViewLayer
        {
            get { return (WallViewDrawingLayer)ViewDrawingLayer; }
        }

        #endregion Properties

        /// <summary>
        /// Goes through the private setter, so it has the same rebuild and event behaviour.
        /// </summary>
        public void ChangeWall(Wall newWall)
        {
            Wall = newWall;
        }

        public override CoordinateSpace2d GetCoordinateSpace()
        {
            // With no wall there is a fallback space. Its origin sits at the room's wall height in
            // centimetres on the vertical axis, with UnitX as the first axis and -UnitY as the
            // second.
            if (Wall == null)
                return new CoordinateSpace2d(
                    Distance3.FromCM(0,
                                     0,
                                     Framework.Room.WallHeight.ToCM()),
                    Float3.UnitX,
                    -Float3.UnitY
                    );

            return Wall.GetWallFrontFaceCoordinateSpace(Framework.Room);
        }

        public Distance3 GetCenter()
        {
            // Takes the centre of the front face's area bounds and maps it to global space through
            // the wall's coordinate space. Wall must be non-null here, because Wall.FrontFace is
            // read directly.
            var result = GetCoordinateSpace().ToGlobalSpace(Wall.FrontFace.Area.GetBounds().Center.ToWebPlannerPoint());
            return Distance3.FromNativeUnits(result);
        }

        /// <summary>
        /// Rebuilds every wall-related layer from the room's collections, wall first. It ends by
        /// refreshing the tool highlight so it matches the new shapes.
        /// </summary>
        public void RecreateShapes()
        {
            ViewLayer.RefreshWall(Wall);
            ViewLayer.RecreateMuralPolygons(Framework.Room.Murals.Where(t => Room.Indicators.IsObjectInProximityWith(t, Wall)));
            ViewLayer.RecreateRoomObjects(Framework.Room.Objects.Where(t => Room.Indicators.IsObjectInProximityWith(t, Wall)));
            ViewLayer.RecreateApertures(Framework.Room.Apertures.Where(t => t.IsBoundTo(Wall, Framework.Room)));
            ViewLayer.RecreateRoofs(Framework.Room.RoofBevels.Where(t => t.IsBoundTo(Wall, Framework.Room)));
            ToolManager.RefreshHighlight();
        }

        /// <summary>
        /// The behaviours are yielded lazily in this fixed order, and each enumeration creates new
        /// instances.
        /// </summary>
        public override IEnumerable<ToolBehaviorBase<WallView>> GetStaticBehaviors()
        {
            yield return new EntitySelectBehavior2D<WallView>();
            yield return new ZoomOffsetBehavior<WallView>();
            yield return new WallSwitchingBehavior();
            yield return new NavigationViewWallHighlightBehavior();
        }

        protected override IDrawingLayer<IUiAdapterShape> MakeViewDrawingLayer()
        {
            return new WallViewDrawingLayer(this, "Wall view drawing layer");
        }

        public override EntityHighlightBehaviorBase<WallView> GetHighlightBehavior()
        {
            return new EntityHighlightBehavior();
        }

        /// <summary>
        /// Only DrawTilesInFloorOrWallView messages carrying a bool are handled. The flag is stored
        /// and the tiling redrawn at once.
        /// </summary>
        private void OnBusEventPushed(IEvent @event)
        {
            bool drawTiling;
            if (_drawTiledMatcher.TryMatch(@event, out drawTiling))
            {
                _drawTiling = drawTiling;
                RefreshTiling();
            }
        }

        private bool _drawTiling;
        private Wall _wall;
        private readonly ItemCarrierMatcher<IEvent, DrawTilesInFloorOrWallView, bool> _drawTiledMatcher =
            new ItemCarrierMatcher<IEvent, DrawTilesInFloorOrWallView, bool>(null);

        /// <summary>
        /// Tiling is always removed first, so turning the flag off clears it and turning it on
        /// never draws a second copy.
        /// </summary>
        private void RefreshTiling()
        {
            ViewLayer.RemoveTiling();
            if (_drawTiling)
            {
                ViewLayer.DrawTiling(Wall);
            }
        }
    }
}
