/*
 * Builds placable-region snapping for wall apertures: each GetSnapping call invokes the callback
 * and wraps one FloorViewAperturePlacableRegionSnappingInformation per returned wall in a
 * composite.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Snapping.SnappingInformation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Priteza.WP.Views.TwoD.Snapping.Factories
{
	public class FloorViewAperturePlacableRegionSnappingFactory : SnappingFactoryBase
	{
		private readonly Func<IEnumerable<Wall>> _callback;

		public FloorViewAperturePlacableRegionSnappingFactory(Func<IEnumerable<Wall>> toolCallback)
		{
			_callback = toolCallback;
			Name = "Wall placable region snapping";
		}

		/// <summary>
		/// The callback is read again on every call, so later wall changes show up; an empty wall
		/// sequence gives a composite with no entries.
		/// </summary>
		public override ISnappingInformation GetSnapping()
			=> new CompositeSnappingInformation(_callback().Select(t => new FloorViewAperturePlacableRegionSnappingInformation(t)).Cast<ISnappingInformation>());
	}
}
