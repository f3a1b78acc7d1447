/*
 * Decides whether a wall edit would leave a corner sharper than Settings.MinimumWallAngle, or at
 * some joints a wall shorter than Settings.MinimumWallLength; true means the edit is refused. Knot
 * moves are simulated on a RoomClone with copied walls, testing the moved knot and the corners
 * next to it there, so the real room is never changed. Wall creation is tested without a room, on
 * two temporary walls joined at the start location.
 */
using System.Linq;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel.Helpers;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Views.TwoD.Constraints
{
	public static class WallAngleConstraint
	{
		public static bool ConstrainWall(Room room, Wall wall, Distance2 delta)
		{
			// A whole-wall move is refused if moving either knot alone by delta would be refused.
			// Each knot is checked on its own clone.
			return ConstrainWallKnot(room, wall.StartKnot, delta) || ConstrainWallKnot(room, wall.EndKnot, delta);
		}

		/// <summary>
		/// Провекра стены на ломаемость
		/// </summary>
		/// <param name="mousePositionWorld">позиция курсора</param>
		/// <param name="wallStartLocationWorld">Позиция начала новой стены</param>
		/// <param name="previousWall">старая стена</param>
		/// <param name="previousKnot">старый узел</param>
		public static bool ConstrainWallCreation(Distance2 mousePositionWorld, Distance2 wallStartLocationWorld,
			Wall previousWall, WallKnot previousKnot, bool inverse)
		{
			var origin = wallStartLocationWorld.ToNativeUnits();
			var startPos = mousePositionWorld.ToNativeUnits();

			var previousWallVector =
				origin.DirectionTo(previousKnot.Location.ToNativeUnits());
			var mousePositionVector = origin.DirectionTo(startPos);

			var angle = previousWallVector.GetAngle(mousePositionVector);

			// Non-inverse drawing refuses angles from zero up to the minimum, and inverse drawing
			// refuses angles from minus the minimum up to zero, so each mode guards one turning
			// side.
			if (angle >= Angle.Zero && angle <= Settings.MinimumWallAngle && !inverse) //world
			{
				return true; //Угол меньше минимально возможного
			}

			if (angle <= Angle.Zero && angle.Abs() <= Settings.MinimumWallAngle
				&& inverse) //world
			{
				return true; //Угол меньше минимально возможного
			}

			// The old wall runs from previousKnot to the start location and the new wall from
			// there to the mouse. They share one WallKnot2, so the new wall's lines can be
			// computed.
			var oldWall = new Wall
			{
				Thickness = previousWall.Thickness
			};
			var newWall = new Wall
			{
				Thickness = Settings.DefaultWallThickness
			};

			var newWallEdge = new WallKnot2()
			{
				PreviousWall = oldWall,
				NextWall = newWall,
				Location = wallStartLocationWorld
			};

			oldWall.EndKnot = newWallEdge;
			oldWall.StartKnot = new WallKnot1()
			{
				Location = previousKnot.Location,
				Wall = oldWall,
			};

			newWall.StartKnot = newWallEdge;
			newWall.EndKnot = new WallKnot1()
			{
				Location = mousePositionWorld,
				Wall = newWall
			};

			// The boundary line is the previous wall's external segment turned by the minimum
			// angle. When inverse it pivots at Start with a negative angle, otherwise at End.
			LineN<Float2> line;
			if(inverse)
			{
				line = LineN.FromPoints(previousWall.GetExternalSegmentInNativeUnits().Start,
								previousWall.GetExternalSegmentInNativeUnits().End.RotateAround(
									previousWall.GetExternalSegmentInNativeUnits().Start, -Settings.MinimumWallAngle));
			}
			else
			{
				line = LineN.FromPoints(previousWall.GetExternalSegmentInNativeUnits().End,
								previousWall.GetExternalSegmentInNativeUnits().Start.RotateAround(
									previousWall.GetExternalSegmentInNativeUnits().End, Settings.MinimumWallAngle));
			}

			angle = previousWallVector.GetAngle(newWall.GetExternalLine().Direction);
			var toCcwNormal = newWall.GetInternalLineNative().Direction.CwOrt().GetPolarAngle();
			var toCwNormal = newWall.GetInternalLineNative().Direction.CcwOrt().GetPolarAngle();

			// The point one default wall thickness away from the mouse end, perpendicular to the
			// new wall, is classified against the boundary line rather than the bare mouse point.
			var direction = Distance2.InDirection(toCwNormal, Settings.DefaultWallThickness).ToNativeUnits();
			var side = line.GetLineSide(startPos + direction);
			// Non-inverse drawing is refused when the angle is negative and that point lies Up.
			// The inverse case uses the other normal and refuses positive angles with the point
			// Down.
			if (angle.IsNegative() && side == LineExtensions.LineSide.Up && !inverse)
			{
				return true;
			}

			direction = Distance2.InDirection(toCcwNormal, Settings.DefaultWallThickness).ToNativeUnits();
			side = line.GetLineSide(startPos + direction);
			if (angle.IsPositive() && side == LineExtensions.LineSide.Down && inverse)
			{
				return true;
			}

			return false;
		}


		public static bool ConstrainWallKnot(Room room, WallKnot currentSelectedWallKnot, Distance2 delta)
		{
			// A knot with no walls, or a clone that is neither WallKnot2 nor WallKnot1, throws
			// InvalidOperationException.
			if (!currentSelectedWallKnot.GetWalls().Any())
			{
				throw new System.InvalidOperationException();
			}

			// Only the cloned knot is moved by delta; the room passed in is untouched.
			var roomClone = new RoomClone(room, RoomClone.CopyFlags.CopyWalls);
			var currentSelectedWallKnotClone =
				roomClone.GetClonedKnot(currentSelectedWallKnot);

			if (currentSelectedWallKnotClone is WallKnot2 knot2)
			{
				knot2.Location += delta;
				return ConstrainSelectedWallKnot2(knot2);
			}

			if (currentSelectedWallKnotClone is WallKnot1 knot1)
			{
				knot1.Location += delta;
				return ConstrainSelectedWallKnot1(knot1);
			}

			throw new System.InvalidOperationException();
		}

		/// <summary>
		/// An end knot forms no corner itself, so only the corner at its wall's other end is
		/// checked, and only when that end is a WallKnot2.
		/// </summary>
		private static bool ConstrainSelectedWallKnot1(WallKnot1 wallKnot)
		{
			var anotherKnot = wallKnot.Wall.GetAnotherKnot(wallKnot);

			if (anotherKnot is WallKnot2 knot2)
			{
				var constrained = ConstrainWallKnot2(knot2);
				if (constrained)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A too-short wall at the moved knot is let through here, without checking the
		/// neighbouring corners; otherwise they are checked after the angle test.
		/// </summary>
		private static bool ConstrainSelectedWallKnot2(WallKnot2 wallKnot)
		{

			if (wallKnot.NextWall.Length() >= Settings.MinimumWallLength
					&& wallKnot.PreviousWall.Length() >= Settings.MinimumWallLength)
			{
				var nextWall = wallKnot.NextWall.GetInternalLineNative();
				var previousWall = wallKnot.PreviousWall.GetInternalLineNative();
				var angle = nextWall.Direction.GetAngle(previousWall.Direction);
				// With a minimum of 10 degrees, an absolute angle of 170 degrees or more between
				// the internal line directions is refused, while 169 passes.
				if (System.Math.Abs(angle.ToDegrees()) >= 180 - Settings.MinimumWallAngle.ToDegrees())
				{
					return true;
				}
			}
			else
			{
				return false;
			}

			// Moving the knot changes both adjacent walls, so the corners at their far ends are
			// rechecked. WallKnot1 ends are skipped.
			var anotherKnot1 = wallKnot.NextWall.GetAnotherKnot(wallKnot);
			var anotherKnot2 = wallKnot.PreviousWall.GetAnotherKnot(wallKnot);
			var knot1 = anotherKnot1 as WallKnot2;
			var knot2 = anotherKnot2 as WallKnot2;
			if (knot1 != null)
			{
				var constrained = ConstrainWallKnot2(knot1);
				if (constrained)
				{
					return true;
				}
			}

			if (knot2 != null)
			{
				var constrained = ConstrainWallKnot2(knot2);
				if (constrained)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Unlike the moved-knot check, a corner with a wall shorter than
		/// Settings.MinimumWallLength is refused outright; otherwise the same angle test applies.
		/// </summary>
		private static bool ConstrainWallKnot2(WallKnot2 wallKnot)
		{

			if (wallKnot.NextWall.Length() >= Settings.MinimumWallLength
					&& wallKnot.PreviousWall.Length() >= Settings.MinimumWallLength)
			{
				var nextWall = wallKnot.NextWall.GetInternalLineNative();
				var previousWall = wallKnot.PreviousWall.GetInternalLineNative();
				var angle = nextWall.Direction.GetAngle(previousWall.Direction).ToDegrees();
				if (System.Math.Abs(angle) >= 180 - Settings.MinimumWallAngle.ToDegrees())
				{
					return true;
				}
			}
			else
			{
				return true;
			}

			return false;
		}
	}
}
