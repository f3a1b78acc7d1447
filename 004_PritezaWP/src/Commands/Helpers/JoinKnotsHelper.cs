/*
 * Merges two single-wall knots into one shared two-wall knot, and splits them again, purely by
 * rewriting each wall's StartKnot or EndKnot reference. The old knot objects are never modified,
 * so unjoining only reassigns them to the ends they came from.
 */
using Priteza.WP.Shared.DataModel;
using GalmeRel.Measurements;

namespace Priteza.WP.Commands.Helpers
{
	public static class JoinKnotsHelper
	{
		/// <summary>
		/// If knot 1 was its wall's start, that wall leaves the joint and becomes NextWall, and
		/// knot 2's wall gets the joint as its end. Otherwise the roles are reversed. Knot 2 always
		/// takes the end opposite to knot 1, whatever its own position.
		/// </summary>
		public static WallKnot2 JoinKnots(WallKnot1 oldKnot1, WallKnotType knot1Type, WallKnot1 oldKnot2, Distance2 location)
		{
			WallKnot2 newWallKnot;

			if (knot1Type == WallKnotType.StartKnot)
			{
				newWallKnot = new WallKnot2 {Location = location, NextWall = oldKnot1.Wall, PreviousWall = oldKnot2.Wall};
				oldKnot1.Wall.StartKnot = newWallKnot;
				oldKnot2.Wall.EndKnot = newWallKnot;
			}
			else
			{
				newWallKnot = new WallKnot2 {Location = location, PreviousWall = oldKnot1.Wall, NextWall = oldKnot2.Wall};
				oldKnot1.Wall.EndKnot = newWallKnot;
				oldKnot2.Wall.StartKnot = newWallKnot;
			}
			return newWallKnot;
		}

		public static void UnjoinKnots(WallKnot1 oldKnot1, WallKnotType oldKnot1Type, WallKnot1 oldKnot2, WallKnotType oldKnot2Type)
		{
			if (oldKnot1Type == WallKnotType.StartKnot)
			{
				oldKnot1.Wall.StartKnot = oldKnot1;
			}
			else
			{
				oldKnot1.Wall.EndKnot = oldKnot1;
			}

			if (oldKnot2Type == WallKnotType.StartKnot)
			{
				oldKnot2.Wall.StartKnot = oldKnot2;
			}
			else
			{
				oldKnot2.Wall.EndKnot = oldKnot2;
			}
		}

		/// <summary>
		/// A knot counts as a start knot when its location matches its wall's current StartKnot
		/// location within WallKnotAttachEpsilon. Any other knot is reported as an end knot. The
		/// answer therefore depends on what the wall holds at the moment of the call.
		/// </summary>
		public static WallKnotType GetWallKnotType(WallKnot1 wallKnot)
		{
			return wallKnot.Wall.StartKnot.Location.EpsilonEquals(wallKnot.Location, Settings.WallKnotAttachEpsilon)
				? WallKnotType.StartKnot
				: WallKnotType.EndKnot;
		}

		public enum WallKnotType
		{
			StartKnot,
			EndKnot
		}
	}
}
