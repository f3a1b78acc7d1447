using System;
using System.Collections.Generic;
using System.Linq;
using GalmeRel.Measurements;
using GalmeRel.Shapes2;

namespace GalmeRel
{
	/// <summary>
	/// Segment from Start to End; the coordinates are fixed at construction and every query works
	/// on those two points.
	/// </summary>
	public class LineSegment
	{
		public readonly Float2 End;

		public readonly Float2 Start;

		public LineSegment(Float2 start, Float2 end)
		{
			this.Start = start;
			this.End = end;
		}
		
		public bool IntersectsWith(LineSegment segment)
		{
			// num and num2 are the cross products placing this segment's two ends on either side
			// of the other segment's line; num3 and num4 do the same with the roles swapped.
			float num = (segment.End.X - segment.Start.X) * (this.Start.Y - segment.Start.Y) - (segment.End.Y - segment.Start.Y) * (this.Start.X - segment.Start.X);
			float num2 = (segment.End.X - segment.Start.X) * (this.End.Y - segment.Start.Y) - (segment.End.Y - segment.Start.Y) * (this.End.X - segment.Start.X);
			float num3 = (this.End.X - this.Start.X) * (segment.Start.Y - this.Start.Y) - (this.End.Y - this.Start.Y) * (segment.Start.X - this.Start.X);
			float num4 = (this.End.X - this.Start.X) * (segment.End.Y - this.Start.Y) - (this.End.Y - this.Start.Y) * (segment.End.X - this.Start.X);

			// Strict less-than-zero means touching, sharing an endpoint or lying collinear all
			// count as no intersection.
			return num * num2 < 0f && num3 * num4 < 0f;
		}

		public bool TryGetLineSegmentIntersection(LineSegment segment, out Float2 intersection)
		{
			float diff1X = this.End.X - this.Start.X;
			float diff1Y = this.End.Y - this.Start.Y;
			float diff2X = segment.End.X - segment.Start.X;
			float diff2Y = segment.End.Y - segment.Start.Y;

			float tA;
			float tB;
			// Both parameters share the same denominator, the 2D cross product of the two
			// directions; parallel or collinear segments make it zero and give infinity or NaN,
			// and the range check below then fails.
			tA = (-diff1Y * (this.Start.X - segment.Start.X) + diff1X * (this.Start.Y - segment.Start.Y)) / (-diff2X * diff1Y + diff1X * diff2Y);
			tB = ( diff2X * (this.Start.Y - segment.Start.Y) - diff2Y * (this.Start.X - segment.Start.X)) / (-diff2X * diff1Y + diff1X * diff2Y);

			// Inclusive bounds, so a hit exactly on an endpoint counts, unlike IntersectsWith.
			if (tA >= 0 && tA <= 1 && tB >= 0 && tB <= 1)
			{
				// The point is built along this segment using tB, so tB is the parameter for this
				// segment and tA the one for the other segment.
				float x = this.Start.X + (tB * diff1X);
				float y = this.Start.Y + (tB * diff1Y);
				intersection = new Float2(x, y);
				return true;
			}
			//no collision
            intersection = new Float2();
			return false;
		}

		public bool ContainsPoint(Float2 point, float epsilon = 0.001f)
		{
			return MathHelper.EpsilonEquals(this.DistanceTo(point), 0f, epsilon);
		}

		public bool TryGetLineIntersection(LineN<Float2> line, out Float2 intersection)
		{
			LineN<Float2> thatLine = LineN.FromPoints<Float2>(Start, End);
			// A very tight tolerance is used so that nearly parallel lines still produce an
			// intersection point.
			if (line.TryGetIntersection(thatLine, out intersection, 0.000001f))
			{
				float distanceToIntersection = Start.DistanceTo(intersection);
				float distanceFromIntersection = End.DistanceTo(intersection);
				float distanceOfSegment = Start.DistanceTo(End);

				// The intersection lies off the segment when its distance from either endpoint
				// exceeds the segment length; the 0.001 slack keeps a hit right at an endpoint.
				if (distanceToIntersection - distanceOfSegment > 0.001f ||
				    distanceFromIntersection - distanceOfSegment > 0.001f)
				{
					return false;
				}
				return true;
			}

			return false;
		}

		public float DistanceTo(Float2 point)
		{
			return (float)Math.Sqrt(DistanceToLineSegmentSquared(point));
		}

		public float DistanceTo(LineSegment segment)
		{
			// Crossing segments are at distance zero; without crossing, the minimum lies at one of
			// the four endpoints.
			if(this.IntersectsWith(segment)) return 0f;
			return new List<float>{DistanceTo(segment.Start), DistanceTo(segment.End), segment.DistanceTo(Start), segment.DistanceTo(End)}.Min();
		}

		public Float2 GetNearestPointOnLineSegment(Float2 point)
		{
			//https://math.stackexchange.com/a/1306128 - normalizes the vector projection to be between 0 and 1,
			//where 0 is the position of point1 and 1 is the position of point2.
			//Clamping t between (0 and 1) ensures that the intersection is on the line segment,
			//rather than at a position where it would have to be extended beyond the line segment to get,
			//somewhere that the raw vector projection would point to
			Float2 diffBetweenPoints = End - Start;
			// A zero-length segment makes this a division by zero, giving NaN or infinity.
			float pT = Float2.Dot(point - Start, diffBetweenPoints) / Start.DistanceToSquared(End);

			//force pT to be between 0 and 1 (inclusive), representing the intersection is on the line segment
			//if pT is 0 and 1, then the intersection is one of the 2 arrow endpoints (0 being point1 and 1 being point2)
			pT = MathHelper.Clamp(pT, 0, 1);

			//return a point that follows the direction of the original vector projection, but relative to the 
			//x and y of the start point, since the t value is relevant to a certain line segment
			return Start + pT * diffBetweenPoints;
		}

