/*
 * Draws a wall elevation with the room objects on it. The wall's front face is shifted right and
 * outlined, and each object is clipped to the wall outline, filled and labelled with a table
 * number. Wall-length and per-object dimension lines are added as well. One
 * WallMultiViewOutputHelper per wall is cached across calls and has its objects cleared and
 * refilled each time; it lays out the dimension lines and reports how many vertical lines it used.
 * SetRoom must be called before drawing, because wall height, floor space and helper construction
 * all read the stored room.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Output.Helpers;
using Priteza.WP.Views.TwoD.RegionView.Behaviors.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.Output
{
	internal class WallMultiViewDrawingLayer : SimpleDrawingLayer2D
	{
		private readonly int _distanceBetweenDimensinLine;
		private readonly WallMultiView _owner;
		/// <summary>
		/// Wall outlines are kept in their own inner layer rather than among the objects, labels
		/// and dimensions, and Items appends them after this layer's own shapes.
		/// </summary>
		private readonly SimpleDrawingLayer2D _wallShapes;
		/// <summary>
		/// Helpers are keyed by wall and are not removed here, so every later call for the same
		/// wall reuses its helper.
		/// </summary>
		private Dictionary<Wall, WallMultiViewOutputHelper> _helpers;
		Room _room;
		public WallMultiViewDrawingLayer(WallMultiView owner, ToleranceSet toleranceSet, string name, int distanceBetweenDimensinLine)
		{
			_owner = owner;
			Name = name;
			_wallShapes = new SimpleDrawingLayer2D();
			_distanceBetweenDimensinLine = distanceBetweenDimensinLine;
			_helpers = new Dictionary<Wall, WallMultiViewOutputHelper>();
		}

		public void SetRoom(Room room)
		{
			_room = room;
		}

		public override IEnumerable<IUiAdapterShape> Items
		{
			get { return base.Items.Concat(_wallShapes.Items); }
		}

		public int DrawWallWithObjects(IEnumerable<RoomObject> objects, float baseOffset, Wall wall, ItemsTableHelper tableHelper)
		{
			WallMultiViewOutputHelper helper = null;
			// A reused helper is emptied first so that objects from an earlier draw of this wall
			// do not add extra dimension lines.
			if (_helpers.ContainsKey(wall))
			{
				helper = _helpers[wall];
				helper.ClearObjects();
			}
			else
			{
				helper = new WallMultiViewOutputHelper(_room, wall, _distanceBetweenDimensinLine);
				_helpers.Add(wall, helper);
			}

			foreach (var roomObject in objects)
			{
				helper.AddNewLine(roomObject);
			}

			var wallArea = wall.FrontFace.Area.Clone();

			// The wall is pushed right to leave room for the left-side vertical dimension lines,
			// for example baseOffset 1000 with 3 lines spaced 200 apart gives 1600.
			float wallOffset = baseOffset + helper.GetVerticalLeftLinesCount()*_distanceBetweenDimensinLine;
			Float2 baseWallOffset = new Float2(wallOffset, 0);
			Distance2 distanceWallOffset = Distance2.FromNativeUnits(baseWallOffset);
			DrawWall(wall, wallOffset);

			foreach (var roomObject in objects)
			{
				// Labels are the table id plus one, formatted with the invariant culture, so id 0
				// is shown as "1".
				DrawRoomObject(roomObject, wallOffset, wallArea, (tableHelper.GetId(roomObject) + 1).ToString(CultureInfo.InvariantCulture));
			}

			// Both line sets use the same horizontal shift as the wall and draw through
			// DrawDimension into this layer.
			helper.DrawHorizontalLines(distanceWallOffset, DrawDimension);
			helper.DrawVerticalLines(distanceWallOffset, DrawDimension);

			// Returns the helper's total vertical line count, not only the left-side count used
			// for the offset above.
			return helper.GetVerticalLinesCount();
		}

		private void DrawWall(Wall wall, float pos)
		{
			if (wall == null)
				return;

			var shape = new UiAdapterShape<AreaShape>(new AreaShape()
			{
				Area = wall.FrontFace.Area.Translate(pos, 0),
				Brush = new Brush(Settings.ConstructionFillColor * 1.5f),
				Pen = new Pen(Shared.Colors.Black)
			},
										Drawing.Shapes.ZIndexHint.None, new InteractiveItemTag<Wall>(wall));

			shape.Tags.Add(new PickableShapeTag(wall, Settings.WallPickTolerance, 0));
			_wallShapes.AddItem(shape);
			// The length dimension runs along the top edge at room wall height, from the shifted
			// far end back to the shifted start, with zero offset.
			DrawDimension(DistanceFormatter.GetCurrentUnitsDimensionString(wall.Length()),
								new Distance2(wall.Length() + Distance.FromMM(pos), _room.WallHeight),
								new Distance2(Distance.Zero + Distance.FromMM(pos), _room.WallHeight),
								Distance.Zero);
		}

		private void DrawRoomObject(RoomObject roomObject, float offset, Geom2D.Shapes.Area wallArea, string id)
		{
			// The object's wall-view polygon is reduced to its axis-aligned bounding box before it
			// becomes an area.
			var box = BoundingBoxN.FromPoints(GetBlockPolygon(roomObject, _room.GetFloorCoordinateSpace(), _owner.GetCoordinateSpace()));

			var shape = new AreaShape();
			var shapeArea = Priteza.Geom2D.Shapes.Tools.AreaTools.FromPolygonPoints(box.GetPolygon()).Translate(offset, 0);

			// Intersecting with the equally shifted wall outline drops any part of the object that
			// lies beyond the wall.
			shapeArea.Intersect(wallArea.Translate(offset, 0));

			var shapeArerBbox = shapeArea.GetBounds();

			shape.Area = shapeArea;

			shape.Brush = new Brush(Settings.WallViewRoomObjectFillColor);
			shape.Pen = new Pen(Settings.WallViewRoomObjectStrokeColor);

			// The width of the clipped bounds, not the object's own size, decides whether a label
			// is drawn.
			var objectSize = (float)shapeArerBbox.Width;

			var shapeItem = new UiAdapterShape<AreaShape>(shape, Drawing.Shapes.ZIndexHint.RoomObject, new InteractiveItemTag<RoomObject>(roomObject));
			// The pick depth comes from the object's 3D corner distances to the view plane,
			// computed in GetPickDepth.
			shapeItem.Tags.Add(new PickableShapeTag(roomObject, Settings.SaniPickTolerance, GetPickDepth(roomObject.Position)));
			shapeItem.Tags.Add(new SecondaryItemTag<RoomObject>(roomObject));
			AddItem(shapeItem);

			//skip text shape if object size (the width of AreaShape) is to small
			if (objectSize < 1)
				return;

			var textShape = new Text() { TheText = id, Size = Settings.DimensionsTextSize, Brush = new Brush(Colors.Black) };
			// The label is centred on the clipped bounding box, so it stays inside the visible
			// part of the object.
			var basePoint = new Float2((float)shapeArerBbox.Center.X, (float)shapeArerBbox.Center.Y);
			textShape.BasePoint = basePoint;
			textShape.BasePointPosition = BasePointPosition.Middle;

			var textShapeItem = new UiAdapterShape<Text>(textShape, Drawing.Shapes.ZIndexHint.None, new DimensionTextTag(string.Empty));
			AddItem(textShapeItem);
		}

		private void DrawDimension(string value, Distance2 start, Distance2 end, Distance offset)
		{
			var dimension = new Dimension2D(Dimensions.Helpers.DimensionType.Default,
												value, start, end, offset, Settings.DimensionsPlanViewColor, Settings.DimensionsPlanViewColor, _owner.Zoom);

			// The dimension builds its own layer, and its shapes are copied into this one.
			AddItems(dimension.GetDrawingLayer().Items);
		}

		protected static Float2[] GetBlockPolygon(IBoxPositionedItem block, CoordinateSpace2d sourceSpace, CoordinateSpace2d targetSpace)
		{
			// The polygon is computed from the block's position in the target space only; the
			// result is converted to millimetre floats.
			var transform = BoxObjectPositionedItemDrawer.GetWallViewPolygon(block.Position, targetSpace);

			return Distance2.ToMmArray(transform);

		}

		protected float GetPickDepth(BoxObjectPositionInfo position)
		{
			var original = BoxObjectPositionedItemDrawer.GetPoints3D(position);
			var wallViewPlane = _owner.GetCoordinateSpace().ToPlane();

			// Takes the largest distance from the view plane over all 3D points, with 0 appended
			// so that no points gives 0 and the result is never negative; for example, distances
			// -5 and 20 give 20.
			return original.Select(t => wallViewPlane.Distance(t.ToNativeUnits())).Concat(new float[] { 0 }).Max();
		}
	}
}
