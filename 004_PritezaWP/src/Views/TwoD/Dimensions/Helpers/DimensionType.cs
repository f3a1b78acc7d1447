namespace Priteza.WP.Views.TwoD.Dimensions.Helpers
{
	/// <summary>
	/// Dimension types.
	/// </summary>
	public enum DimensionType
	{
		/// <summary>
		/// Default dimension.
		/// </summary>
		Default,
		/// <summary>
		/// Inline dimension.
		/// </summary>
		Inline,
		/// <summary>
		/// Bare Bottom dimension.
		/// </summary>
		BareBottom
	}
}
