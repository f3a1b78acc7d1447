using System;
using System.Collections.Generic;
using System.Linq;

namespace Priteza.Geom2D.Triangulation {
	/// <summary>
	/// Triangulates rings with holes by ear clipping. Each hole is first joined to its outer ring
	/// by a bridge (there and back along the same segment), so one simple outline remains. Islands
	/// inside holes are triangulated as rings of their own. Triangles come out counter-clockwise
	/// (y up).
	/// </summary>
	public class Triangulation {

		public static IndexedTriangleCollection Triangulate(RingCollection rings) {
			var result = new IndexedTriangleCollection();
			IndexedRingCollection indexed = result.AddRings(rings);
			foreach (IndexedRing ring in indexed) {
				TriangulateRing(ring, result);
			}
			return result;
		}

		private static void TriangulateRing(IndexedRing ring, IndexedTriangleCollection result) {
			Point2D[] points = result.Points;
			List<UInt16> outline = Oriented(ring.Indexes.Cast<UInt16>(), points, true);
			var holes = ring.InnerRings
				.Where(h => h.Indexes.Count > 2)
				.Select(h => Oriented(h.Indexes.Cast<UInt16>(), points, false))
				.OrderByDescending(h => h.Max(i => points[i].X))
				.ToList();
			for (int h = 0; h < holes.Count; h++) {
				outline = Bridge(outline, holes[h], holes.Skip(h + 1).ToList(), points);
			}
			ClipEars(outline, points, result);

			foreach (IndexedRing hole in ring.InnerRings) {
				foreach (IndexedRing island in hole.InnerRings) {
					TriangulateRing(island, result);
				}
			}
		}

		private static List<UInt16> Oriented(IEnumerable<UInt16> indexes, Point2D[] points, bool counterClockwise) {
			var list = indexes.ToList();
			double area = 0;
			for (int i = 0; i < list.Count; i++) {
				Point2D a = points[list[i]];
				Point2D b = points[list[(i + 1) % list.Count]];
				area += a.X * b.Y - b.X * a.Y;
			}
			if ((area > 0) != counterClockwise) {
				list.Reverse();
			}
			return list;
		}

		/// <summary>
		/// Joins the hole to the outline at the hole's rightmost point and the nearest outline
		/// point that it can see: the bridge crosses no edge and enters the outline's inside.
		/// </summary>
		private static List<UInt16> Bridge(List<UInt16> outline, List<UInt16> hole, List<List<UInt16>> otherHoles, Point2D[] points) {
			int m = 0;
			for (int i = 1; i < hole.Count; i++) {
				if (points[hole[i]].X > points[hole[m]].X) {
					m = i;
				}
			}
			Point2D pm = points[hole[m]];

			var candidates = Enumerable.Range(0, outline.Count)
				.OrderBy(i => points[outline[i]].DistanceSqr(pm))
				.ToList();
			int best = candidates[0];
			foreach (int i in candidates) {
				Point2D pv = points[outline[i]];
				if (!InCone(points[outline[(i + outline.Count - 1) % outline.Count]], pv, points[outline[(i + 1) % outline.Count]], pm)) {
					continue;
				}
				if (CrossesAny(pv, pm, outline, points) || CrossesAny(pv, pm, hole, points)
					|| otherHoles.Any(o => CrossesAny(pv, pm, o, points))) {
					continue;
				}
				best = i;
				break;
			}

			var merged = new List<UInt16>(outline.Count + hole.Count + 2);
			merged.AddRange(outline.Take(best + 1));
			for (int k = 0; k <= hole.Count; k++) {
				merged.Add(hole[(m + k) % hole.Count]);
			}
			merged.Add(outline[best]);
			merged.AddRange(outline.Skip(best + 1));
			return merged;
		}

		/// <summary>
		/// Whether p lies inside the corner prev-v-next of a counter-clockwise outline.
		/// </summary>
		private static bool InCone(Point2D prev, Point2D v, Point2D next, Point2D p) {
			if (Cross(prev, v, next) >= 0) {
				return Cross(v, next, p) > 0 && Cross(prev, v, p) > 0;
			}
			return !(Cross(v, next, p) <= 0 && Cross(prev, v, p) <= 0);
		}

		/// <summary>
		/// Whether the segment a-b properly crosses an edge of the closed outline; edges touching
		/// a or b are not counted.
		/// </summary>
		private static bool CrossesAny(Point2D a, Point2D b, List<UInt16> outline, Point2D[] points) {
			for (int i = 0; i < outline.Count; i++) {
				Point2D c = points[outline[i]];
				Point2D d = points[outline[(i + 1) % outline.Count]];
				if (c == a || c == b || d == a || d == b) {
					continue;
				}
				double d1 = Cross(a, b, c);
				double d2 = Cross(a, b, d);
				double d3 = Cross(c, d, a);
				double d4 = Cross(c, d, b);
				if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Cuts off convex corners that hold no other outline point until three points are left.
		/// When no such corner exists (a degenerate outline) the flattest corner goes, so the loop
		/// always ends. Triangles without area are not kept.
		/// </summary>
		private static void ClipEars(List<UInt16> outline, Point2D[] points, IndexedTriangleCollection result) {
			var poly = new List<UInt16>(outline);
			while (poly.Count > 3) {
				int ear = -1;
				for (int i = 0; i < poly.Count && ear < 0; i++) {
					if (IsEar(poly, i, points)) {
						ear = i;
					}
				}
				if (ear < 0) {
					ear = 0;
					double flattest = double.MaxValue;
					for (int i = 0; i < poly.Count; i++) {
						double cross = Math.Abs(Cross(points[poly[(i + poly.Count - 1) % poly.Count]], points[poly[i]], points[poly[(i + 1) % poly.Count]]));
						if (cross < flattest) {
							flattest = cross;
							ear = i;
						}
					}
				}
				AddTriangle(poly[(ear + poly.Count - 1) % poly.Count], poly[ear], poly[(ear + 1) % poly.Count], points, result);
				poly.RemoveAt(ear);
			}
			if (poly.Count == 3) {
				AddTriangle(poly[0], poly[1], poly[2], points, result);
			}
		}

		private static bool IsEar(List<UInt16> poly, int i, Point2D[] points) {
			Point2D a = points[poly[(i + poly.Count - 1) % poly.Count]];
			Point2D b = points[poly[i]];
			Point2D c = points[poly[(i + 1) % poly.Count]];
			if (Cross(a, b, c) <= 0) {
				return false;
			}
			foreach (UInt16 index in poly) {
				Point2D p = points[index];
				if (p == a || p == b || p == c) {
					continue;
				}
				if (Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0) {
					return false;
				}
			}
			return true;
		}

		private static void AddTriangle(UInt16 a, UInt16 b, UInt16 c, Point2D[] points, IndexedTriangleCollection result) {
			double cross = Cross(points[a], points[b], points[c]);
			if (cross > 0) {
				result.Add(a, b, c);
			}
			else if (cross < 0) {
				result.Add(a, c, b);
			}
		}

		/// <summary>
		/// Twice the signed area of a-b-c: positive when c lies left of a-b.
		/// </summary>
		private static double Cross(Point2D a, Point2D b, Point2D c) {
			return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
		}
	}
}
