/*
 * Simplifies a constraint tree. Composite children are optimized recursively and their children
 * lifted into one flat list, and EmptyConstraint children are dropped. Input that is not a
 * composite comes back unchanged. Example: Composite(Empty, Composite(A, B)) becomes Composite(A,
 * B).
 */
using System.Collections.Generic;
using Alpha;

namespace Priteza.WP.Views.TwoD.Constraints
{
	public static class ConstraintsExtensions
	{
		public static IConstraint OptimizeConstraint(this IConstraint constraint)
		{
			var compositeConstraint = constraint as CompositeConstraint;
			if (compositeConstraint != null)
			{
				var result = new List<IConstraint>();
				foreach (var child in compositeConstraint.Children)
				{
					var optimizedConstraint = child.OptimizeConstraint();
					var childCompositeConstraint = optimizedConstraint as CompositeConstraint;
					if (childCompositeConstraint != null)
					{
						result.AddRange(childCompositeConstraint.Children);
					}
					else if (!(optimizedConstraint is EmptyConstraint))
					{
						result.Add(optimizedConstraint);
					}
				}

				// Two or more survivors give a new composite, exactly one is returned alone, and
				// none gives the shared EmptyConstraint.Instance.
				if (result.Count > 1)
				{
					return new CompositeConstraint(result);
				}
				if (result.Count == 1)
				{
					return result[0];
				}
				if (result.Count == 0)
				{
					return EmptyConstraint.Instance;
				}
				// A list count cannot be negative, so this is reached only if the three checks
				// above miss a case.
				throw new FalseAssertException();
			}

			return constraint;
		}
	}
}
