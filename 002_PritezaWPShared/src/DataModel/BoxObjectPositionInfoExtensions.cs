/*
 * Extension helpers for placing a box. A Side enum names its four edges, and there are conversions
 * between sides, corner key points and angles. A BoxObjectPositionInfo's location, scale and
 * rotation become 2D key point positions, a translation matrix or a 2D coordinate space. Side
 * steps run Top, Right, Bottom, Left, and the key point pairs run the same way, so each side's
 * second point is the next clockwise side's first.
 */
using System;
using Alpha;
using Priteza.WP.Shared.DataModel;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel
{
	public static class BoxObjectPositionInfoExtensions
	{
		/// <summary>
		/// None is what an angle that matched no edge maps to; every method here that takes a Side
		/// throws ArgumentOutOfRangeException for it.
		/// </summary>
		public enum Side
		{
			None,
			Top,
			Bottom,
			Left,
			Right
		}

	    public static Alpha.Tuple<KeyPoint, KeyPoint> GetKeyPoints(this Side side)
	    {
		    switch (side)
		    {
			    case Side.None:
				    throw new ArgumentOutOfRangeException(nameof(side));
				case Side.Top:
				    return Alpha.Tuple.Create(KeyPoint.TopLeft, KeyPoint.TopRight);
				case Side.Bottom:
				    return Alpha.Tuple.Create(KeyPoint.BottomRight, KeyPoint.BottomLeft);
				case Side.Left:
				    return Alpha.Tuple.Create(KeyPoint.BottomLeft, KeyPoint.TopLeft);
				case Side.Right:
				    return Alpha.Tuple.Create(KeyPoint.TopRight, KeyPoint.BottomRight);
				default:
					throw new ArgumentOutOfRangeException(nameof(side));
		    }
	    }

		/// <summary>
		/// Tests run at 0, 90, 180, 270 degrees and the first match wins, so an epsilon wide enough
		/// to match two picks the earlier; no match gives None.
		/// </summary>
		public static Side GetSideFromAngle(this Angle angle, Angle epsilon)
		{
			if(angle.EpsilonEquals(Angle.FromDegrees(0), epsilon))
				return Side.Top;
			if (angle.EpsilonEquals(Angle.FromDegrees(90), epsilon))
				return Side.Right;
			if (angle.EpsilonEquals(Angle.FromDegrees(180), epsilon))
				return Side.Bottom;
			if (angle.EpsilonEquals(Angle.FromDegrees(270), epsilon))
				return Side.Left;
			return Side.None;
		}

		public static Side GetOppositeSide(this Side side)
		{
			switch (side)
			{
				case Side.Top:
					return Side.Bottom;
				case Side.Bottom:
					return Side.Top;
				case Side.Left:
					return Side.Right;
				case Side.Right:
					return Side.Left;
				default:
					throw new ArgumentOutOfRangeException(nameof(side));
			}
		}

		public static Side GetNextClockwiseSide(this Side side)
		{
			switch (side)
			{
				case Side.Top:
					return Side.Right;
				case Side.Bottom:
					return Side.Left;
				case Side.Left:
					return Side.Top;
				case Side.Right:
					return Side.Bottom;
				default:
					throw new ArgumentOutOfRangeException(nameof(side));
			}
		}

		public static Side GetPreviousClockwiseSide(this Side side)
		{
			switch (side)
			{
				case Side.Top:
					return Side.Left;
				case Side.Bottom:
					return Side.Right;
				case Side.Left:
					return Side.Bottom;
				case Side.Right:
					return Side.Top;
				default:
					throw new ArgumentOutOfRangeException(nameof(side));
			}
		}

		public static Distance2 Get2DKeyPointLocation(this BoxObjectPositionInfo info, KeyPoint gizmo)
		{
			// KeyPoint's integer value indexes this table, so it must lie in 0..8; entries are
			// per-axis multipliers of the half extents, eight around the border, centre last.
			var gizmoMap = new[]
			{
				new Float2(-1, -1),
				new Float2(0, -1),
				new Float2(1, -1),
				new Float2(1, 0),
				new Float2(1, 1),
				new Float2(0, 1),
				new Float2(-1, 1),
				new Float2(-1, 0),
				new Float2(0, 0)
			};

			var xy = gizmoMap[(int) gizmo];
			return Get2DKeyPointLocation(info, xy.X, xy.Y);
		}

		public static Distance2 Get2DKeyPointLocation(this BoxObjectPositionInfo info, float multiplierX, float multiplierY)
		{
			// Offset from the centre before rotation; Scale.X 2, Scale.Y 1 with multipliers (1,
			// -1) gives (1, -0.5).
			var rLocation = new Distance2(info.Scale.X / 2 * multiplierX, info.Scale.Y / 2 * multiplierY);
			var location = info.Location.XY() + rLocation;
			// Pivoting on the box's own location keeps the point on the rotated outline.
			var scaled = location.ToMM().RotateAround(info.Location.XY().ToMM(), info.Rotation);
			return Distance2.FromMM(scaled);
		}

		public static void SetPositionFromTransform(this BoxObjectPositionInfo info, Float4x4 transform)
		{
			// Transforming the origin keeps only the matrix's translation; Rotation and Scale stay
			// untouched.
			info.Location = Distance3.FromNativeUnits(Float3.TransformCoordinate(new Float3(0), transform));
		}

		public static Float4x4 GetTransformFromPosition(this BoxObjectPositionInfo info)
		{
			// Rotation and Scale are not encoded, so a round trip preserves just Location.
			return Float4x4.Translation(info.Location.ToNativeUnits());
		}

		public static CoordinateSpace2d GetCoordinateSpace2D(this BoxObjectPositionInfo info, Distance depthOffset = default(Distance))
		{
			// The X axis follows the box's rotation about Z and the Y axis is world up.
			var mat = Float4x4.RotationZ(info.Rotation.ToRadians());
			var space = new CoordinateSpace2d(info.Location, Float3.UnitX.TransformCoordinate(mat), new Float3(0, 0, 1));
			// The space is shifted by minus half of Scale.Y plus depthOffset, then its origin
			// moves to the local point at minus half of Scale X and Z, keeping the axes.
			space = space.Shift(-info.Scale.Y / 2 + depthOffset);
			var shiftedLoaction = space.ToGlobalSpace(info.Scale.XZ() /-2);
			return new CoordinateSpace2d(shiftedLoaction, space.DirectionX, space.DirectionY);
		}
	}
}
