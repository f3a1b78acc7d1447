using System;
using System.Linq;

namespace GalmeRel
{
	/// <summary>
	/// Indexed triangle list: every three entries of Indices name the corners of one triangle in
	/// Points. Normals, and TextureCoordinates when present, are indexed like Points. The
	/// operations return new meshes and leave this one as it is.
	/// </summary>
	public class TriangleMesh
	{
		public static readonly TriangleMesh Empty = new TriangleMesh();

		public readonly Float3[] Points;
		public readonly Float3[] Normals;

		/// <summary>
		/// Null when the mesh has no texture coordinates.
		/// </summary>
		public readonly Float2[] TextureCoordinates;

		public readonly int[] Indices;

		public TriangleMesh() : this(new Float3[0], new int[0])
		{
		}

		/// <summary>
		/// The normals are computed from the triangles.
		/// </summary>
		public TriangleMesh(Float3[] points, int[] indices) : this(points, null, null, indices, true)
		{
		}

		public TriangleMesh(Float3[] points, Float3[] normals, int[] indices) : this(points, normals, null, indices, false)
		{
		}

		public TriangleMesh(Float3[] points, Float3[] normals, Float2[] textureCoordinates, int[] indices)
			: this(points, normals, textureCoordinates, indices, false)
		{
		}

		/// <summary>
		/// With calculateNormals, or when no normals are given, each point gets the normalized
		/// sum of the normals of the triangles that use it (area-weighted, counter-clockwise
		/// winding facing the viewer).
		/// </summary>
		public TriangleMesh(Float3[] points, Float3[] normals, Float2[] textureCoordinates, int[] indices, bool calculateNormals)
		{
			Points = points;
			Indices = indices;
			TextureCoordinates = textureCoordinates;
			Normals = calculateNormals || normals == null ? CalculateNormals(points, indices) : normals;
		}

		public bool IsEmpty => Indices.Length == 0;

		public BoundingBoxN<Float3> Bounds()
		{
			return BoundingBoxN.FromPoints(Points);
		}

		public TriangleMesh Clone()
		{
			return new TriangleMesh((Float3[]) Points.Clone(), (Float3[]) Normals.Clone(),
				(Float2[]) TextureCoordinates?.Clone(), (int[]) Indices.Clone(), false);
		}

		/// <summary>
		/// Appends the other mesh's points and triangles. Texture coordinates are kept when either
		/// mesh has them; the side without them gets zeros.
		/// </summary>
		public TriangleMesh Combine(TriangleMesh other)
		{
			var points = Points.Concat(other.Points).ToArray();
			var normals = Normals.Concat(other.Normals).ToArray();
			var indices = Indices.Concat(other.Indices.Select(i => i + Points.Length)).ToArray();

			Float2[] textureCoordinates = null;
			if (TextureCoordinates != null || other.TextureCoordinates != null)
			{
				textureCoordinates = (TextureCoordinates ?? new Float2[Points.Length])
					.Concat(other.TextureCoordinates ?? new Float2[other.Points.Length]).ToArray();
			}

			return new TriangleMesh(points, normals, textureCoordinates, indices, false);
		}

		/// <summary>
		/// Turns the mesh inside out: the winding of every triangle is reversed and the normals
		/// negated.
		/// </summary>
		public TriangleMesh Invert()
		{
			var indices = (int[]) Indices.Clone();
			for (var i = 0; i + 2 < indices.Length; i += 3)
			{
				var temp = indices[i + 1];
				indices[i + 1] = indices[i + 2];
				indices[i + 2] = temp;
			}

			return new TriangleMesh(Points, Normals.Select(n => -n).ToArray(), TextureCoordinates, indices, false);
		}

		/// <summary>
		/// Scales the normals back to unit length, as after a transformation.
		/// </summary>
		public TriangleMesh Normalize()
		{
			return new TriangleMesh(Points, Normals.Select(n => n.Normalize()).ToArray(), TextureCoordinates, Indices, false);
		}

		public TriangleMesh Transform(Float4x4 m)
		{
			return new TriangleMesh(Points.Select(p => p.TransformCoordinate(m)).ToArray(),
				Normals.Select(n => n.TransformNormal(m)).ToArray(), TextureCoordinates, Indices, false);
		}

		public TriangleMesh Translate(Float3 by)
		{
			return new TriangleMesh(Points.Select(p => p + by).ToArray(), Normals, TextureCoordinates, Indices, false);
		}

		private static Float3[] CalculateNormals(Float3[] points, int[] indices)
		{
			var normals = new Float3[points.Length];
			for (var i = 0; i + 2 < indices.Length; i += 3)
			{
				var a = points[indices[i]];
				var faceNormal = Float3.Cross(points[indices[i + 1]] - a, points[indices[i + 2]] - a);
				normals[indices[i]] += faceNormal;
				normals[indices[i + 1]] += faceNormal;
				normals[indices[i + 2]] += faceNormal;
			}

			for (var i = 0; i < normals.Length; i++)
			{
				if (normals[i].Length() > 0f)
					normals[i] = normals[i].Normalize();
			}

			return normals;
		}
	}
}
