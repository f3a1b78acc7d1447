namespace Priteza.WP.Views.TwoD.Dimensions
{
	/// <summary>
	/// Interface for classes modifying Dimension parameters
	/// </summary>
	public interface IDimensionParameterModifier
	{
		/// <summary>
		/// Method, which checks if given dimension should be changed
		/// </summary>
		/// <param name="parameters">In - Dimension current parameters</param>
		/// <param name="outParameters">Out - dimension parameters which should be used.</param>
		/// <returns>True, if dimension should be changed</returns>
		bool ProcessDimensionParameter(DimensionParameters parameters, out DimensionParameters outParameters);
	}
}
