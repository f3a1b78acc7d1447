using System;
using System.Diagnostics;
using JetBrains.Annotations;

namespace GalmeRel {
	[Serializable]
	[DebuggerDisplay("R:{m_planes[0]} L:{m_planes[1]} B:{m_planes[2]} T:{m_planes[3]} F:{m_planes[4]} N:{m_planes[5]} ")]
	public struct Frustum {
		private const int MAX_PLANES = 6;

		private readonly Plane[] m_planes;

		public Frustum(ref Plane right, ref Plane left, ref Plane bottom, ref Plane top, ref Plane far, ref Plane near) {
			// Slot order must match the FrustumPlane values, since GetPlane and Narrow index this
			// array by casting the enum.
			m_planes = new[] {right, left, bottom, top, far, near};
		}

		/// <summary>Creates a frustum solving the view and projecting matrix.</summary>
		public static Frustum FromViewProjection(Float4x4 view, Float4x4 proj) {
			return FromViewProjection(ref view, ref proj);
		}

		/// <summary>
		/// Planes come from the combined view-projection matrix: each is column four plus or minus
		/// one of columns one to three, so normals point into the volume.
		/// </summary>
		public static Frustum FromViewProjection(ref Float4x4 view, ref Float4x4 proj) {
			var viewProj = new Float4x4();

			// The product is view times projection; reversing the operands gives different planes.
			Float4x4.Multiply(ref view, ref proj, out viewProj);

			var xn = viewProj.M14 - viewProj.M11;
			var xn1 = viewProj.M24 - viewProj.M21;
			var xn2 = viewProj.M34 - viewProj.M31;
			var xn3 = viewProj.M44 - viewProj.M41;

			var xp = viewProj.M14 + viewProj.M11;
			var xp1 = viewProj.M24 + viewProj.M21;
			var xp2 = viewProj.M34 + viewProj.M31;
			var xp3 = viewProj.M44 + viewProj.M41;

			var yn = viewProj.M14 + viewProj.M12;
			var yn1 = viewProj.M24 + viewProj.M22;
			var yn2 = viewProj.M34 + viewProj.M32;
			var yn3 = viewProj.M44 + viewProj.M42;

			var yp = viewProj.M14 - viewProj.M12;
			var yp1 = viewProj.M24 - viewProj.M22;
			var yp2 = viewProj.M34 - viewProj.M32;
			var yp3 = viewProj.M44 - viewProj.M42;

			var zn = viewProj.M14 - viewProj.M13;
			var zn1 = viewProj.M24 - viewProj.M23;
			var zn2 = viewProj.M34 - viewProj.M33;
			var zn3 = viewProj.M44 - viewProj.M43;

			var zp = viewProj.M14 + viewProj.M13;
			var zp1 = viewProj.M24 + viewProj.M23;
			var zp2 = viewProj.M34 + viewProj.M33;
			var zp3 = viewProj.M44 + viewProj.M43;

			var right = new Plane(xn, xn1, xn2, xn3);
			// Normalizing makes Distance return true distances, which the sphere tests compare
			// directly against the radius.
			right.Normalize();

			var left = new Plane(xp, xp1, xp2, xp3);
			left.Normalize();

			var bottom = new Plane(yn, yn1, yn2, yn3);
			bottom.Normalize();

			var top = new Plane(yp, yp1, yp2, yp3);
			top.Normalize();

			var far = new Plane(zn, zn1, zn2, zn3);
			far.Normalize();

			var near = new Plane(zp, zp1, zp2, zp3);
			near.Normalize();

			return new Frustum(ref right, ref left, ref bottom, ref top, ref far, ref near);
		}

		/// <summary>Returns a copy of the plane in this frustum assigned to the index k.</summary>
		public Plane GetPlane(FrustumPlane frustumPlane) {
			return m_planes[(int) frustumPlane];
		}

		[PublicAPI]
		public ContainmentType Contains(Float3 point) {
			// Counts the planes the point lies on or in front of: all six gives Contains, fewer
			// gives Disjoint.
			var result = 0;
			for (var i = 0; i < MAX_PLANES; ++i) {
				if (m_planes[i].Distance(point) >= 0)
					result++;
			}

			if (result < MAX_PLANES)
				return ContainmentType.Disjoint;
			return ContainmentType.Contains;
		}

		/// <summary>Determines whether there a contains relationship between this frustum and a bounding sphere.</summary>
		[PublicAPI]
		public ContainmentType Contains(BoundingSphere bs) {
			var result = 0;

			// Leaves as soon as the sphere is wholly behind one plane; it is contained only when
			// it is at least a radius inside all six.
			for (var i = 0; i < MAX_PLANES; i++) {
				var d = m_planes[i].Distance(bs.Center);

				if (d <= -bs.Radius)
					return ContainmentType.Disjoint;

				if (d >= bs.Radius)
					result++;
			}

			return result == MAX_PLANES ? ContainmentType.Contains : ContainmentType.Intersects;
		}

