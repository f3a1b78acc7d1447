/*
 * Blocks a connection between two knots when each is the start knot of some wall, or each is the
 * end knot of some wall. Wall creation first resolves the two knots from positions.
 */
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;

namespace Priteza.WP.Views.TwoD.Constraints
{
	public static class WallConnectionConstraint
	{
		public static bool ConstrainKnotConnection(Room room, WallKnot knot1, WallKnot knot2)
		{
			// When either position had no knot, nothing is blocked.
			if (knot1 == null || knot2 == null) return false;

			var left1 = false;
			var right1 = false;

			var left2 = false;
			var right2 = false;

			foreach (var wall in room.Walls)
			{
				if (ReferenceEquals(wall.StartKnot, knot2))
				{
					left1 = true;
				}

				if (ReferenceEquals(wall.StartKnot, knot1))
				{
					right1 = true;
				}

				if (ReferenceEquals(wall.EndKnot, knot2))
				{
					left2 = true;
				}

				if (ReferenceEquals(wall.EndKnot, knot1))
				{
					right2 = true;
				}
			}

			// For example, one wall starting at knot1 and another starting at knot2 returns true;
			// a wall ending at knot2 plus a wall starting at knot1 does not.
			if (left1 && right1 ||
				left2 && right2)
			{
				return true;
			}

			return false;
		}

		public static bool ConstrainWallCreation(Room room, Distance2 startWallAt, Distance2 endWallAt)
		{
			WallKnot knot1 = null;
			WallKnot knot2 = null;
			// Locations are compared exactly; if several knots share a location, the last one
			// enumerated wins.
			foreach (var wallKnot in room.EnumerateKnots())
			{
				if (wallKnot.Location == startWallAt)
				{
					knot1 = wallKnot;
				}

				if (wallKnot.Location == endWallAt)
				{
					knot2 = wallKnot;
				}
			}

			return ConstrainKnotConnection(room, knot1, knot2);
		}
	}
}
