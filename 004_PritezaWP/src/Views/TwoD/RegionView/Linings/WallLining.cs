/*
 * Shows one wall's front face as a translucent area, plus one polygon for each room object near
 * that wall, and keeps these shapes in step with update events. The constructor subscribes to
 * wall, room, selection and room-object events through one shared WeakEventHandle, and draws
 * shapes only when it is given a wall. DisposeEvents undoes those subscriptions. CreateShapes and
 * ClearShapes rebuild everything when the lined wall changes. UpdateShapes, BoxItemInvalidated and
 * ItemRemoved patch single shapes in place. _areas and _polygons record what was put on _layer, so
 * that each shape can be found and removed later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Helpers;

namespace Priteza.WP.Views.TwoD.RegionView.Linings
{
    public class WallLining:IRegionLining
    {
        /// <summary>
        /// Returned by GetDrawingLayer so that a host view can place it among its own layers; every
        /// shape built here is added to it and removed from it.
        /// </summary>
        private readonly SimpleDrawingLayer2D _layer;
        /// <summary>
        /// Reassigned on room invalidation, because framework.Room can change; it is used for
        /// proximity lookups and for the wall's front-face coordinate space.
        /// </summary>
        private Room _room;
        /// <summary>
        /// Becomes null when the wall is removed or is no longer in the room; UpdateShapes,
        /// RoomObjectAdded and BoxItemInvalidated then return early.
        /// </summary>
        private Wall _wall;
        private readonly List<IDisposable> _eventSubscriptions = new List<IDisposable>();
        /// <summary>
        /// Shared by every subscription below; DisposeEvents calls UnsubscribeAll on it after
        /// disposing the individual subscriptions.
        /// </summary>
        private readonly WeakEventHandle _handle = new WeakEventHandle();
        /// <summary>
        /// Keyed by the room object, so each object must be added at most once; Dictionary.Add
        /// throws on a second add, and BoxItemInvalidated and ItemRemoved ignore an object never
        /// added.
        /// </summary>
        private readonly Dictionary<IPickableItem, IUiAdapterShape<PolygonShape>> _polygons = new Dictionary<IPickableItem, IUiAdapterShape<PolygonShape>>();
        /// <summary>
        /// Holds the face area of the current wall, keyed by that wall; UpdateShapes indexes it
        /// with _wall, so the entry must exist whenever _wall is non-null.
        /// </summary>
        private readonly Dictionary<IPickableItem, IUiAdapterShape<AreaShape>> _areas = new Dictionary<IPickableItem, IUiAdapterShape<AreaShape>>(); 

        public WallLining(Framework framework, Wall wall, IUpdatesManager manager)
        {
            _room = framework.Room;
            _wall = wall;
            // The invalidated wall is ignored; UpdateShapes always refreshes the current _wall.
            _eventSubscriptions.Add(manager.Wall.Invalidated.Subscribe(_handle, w => UpdateShapes()));
            _eventSubscriptions.Add(manager.Wall.Removed.Subscribe(_handle, WallRemoved));
            // _room is replaced before RoomInvalidated runs, so its containment check and later
            // proximity queries use the new room.
            _eventSubscriptions.Add(manager.RoomInvalidated.Subscribe(_handle, () =>
            {
                _room = framework.Room;
                RoomInvalidated(framework.Room);
            }));
            // UpdateLining ignores a null selection, so selecting something other than a wall
            // keeps the current lining.
            _eventSubscriptions.Add(framework.SelectionManager.SelectionChanged.Subscribe(_handle, () => UpdateLining(framework.SelectionManager.GetSelection<Wall>())));
            _eventSubscriptions.Add(manager.RoomObject.Invalidated.Subscribe(_handle, BoxItemInvalidated));
            _eventSubscriptions.Add(manager.RoomObject.Added.Subscribe(_handle, RoomObjectAdded));
            _eventSubscriptions.Add(manager.RoomObject.Removed.Subscribe(_handle, ItemRemoved));
            _layer = new SimpleDrawingLayer2D("wall lining layer");
            // With a null wall nothing is drawn until UpdateOwner or a wall selection supplies
            // one.
            if (wall != null)
            {
                CreateShapes();
            }
        }

        public IDrawingLayer<IUiAdapterShape> GetDrawingLayer()
        {
            return _layer;
        }

        /// <summary>
        /// Shapes stay on the layer; only the event subscriptions are released.
        /// </summary>
        public void DisposeEvents()
        {
            foreach (var eventSubscription in _eventSubscriptions)
            {
                eventSubscription.Dispose();
            }
            _handle.UnsubscribeAll();
        }

        /// <summary>
        /// Any owner that is not a Wall (a Floor, for example) becomes null through the cast and
        /// leaves the current lining unchanged.
        /// </summary>
        public void UpdateOwner(object liningObject)
        {
            UpdateLining(liningObject as Wall);
        }

        private void UpdateLining(Wall wall)
        {
            if (wall != null)
            {
                // The same wall keeps its shapes. A different wall is cleared first, because
                // CreateShapes uses Dictionary.Add and would throw on keys that are left over.
                if (!ReferenceEquals(_wall, wall))
                {
                    ClearShapes();
                    _wall = wall;
                    CreateShapes();
                }
            }
        }

        /// <summary>
        /// Requires a non-null _wall and empty maps. The face area is added first, then polygons
        /// for objects that are already near the wall.
        /// </summary>
        private void CreateShapes()
        {
            var areaShape = new UiAdapterShape<AreaShape>(new AreaShape
                {
                    Area = _wall.FrontFace.Area,
                    Brush = new Brush(Colors.WithAlpha(Colors.Gray(0.1f), 0.5f)),
                    Pen = new Pen(Colors.WithAlpha(Colors.Gray(0.9f), 0.8f), 1),
                }, ZIndexHint.Wall, new LiningShapeTag());
            _layer.AddItem(areaShape);
            _areas.Add(_wall, areaShape);
            // Each object goes through RoomObjectAdded, which repeats the proximity check before
            // adding a polygon.
            var boxObjects = _room.Indicators.GetProximityObjectsOfType<RoomObject>(_wall);
            foreach (var boxObject in boxObjects)
            {
                RoomObjectAdded(boxObject);
            }
        }

        private void RoomInvalidated(Room room)
        {
            // A wall dropped from the room loses its shapes, and _wall is no longer shown.
            if (room.Contains(_wall))
            {
                UpdateShapes();

            }
            else
            {
                _wall = null;
                ClearShapes();
            }
        }


        /// <summary>
        /// Only the face area and the polygons already in _polygons are recomputed;
        /// BoxItemInvalidated ignores objects that are not tracked.
        /// </summary>
        private void UpdateShapes()
        {
            if (_wall == null)
            {
                return;
            }
            _areas[_wall].Shape.Area = _wall.FrontFace.Area;
            var blocks = _room.Indicators.GetProximityObjectsOfType<RoomObject>(_wall);
            foreach (var block in blocks)
            {
                BoxItemInvalidated(block);
            }

        }

        /// <summary>
        /// Shapes come off the layer before the maps are cleared, so no drawn shape is left without
        /// an entry that could remove it.
        /// </summary>
        private void ClearShapes()
        {
            foreach (var shape in _areas)
            {
                _layer.RemoveItem(shape.Value);
            }
            foreach (var shape in _polygons)
            {
                _layer.RemoveItem(shape.Value);
            }
            _areas.Clear();
            _polygons.Clear();
        }

        private void RoomObjectAdded(RoomObject ro)
        {
            // The proximity list is recomputed for every added object; an object that is not near
            // _wall gets no polygon.
            if (_wall == null || !_room.Indicators.GetProximityObjectsOfType<RoomObject>(_wall).Contains(ro))
            {
                return;
            }
            // The polygon is the object's position projected into the wall's front-face coordinate
            // space. ZIndexHint.Mural separates it from the wall area's ZIndexHint.Wall.
            var polygonShape = new UiAdapterShape<PolygonShape>(new PolygonShape
                {
                    Path = BoxObjectPositionedItemDrawer.GetWallViewPolygon(ro.Position, _wall.GetWallFrontFaceCoordinateSpace(_room)).ToNativeArray(),
                    Brush = new Brush(Settings.WallViewRoomObjectFillColor),
                    Pen = new Pen(Settings.WallViewRoomObjectStrokeColor)
                }, ZIndexHint.Mural, new LiningShapeTag());
            _layer.AddItem(polygonShape);
            _polygons.Add(ro, polygonShape);
        }

        private void BoxItemInvalidated(IBoxPositionedItem block)
        {
            // The cast assumes every invalidated box item is also an IPickableItem; items not
            // added near this wall are ignored.
            IUiAdapterShape<PolygonShape> polygon;
            if (_wall == null || !_polygons.TryGetValue((IPickableItem)block, out polygon))
            {
                return;
            }
            polygon.Shape.Path = BoxObjectPositionedItemDrawer.GetWallViewPolygon(block.Position, _wall.GetWallFrontFaceCoordinateSpace(_room)).ToNativeArray();
        }

        /// <summary>
        /// Removing any other wall leaves this lining untouched.
        /// </summary>
        private void WallRemoved(Wall wall)
        {
            if (ReferenceEquals(_wall, wall))
            {
                _wall = null;
                ClearShapes();
            }
        }

        private void ItemRemoved(IPickableItem item)
        {
            // Removing an object never drawn here is ignored.
            IUiAdapterShape<PolygonShape> polygon;
            if (!_polygons.TryGetValue(item, out polygon))
            {
                return;
            }
            // The shape leaves the layer before its map entry, matching the order used in
            // ClearShapes.
            _layer.RemoveItem(polygon);
            _polygons.Remove(item);
        }

    }
}
