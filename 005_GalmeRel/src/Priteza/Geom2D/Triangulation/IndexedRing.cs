/*
 * A polygon ring stored as indices into a point array kept elsewhere, with nested rings under
 * InnerRings. Geometry is computed only when that array is passed in. IsEmpty compares the ring's
 * shoelace area with the sum of its squared edge lengths and treats a tiny or undefined ratio as
 * empty. Clone copies the index list and every nested ring recursively.
 */
using System;
using System.Collections.Generic;

namespace Priteza.Geom2D.Triangulation {
	public class IndexedRing {

		internal IndexedRing() {
		}

		private UInt16Collection m_indexes = new UInt16Collection();

		public UInt16Collection Indexes
		{
			get
			{
				return m_indexes;
			}
		}

		public void Add(UInt16 index)
		{
			Indexes.Add(index);
		}

		private IndexedRingCollection m_rings = new IndexedRingCollection();

		public IndexedRingCollection InnerRings
		{
			get
			{
				return m_rings;
			}
		}

		public IndexedRing Clone() {
			IndexedRing clone = new IndexedRing();
			clone.Indexes.AddRange(this.Indexes);
			foreach (IndexedRing ring in InnerRings) {
				clone.InnerRings.Add(ring.Clone());
			}
			return clone;
		}

		/// <summary>
		/// Starts from the last point so that the closing edge, from last to first, is included.
		/// The result is the sum of squared edge lengths, not the square of the perimeter.
		/// </summary>
		private double GetPerimeterSqr(Point2D[] points) {
			if (this.Indexes.Count == 0) return 0;

			double perimeterSqr = 0;
			Point2D prev = points[this.Indexes[this.Indexes.Count - 1]];
			foreach (UInt16 index in this.Indexes) {
				Point2D curr = points[index];
				perimeterSqr += curr.DistanceSqr(prev);
				prev = curr;
			}
			return perimeterSqr;
		}

		/// <summary>
		/// Shoelace formula over the closed ring, made positive so that winding does not matter.
		/// Example: a unit square gives area 1 and a squared edge sum of 4, a ratio of 0.25, so it
		/// is not empty.
		/// </summary>
		private double GetArea(Point2D[] points) {
			if (this.Indexes.Count == 0) return 0;
			double area = 0;
			Point2D prev = points[this.Indexes[this.Indexes.Count - 1]];
			foreach (UInt16 index in this.Indexes) {
				Point2D curr = points[index];
				area += (prev.X + curr.X) * (prev.Y - curr.Y);
				prev = curr;
			}
			return System.Math.Abs(area / 2);
		}

		/// <summary>
		/// Degenerate rings have a tiny area relative to their edge lengths. An empty ring gives
		/// 0/0, which is NaN, and that is reported as empty too.
		/// </summary>
		public bool IsEmpty(Point2D[] points) {
			return !(GetRelation(points) >= ZERO);
		}

		static double ZERO = 1e-10;

		private double GetRelation(Point2D[] points) {
			return this.GetArea(points) / this.GetPerimeterSqr(points);
		}

		/// <summary>
		/// Returns the index count, followed by the number of non-empty inner rings if there are
		/// any, for example "12 + 2".
		/// </summary>
		public override string ToString() {
			int ir = 0;
			foreach (IndexedRing ring in this.InnerRings) {
				if (ring.Indexes.Count > 0) {
					++ir;
				}
			}
			return string.Empty + this.Indexes.Count + ((ir > 0) ? (" + " + ir) : string.Empty);
		}

	}
}
