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
	}
}
