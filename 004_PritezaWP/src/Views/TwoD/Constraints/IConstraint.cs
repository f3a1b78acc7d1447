using GalmeRel;

namespace Priteza.WP.Views.TwoD.Constraints
{
	/// <summary>
	///  Interface for an access to the independent functions from the allFreeConstrains.
	/// </summary>
	public interface IConstraint
	{
		/// <summary>
		/// Checks for the constraint precise and returns true for the proper input.
		/// </summary>
		/// <param name="delta">The proposed position change.</param>
		/// <returns><ul><li>true if there was a constraint error,</li><li>false if there was no error</li></ul></returns>
		bool IsConstrainedPrecise(Float2 delta);

		/// <summary>
		/// Check this constraint in a fast way, false does not mean that there is a constraint but it can help to avoid usage of a slower IsConstraintPresent method. True means that further check is needed, as the constraint may be violaited.
		/// </summary>
		/// <param name="delta">The proposed position change.</param>
		bool MayBeConstrainedFastCheck(Float2 delta);
	}

	/// <summary>
	/// Same contract as IsConstrainedPrecise: true means the delta breaks the constraint.
	/// </summary>
	public delegate bool IsConstrainedDelegate(Float2 delta);
}
