/*
 * A snapping primitive backed by an infinite line, with an optional callback run on snap.
 * Transform rebuilds the line from its start and second point, so translations and rotations carry
 * the direction along.
 */
using System;
using System.Diagnostics;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping.Primitives
{
	[DebuggerDisplay("{" + nameof(Name) + "}")]
	public class LineSnappingPrimitive : SnappingPrimitiveBase
	{
		public readonly LineN<Float2> Line;

		public LineSnappingPrimitive(ISnappingFeedback feedback, Action<Float2> onSnapped, float weight, LineN<Float2> line)
			: base(feedback, weight)
		{
			Line = line;
			OnSnapped = onSnapped;
		}

		/// <summary>
		/// Leaves OnSnapped null, so NotifySnapped on such a primitive throws unless the property
		/// is set later.
		/// </summary>
		public LineSnappingPrimitive(ISnappingFeedback feedback, float weight, LineN<Float2> line) : this(feedback, null, weight, line)
		{
		}


		public override T Accept<T>(ISnappingPrimitiveVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}

		public override bool MayIntersectNeighbourhood(Float2 center, float radius)
		{
			// Measures the distance from the center to the line's perpendicular foot; unlike
			// Neighbourhood.Contains, a distance equal to the radius passes.
			return Line.GetNearestPoint(center).DistanceTo(center) <= radius;
		}

		public override ISnappingPrimitive Transform(Func<Float2, Float2> transform)
		{
			// The copy keeps feedback and weight but not OnSnapped or Name.
			return new LineSnappingPrimitive(SnappingFeedback, Weight,
				LineN.FromPoints(transform(Line.Start), transform(Line.SecondPoint)));
		}

		private bool MayIntersectRectFast(BoundingBoxN<Float2> rect)
		{
			var lineSegmentA = new LineSegment(rect.Minimum, rect.Maximum);
			var lineSegmentB = new LineSegment(new Float2(rect.Maximum.X, rect.Minimum.Y),
				new Float2(rect.Minimum.X, rect.Maximum.Y));

			// can be reduced to cross product positivity/negativity
			var leftDotProductSide = Line.GetLineSide(lineSegmentA.Start);
			var rightDotProductSide = Line.GetLineSide(lineSegmentA.End);
			if (leftDotProductSide != rightDotProductSide)
			{
				return true;
			}

			leftDotProductSide = Line.GetLineSide(lineSegmentB.Start);
			rightDotProductSide = Line.GetLineSide(lineSegmentB.End);
			if (leftDotProductSide != rightDotProductSide)
			{
				return true;
			}

			return false;
		}

		public void _unused()
		{
			this.Accept(new NearestPointFinder(Float2.Zero));
		}
	}
}