		public float Length()
		{
			return Start.DistanceTo(this.End);
		}

		public Float2 GetSegmentCenterPoint()
		{
			float distWidth = Start.DistanceTo(End) / 2;
			// A zero-length segment normalizes a zero vector; for a segment from (0,0) to (4,0)
			// this gives (2,0).
			return Start.DirectionTo(End).Normalize().Scale(distWidth) + Start;
		}

		/// <summary>
		/// Takes two dimensional lines and creates a new linesegment with the overlap of points of the two linesegments if one exists
		/// </summary>
		/// <param name="segment1"></param>
		/// <param name="segment2"></param>
		/// <param name="overlap"></param>
		/// <returns>if overlap exists between segment1 and segment2, then return the overlap line segment</returns>
		public static bool TryGetOverlap(LineSegment segment1, LineSegment segment2, out LineSegment overlap)
		{
			//calculation of line "slope" to test vertical/horizontal/diagonal
			float slope = (segment1.End.Y - segment1.Start.Y) / (segment1.End.X - segment1.Start.X);

			bool isHorizontal = MathHelper.EpsilonEquals(slope, 0, 0.00001f);
			// The name is kept as it stands, but this is true when the slope is negative.
			bool isIncreasing = slope < 0 && !isHorizontal;
			// negate Y values if the line is increasing or horizontal to simplify the logic
			float yDirection = isIncreasing || isHorizontal ? -1 : 1;

			// The corners are bounding-box corners, not the segment endpoints; only segment1's
			// slope is checked and segment2 is assumed to lie on the same line.
			Float2 line1Start = new Float2(Math.Min(segment1.Start.X, segment1.End.X),
				Math.Min(segment1.Start.Y * yDirection, segment1.End.Y * yDirection));
			Float2 line1End = new Float2(Math.Max(segment1.Start.X, segment1.End.X),
				Math.Max(segment1.Start.Y * yDirection, segment1.End.Y * yDirection));
			Float2 line2Start = new Float2(Math.Min(segment2.Start.X, segment2.End.X),
				Math.Min(segment2.Start.Y * yDirection, segment2.End.Y * yDirection));
			Float2 line2End = new Float2(Math.Max(segment2.Start.X, segment2.End.X),
				Math.Max(segment2.Start.Y * yDirection, segment2.End.Y * yDirection));

			Float2 desiredStart;
			//determine which starting points are closer to each other along both X/Y axis
			if (isIncreasing)
			{
				desiredStart = new Float2(Math.Max(line1Start.X, line2Start.X),
					Math.Min(line1Start.Y * yDirection, line2Start.Y * yDirection));
			}
			//determine which starting points are closer to each other along both X/Y axis
			else
			{
				desiredStart = new Float2(Math.Max(line1Start.X, line2Start.X),
					Math.Max(line1Start.Y * yDirection, line2Start.Y * yDirection));
			}

			Float2 desiredEnd;
			//determine which ending points are closer to each other along both X/Y axis
			if (isIncreasing)
			{
				desiredEnd = new Float2(Math.Min(line1End.X, line2End.X), Math.Max(line1End.Y * yDirection, line2End.Y * yDirection));
			}
			else
			{
				desiredEnd = new Float2(Math.Min(line1End.X, line2End.X), Math.Min(line1End.Y * yDirection, line2End.Y * yDirection));
			}

			//the code below is to check if the the furthest closest points are overlapped on the same axis
			//if so, then the desiredX(start/end)X values will be less than the desiredX(start/end)Y values.
			//e.g. if the line is increasing and has a y component,
			//the desiredStartX will be less than or equal to desiredEndX
			bool overlaps = desiredStart.X <= desiredEnd.X && ((!isIncreasing && desiredStart.Y <= desiredEnd.Y) || (isIncreasing && desiredStart.Y >= desiredEnd.Y));

			if (!overlaps)
			{
				overlap = null;
				return false;
			}

			overlap = new LineSegment(desiredStart, desiredEnd);
			return true;
		}

		//https://stackoverflow.com/questions/849211/shortest-distance-between-a-point-and-a-line-segment
		private float DistanceToLineSegmentSquared(Float2 point)
		{
			float lengthSquared = Start.DistanceToSquared(End);
			// A degenerate segment acts as a point; this also avoids dividing by zero below.
			if (lengthSquared == 0.0) return point.DistanceToSquared(Start);

			// Consider the line extending the segment, parameterized as v + t (w - v).
			// We find projection of point p onto the line. 
			// It falls where t = [(p-v) . (w-v)] / |w-v|^2
			// We clamp t from [0,1] to handle points outside the segment.
			float t = ((point.X - Start.X) * (End.X - Start.X) + (point.Y - Start.Y) * (End.Y - Start.Y)) / lengthSquared;
			// Outside the segment the nearest point is the endpoint on that side.
			if (t < 0) return point.DistanceToSquared(Start);
			if (t > 1) return point.DistanceToSquared(End);

			return point.DistanceToSquared(new Float2(Start.X + t * (End.X - Start.X), Start.Y + t * (End.Y - Start.Y)));
		}
	}
}
