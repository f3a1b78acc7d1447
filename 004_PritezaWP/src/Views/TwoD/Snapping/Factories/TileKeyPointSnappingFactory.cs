/*
 * Offers snapping to the key points of one tiled region, read from a getter on each GetSnapping
 * call, when the factory is enabled and the applicability callback agrees.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Snapping.SnappingInformation;
using System;

namespace Priteza.WP.Views.TwoD.Snapping.Factories
{
	internal class TileKeyPointSnappingFactory : SnappingFactoryBase
	{
		private readonly Func<ConstructionFace> _face;
		private readonly Func<TiledSurfaceRegion> _region;
		private readonly Func<bool> _applicable;

		public TileKeyPointSnappingFactory(Func<bool> isApplicable,Func<ConstructionFace> faceGetter, Func<TiledSurfaceRegion> regionGetter)
		{
			_applicable = isApplicable;
			_face = faceGetter;
			_region = regionGetter;
			Name = "Tile snapping";
		}

		/// <summary>
		/// Returns a single entry rather than a composite, and calls the region getter every time.
		/// </summary>
		public override ISnappingInformation GetSnapping()
			=> new TileKeyPointsSnappingInformation(_region());

		/// <summary>
		/// The callback runs only when the base check returns true; both must hold for the factory
		/// to apply.
		/// </summary>
		protected override bool ApplicableOverride() => 
			base.ApplicableOverride() && _applicable();
	}
}
