/*
 * Keeps a top-view drawing layer of the room's walls, room objects and murals for use as a region
 * lining. Walls and room objects become polygon shapes and murals become area shapes. Each shape
 * is stored in a dictionary keyed by its item, so invalidation and removal events can find that
 * item's shape and update or remove it. The constructor subscribes to wall, mural, room object and
 * room updates and then builds the first set of shapes; DisposeEvents undoes the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.WP.Commands;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Helpers;

namespace Priteza.WP.Views.TwoD.RegionView.Linings
{
	public class FloorLining : IRegionLining
	{
		private readonly SimpleDrawingLayer2D _layer;
		/// <summary>
		/// Subscription tokens are kept so that DisposeEvents can dispose each one.
		/// </summary>
		private readonly List<IDisposable> _eventSubscriptions = new List<IDisposable>();
		private readonly WeakEventHandle _handle = new WeakEventHandle();
		/// <summary>
		/// Holds the shapes for walls and room objects; murals are kept in _areas, and ItemRemoved
		/// checks both dictionaries.
		/// </summary>
		private readonly Dictionary<IPickableItem, UiAdapterShape<PolygonShape>> _polygons = new Dictionary<IPickableItem, UiAdapterShape<PolygonShape>>();
		private readonly Dictionary<IPickableItem, UiAdapterShape<AreaShape>> _areas = new Dictionary<IPickableItem, UiAdapterShape<AreaShape>>();

		public FloorLining(Framework framework, IUpdatesManager manager)
		{
			_eventSubscriptions.Add(manager.Wall.Invalidated.Subscribe(_handle, WallInvalidated));
			_eventSubscriptions.Add(manager.Wall.Added.Subscribe(_handle, WallAdded));
			_eventSubscriptions.Add(manager.Wall.Removed.Subscribe(_handle, ItemRemoved));

			// Any room invalidation rebuilds every shape from framework.Room.
			_eventSubscriptions.Add(manager.RoomInvalidated.Subscribe(_handle, () => RoomInvalidated(framework.Room)));
			_eventSubscriptions.Add(manager.Mural.Invalidated.Subscribe(_handle, MuralInvalidated));
			_eventSubscriptions.Add(manager.Mural.Added.Subscribe(_handle, MuralAdded));
			_eventSubscriptions.Add(manager.Mural.Removed.Subscribe(_handle, ItemRemoved));

			_eventSubscriptions.Add(manager.RoomObject.Invalidated.Subscribe(_handle, BoxItemInvalidated));
			_eventSubscriptions.Add(manager.RoomObject.Added.Subscribe(_handle, RoomObjectAdded));
			_eventSubscriptions.Add(manager.RoomObject.Removed.Subscribe(_handle, ItemRemoved));

			_layer = new SimpleDrawingLayer2D("floor lining layer");
			RoomInvalidated(framework.Room);
		}

		#region IRegionLining Members

		/// <summary>
		/// Gets the lining drawing layer
		/// </summary>
		public IDrawingLayer<IUiAdapterShape> GetDrawingLayer()
		{
			return _layer;
		}

		/// <summary>
		/// Unsubscribes from all events.
		/// </summary>
		public void DisposeEvents()
		{
			foreach (IDisposable disposable in _eventSubscriptions)
			{
				disposable.Dispose();
			}
			_handle.UnsubscribeAll();
		}
		#endregion

		public void UpdateOwner(object liningObject)
		{
		}

		private void RoomInvalidated(Room room)
		{
			// Each shape is removed from the layer before the dictionaries are cleared, so no
			// stale shape stays drawn; the shapes are then rebuilt from the room's current
			// contents.
			foreach (System.Collections.Generic.KeyValuePair<IPickableItem, UiAdapterShape<PolygonShape>> pair in _polygons)
			{
				_layer.RemoveItem(pair.Value);
			}
			_polygons.Clear();
			foreach (System.Collections.Generic.KeyValuePair<IPickableItem, UiAdapterShape<AreaShape>> pair in _areas)
			{
				_layer.RemoveItem(pair.Value);
			}
			_areas.Clear();
			AddShapes(room);
		}

		private void AddShapes(Room room)
		{
			foreach (Wall wall in room.Walls)
			{
				WallAdded(wall);
			}
			foreach (Mural mural in room.Murals)
			{
				MuralAdded(mural);
			}
			foreach (RoomObject ro in room.Objects)
			{
				RoomObjectAdded(ro);
			}
		}

		private void RoomObjectAdded(RoomObject ro)
		{
			var polygon = new UiAdapterShape<PolygonShape>(new PolygonShape
			                                               	{
			                                               		Path = BoxObjectPositionedItemDrawer.GetTopViewPolygon(ro.Position).ToNativeArray(),
			                                               		Brush = new Brush(Settings.WallViewRoomObjectFillColor),
																Pen = new Pen(Settings.WallViewRoomObjectStrokeColor)
			                                               	}, ZIndexHint.Mural,new LiningShapeTag());
			_layer.AddItem(polygon);
			// Dictionary.Add throws on a duplicate key, so an object must not be added twice
			// unless RoomInvalidated clears the dictionaries in between.
			_polygons.Add(ro, polygon);
		}

		private void MuralAdded(Mural mural)
		{
			var areaShape = new AreaShape();
			// Each face's background region area is reprojected from that face's coordinate space
			// into XY space before the areas are merged.
			var areas = mural.AllFaces.Select(t => t.BackgroundRegion.OriginalArea.ReprojectAreaOnTarget(t.CoordinateSpace, CoordinateSpace2d.XYSpace)).ToList();
			var unionArea = new Area();
			foreach (Area area in areas)
			{
				// Faces whose reprojected area is not above 1 are left out of the union.
				if (area.CalculateArea() > 1)
				{
					unionArea.Add(area);
				}
			}
			areaShape.Area = unionArea;
			areaShape.Brush = new Brush(Settings.ConstructionFillColor);
			areaShape.Pen = new Pen(Settings.ConstructionStrokeColor);

			var shape = new UiAdapterShape<AreaShape>(areaShape, ZIndexHint.Mural, new LiningShapeTag());
			_layer.AddItem(shape);
			_areas.Add(mural, shape);
		}

		private void MuralInvalidated(Mural mural)
		{
			// Recomputes the union the same way MuralAdded does and puts it into the existing
			// shape; the mural must already have a shape, or the indexer throws
			// KeyNotFoundException.
			List<Area> areas = mural.AllFaces.Select(t => t.BackgroundRegion.OriginalArea.ReprojectAreaOnTarget(t.CoordinateSpace, CoordinateSpace2d.XYSpace)).ToList();
			var unionArea = new Area();
			foreach (Area area in areas)
			{
				if (area.CalculateArea() > 1)
				{
					unionArea.Add(area);
				}
			}
			_areas[mural].Shape.Area = unionArea;
		}

		private void BoxItemInvalidated(IBoxPositionedItem block)
		{
			// The lookup casts to IPickableItem because that is the key type under which
			// RoomObjectAdded stored the shape.
			_polygons[(IPickableItem)block].Shape.Path = BoxObjectPositionedItemDrawer.GetTopViewPolygon(block.Position).ToNativeArray();
		}

		private void WallInvalidated(Wall wall)
		{
			// Updates the path of the existing shape without replacing it; the wall must already
			// be in _polygons.
			_polygons[wall].Shape.Path = WallDrawer.GetTopViewWallPolygon(wall).ToNativeArray();
		}


		private void WallAdded(Wall wall)
		{
			var polygon = new UiAdapterShape<PolygonShape>(new PolygonShape
			                                               	{
			                                               		Path = WallDrawer.GetTopViewWallPolygon(wall).ToNativeArray(),
			                                               		Brush = new Brush(Colors.Gray(0.1f).WithAlpha(0.5f)),
			                                               		Pen = new Pen(Colors.Gray(0.9f).WithAlpha(0.8f), 1)
			                                               	}, ZIndexHint.Wall, new LiningShapeTag());
			_layer.AddItem(polygon);
			_polygons.Add(wall, polygon);
		}


		/// <summary>
		/// Removal events for walls, murals and room objects all come here. Checking both
		/// dictionaries covers either kind of shape, and an unknown item is ignored.
		/// </summary>
		private void ItemRemoved(IPickableItem item)
		{
			UiAdapterShape<AreaShape> areaShape;
			if (_areas.TryGetValue(item, out areaShape))
			{
				_layer.RemoveItem(areaShape);
				_areas.Remove(item);
			}
			UiAdapterShape<PolygonShape> polygon;
			if (_polygons.TryGetValue(item, out polygon))
			{
				_layer.RemoveItem(polygon);
				_polygons.Remove(item);
			}
		}
	}
}
