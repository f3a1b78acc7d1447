/*
 * Common state of snapping primitives: feedback and weight fixed at construction, a settable name
 * and snap callback, and abstract visiting, culling and transforming for subclasses to supply.
 */
using System;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping.Primitives
{
	public abstract class SnappingPrimitiveBase : ISnappingPrimitive
	{
		protected SnappingPrimitiveBase(ISnappingFeedback feedback, float weight)
		{
			SnappingFeedback = feedback;
			Weight = weight;
		}

		public string Name { get; set; }

		public Action<Float2> OnSnapped { get; set; }

		public float Weight { get; private set; }

		public ISnappingFeedback SnappingFeedback { get; private set; }

		public void NotifySnapped(Float2 snappedAt)
		{
			// SnappingExtensions.GetFeedback notifies every snapped primitive, so each one must
			// have OnSnapped set or this throws.
			if (OnSnapped == null)
			{
				throw new InvalidOperationException();
			}
			OnSnapped(snappedAt);
		}

		public abstract T Accept<T>(ISnappingPrimitiveVisitor<T> visitor);

		public abstract bool MayIntersectNeighbourhood(Float2 center, float radius);

		public abstract ISnappingPrimitive Transform(Func<Float2, Float2> transform);
	}
}
