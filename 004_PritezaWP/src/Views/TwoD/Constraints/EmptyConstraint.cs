/*
 * A constraint that never constrains: both checks return false for any delta. Its shared Instance
 * is what optimization returns when no children remain.
 */
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Constraints
{
	public class EmptyConstraint : IConstraint
	{
		public static EmptyConstraint Instance = new EmptyConstraint();

		public EmptyConstraint()
		{
		}

		public bool IsConstrainedPrecise(Float2 delta)
		{
			return false;
		}

		public bool MayBeConstrainedFastCheck(Float2 delta)
		{
			return false;
		}
	}
}
