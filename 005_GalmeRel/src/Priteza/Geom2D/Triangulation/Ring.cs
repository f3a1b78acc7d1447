using System;

namespace Priteza.Geom2D.Triangulation {
	/// <summary>
	/// A closed polygon, stored open (the last point does not repeat the first), with the rings
	/// nested in it: holes, whose own inner rings are islands, and so on.
	/// </summary>
	public class Ring {

		public Ring() {
		}

		private Point2DCollection m_points = new Point2DCollection();

		public Point2DCollection Points
		{
			get
			{
				return m_points;
			}
		}

		private RingCollection m_rings = new RingCollection();

		public RingCollection InnerRings
		{
			get
			{
				return m_rings;
			}
		}

		public void Add(Point2D p)
		{
			Points.Add(p);
		}

		/// <summary>
		/// Drops repeated points (the closing copy of the first point too) and turns the ring
		/// counter-clockwise (y up); its inner rings are turned the other way, theirs the same way
		/// again, and so on down.
		/// </summary>
		public void Normalise() {
			Normalise(true);
		}

		private void Normalise(bool counterClockwise) {
			for (int i = Points.Count - 1; i > 0; i--) {
				if (Points[i] == Points[i - 1]) {
					Points.RemoveAt(i);
				}
			}
			if (Points.Count > 1 && Points[0] == Points[Points.Count - 1]) {
				Points.RemoveAt(Points.Count - 1);
			}
			if ((GetSignedArea() > 0) != counterClockwise) {
				Points.Reverse();
			}
			foreach (Ring ring in InnerRings) {
				ring.Normalise(!counterClockwise);
			}
		}

		/// <summary>
		/// Shoelace area, positive for counter-clockwise points with y up.
		/// </summary>
		internal double GetSignedArea() {
			double area = 0;
			for (int i = 0; i < Points.Count; i++) {
				Point2D a = Points[i];
				Point2D b = Points[(i + 1) % Points.Count];
				area += a.X * b.Y - b.X * a.Y;
			}
			return area / 2;
		}
	}
}
