/*
 * Holds a shared point array and the triangles that index into it. Adding a ring first grows
 * Points to fit every point of the ring and its nested rings, then copies them depth first so each
 * IndexedRing gets consecutive indices. ToMesh3d lifts the points into a coordinate space and
 * emits a triangle mesh with one common normal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using GalmeRel._2d.Priteza.Geom2D;

namespace Priteza.Geom2D.Triangulation {
	public class IndexedTriangleCollection : System.Collections.Generic.List<IndexedTriangle> {
		public IndexedTriangleCollection() {
		}

		public IndexedRing AddRing(Ring ring) {
			UInt16 offset = PointsLength;
			// Counts are UInt16, so all points together must stay below 65536 for their indices to
			// fit.
			PointsLength = (UInt16)(offset + GetSize(ring));
			return this.AddPoints(ring, ref offset);
		}

		public IndexedRingCollection AddRings(RingCollection rings) {
			// All rings share one resize, and index then advances through them in list order.
			UInt16 index = PointsLength;
			UInt16 size = PointsLength;
			foreach (Ring ring in rings) {
				size += GetSize(ring);
			}
			PointsLength = size;

			IndexedRingCollection rings2 = new IndexedRingCollection();
			foreach (Ring ring in rings) {
				rings2.Add(AddPoints(ring, ref index));
			}
			return rings2;
		}

		public UInt16 PointsLength {
			get {
				return m_points == null ? (UInt16)0 : (UInt16)m_points.Length;
			}
			// Resizing copies the old points into a new array; shrinking drops the points past the
			// new length.
			set {
				if (m_points == null) {
					m_points = new Point2D[value];
				}
				else {
					int size = this.Points.Length;
					Point2D[] points = new Point2D[value];
					Array.Copy(this.Points, points, Math.Min((int)value, size));
					this.m_points = points;
				}
			}
		}

		private static UInt16 GetSize(Ring ring) {
			UInt16 size = (UInt16)ring.Points.Count;
			foreach (Ring r in ring.InnerRings) {
				size += GetSize(r);
			}
			return size;
		}

		/// <summary>
		/// Example: starting at index 10, a ring of 4 points with one inner ring of 3 gets indexes
		/// 10–13, the inner ring gets 14–16, and index ends at 17. This is the same order in which
		/// GetSize counted.
		/// </summary>
		private IndexedRing AddPoints(Ring ring, ref UInt16 index) {
			IndexedRing indexed = new IndexedRing();
			UInt16 pointsCount = (UInt16)ring.Points.Count;
			for (UInt16 i = index; i < pointsCount + index; ++i) {
				indexed.Indexes.Add(i);
			}
			ring.Points.CopyTo(this.Points, index);
			index += pointsCount;
			foreach (Ring r in ring.InnerRings) {
				indexed.InnerRings.Add(this.AddPoints(r, ref index));
			}
			return indexed;
		}


		private Point2D[] m_points;

		public Point2D[] Points {
			get {
				return m_points;
			}
		}

		public void Add(UInt16 p1, UInt16 p2, UInt16 p3) {
			Add(new IndexedTriangle(p1, p2, p3));
		}

		public TriangleMesh ToMesh3d(CoordinateSpace2d space){
			var items = Points.SelectArray(p => space.ToGlobalSpace(p.ToWebPlannerPoint())); 
			var indices = new List<int>();
			// Adds three indices per triangle, in stored vertex order.
			this.ForEach(tri => indices.AddRange(tri.P1, tri.P2, tri.P3));

			// Every vertex gets the same normal, DirectionX × DirectionY of the space.
			return new TriangleMesh(items, Enumerable.Repeat(space.DirectionX.Cross(space.DirectionY), items.Length).ToArray(), indices.ToArray());
		}
	}
}
