namespace GalmeRel
{
	/// <summary>
	/// Index of a plane in a Frustum; the values follow the order the Frustum constructor stores
	/// its planes in.
	/// </summary>
	public enum FrustumPlane
	{
		Right = 0,
		Left = 1,
		Bottom = 2,
		Top = 3,
		Far = 4,
		Near = 5
	}
}
