namespace Priteza.Geom2D.Shapes
{
	/// <summary>
	/// How an <see cref="Arc2D"/> is closed: Open leaves the arc as a curve, Chord joins its ends
	/// with a straight line, Pie joins both ends to the centre.
	/// </summary>
	public enum Arc2DType
	{
		Open,
		Chord,
		Pie,
	}
}
