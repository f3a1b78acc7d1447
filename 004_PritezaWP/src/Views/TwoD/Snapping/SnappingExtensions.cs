/*
 * Turns a snapping result into drawable feedback. Each snapped primitive is told its final
 * position, point plus delta, and then the distinct feedbacks are combined; a null result gives
 * the empty feedback.
 */
using System.Collections.Generic;
using System.Linq;

namespace Priteza.WP.Views.TwoD.Snapping
{
	public static class SnappingExtensions
	{
		public static ISnappingFeedback GetFeedback(this SnappingResult snappingResult)
		{
			if (snappingResult != null)
			{
				foreach (var snappedPoint in snappingResult.SnappedPoints)
				{
					snappedPoint.Primitive.NotifySnapped(snappedPoint.Point + snappedPoint.Delta);
				}
				IEnumerable<ISnappingFeedback> feedbacks = snappingResult.SnappedPoints.Select(t => t.Primitive.SnappingFeedback).Distinct();
				return new CompositeSnappingFeedback(feedbacks);
			}
			else
			{
				return EmptySnappingFeedback.Instance;
			}
		}
	}
}
