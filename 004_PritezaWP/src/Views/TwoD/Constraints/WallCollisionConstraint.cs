/*
 * Decides whether a proposed wall move, wall-knot move or new wall would make walls overlap in the
 * top view, and returns true when the edit must be blocked. Each public check builds a RoomClone,
 * applies the move to the cloned knots, and compares polygons from
 * WallDrawer.GetTopViewWallPolygon using PolygonIntersection. Whole-wall moves first run the knot
 * checks with a zero delta on the already moved clone. They then test the moved wall against every
 * other wall. Knot checks dispatch on the kind of knot, while the orthogonal variant tests the
 * knot's walls and their neighbours against the rest of the room and against each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalmeRel;
using GalmeRel._2d;
using GalmeRel.Measurements;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.TwoD.Constraints.Helpers;
using Priteza.WP.Views.TwoD.Constraints.Overrides;
using Priteza.WP.Views.TwoD.Helpers;
using Alpha;

namespace Priteza.WP.Views.TwoD.Constraints
{
	using Shared.DataModel;

	public static class WallCollisionConstraint
	{
		/// <summary>
		/// Tolerance passed to the polygon intersection tests; ConstrainWallCreation is the one
		/// check here that calls the test without it.
		/// </summary>
		public const float CollisionTolerance = 0.01f;

		/// <summary>
		/// Returns true when moving the whole wall by delta is not allowed. The move is applied to
		/// the knots of the wall obtained from RoomClone, not to the knots of the wall passed in.
		/// </summary>
		public static bool ConstrainWall
		(
			Room room, 
			Wall wall,
			Distance2 delta, 
			bool ortho
		)
		{
			var roomClone = new RoomClone(room, RoomClone.CopyFlags.CopyWalls);
			var clonedRoom = roomClone.GetClonedRoom();
			var clonedWall = roomClone.GetClonedWall(wall);

			if (ortho)
			{
				// GetOrthogonalMove yields a nullable target location for each knot; a null for
				// either end is treated as blocked.
				var newStartKnotLocationNullable = clonedWall.GetOrthogonalMove(clonedWall.StartKnot, delta);
				var newEndKnotLocationNullable = clonedWall.GetOrthogonalMove(clonedWall.EndKnot, delta);

				if (!newStartKnotLocationNullable.HasValue || !newEndKnotLocationNullable.HasValue)
				{
					return true;
				}

				// Adding the target minus the current location sets the knot to the target; for
				// example, a knot at (0,0) with target (0,5) gains (0,5).
				clonedWall.StartKnot.Location +=
					(Distance2)newStartKnotLocationNullable - clonedWall.StartKnot.Location;

				clonedWall.EndKnot.Location +=
					(Distance2)newEndKnotLocationNullable - clonedWall.EndKnot.Location;

				// The knots are already at their new places, so a zero delta makes
				// ConstrainWallKnotOrtho check the current cloned state, which it clones once
				// more.
				if
				(
					ConstrainWallKnotOrtho(clonedRoom, clonedWall.StartKnot, Distance2.Zero) ||
					ConstrainWallKnotOrtho(clonedRoom, clonedWall.EndKnot, Distance2.Zero)
				)
				{
					return true;
				}
			}
			else
			{
				clonedWall.StartKnot.Location += delta;
				clonedWall.EndKnot.Location += delta;

				// With a null override, no connection point can exempt the moved knots from the
				// collision test.
				if
				(
					ConstrainWallKnot(clonedRoom, clonedWall.StartKnot, Distance2.Zero, null) ||
					ConstrainWallKnot(clonedRoom, clonedWall.EndKnot, Distance2.Zero, null)
				)
				{
					return true;
				}
			}

			// Once the knot-level checks pass, the moved wall itself is tested against every other
			// wall of the clone.
			var currentPolygon = WallDrawer.GetTopViewWallPolygon(clonedWall);

			foreach (var otherWall in clonedRoom.Walls.Where(wall1 => wall1 != clonedWall))
			{
				var otherPolygon = WallDrawer.GetTopViewWallPolygon(otherWall);

				if (PolygonIntersection.CheckPolygonIntersection(
					Distance2.ToNativeArray(currentPolygon),
					Distance2.ToNativeArray(otherPolygon),
					CollisionTolerance))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns true when a wall from wallStartPosition to mousePosition with the given
		/// thickness would overlap an existing wall. constrainOverride is called without a null
		/// check, so it must be supplied.
		/// </summary>
		public static bool ConstrainWallCreation
		(
			IEnumerable<Wall> walls,

			Distance2 mousePosition,
			Distance2 wallStartPosition,

			Wall previousWall,

			Distance thickness,

			IConstrainOverride constrainOverride,

			bool inverse
		)
		{
			Distance2[] currentPolygon;

			// inverse only swaps the order of the two endpoints passed to the polygon builder.
			if (inverse)
			{
				currentPolygon = WallDrawer.GetTopViewWallPolygon
					(
						mousePosition,
						wallStartPosition,
						thickness, false, Distance2.Zero,
						thickness, false, Distance2.Zero,
						thickness
					);
			}
			else
			{
				currentPolygon = WallDrawer.GetTopViewWallPolygon
					(
						wallStartPosition,
						mousePosition,
						thickness, false, Distance2.Zero,
						thickness, false, Distance2.Zero,
						thickness
					);
			}

			// If the override accepts the mouse position and its rules are not broken, the check
			// ends early as unconstrained and the collision loop is skipped.
			if (constrainOverride.IsOverriddenPoint(mousePosition) && !constrainOverride.IsBreakingConstrainRules()) 
				return false;

			// previousWall is left out; every other wall is tested without a tolerance argument.
			foreach (var otherWall in walls.Where(wall => wall != previousWall))
			{
				var otherPolygon = WallDrawer.GetTopViewWallPolygon(otherWall);
				if (PolygonIntersection.CheckPolygonIntersection
					(
						Distance2.ToNativeArray(currentPolygon),
						Distance2.ToNativeArray(otherPolygon)
					))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns true when moving the knot by delta would make its walls overlap other walls. A
		/// knot with no walls throws InvalidOperationException, and so does a knot that is neither
		/// WallKnot2 nor WallKnot1.
		/// </summary>
		public static bool ConstrainWallKnot
		(
			Room room,
			WallKnot currentSelectedWallKnot,
			Distance2 delta,
			IConstrainOverride constrainOverride
		)
		{
			if (!currentSelectedWallKnot.GetWalls().Any())
			{
				throw new InvalidOperationException();
			}

			var cloneRoom = new RoomClone(room, RoomClone.CopyFlags.CopyWalls);

			var clonedRoom = cloneRoom.GetClonedRoom();

			var clonedSelectedWallKnot = cloneRoom.GetClonedKnot(currentSelectedWallKnot);

			clonedSelectedWallKnot.Location += delta;

			// The override is asked about the moved location; a null override skips this
			// exemption.
			if (constrainOverride != null && constrainOverride.IsOverriddenPoint(clonedSelectedWallKnot.Location) &&
				!constrainOverride.IsBreakingConstrainRules()) return false;

			// WallKnot2 is matched before WallKnot1, and the chosen check runs on the cloned room.
			switch (clonedSelectedWallKnot)
			{
				case WallKnot2 wallKnot2:
					return ConstrainSelectedWallKnot2(clonedRoom, wallKnot2);

				case WallKnot1 wallKnot1:
					return ConstrainSelectedWallKnot1(clonedRoom, wallKnot1);
			}

			throw new InvalidOperationException();
		}

		/// <summary>
		/// Returns true when MoveOrthogonally returns true, or when any wall at the knot, or any
		/// neighbour of such a wall, overlaps another wall within CollisionTolerance.
		/// </summary>
		public static bool ConstrainWallKnotOrtho(Room room, WallKnot currentSelectedWallKnot, Distance2 delta)
		{
			if (!currentSelectedWallKnot.GetWalls().Any())
			{
				throw new InvalidOperationException();
			}

			var roomClone = new RoomClone(room, RoomClone.CopyFlags.CopyWalls);
			var clonedRoom = roomClone.GetClonedRoom();

			var knot = roomClone.GetClonedKnot(currentSelectedWallKnot);

			if (knot.MoveOrthogonally(delta)) return true;

			// Polygons are built once per wall after the move, so both loops below look them up
			// instead of rebuilding them.
			var polygons = new Dictionary<Wall, Distance2[]>(clonedRoom.Walls.Count);

			foreach (var allWall in clonedRoom.Walls)
			{
				polygons.Add(allWall, WallDrawer.GetTopViewWallPolygon(allWall));
			}

			var affectedWalls = new List<Wall>(4);

			var knotWalls = knot.GetWalls();

			affectedWalls.AddRange(knotWalls);

			foreach (var wall in knotWalls)
			{
				affectedWalls.AddRange(wall.GetNeighborWalls());
			}

			// Duplicates are removed by reference, so a wall reached both as a knot wall and as a
			// neighbour is tested only once.
			var currentlyIntersectWalls = affectedWalls
				.Distinct(new LambdaEqualityComparer<Wall>(ReferenceEquals, wall => wall.GetHashCode()))
				.ToList();

			var otherWalls = clonedRoom.Walls.Except(currentlyIntersectWalls)
				.ToArray();

			foreach (var wall in currentlyIntersectWalls)
			{
				var currentPolygon = polygons[wall];
				if (otherWalls.Any(otherWall =>
					PolygonIntersection.CheckPolygonIntersection
					(
						Distance2.ToNativeArray(currentPolygon),
						Distance2.ToNativeArray(polygons[otherWall]),
						CollisionTolerance
					)
				))
				{
					return true;
				}
			}

			// Affected walls are also checked against each other, each unordered pair once because
			// j starts at i + 1; three affected walls give three tests.
			for (var i = 0; i < currentlyIntersectWalls.Count; i++)
			{
				var polygon1 = polygons[currentlyIntersectWalls[i]];
				for (var j = i + 1; j < currentlyIntersectWalls.Count; j++)
				{
					var polygon2 = polygons[currentlyIntersectWalls[j]];

					if (PolygonIntersection.CheckPolygonIntersection
						(
							Distance2.ToNativeArray(polygon1),
							Distance2.ToNativeArray(polygon2),
							CollisionTolerance
						)
					)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// The knot's single wall is tested against every other wall of the room.
		/// </summary>
		private static bool ConstrainSelectedWallKnot1(Room room, WallKnot1 wallKnot)
		{
			var wallPolygon = WallDrawer.GetTopViewWallPolygon(wallKnot.Wall);

			if
				(
					room.Walls
						.Where(wall => wall != wallKnot.Wall)
						.Any(wall => PolygonIntersection.CheckPolygonIntersection
						(
							Distance2.ToNativeArray(wallPolygon),
							Distance2.ToNativeArray(WallDrawer.GetTopViewWallPolygon(wall)),
							CollisionTolerance
						))
				)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Both walls meeting at the knot are tested against every other wall, but not against each
		/// other.
		/// </summary>
		private static bool ConstrainSelectedWallKnot2(Room room, WallKnot2 wallKnot)
		{
			var nextWallPolygon = WallDrawer.GetTopViewWallPolygon(wallKnot.NextWall);
			var prevWallPolygon = WallDrawer.GetTopViewWallPolygon(wallKnot.PreviousWall);

			foreach (var wall in room.Walls
				.Where(wall => wall != wallKnot.NextWall && wall != wallKnot.PreviousWall))
			{
				var polygon = WallDrawer.GetTopViewWallPolygon(wall);
				if (PolygonIntersection.CheckPolygonIntersection
						(
							Distance2.ToNativeArray(nextWallPolygon),
							Distance2.ToNativeArray(polygon),
							CollisionTolerance
						)
					||
					PolygonIntersection.CheckPolygonIntersection
						(
							Distance2.ToNativeArray(prevWallPolygon),
							Distance2.ToNativeArray(polygon),
							CollisionTolerance
						)
				)
					return true;
			}

			return false;
		}
	}
}
