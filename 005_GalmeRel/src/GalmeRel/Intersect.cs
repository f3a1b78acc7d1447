/*
 * Hit tests written as overloads of s, for boxes, spheres, rays, triangles, planes and lines. The
 * oriented-box test rotates the ray into the box's local frame and runs an axis-aligned box
 * overload that yields a RayHitResult. It then maps the hit back to world space. The triangle test
 * takes its distance from the ray–plane overload, then checks barycentric coordinates.
 */
using JetBrains.Annotations;

namespace GalmeRel {
	using System;
	using Shapes2;
	using Measurements;

	public static partial class Intersect {
		#region s

		/// <summary>
		/// Clamping the centre into the box gives the box point nearest to it, and touching counts
		/// as a hit. Example: box [0,1]³, centre (2,0.5,0.5), radius 1: nearest point (1,0.5,0.5),
		/// 1 ≤ 1, true.
		/// </summary>
		public static bool s(BoundingBoxN<Float3> box, BoundingSphere sphere) {
			Float3 local0;
			var lengthSquared = 0f;
			var minimum = box.Minimum;
			var maximum = box.Maximum;
			Float3.Clamp(ref sphere.Center, ref minimum, ref maximum, out local0);
			var num = sphere.Center.X - local0.X;
			var num2 = sphere.Center.Y - local0.Y;
			var num3 = sphere.Center.Z - local0.Z;
			lengthSquared = ((num * num) + (num2 * num2)) + (num3 * num3);
			return (lengthSquared <= (sphere.Radius * sphere.Radius));
		}

		internal static bool s(Ray<Float3> ray, OrientedBoundingBox box, out RayHitResult<Float3> result) {
			// The box in its own local frame, centred at the origin, with extents taken from
			// Scale.
			var box2 = BoundingBoxN.Inflate(new Float3(0f, 0f, 0f), box.Scale);

			var direction = ray.Origin - box.Center;
			// Undoes the rotations in Z, Y, X order, the reverse of the X, Y, Z order in which the
			// box rotation is applied.
			var raypos = direction.RotateAround(Float3.UnitZ, -box.RotationZ);
			raypos = raypos.RotateAround(Float3.UnitY, -box.RotationY);
			raypos = raypos.RotateAround(Float3.UnitX, -box.RotationX);

			var raydir = ray.Direction.RotateAround(Float3.UnitZ, -box.RotationZ);
			raydir = raydir.RotateAround(Float3.UnitY, -box.RotationY);
			raydir = raydir.RotateAround(Float3.UnitX, -box.RotationX);

			var nRay = new Ray<Float3>(raypos, raydir);

			if (s(nRay, box2, out result)) {
				// Reapplies the X, Y, Z rotations, then adds the centre; rotation and translation
				// leave the distance unchanged.
				var realpos = result.HitPoint.RotateAround(Float3.UnitX, box.RotationX);
				realpos = realpos.RotateAround(Float3.UnitY, box.RotationY);
				realpos = realpos.RotateAround(Float3.UnitZ, box.RotationZ);
				realpos += box.Center;
				result = new RayHitResult<Float3>(realpos, result.Distance);
				return true;
			}

			result = null;
			return false;
		}

