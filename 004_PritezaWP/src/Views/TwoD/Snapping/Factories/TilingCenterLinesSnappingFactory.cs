/*
 * Offers snapping to the vertical center lines of a tiling: for each tiled region from the
 * callback, it asks the region's tiling schema for those lines and wraps them in a
 * TilingCenterLinesSnappingInformation, all inside one composite.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Snapping.SnappingInformation;
using System;
using System.Collections.Generic;
using System.Linq;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.Snapping.Factories
{
	public class TilingCenterLinesSnappingFactory : SnappingFactoryBase
	{
		private readonly Func<bool> _applicable;
		private readonly Func<IEnumerable<TiledSurfaceRegion>> _callback;

		public TilingCenterLinesSnappingFactory(Func<bool> isApplicable, Func<IEnumerable<TiledSurfaceRegion>> getTiledRegions)
		{
			_callback = getTiledRegions;
			Name = "Tile center snapping";
			_applicable = isApplicable;
		}

		public override ISnappingInformation GetSnapping()
			=> new CompositeSnappingInformation(_callback().Select(t => new TilingCenterLinesSnappingInformation(GetTilingGrid(t))).Cast<ISnappingInformation>());

		/// <summary>
		/// Passes the schema the region's final area, its transform angle narrowed from double to
		/// float, its starting point offset, and the transform's X and Y offsets read as
		/// millimetres.
		/// </summary>
		private List<LineN<Float2>> GetTilingGrid(TiledSurfaceRegion tiledRegion)
			=> tiledRegion.TilingSchema.GetVerticalCentralSnappingLines(tiledRegion.FinalArea, (float)tiledRegion.Transform.Angle, tiledRegion.StartingPointOffset, Distance2.FromMM((float)tiledRegion.Transform.OffsetX, (float)tiledRegion.Transform.OffsetY));

		/// <summary>
		/// The callback alone decides, on top of the Enabled requirement in Applicable.
		/// </summary>
		protected override bool ApplicableOverride()
			=> _applicable();
	}
}
