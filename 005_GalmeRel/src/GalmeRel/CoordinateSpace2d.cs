/*
 * A 2D frame placed in 3D: an origin, two direction vectors, and their cross product as normal.
 * Project maps 3D points to 2D by dotting the offset from the origin with each direction.
 * ToGlobalSpace maps back as origin + x*DirectionX + y*DirectionY, and the two round-trip exactly
 * only when the directions are orthonormal. Distance overloads convert to native units, call the
 * Float overloads and convert back. Shift and Invert return new spaces.
 */
using System.Collections.Generic;
using Alpha;
using JetBrains.Annotations;
using GalmeRel.Measurements;
using GalmeRel.Shapes2;

namespace GalmeRel
{
	public class CoordinateSpace2d
	{
		/// <summary>
		/// With XYSpace, 2D coordinates equal global x and y. With YZSpace, global y becomes 2D x
		/// and global z becomes 2D y.
		/// </summary>
		public static CoordinateSpace2d XYSpace = new CoordinateSpace2d(Distance3.Zero, Float3.UnitX, Float3.UnitY);
		public static CoordinateSpace2d YZSpace = new CoordinateSpace2d(Distance3.Zero, Float3.UnitY, Float3.UnitZ);

		public readonly Float3 DirectionX;
		public readonly Float3 DirectionY;
		public readonly Float3 Normal;
		public readonly Distance3 Origin;
		public readonly Float3 OriginNative;

		public CoordinateSpace2d(Float3 origin, Float3 directionX, Float3 directionY)
		{
			Origin = Distance3.FromNativeUnits(origin);
			OriginNative = origin;
			DirectionX = directionX;
			DirectionY = directionY;
			// Normal is not normalized here; its length is |X||Y|sin of the angle between them.
			// For XYSpace it is UnitZ.
			Normal = Float3.Cross(directionX, directionY);
		}

		public CoordinateSpace2d(Distance3 origin, Float3 directionX, Float3 directionY)
		{
			Origin = origin;
			OriginNative = origin.ToNativeUnits();
			DirectionX = directionX;
			DirectionY = directionY;
			Normal = Float3.Cross(directionX, directionY);
		}

		[Pure]
		public Distance2 Project(Distance3 point)
		{
			return Distance2.FromNativeUnits(Project(point.ToNativeUnits()));
		}

		[Pure]
		public Distance2[] Project(Distance3[] points)
		{
			return points.SelectArray(Project);
		}

		[Pure]
		public Float2[] Project(Float3[] points)
		{
			return points.SelectArray(Project);
		}

		[Pure]
		public Float2 Project(Float3 point)
		{
			// For example, origin (1,0,0) with XY directions maps point (3,2,5) to (2,2). The part
			// along Normal is dropped.
			var diff = point - OriginNative;
			return new Float2(Float3.Dot(diff, DirectionX), Float3.Dot(diff, DirectionY));
		}

		[Pure]
		public Distance3[] ToGlobalSpace(Distance2[] point)
		{
			return point.SelectArray(ToGlobalSpace);
		}

		[Pure]
		public Float3[] ToGlobalSpace(Float2[] points)
		{
			return points.SelectArray(ToGlobalSpace);
		}

		[Pure]
		public Float3[] ToGlobalSpace(List<Float2> points)
		{
			return points.SelectList(ToGlobalSpace);
		}

		[Pure]
		public Distance3 ToGlobalSpace(Distance2 point)
		{
			return Distance3.FromNativeUnits(ToGlobalSpace(point.ToNativeUnits()));
		}

		[Pure]
		public Float3 ToGlobalSpace(Float2 nativePoint)
		{
			var position = Origin.ToNativeUnits();
			var globalPosition = position + nativePoint.X * DirectionX + nativePoint.Y * DirectionY;
			return globalPosition;
		}

		[Pure]
		public Float3 ToGlobalSpaceNormal(Float2 normal)
		{
			// The origin is ignored, and the result is rescaled to unit length.
			var globalNormal = normal.X * DirectionX + normal.Y * DirectionY;
			return globalNormal.Normalize();
		}

		[Pure]
		public CoordinateSpace2d Shift(Distance distance)
		{
			// Moves the origin along Normal, so a non-unit normal scales the distance.
			var position = distance.ToNativeUnits() * Normal + OriginNative;
			return new CoordinateSpace2d(position, DirectionX, DirectionY);
		}

		[Pure]
		public CoordinateSpace2d Shift(float distance)
		{
			var position = distance * Normal + OriginNative;
			return new CoordinateSpace2d(position, DirectionX, DirectionY);
		}

		[Pure]
		public CoordinateSpace2d Invert()
		{
			// Negating both directions negates the 2D coordinates but keeps the normal, since
			// (-X)x(-Y) = XxY.
			return new CoordinateSpace2d(Origin, Float3.Zero.Subtract(DirectionX),
				Float3.Zero.Subtract(DirectionY));
		}

		[Pure]
		public Plane ToPlane()
		{
			return new Plane(OriginNative, Normal);
		}

		[Pure]
		public static CoordinateSpace2d FromPoints(Float3 origin, Float3 xUnit, Float3 yUnit)
		{
			// The arguments are points, and each direction points from origin toward one of them.
			// Nothing makes the two directions perpendicular.
			var direction = origin.DirectionTo(xUnit);
			var direction2 = origin.DirectionTo(yUnit);
			return new CoordinateSpace2d(origin, direction, direction2);
		}

		[Pure]
		public Float2 ProjectNormal(Float3 normal)
		{
			// This equals dotting the normal with each direction, i.e. its in-plane components.
			return Project(Origin.ToNativeUnits() + normal);
		}

		[Pure]
		public Float3 ToGlobalSpaceVector(Float2 vector)
		{
			// Unlike ToGlobalSpaceNormal, the result is neither offset by the origin nor
			// normalized.
			return vector.X * DirectionX + vector.Y * DirectionY;
		}
	}
}
