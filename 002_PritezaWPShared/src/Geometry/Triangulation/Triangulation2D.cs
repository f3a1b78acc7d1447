/*
 * Triangulates a 2D outline with optional holes. Points are de-duplicated, handed to Poly2Tri, and
 * the resulting triangles are converted back to Float2-based Triangle objects. The one-hole and
 * no-hole overloads funnel into the array-of-holes version. Warmup only forwards to P2T.Warmup.
 */
using Poly2Tri;
using Polygon = Poly2Tri.Polygon;
using GalmeRel;
using GalmeRel.Shapes2;
using Priteza.WP.Shared.Geometry.Triangulation;
using GalmeRel.Triangulation;
namespace Priteza.WP.Shared.Geometry.Triangulation
{
	using System.Collections.Generic;
	using System.Linq;

	public static class Triangulation2D
	{
		public static PolygonPoint ToPolygonPoint(this Float2 float2)
		{
			return new PolygonPoint(float2.X, float2.Y);
		}

		public static List<Triangle> Triangulate(Float2[] path, Float2[] holePath)
		{
			return Triangulate(path, new Float2[][] { holePath });
		}

		public static List<Triangle> Triangulate(Float2[] path, Float2[][] holePath)
		{
			// Distinct drops repeated points, so a closed path that repeats its first point at the
			// end still forms a valid polygon.
			var distinct = path.Distinct();
			Float2[] distinctPath = distinct as Float2[] ?? distinct.ToArray();
			// An outline with fewer than three distinct points gives an empty list instead of an
			// error; for example, four copies of two points leave only two distinct points.
			if (distinctPath.Count() < 3)
				return new List<Triangle>();

			var pt = distinctPath.Select(point => new PolygonPoint(point.X, point.Y));
			var polygon = new Polygon(pt);

			for (int i = 0; i < holePath.Length; i++)
			{
				var distinctHole = holePath[i].Distinct();
				var distinctHolePath = distinctHole as Float2[] ?? distinctHole.ToArray();
				// Holes with fewer than three distinct points are skipped silently and leave the
				// outline unpierced.
				if (distinctHolePath.Count() < 3)
				{
					continue;
				}
				var ptHole = distinctHolePath.Select(point => new PolygonPoint(point.X, point.Y));
				var holePoly = new Polygon(ptHole);
				polygon.AddHole(holePoly);
			}
			// Poly2Tri fills polygon.Triangles in place, so it must be read only after this call.
			P2T.Triangulate(polygon);
			var poly2TriangulatedTriangles = polygon.Triangles;
			// A null triangle list is the only failure case detected here, and it becomes an
			// exception instead of an empty result.
			if (poly2TriangulatedTriangles == null)
			{
				throw new UnknownAlgorithmProblemException("Mesh triangulation failed for some reason. Check input data!");
			}

			// Each Poly2Tri point is cast to float, so coordinates lose precision on the way back.
			var outputList = poly2TriangulatedTriangles.Select(triangle => new Triangle(new Float2((float)triangle.Points[0].X, (float)triangle.Points[0].Y), 
				new Float2((float)triangle.Points[1].X, (float)triangle.Points[1].Y), new Float2((float)triangle.Points[2].X, (float)triangle.Points[2].Y))).ToList();

			return outputList;
		}
		public static List<Triangle> Triangulate(Float2[] path)
		{
			// The empty array binds to the single-hole overload, which wraps it as one hole with
			// zero points; the hole loop then skips it.
			return Triangulate(path, new Float2[0]);
		}

		public static void Warmup()
		{
			P2T.Warmup();
		}
	}
}