		/// <summary>
		/// Slab test: each axis narrows the interval [max, min] of ray parameters that lie inside
		/// the box. An empty interval, or one that ends behind the origin, is a miss. Example:
		/// origin 0, direction 1, bounds [2,4] give the interval [2,4].
		/// </summary>
		public static bool s<TVector>(Ray<TVector> ray, BoundingBoxN<TVector> box) where TVector : IVector<TVector> {
			var dimensions = ray.Origin.Dimensions;

			var max = float.NegativeInfinity;
			var min = float.PositiveInfinity;

			for (var dim = 0; dim < dimensions; dim++) {
				var b1 = box.Minimum[dim];
				var b2 = box.Maximum[dim];

				var origin = ray.Origin[dim];
				var direction = ray.Direction[dim];

				// Only an exactly zero component lands here; such a ray hits only if its origin
				// already lies within this axis's bounds.
				if (MathHelper.EpsilonEquals(direction, 0.0f, 0f)) {
					if (origin < b1 || origin > b2)
						return false;
				} else {
					var d1 = (b1 - origin) / direction;
					var d2 = (b2 - origin) / direction;

					// A negative component enters at the larger bound, so the pair is ordered
					// entry then exit.
					if (d1 > d2)
						MathHelper.Swap(ref d1, ref d2);

					if (d1 > max)
						max = d1;

					if (d2 < min)
						min = d2;

					if (max > min)
						return false;

					if (min < 0)
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Example: origin 0, direction (1,0,0), centre (5,0,0), radius 1: projection 5, squared
		/// perpendicular distance 0, distance 5 − 1 = 4.
		/// </summary>
		public static bool s(Ray<Float3> ray, BoundingSphere sphere, out float distance) {
			var local0 = sphere.Center.X - ray.Origin.X;
			var local1 = sphere.Center.Y - ray.Origin.Y;
			var local2 = sphere.Center.Z - ray.Origin.Z;
			var num4 = ((local0 * local0) + (local1 * local1)) + (local2 * local2);
			var num = sphere.Radius * sphere.Radius;
			if (num4 <= num) {
				distance = 0f;
				return true;
			}
			ray.Direction.Normalize();
			var num3 = ((local0 * ray.Direction.X) + (local1 * ray.Direction.Y)) + (local2 * ray.Direction.Z);
			if (num3 < 0f) {
				distance = 0f;
				return false;
			}
			var num2 = num4 - (num3 * num3);
			if (num2 > num) {
				distance = 0f;
				return false;
			}
			distance = num3 - ((float) Math.Sqrt(num - num2));
			return true;
		}

		public static bool s(BoundingSphere sphere1, BoundingSphere sphere2) {
			var distances = Float3.DistanceSquared(sphere1.Center, sphere2.Center);
			var s1p = sphere1.Radius;
			var s2p = sphere2.Radius;

			// Compares (r1 + r2)² with the squared centre distance, so touching spheres do not
			// intersect. Example: radii 1 and 2, centres 3 apart: 9 ≤ 9, false.
			if ((s1p * s1p) + (2 * s1p * s2p) + (s2p * s2p) <= distances)
				return false;

			return true;
		}

		public static bool s(Ray<Float3> ray, Float3 vertex1, Float3 vertex2, Float3 vertex3, out float distance,
			out float barycentricU,
			out float barycentricV) {
			var num8 = new Float3();

			var p = new Plane(vertex1, vertex2, vertex3);
			if (s(ray, p, out distance)) {
				num8 = ray.Origin + (ray.Direction * distance);

				var num6 = vertex3 - vertex1;
				var num5 = vertex2 - vertex1;
				var num3 = num8 - vertex1;
				var num13 = Float3.Dot(num6, num6);
				var num12 = Float3.Dot(num6, num5);
				var num11 = Float3.Dot(num6, num3);
				var num10 = Float3.Dot(num5, num5);
				var num9 = Float3.Dot(num5, num3);
				// Reciprocal of the Gram determinant of the two edges; U and V then follow by
				// Cramer's rule. Example: vertices at the origin, (1,0,0) and (0,1,0), hit
				// (0.25,0.5,0): U 0.5, V 0.25.
				var num2 = 1f / ((num13 * num10) - (num12 * num12));
				barycentricU = ((num10 * num11) - (num12 * num9)) * num2;
				barycentricV = ((num13 * num9) - (num12 * num11)) * num2;

				// Points where U + V = 1, on the edge between vertex2 and vertex3, are rejected.
				return ((barycentricU >= 0f) && (barycentricV >= 0f)) && ((barycentricU + barycentricV) < 1f);
			}

			barycentricU = barycentricV = -1f;

			return false;
		}

		public static bool s(Ray<Float3> ray, Plane plane, out float distance) {
			var direction = ray.Direction;
			direction.Normalize();

			// The plane form Normal·x + D = 0 gives t = (−D − Normal·Origin) / (Normal·Direction).
			// The result is in multiples of ray.Direction, which the triangle overload relies on.
			var num5 = ((plane.Normal.X * ray.Direction.X) + (plane.Normal.Y * ray.Direction.Y)) + (plane.Normal.Z * ray.Direction.Z);
			if (Math.Abs(num5) < 1.0E-06f) {
				distance = 0f;
				return false;
			}
			var num2 = ((plane.Normal.X * ray.Origin.X) + (plane.Normal.Y * ray.Origin.Y)) + (plane.Normal.Z * ray.Origin.Z);
			var num = (-plane.D - num2) / num5;
			// A t at most 1e-6 behind the origin is clamped to 0, so a ray starting on the plane
			// still hits.
			if (num < 0f) {
				if (num < -1.0E-06f) {
					distance = 0f;
					return false;
				}
				num = 0f;
			}
			distance = num;
			return true;
		}

		[PublicAPI]
		public static bool s(Plane plane, LineN<Float3> line, out Float3 point) {
			var dc = Float3.Dot(line.Direction, plane.Normal);
			if (MathF.Abs(dc) < 1e-05f) {
				point = Float3.Zero;
				return false;
			}

			// Uses D · Normal as the plane's reference point and solves for the line parameter
			// whose point has the same projection on Normal.
			var p0 = plane.D * plane.Normal;
			var w = p0 - line.Start;
			var fac = Float3.Dot(w, plane.Normal) / dc;

			point = line.Start + line.Direction * fac;

			return true;
		}

		#endregion

		#region RayHitResult

		[PublicAPI]
		public class RayHitResult<T> where T : IVector<T> {
			public readonly float Distance;
			public readonly T HitPoint;

			public RayHitResult(T hitPoint, float distance) {
				HitPoint = hitPoint;
				Distance = distance;
			}
		}

		#endregion

		#region ToSingle

		private static float ToSingle<TVector>(double t) where TVector : IVector<TVector> {
			return (float) t;
		}

		#endregion
	}
}