		/// <summary>Determines whether there an intersects relationship between this frustum and a bounding box.</summary>
		[PublicAPI]
		public ContainmentType Contains([NotNull] BoundingBoxN<Float3> bb) {
			var r = 0;
			var vertices = BoundingBoxExtensions.GetCorners(bb);
			// Every box corner is tested.
			for (var i = 0; i < vertices.Length; ++i) {
				float[] d;
				if (IsPointInside(vertices[i], out d)) r++;
			}

			// When no corner is inside, the box is Disjoint only if all corners lie behind one
			// same plane; otherwise it is reported as Intersects.
			switch (r) {
			case 0:
				// IsPointInside stops at the first failing plane, so full distances are taken here.
				for (var p = 0; p < MAX_PLANES; ++p) {
					var behind = true;
					foreach (var v in vertices) {
						if (m_planes[p].Distance(v) >= 0f) { behind = false; break; }
					}
					if (behind)
						return ContainmentType.Disjoint;
				}

				return ContainmentType.Intersects;
			case 8:
				return ContainmentType.Contains;
			default:
				return ContainmentType.Intersects;
			}
		}

		/// <summary>Determines whether there an intersects relationship between this frustum and a bounding sphere.</summary>
		[PublicAPI]
		public bool Intersects(BoundingSphere bs) {
			for (var i = 0; i < MAX_PLANES; i++) {
				var d = m_planes[i].Distance(bs.Center);

				if (d <= -bs.Radius)
					return false;
			}

			return true;
		}

		/// <summary>Determines whether there an intersects relationship between this frustum and a bounding box.</summary>
		[PublicAPI]
		public bool Intersects([NotNull] BoundingBoxN<Float3> bb) {
			var r = false;
			var vertices = BoundingBoxExtensions.GetCorners(bb);

			float[] inside;
			// The centre is tested too, so a box around a small frustum can still count as
			// intersecting when no tested corner is inside.
			if (IsPointInside(bb.GetCenter(), out inside))
				r = true;

			for (var i = 0; i < 6; ++i) {
				float[] d;
				// Any corner inside is enough.
				if (IsPointInside(vertices[i], out d)) {
					r = true;
					break;
				}
			}

			if (r) return true;

			for (var p = 0; p < MAX_PLANES; ++p) {
				var behind = true;
				foreach (var v in vertices) {
					if (m_planes[p].Distance(v) >= 0f) { behind = false; break; }
				}
				if (behind)
					return false;
			}

			return true;
		}

		[PublicAPI]
		public bool IsPointInside(Float3 point, out float[] distances) {
			distances = new float[MAX_PLANES];

			for (var i = 0; i < MAX_PLANES; i++) {
				// Returns at the first plane the point fails, so only the entries up to that plane
				// are filled.
				if ((distances[i] = m_planes[i].Distance(point)) <= 0f)
					return false;
			}

			return true;
		}

		/// <summary>Narrows the Frustum bounds to be as tight to the given bounding box.  If there are overlaps, the Frustum will not narrow.</summary>
		/// <param name="bb">Bounding box to narrow to</param>
		public void Narrow(BoundingBoxN<Float3> bb) {
			Narrow(ref bb);
		}

		/// <summary>
		/// Only the four side planes are replaced; near and far stay as they were. The planes array
		/// is shared with the source, so this also changes copies of the struct.
		/// </summary>
		public void Narrow(ref BoundingBoxN<Float3> bb) {
			var vertices = BoundingBoxExtensions.GetCorners(bb);

			Plane rightRef, leftRef;
			Plane.AdjacentIsoscelesPlanes(vertices, m_planes[(int) FrustumPlane.Right], m_planes[(int) FrustumPlane.Left], out rightRef,
				out leftRef);

			Plane bottomRef, topRef;
			Plane.AdjacentIsoscelesPlanes(vertices, m_planes[(int) FrustumPlane.Bottom], m_planes[(int) FrustumPlane.Top], out bottomRef, out topRef);

			m_planes[(int) FrustumPlane.Right] = rightRef;
			m_planes[(int) FrustumPlane.Left] = leftRef;
			m_planes[(int) FrustumPlane.Bottom] = bottomRef;
			m_planes[(int) FrustumPlane.Top] = topRef;
		}

		/// <summary>
		/// Clone makes a new plane array, so narrowing the clone leaves this frustum unchanged.
		/// </summary>
		public Frustum Clone() {
			var right = GetPlane(FrustumPlane.Right);
			var left = GetPlane(FrustumPlane.Left);
			var bottom = GetPlane(FrustumPlane.Bottom);
			var top = GetPlane(FrustumPlane.Top);
			var far = GetPlane(FrustumPlane.Far);
			var near = GetPlane(FrustumPlane.Near);

			return new Frustum(ref right, ref left, ref bottom, ref top, ref far, ref near);
		}
	}
}
