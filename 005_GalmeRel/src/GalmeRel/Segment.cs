using GalmeRel.Measurements;

namespace GalmeRel
{
	/// <summary>
	/// Segment between two points in real units.
	/// </summary>
	public class Segment
	{
		public readonly Distance2 Start;
		public readonly Distance2 End;

		public Segment(Distance2 start, Distance2 end)
		{
			Start = start;
			End = end;
		}

		/// <summary>
		/// Distance to the nearest point of the segment, an end point when the foot of the
		/// perpendicular falls outside it.
		/// </summary>
		public Distance DistanceTo(Distance2 p)
		{
			var start = Start.ToNativeUnits();
			var direction = End.ToNativeUnits() - start;
			var point = p.ToNativeUnits();
			var lengthSquared = direction.LengthSquared();

			var t = lengthSquared > 0f ? Float2.Dot(point - start, direction) / lengthSquared : 0f;
			t = MathHelper.Clamp(t, 0f, 1f);

			return Distance.FromNativeUnits(Float2.Distance(point, start + direction * t));
		}

		/// <summary>
		/// The same segment in native units.
		/// </summary>
		public LineSegment ToNative()
		{
			return new LineSegment(Start.ToNativeUnits(), End.ToNativeUnits());
		}

			/// <summary>
		/// Zero when the segments cross or touch, otherwise the smallest distance from an end point
		/// of one to the other.
		/// </summary>
		public Distance DistanceTo(Segment other)
		{
			if (Crosses(other))
			{
				return Distance.Zero;
			}

			var result = DistanceTo(other.Start);
			foreach (var d in new[] { DistanceTo(other.End), other.DistanceTo(Start), other.DistanceTo(End) })
			{
				if (d < result) result = d;
			}
			return result;
		}

		private bool Crosses(Segment other)
		{
			var a = Start.ToNativeUnits();
			var b = End.ToNativeUnits();
			var c = other.Start.ToNativeUnits();
			var d = other.End.ToNativeUnits();
			var d1 = Side(c, d, a);
			var d2 = Side(c, d, b);
			var d3 = Side(a, b, c);
			var d4 = Side(a, b, d);
			return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
		}

		private static float Side(Float2 from, Float2 to, Float2 p)
		{
			return (to.X - from.X) * (p.Y - from.Y) - (to.Y - from.Y) * (p.X - from.X);
		}
	}
}
