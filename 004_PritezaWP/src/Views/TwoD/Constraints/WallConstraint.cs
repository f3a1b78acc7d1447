/*
 * Combines the collision, length, angle and connection checks into single yes/no answers for knot
 * moves, wall moves, wall creation and wall resizing. Each combination uses ||, so later checks
 * run only when earlier ones pass, and any single true result blocks the edit.
 */
using System.Collections.Generic;
using System.Linq;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Views.TwoD.Constraints.Overrides;

namespace Priteza.WP.Views.TwoD.Constraints
{
	using Shared.DataModel;
	using Shared.DataModel.Helpers;

	public static class WallConstraint
	{
		public static bool IsConstrainedKnot(Room room, WallKnot knot, Distance2 delta, bool isOrthogonal)
		{
			// Orthogonal knot moves use only the collision and length checks, with no override and
			// no angle check.
			if (isOrthogonal)
				return
					WallCollisionConstraint.ConstrainWallKnotOrtho(room, knot, delta) ||
					WallLengthConstraint.ConstrainWallKnotOrtho(room, knot, delta);

			WallKnotConnectionConstrainOverride wallKnotOverride = null;

			// Only single-wall knots get a connection override; its points are the locations of
			// every other knot, which lets the override exempt a drop onto one of them.
			if(knot is WallKnot1 wallKnot1)
			   wallKnotOverride = new WallKnotConnectionConstrainOverride(room, GetOverrideConnectionPoints(room, wallKnot1), wallKnot1, delta);

			return
				WallCollisionConstraint.ConstrainWallKnot(room, knot, delta, wallKnotOverride) ||
				WallLengthConstraint.ConstrainWallKnot(room, knot, delta) ||
				WallAngleConstraint.ConstrainWallKnot(room, knot, delta);
		}

		public static bool IsConstrainedWall(Room room, Wall wall, Distance2 delta, bool isOrthogonal) =>
			WallAngleConstraint.ConstrainWall(room, wall, delta) ||
			WallCollisionConstraint.ConstrainWall(room, wall, delta, isOrthogonal) ||
			WallLengthConstraint.ConstrainWall(room, wall, delta, isOrthogonal);

		public static bool IsConstrainedWallCreation
		(
			Room room,

			Distance2 wallStart,
			Distance2 mousePosition,
			Wall previousWall,
			WallKnot previousKnot,

			bool inverseConnection
		)
		{
			// previousWall is dereferenced for its thickness, so it must not be null. Passing null
			// to GetOverrideConnectionPoints excludes no knot, so every knot location becomes a
			// connection point.
			return WallConnectionConstraint.ConstrainWallCreation(room, wallStart, mousePosition) ||
				WallCollisionConstraint.ConstrainWallCreation(room.Walls,
					mousePosition,
					wallStart,
					previousWall,
					previousWall.Thickness,
					new WallConnectionConstrainOverride(room, GetOverrideConnectionPoints(room, null), wallStart, mousePosition), inverseConnection) ||
					WallAngleConstraint.ConstrainWallCreation(mousePosition, 
						wallStart,
						previousWall,
						previousKnot,
						inverseConnection);
		}

		/// <summary>
		/// Checks a resize by setting the new thickness on the wall itself, testing the move of its
		/// end knot to newEndKnotPosition, and then restoring the old thickness before returning.
		/// </summary>
		public static bool IsConstrainedWallSize(Wall wall, Distance2 newEndKnotPosition, Distance width, Room room, bool orthogonal)
		{
			var previousWidth = wall.Thickness;

			wall.Thickness = width;

			var isConstrained =
				IsConstrainedKnot(room, wall.EndKnot, newEndKnotPosition - wall.EndKnot.Location, orthogonal);

			wall.Thickness = previousWidth;

			return isConstrained;
		}

		private static IEnumerable<Distance2> GetOverrideConnectionPoints(Room room, WallKnot knot)
		{
			// ToList captures the locations at call time rather than deferring enumeration until
			// the override reads them.
			return room.EnumerateKnots()
				.Where(enumerateKnot => !ReferenceEquals(knot, enumerateKnot))
				.Select(enumerateKnot => enumerateKnot.Location)
				.ToList();
		}
	}
}
