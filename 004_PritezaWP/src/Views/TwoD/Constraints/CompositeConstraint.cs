/*
 * Combines child constraints with a logical OR: a delta counts as constrained, by either check, as
 * soon as any child says so. With no children both checks return false. Children is enumerated
 * again on each call.
 */
using System.Collections.Generic;
using System.Linq;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Constraints
{
	public class CompositeConstraint : IConstraint
	{
		public readonly IEnumerable<IConstraint> Children;

		public CompositeConstraint(IEnumerable<IConstraint> children)
		{
			Children = children;
		}

		public bool IsConstrainedPrecise(Float2 delta)
		{
			return Children.Any(child => child.IsConstrainedPrecise(delta));
		}

		public bool MayBeConstrainedFastCheck(Float2 delta)
		{
			return Children.Any(child => child.MayBeConstrainedFastCheck(delta));
		}
	}
}
