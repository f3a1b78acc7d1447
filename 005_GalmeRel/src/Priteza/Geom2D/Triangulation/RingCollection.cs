using System.Collections.Generic;

namespace Priteza.Geom2D.Triangulation {
	public class RingCollection : List<Ring> {
		public RingCollection() {
		}
	}
}
