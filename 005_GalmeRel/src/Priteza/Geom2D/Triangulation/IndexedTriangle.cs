/*
 * A triangle given by three UInt16 indices into the Points array of an IndexedTriangleCollection.
 * Its point-in-triangle test replaces each vertex by the query point in turn and checks that all
 * three orientations agree.
 */
using System;

namespace Priteza.Geom2D.Triangulation {
	public class IndexedTriangle {

		public IndexedTriangle(UInt16 p1, UInt16 p2, UInt16 p3) {
			this.m_point1 = p1;
			this.m_point2 = p2;
			this.m_point3 = p3;
		}



		private UInt16 m_point1;

		public UInt16 P1
		{
			get
			{
				return m_point1;
			}
			set
			{
				m_point1 = value;
			}
		}

		private UInt16 m_point2;

		public UInt16 P2
		{
			get
			{
				return m_point2;
			}
			set
			{
				m_point2 = value;
			}
		}

		private UInt16 m_point3;

		public UInt16 P3
		{
			get
			{
				return m_point3;
			}
			set
			{
				m_point3 = value;
			}
		}

		public bool Contains(Point2D p, IndexedTriangleCollection triangles) {
			Point2D p1 = triangles.Points[P1];
			Point2D p2 = triangles.Points[P2];
			Point2D p3 = triangles.Points[P3];

			return IsOnLeftHalfPlane(p1, p2, p) &&
				IsOnLeftHalfPlane(p1, p, p3) &&
				IsOnLeftHalfPlane(p, p2, p3);
		}

		/// <summary>
		/// Takes the dot product of p1→p2 with the normal of the vector from p3 to p1. The test is
		/// strictly positive, so a point on an edge gives 0 and is not contained. A triangle wound
		/// the opposite way rejects its own interior.
		/// </summary>
		private static bool IsOnLeftHalfPlane(Point2D p1, Point2D p2, Point2D p3) {
			Vector2D vectorP1P2 = (p2 - p1);

			Vector2D vectorP2P0 = (p1 - p3).Normal();

			return vectorP1P2 * vectorP2P0 > 0;
		}
	}

}
