namespace Priteza.WP.Views.TwoD.Snapping
{
	/// <summary>
	/// Values shared by the snapping code.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// Epsilon which is added to the weight when other snappings are nearby.
		/// </summary>
		public const float PrimitivesIntersectEpsilon = 0.01f;
	}

	/// <summary>
	/// A snap candidate's distance paired with its weight for ranking.
	/// </summary>
	public interface IDistanceAndWeight
	{
		float Distance { get; }

		float Weight { get; }
	}
}
