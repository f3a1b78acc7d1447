/*
 * Blocks knot or wall moves that would leave a wall at or below Settings.MinimumWallLength,
 * measuring walls after applying the move to a RoomClone.
 */
using GalmeRel.Measurements;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.TwoD.Constraints.Helpers;

namespace Priteza.WP.Views.TwoD.Constraints
{
	using Shared.DataModel;

	public static class WallLengthConstraint
	{
		public static bool ConstrainWall(Room room, Wall wall, Distance2 delta, bool ortho = false)
		{
			// For a whole-wall move, each end knot is tested alone with the full delta, so the
			// other end stays put in each test.
			if (ortho)
			{
				if (ConstrainWallKnotOrtho(room, wall.StartKnot, delta) ||
					ConstrainWallKnotOrtho(room, wall.EndKnot, delta))
				{
					return true;
				}
			}
			else if (ConstrainWallKnot(room, wall.StartKnot, delta) ||
				ConstrainWallKnot(room, wall.EndKnot, delta)
			)
			{
				return true;
			}

			return false;
		}

		public static bool ConstrainWallKnot(Room room, WallKnot wallKnot, Distance2 delta)
		{
			var roomClone = new RoomClone(room, RoomClone.CopyFlags.CopyWalls);
			var knotClone = roomClone.GetClonedKnot(wallKnot);
			knotClone.Location += delta;

			var walls = knotClone.GetWalls();

			foreach (var wall in walls)
			{
				// A length equal to the minimum counts as too short.
				if (wall.Length() <= Settings.MinimumWallLength)
				{
					return true;
				}
			}

			return false;
		}

		public static bool ConstrainWallKnotOrtho(Room room, WallKnot wallKnot, Distance2 delta)
		{
			var roomClone = new RoomClone(room, RoomClone.CopyFlags.CopyWalls);

			var clonedRoom = roomClone.GetClonedRoom();

			var knot = roomClone.GetClonedKnot(wallKnot);

			{
				// A true result from MoveOrthogonally counts as blocked.
				if (knot.MoveOrthogonally(delta)) return true;
			}

			// After an orthogonal move, every wall of the cloned room is measured, not only the
			// knot's walls.
			foreach (var wall in clonedRoom.Walls)
			{
				if (wall.Length() <= Settings.MinimumWallLength) return true;
			}

			return false;
		}
	}
}
