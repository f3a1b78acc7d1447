/*
 * Offers snapping to surface regions: each GetSnapping call reads the regions from the callback
 * and wraps one RegionSnappingInformation per region in a composite, while a separate callback
 * decides applicability.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Snapping.SnappingInformation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Priteza.WP.Views.TwoD.Snapping.Factories
{
	public class RegionSnappingFactory : SnappingFactoryBase
	{
		private readonly Func<IEnumerable<SurfaceRegion>> _callback;
		private readonly Func<bool> _isApplicable;

		public RegionSnappingFactory(Func<bool> isApplicable, Func<IEnumerable<SurfaceRegion>> toolCallback)
		{
			_callback = toolCallback;
			_isApplicable = isApplicable;
			Name = "Region snapping";
		}

		/// <summary>
		/// The callback replaces the base check instead of adding to it; Applicable still requires
		/// Enabled as well.
		/// </summary>
		protected override bool ApplicableOverride()
			=> _isApplicable();

		public override ISnappingInformation GetSnapping()
			=> new CompositeSnappingInformation(_callback().Select(t => new RegionSnappingInformation(t)).Cast<ISnappingInformation>());
	}
}
