/*
 * Offers snapping to tiling grid lines: for each tiled region from the callback, the region's
 * tiling schema yields line segments that become one TilingGridSnappingInformation, gathered in a
 * composite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Snapping.SnappingInformation;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.Snapping.Factories
{
	public class TilingGridSnappingFactory : SnappingFactoryBase
	{
		private readonly Func<bool> _applicable;
		private readonly Func<IEnumerable<TiledSurfaceRegion>> _callback;

		public TilingGridSnappingFactory(Func<bool> isApplicable, Func<IEnumerable<TiledSurfaceRegion>> getTiledRegions)
		{
			_callback = getTiledRegions;
			Name = "Tile grid snapping";
			_applicable = isApplicable;
		}

		public override ISnappingInformation GetSnapping()
			=> new CompositeSnappingInformation(_callback().Select(t => new TilingGridSnappingInformation(GetTilingGrid(t))).Cast<ISnappingInformation>());

		/// <summary>
		/// Uses the same inputs as the center-line factory: the final area, the transform angle as
		/// float, the starting point offset, and the transform's X and Y offsets taken as
		/// millimetres.
		/// </summary>
		private List<LineSegment> GetTilingGrid(TiledSurfaceRegion tiledRegion)
			=> tiledRegion.TilingSchema.GetSnappingLines(tiledRegion.FinalArea, (float)tiledRegion.Transform.Angle, tiledRegion.StartingPointOffset, Distance2.FromMM((float)tiledRegion.Transform.OffsetX, (float)tiledRegion.Transform.OffsetY));

		/// <summary>
		/// Applicability is this callback combined with Enabled.
		/// </summary>
		protected override bool ApplicableOverride() => _applicable();
	}
}
