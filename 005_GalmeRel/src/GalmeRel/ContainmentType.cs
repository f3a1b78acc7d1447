namespace GalmeRel
{
	/// <summary>
	/// How a point or volume relates to a bounding volume.
	/// </summary>
	public enum ContainmentType
	{
		Disjoint,
		Contains,
		Intersects
	}
}
