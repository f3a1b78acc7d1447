/*
 * Carries the snapping factories, the points to snap and the movement provider together, set once
 * through the constructor into readonly fields.
 */
using Priteza.WP.Views.TwoD.Snapping;
using System.Collections.Generic;
using GalmeRel;

namespace Priteza.WP.Views.TwoD
{
	public class SnapInformation
	{
		public readonly IEnumerable<ISnappingFactory> Factories;
		/// <summary>
		/// Only the reference is readonly; the elements of the array stay writable.
		/// </summary>
		public readonly Float2[] Points;
		public readonly ISnapMovementProvider MovementProvider;

		public SnapInformation(IEnumerable<ISnappingFactory> factories, Float2[] points, ISnapMovementProvider movementProvider)
		{
			Factories = factories;
			Points = points;
			MovementProvider = movementProvider;
		}
	}
}
