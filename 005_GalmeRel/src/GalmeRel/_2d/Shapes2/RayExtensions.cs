/*
 * Intersects rays with a 2D segment, a plane and a triangle mesh. RayMeshIntersection runs the
 * triangle test on each index triple and keeps the nearest positive hit. The triangle test is the
 * Möller–Trumbore method, called here with back-face culling.
 */
using System;
using GalmeRel.Shapes2;

namespace GalmeRel._2d.Shapes2
{
	public static class RayExtensions
	{
		public static Float2 LineSegmentIntersection(this Ray<Float2> ray, LineSegment segment)
		{
			var s0 = segment.End - segment.Start;
			// Direction is used as a second point: the ray is treated as the segment from Origin
			// to Direction, and both parameters must lie in 0..1 for a hit.
			var s1 = ray.Direction - ray.Origin;
			var i = -s0.Y;

			var s = (i * (segment.Start.X - ray.Origin.X) + s0.X * (segment.Start.Y - ray.Origin.Y)) / (-s1.X * s0.Y + s0.X * s1.Y);
			var t = (s1.X * (segment.Start.Y - ray.Origin.Y) - s1.Y * (segment.Start.X - ray.Origin.X)) / (-s1.X * s0.Y + s0.X * s1.Y);

			if (s >= 0 && s <= 1 && t >= 0 && t <= 1)
				return new Float2(segment.Start.X + (t * s0.X), segment.Start.Y + (t * s0.Y));

			// Parallel lines make the denominator zero, so s and t become infinite or NaN, fail
			// the range test and end up here.
			return new Float2(float.NaN, float.NaN);
		}

		public static bool RayPlaneIntersection(this Ray<Float3> ray, Plane plane ,out Intersect.RayHitResult<Float3> hitPoint)
		{
			var rayDirNormal = ray.Direction.Normalize();
			var epsilon = 0.0001f;
			var denom = plane.Normal.Dot(ray.Direction.Normalize());
			// Directions within 0.0001 of perpendicular to the normal count as parallel. A plane
			// behind the origin still returns true, with a negative t.
			if (MathF.Abs(denom) > epsilon)
			{
				var t = (plane.D * plane.Normal - ray.Origin).Dot(plane.Normal) / denom;
				hitPoint = new Intersect.RayHitResult<Float3>(ray.Origin + rayDirNormal *  t, t);
				return true;
			}

			hitPoint = new Intersect.RayHitResult<Float3>(Float3.NaN,0);

			return false;
		}

		public static bool RayMeshIntersection(this Ray<Float3> ray, TriangleMesh mesh, out Intersect.RayHitResult<Float3> hitPoint)
		{
			// -1 marks no hit yet; on a miss the returned point is Origin - Direction with
			// distance -1. Distances are in units of the unnormalized Direction.
			var minl = -1f;
			for (var i = 0; i < mesh.Indices.Length; i += 3)
			{
				float l;
				if (RayTriangleIntersection(ray, mesh.Points[mesh.Indices[i]], mesh.Points[mesh.Indices[i + 1]], mesh.Points[mesh.Indices[i + 2]], out l))
					if (l > 0 && (minl < 0 || minl > l))
						minl = l;
			}

			hitPoint = new Intersect.RayHitResult<Float3>(ray.Origin + ray.Direction * minl, minl);
			return minl > 0;
		}

		private static bool RayTriangleIntersection(this Ray<Float3> ray, Float3 v0, Float3 v1, Float3 v2, out float distance)
		{
			float u, v;

			if (RayTriangleIntersection(ray, v0, v1, v2, true, out distance, out u, out v) == 1)
				return true;

			distance = 0;
			return false;
		}

		private static int RayTriangleIntersection(this Ray<Float3> ray, Float3 v0, Float3 v1, Float3 v2, bool testCull, out float t, out float u, out float v)
		{
			var dir = ray.Direction;
			var epsilon = 0.000001f;

			t = 0.0f;
			u = 0.0f;
			v = 0.0f;

			var edge1 = v1 - v0;
			var edge2 = v2 - v0;

			var pvec = dir.Cross(edge2);

			float det = edge1.Dot(pvec);

			Float3 tvec, qvec;
			float invDet;

			// The culling branch compares u and v against det and divides only once a hit is
			// confirmed. The other branch rejects near-zero det as parallel and divides first.
			if (testCull)
			{
				tvec = ray.Origin - v0;

				u = tvec.Dot(pvec);
				if (u < 0.0f || u > det) return 0;

				qvec = tvec.Cross(edge1);
				v = dir.Dot(qvec);
				if (v < 0.0f || u + v > det) return 0;

				t = edge2.Dot(qvec);

				invDet = 1.0f / det;
				t *= invDet;
				u *= invDet;
				v *= invDet;
			}
			else
			{
				if (det > -epsilon && det < epsilon)
					return 0;
				invDet = 1.0f / det;

				tvec = ray.Origin - v0;
				u = tvec.Dot(pvec) * invDet;
				if (u < 0.0 || u > 1.0f) return 0;

				qvec = tvec.Cross(edge1);
				v = dir.Dot(qvec) * invDet;
				if (v < 0.0 || u + v > 1.0f) return 0;

				t = edge2.Dot(qvec) * invDet;
			}

			return 1;
		}
	}
}
