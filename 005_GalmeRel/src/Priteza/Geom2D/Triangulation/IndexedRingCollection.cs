/*
 * A list of indexed rings whose Clone deep-copies each ring, nested rings included, through
 * IndexedRing.Clone.
 */
using System.Collections.Generic;

namespace Priteza.Geom2D.Triangulation {
	public class IndexedRingCollection : List<IndexedRing> {
		public IndexedRingCollection() {
		}

		public IndexedRingCollection Clone() {
			IndexedRingCollection clone = new IndexedRingCollection();
			foreach (IndexedRing ring in this) {
				clone.Add(ring.Clone());
			}
			return clone;
		}
	}

}
