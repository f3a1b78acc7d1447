/*
 * For each wall, offers a snapping line parallel to that wall, shifted from its start knot along
 * the wall normal by an offset derived from the bounding box of an object's points.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Snapping.SnappingInformation;
using System;
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.DataModel.Helpers;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping.Factories
{
	public class WallOffsetLinesSnappingFactory : SnappingFactoryBase
	{
		private readonly Func<IEnumerable<Wall>> _callback;
		private readonly Func<IEnumerable<Float2>> _getPoints;
		private readonly Func<bool> _isApplicable;

		public WallOffsetLinesSnappingFactory(Func<IEnumerable<Wall>> toolCallback, Func<IEnumerable<Float2>> getObjectPolygonPoints, Func<bool> isApplicable)
		{
			_callback = toolCallback;
			_getPoints = getObjectPolygonPoints;
			_isApplicable = isApplicable;
			Name = "Wall snapping";
		}

		protected override bool ApplicableOverride()
			=> _isApplicable();

		public override ISnappingInformation GetSnapping()
			=> new CompositeSnappingInformation(_callback().Select(t =>
			{
				// The normal is the perpendicular that CwOrt gives for the wall direction, and it
				// fixes which side of the wall the line lands on.
				var wallNormal = WallTools.GetDirection(t).CwOrt();
				// The points are fetched again for every wall; an empty set makes points[0] throw
				// IndexOutOfRangeException.
				var points = _getPoints().ToArray();

				// Seeding min and max with the first point and widening them per point yields the
				// axis-aligned bounding box of all the points.
				var min = points[0];
				var max = points[0];
				foreach (var point in points)
				{
					var xmin = MathF.Min(min.X, point.X);
					var ymin = MathF.Min(min.Y, point.Y);
					var xmax = MathF.Max(max.X, point.X);
					var ymax = MathF.Max(max.Y, point.Y);
					min = new Float2(xmin, ymin);
					max = new Float2(xmax, ymax);
				}

				var bb = new BoundingBoxN<Float2>(min, max);
				// Half the box diagonal, so every point lies within this radius of the box center.
				var radius = (bb.Maximum).DistanceTo(bb.Minimum) * 0.5f;

				// Moves the box center to the origin, then pushes the points by radius along the
				// normal, so they all lie on one side of the wall line through the origin.
				var centered = points.Select(p => p - bb.GetCenter() + radius * wallNormal).ToArray();
				var wallLine = new LineN<Float2>(Float2.Zero, WallTools.GetDirection(t));
				var startDist = wallLine.DistanceTo(centered[0]);
				foreach (var point in centered)
				{
					var dist = wallLine.DistanceTo(point);
					if (dist < startDist)
						startDist = dist;
				}

				// Example: a 2×2 box, a wall along x and a normal of (0,−1) give a radius of
				// 1.414; the shifted corners sit 0.414 and 2.414 from the line, so the offset is
				// 1.414 − 0.414 = 1, which is the box's half depth.
				var offsetFromLine = radius - startDist;
				// The line passes through the start knot, converted to native units and moved by
				// that offset along the normal, and runs in the wall direction.
				return new WallOffsetSnappingInformation(t, new LineN<Float2>(t.StartKnot.Location.ToNativeUnits() + wallNormal * offsetFromLine, WallTools.GetDirection(t)));
			}).Cast<ISnappingInformation>());
	}
}
