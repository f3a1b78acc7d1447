/*
 * Geometry helpers for a wall defined by its start and end knots: angle, length, direction,
 * distances to points and boxes, and neighbour lookups through the walls that share its knots.
 * Most line work converts knot locations to native-unit Float2 vectors. The wall's inner face is
 * the line through the knots, and its outer face lies one wall thickness to the counter-clockwise
 * side. The face coordinate spaces take origins and axes from the same knots, with heights from
 * the room's WallHeight.
 */
using GalmeRel.Measurements;
using System.Linq;
using System.Collections.Generic;
using GalmeRel;
using Alpha;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.DataModel.Helpers
{
	public static class WallExtensions
	{
		/// <summary>
		/// Polar angle of the start-to-end vector, measured in millimetres. It depends only on the
		/// knot locations, so moving either knot changes it.
		/// </summary>
		public static Angle Angle(this Wall wall)
		{
			var line = wall.EndKnot.Location.ToMM() - wall.StartKnot.Location.ToMM();
			return line.GetPolarAngle();
		}

		/// <summary>
		/// Builds the box's top-view polygon and returns the smallest distance from any of its
		/// edges to the wall's centre segment.
		/// </summary>
		public static Distance DistanceTo(this Wall wall, BoxObjectPositionInfo position)
		{
			var wallSegment = new Segment(wall.StartKnot.Location, wall.EndKnot.Location);
			return BoxObjectPositionedItemDrawer.GetTopViewPolygon(position)
				.GetSegments()
				.Min(t => t.DistanceTo(wallSegment));
		}

		public static Distance DistanceTo(this Wall wall, Distance2 point)
		{
			var wallSegment = new Segment(wall.StartKnot.Location, wall.EndKnot.Location);
			return wallSegment.DistanceTo(point);
		}

		/// <summary>
		/// Shifts the internal line by half the thickness toward the counter-clockwise side, then
		/// takes the point at half the wall's length along it.
		/// </summary>
		public static Float2 GetCenterInNativeUnits(this Wall wall)
		{
			return wall.GetInternalLineNative()
				.Shift(wall.GetDirection().CcwOrt().Scale(wall.Thickness.ToNativeUnits() / 2))
				.CalculatePoint(wall.Length().ToNativeUnits() / 2);
		}

		/// <summary>
		/// Keeps the start knot and the current angle. Example: a wall from (0,0) to (300,400) cm
		/// asked for 1000 cm returns (600,800) cm.
		/// </summary>
		public static Distance2 EndKnotLocationForLength(this Wall wall, Distance length)
		{
			return Distance2.InDirection(wall.Angle(), length) + wall.StartKnot.Location;
		}

		public static IEnumerable<Wall> GetAttachedWalls(this Wall wall)
		{
			return wall.StartKnot.GetWalls()
				.Concat(wall.EndKnot.GetWalls())
				.Except(wall);
		}

		/// <summary>
		/// Same direction as the internal line, offset by the full thickness along its
		/// counter-clockwise perpendicular.
		/// </summary>
		public static LineN<Float2> GetExternalLine(this Wall wall)
		{
			var internalLine = wall.GetInternalLineNative();
			var point = internalLine.Start;
			var direction = internalLine.Direction;
			return new LineN<Float2>(point.Add(direction.CcwOrt().Scale(wall.Thickness.ToNativeUnits())), internalLine.Direction);
		}

		/// <summary>
		/// Each end defaults to the knot pushed out by the thickness. When the neighbouring wall's
		/// external line crosses this one, the crossing point is used instead, so outer corners
		/// meet. When the lines do not intersect, the offset point is kept.
		/// </summary>
		public static LineSegment GetExternalSegmentInNativeUnits(this Wall wall)
		{
			var startPoint = wall.GetDirection().CcwOrt().Scale(wall.Thickness.ToNativeUnits()) + wall.StartKnot.Location.ToNativeUnits();
			var externalLine = wall.GetExternalLine();
			var prevWall = wall.GetPreviousWall();
			if (prevWall != null)
			{
				var prevExternalLine = prevWall.GetExternalLine();
				Float2 externalIntersection;
				if (prevExternalLine.TryGetIntersection(externalLine, out externalIntersection))
				{
					startPoint = externalIntersection;
				}
			}

			var endPoint = wall.GetDirection().CcwOrt().Scale(wall.Thickness.ToNativeUnits()) + wall.EndKnot.Location.ToNativeUnits();
			var next = wall.GetNextWall();
			if (next != null)
			{
				var nextExternalLine = next.GetExternalLine();
				Float2 externalIntersection;
				if (externalLine.TryGetIntersection(nextExternalLine, out externalIntersection))
				{
					endPoint = externalIntersection;
				}
			}

			return new LineSegment(
				startPoint,
				endPoint);
		}

		public static LineN<Float2> GetInternalLineNative(this Wall wall)
		{
			return LineN.FromPoints(wall.StartKnot.Location.ToNativeUnits(), wall.EndKnot.Location.ToNativeUnits());
		}

		public static LineSegment GetInternalSegmentInNativeUnits(this Wall wall)
		{
			return new LineSegment(wall.StartKnot.Location.ToNativeUnits(), wall.EndKnot.Location.ToNativeUnits());
		}

		public static IEnumerable<Wall> GetNeighborWalls(this Wall wall)
		{
			return wall.StartKnot.GetWalls()
				.Concat(wall.EndKnot.GetWalls())
				.Except(wall);
		}

		public static Wall GetNextWall(this Wall wall)
		{
			// Uses SingleOrDefault, so this returns null when the end knot holds no other wall and
			// throws when it holds more than one.
			return wall.EndKnot.GetWalls().Except(wall).SingleOrDefault();
		}

		/// <summary>
		/// Intersects a line through the knot's current location, running in the allowed move
		/// direction, with a line parallel to the wall through the requested location (Location +
		/// delta). The result keeps this wall's angle. It returns null when the two lines do not
		/// intersect.
		/// </summary>
		public static Distance2? GetOrthogonalMove(this Wall wall, WallKnot movingKnot, Distance2 delta)
		{
			var movingKnotLine = LineN.FromAngleAndPoint(wall.GetOrthogonalMoveDirection(movingKnot), movingKnot.Location.ToNativeUnits());
			
			var thisWallMovingLine = LineN.FromAngleAndPoint(wall.Angle(), (movingKnot.Location + delta).ToNativeUnits());

			Float2 point;
			if (movingKnotLine.TryGetIntersection(thisWallMovingLine, out point))
				return Distance2.FromNativeUnits(point);

			return null;
		}

		// returns Null if wall is a single wall (not attached to other walls by its knots)
		public static Wall GetPreviousWall(this Wall wall)
		{
			// Throws when the start knot holds more than one other wall, because SingleOrDefault
			// allows at most one.
			return wall.StartKnot.GetWalls().Except(wall).SingleOrDefault();
		}

		/// <summary>
		/// The origin is the end knot, offset by the thickness to the outer side and raised to wall
		/// height. The x axis points from the end knot back toward the start knot, and the third
		/// vector is −Z.
		/// </summary>
		public static CoordinateSpace2d GetWallBackFaceCoordinateSpace(this Wall wall, Room room)
		{
			var p = wall.EndKnot.Location;
			var q = Distance2.FromNativeUnits(p.ToNativeUnits() + wall.Direction().CcwOrt() * wall.Thickness.ToNativeUnits());

			var start = new Distance3(q.X, q.Y, room.WallHeight);
			var direction = Float2Extensions.DirectionTo(p.ToNativeUnits(), wall.StartKnot.Location.ToNativeUnits());
			var normal = new Float3(0, 0, -1);
			return new CoordinateSpace2d(start, new Float3(direction, 0), normal);
		}

		/// <summary>
		/// Origin is the start knot at floor level. For a wall along +x, i = (1,0,0), and i × Z
		/// gives j = (0,−1,0).
		/// </summary>
		public static CoordinateSpace2d GetWallBottomFaceCoordinateSpace(this Wall wall, Room room)
		{
			var p = wall.StartKnot.Location;

			var start = new Distance3(p.X, p.Y, Distance.Zero);
			var i = new Float3(Float2Extensions.DirectionTo(p.ToNativeUnits(), wall.EndKnot.Location.ToNativeUnits()), 0);
			var j = Float3Extensions.Cross(i, Float3.UnitZ);
			return new CoordinateSpace2d(start, i, j);
		}

		/// <summary>
		/// Origin is the start knot at wall height. j = i × (−Z), so for a wall along +x, j =
		/// (0,1,0), the mirror of the bottom face.
		/// </summary>
		public static CoordinateSpace2d GetWallTopFaceCoordinateSpace(this Wall wall, Room room)
		{
			var p = wall.StartKnot.Location;

			var start = new Distance3(p.X, p.Y, room.WallHeight);
			var i = new Float3(Float2Extensions.DirectionTo(p.ToNativeUnits(), wall.EndKnot.Location.ToNativeUnits()), 0);
			var j = Float3Extensions.Cross(i, -Float3.UnitZ);
			return new CoordinateSpace2d(start, i, j);
		}

		/// <summary>
		/// The origin is the start knot at wall height, the axis runs toward the end knot, and the
		/// third vector is −Z. This mirrors the back face, which runs in the opposite direction
		/// from the opposite end.
		/// </summary>
		public static CoordinateSpace2d GetWallFrontFaceCoordinateSpace(this Wall wall, Room room)
		{
			var p = wall.StartKnot.Location;

			var start = new Distance3(p.X, p.Y, room.WallHeight);
			var direction = Float2Extensions.DirectionTo(p.ToNativeUnits(), wall.EndKnot.Location.ToNativeUnits());
			var normal = new Float3(0, 0, -1);
			return new CoordinateSpace2d(start, new Float3(direction, 0), normal);
		}

		public static Distance Length(this Wall wall)
		{
			return wall.EndKnot.Location.DistanceTo(wall.StartKnot.Location);
		}

		private static Float2 Direction(this Wall wall)
		{
			return wall.EndKnot.Location.ToNativeUnits().Subtract(wall.StartKnot.Location.ToNativeUnits()).Normalize();
		}

		/// <summary>
		/// A knot with no other wall moves perpendicular to this wall (clockwise side). A knot
		/// shared with one other wall slides along that wall's direction. More than one other wall
		/// throws InvalidOperationException.
		/// </summary>
		private static Angle GetOrthogonalMoveDirection(this Wall wall, WallKnot movingKnot)
		{
			var neighborWalls = movingKnot.GetWalls().Except(wall).ToArray();

			if (neighborWalls.Length > 1)
				throw new System.InvalidOperationException();

			if (neighborWalls.Length == 0)
				return wall.Direction().CwOrt().GetPolarAngle();

			return neighborWalls[0].Direction().GetPolarAngle();
		}
	}
}
