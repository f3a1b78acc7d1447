using GalmeRel.Measurements;

namespace GalmeRel
{
	/// <summary>
	/// Box of size Scale centred on Center, turned about X, then Y, then Z (the order
	/// Intersect.s undoes when it tests a ray against the box).
	/// </summary>
	public class OrientedBoundingBox
	{
		public Float3 Center;
		public Float3 Scale;
		public Angle RotationX;
		public Angle RotationY;
		public Angle RotationZ;

		public OrientedBoundingBox(Float3 center, Float3 scale, Angle rotationZ)
		{
			Center = center;
			Scale = scale;
			RotationX = Angle.Zero;
			RotationY = Angle.Zero;
			RotationZ = rotationZ;
		}

		/// <summary>
		/// The four corners of the bottom face (minimum Z) counter-clockwise from the minimum
		/// corner, then the matching four of the top face, as MeshBuilder's cube indices expect.
		/// </summary>
		public Float3[] GetVertices()
		{
			var h = Scale / 2f;
			var corners = new[]
			{
				new Float3(-h.X, -h.Y, -h.Z),
				new Float3(h.X, -h.Y, -h.Z),
				new Float3(h.X, h.Y, -h.Z),
				new Float3(-h.X, h.Y, -h.Z),
				new Float3(-h.X, -h.Y, h.Z),
				new Float3(h.X, -h.Y, h.Z),
				new Float3(h.X, h.Y, h.Z),
				new Float3(-h.X, h.Y, h.Z)
			};

			for (var i = 0; i < corners.Length; i++)
			{
				var corner = corners[i].RotateAround(Float3.UnitX, RotationX);
				corner = corner.RotateAround(Float3.UnitY, RotationY);
				corner = corner.RotateAround(Float3.UnitZ, RotationZ);
				corners[i] = corner + Center;
			}

			return corners;
		}
	}
}
