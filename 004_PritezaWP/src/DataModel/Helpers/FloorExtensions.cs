/*
 * Derives floor outlines and the floor and ceiling coordinate spaces of a room. The outer outline
 * comes from each wall's external segment endpoints, and the inner outline from the wall knots in
 * order. Either outline returns null when it cannot be formed.
 */
using System.Collections.Generic;
using System.Linq;
using global::Priteza.WP.Shared.DataModel;
using global::Priteza.WP.Shared.DataModel.Helpers;
using GalmeRel;
using GalmeRel.Shapes2;

namespace Priteza.WP.DataModel.Helpers
{
	public static class FloorExtensions
	{
		public static Float2[] GetOuterFloorPolygon(this Room room)
		{
			List<Float2> pointsList = new List<Float2>(); 

			Wall[] walls = room.EnumerateWallsInDirectOrder().ToArray();

			// With fewer than two walls there is no outline, and callers such as the ceiling
			// calculation treat null as empty.
			if (walls.Length<2) return null;

			foreach (var wall in walls)
			{
				// Each wall adds two points, so a corner shared by neighbouring walls appears
				// twice before EliminateClose runs with float.Epsilon.
				LineSegment seg = wall.GetExternalSegmentInNativeUnits();
				pointsList.Add(seg.Start);
				pointsList.Add(seg.End);

			}

			pointsList = pointsList.EliminateClose(float2 => float2, float.Epsilon).ToList();
			return pointsList.ToArray();
		}

		public static Float2[] GetInnerFloorPolygon(this Room room)
		{
			List<WallKnot> knots;

			if (room.TryEnumerateKnotsInOrder(out knots))
			{
				return knots.Select(knot => knot.Location.ToNativeUnits()).EliminateClose(float2 => float2, float.Epsilon).ToArray();

			}
			return null;
		}

		public static CoordinateSpace2d GetFloorCoordinateSpace(this Room room)
		{
			return new CoordinateSpace2d(Float3.Zero, Float3.UnitX, Float3.UnitY);
		}

		public static CoordinateSpace2d GetCeilingCoordinateSpace(this Room room)
		{
			// The ceiling plane is raised to wall height in millimetres, and its Y axis is negated
			// relative to the floor space.
			return new CoordinateSpace2d(new Float3(0, 0, room.WallHeight.ToMM()), Float3.UnitX, -Float3.UnitY);
		}

	}
}
