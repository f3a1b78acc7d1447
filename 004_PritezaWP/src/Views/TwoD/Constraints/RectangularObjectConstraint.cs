/*
 * Keeps a rectangular object inside its room's outline and rejects undersized rectangles.
 * Positions are tested against the room's knots taken in order. When the knots cannot be
 * enumerated, the containment checks return false and ConstrainPosition keeps the current
 * position. The edit-info overload converts to a flat box with zero Z, delegates to the box
 * overload and converts the result back.
 */
using System.Linq;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Alpha;

namespace Priteza.WP.Views.TwoD.Constraints
{
	public static class RectangleConstraint
	{
		public static bool IsConstrainedRectangularObjectPosition(Room currentRoom, BoxObjectPositionInfo position)
		{
			if (currentRoom.TryEnumerateKnotsInOrder(out var knots))
			{
				return PolygonEnclosingConstraint.IsConstrainedObjectInsidePolygon(position, knots.SelectList(t => t.Location).ToArray());
			}
			return false;
		}

		/// <summary>
		/// Runs with calculateClosestConstrainedPosition off, and returns the location, size and
		/// rotation of whichever box the box overload picks.
		/// </summary>
		public static RectangularObjectEditInfo ConstrainPosition(Room room, RectangularObjectEditInfo currentObjectPosition,
			RectangularObjectEditInfo newObjectPosition, Distance2 mousePosition)
		{
			var current = new BoxObjectPositionInfo
			{
				Location = new Distance3(currentObjectPosition.Location, Distance.Zero),
				Rotation = currentObjectPosition.Rotation,
				Scale = new Distance3(currentObjectPosition.Size, Distance.Zero)
			};
			var newInfo = new BoxObjectPositionInfo
			{
				Location = new Distance3(newObjectPosition.Location, Distance.Zero),
				Rotation = newObjectPosition.Rotation,
				Scale = new Distance3(newObjectPosition.Size, Distance.Zero)
			};
			var newCalcInfo = ConstrainPosition(room, current, newInfo, mousePosition, false);
			return new RectangularObjectEditInfo(newCalcInfo.Location.XY(), newCalcInfo.Scale.XY(), newCalcInfo.Rotation);
		}

		public static BoxObjectPositionInfo ConstrainPosition(Room room, BoxObjectPositionInfo currentObjectPosition,
			BoxObjectPositionInfo newObjectPosition, Distance2 mousePosition, bool calculateClosestConstrainedPosition)
		{
			if (room.TryEnumerateKnotsInOrder(out var knots))
			{
				var nativeKnots = knots.Select(t => t.Location.ToNativeUnits()).ToArray();
				var currentInfo = new BoxObjectPositionInfo();
				currentInfo.Assign(currentObjectPosition);
				// The outline is built at the origin with the current size but the new rotation.
				// ConstrainPolygon therefore receives an outline relative to the object, with the
				// current location passed separately as its anchor.
				currentInfo.Location = Distance3.Zero;
				currentInfo.Rotation = newObjectPosition.Rotation;

				var rotatedPolygon = BoxObjectPositionedItemDrawer.GetTopViewPolygon(currentInfo);

				var constraintResult = PolygonEnclosingConstraint.ConstrainPolygon(
					rotatedPolygon.Select(t => t.ToNativeUnits()).ToArray(),
					nativeKnots,
					currentObjectPosition.Location.ToNativeUnits().XY(),
					mousePosition.ToNativeUnits(),
					calculateClosestConstrainedPosition);

				if (constraintResult.IsConstrained)
				{
					if (constraintResult.ConstrainedPosition != null)
					{
						// This writes into the caller's newObjectPosition, so that object is
						// changed even when the current position is returned below. Z is kept from
						// the current position.
						newObjectPosition.Location = new Distance3(constraintResult.ConstrainedPosition.Value, currentObjectPosition.Location.Z);
						// The snapped position is accepted only if the containment check reports
						// false for it; otherwise the object stays where it was.
						if (!IsConstrainedRectangularObjectPosition(room, newObjectPosition))
						{
							return newObjectPosition;
						}
					}
					return currentObjectPosition;
				}
				// A move the constraint does not flag is returned as requested.
				return newObjectPosition;
			}
			if (IsConstrainedRectangularObjectPosition(room, newObjectPosition))
			{
				return currentObjectPosition;
			}
			return currentObjectPosition;
		}


		public static bool IsConstrainedRectangularObject(RectangularObjectEditInfo info)
		{
			var checkSize = RectangleSizeConstraint.ConstrainBlock(info);
			if (checkSize)
			{
				return true;
			}
			return false;
		}

		public static bool IsConstrainedRectangularObjectPosition(Room room, RectangularObjectEditInfo info)
		{
			if (room.TryEnumerateKnotsInOrder(out var knots))
			{
				return PolygonEnclosingConstraint.IsConstrainedObjectInsidePolygon(info, knots.SelectList(t => t.Location).ToArray());
			}
			return false;
		}
	}

	public static class RectangleSizeConstraint
	{
		/// <summary>
		/// Returns true when either side is below Settings.MinimumBlockSize, so an X under the
		/// minimum fails even if Y is large. A side exactly at the minimum passes.
		/// </summary>
		public static bool ConstrainBlock(RectangularObjectEditInfo info)
		{
			if (info.Size.X < Settings.MinimumBlockSize || info.Size.Y < Settings.MinimumBlockSize)
			{
				return true;
			}
			return false;
		}
	}
}
