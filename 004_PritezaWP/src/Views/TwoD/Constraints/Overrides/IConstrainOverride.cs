/*
 * Reports broken constraint rules and whether a given point is overridden.
 */
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.Constraints.Overrides
{
	public interface IConstrainOverride
	{
		bool IsBreakingConstrainRules();
		bool IsOverriddenPoint(Distance2 point);
	}
}
