namespace GalmeRel
{
	/// <summary>
	/// Outline with holes, as the triangulation and the polygon shape take it. A value: a copy
	/// (a cloned shape's) gets its own Path.
	/// </summary>
	public struct Polygon
	{
		public Polygon(Float2[] path) : this(path, new Float2[0][])
		{
		}

		public Polygon(Float2[] path, Float2[][] holes)
		{
			Path = path;
			Holes = holes;
		}

		public Float2[] Path { get; set; }

		public Float2[][] Holes { get; set; }
	}
}
