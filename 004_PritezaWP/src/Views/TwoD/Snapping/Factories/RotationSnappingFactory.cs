/*
 * Produces point snapping on the vertices of a polygon in four poses, merged into one composite:
 * as returned, and rotated about a center by three fixed angles, where the second is twice the
 * first and the third is its negative.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalmeRel;
using GalmeRel.Shapes2;

namespace Priteza.WP.Views.TwoD.Snapping.Factories
{
	public class RotationSnappingFactory : SnappingFactoryBase
	{
		private readonly Func<Float2> _centerGetter;
		private readonly Func<bool> _isApplicableCallback;
		private readonly Func<Float2[]> _polygonGetter;

		public RotationSnappingFactory(Func<bool> isApplicableCallback, Func<Float2[]> polygonGetter, Func<Float2> centerGetter)
		{
			_isApplicableCallback = isApplicableCallback;
			_polygonGetter = polygonGetter;
			_centerGetter = centerGetter;
			Name = "Rotation angle snapping";
		}

		public override ISnappingInformation GetSnapping()
		{
			var result = new List<ISnappingInformation>();
			// The center and the polygon are each read once per call, so all four poses share one
			// snapshot; an n-vertex polygon yields 4n entries, for example 16 for a rectangle.
			var center = _centerGetter();

			var current = _polygonGetter();

			var temp = current;
			result.AddRange(MakeInformations(temp));

			temp = current.RotateAround(center, 0.7853982f);
			result.AddRange(MakeInformations(temp));

			temp = current.RotateAround(center, 1.5707964f);
			result.AddRange(MakeInformations(temp));

			temp = current.RotateAround(center, -0.7853982f);
			result.AddRange(MakeInformations(temp));

			return new CompositeSnappingInformation(result);
		}

		protected override bool ApplicableOverride()
			=> base.ApplicableOverride() && _isApplicableCallback();

		/// <summary>
		/// AddRange enumerates this deferred Select at once, so each pose's entries are built
		/// before the next rotation runs.
		/// </summary>
		private static IEnumerable<ISnappingInformation> MakeInformations(Float2[] polygon)
			=> polygon.Select(t => new PointSnappingInformation(t)).Cast<ISnappingInformation>();
	}
}
