/*
 * Turns the apertures returned by the callback into one FloorViewApertureSnappingInformation each,
 * grouped in a composite that is built anew on every GetSnapping call.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Snapping.SnappingInformation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Priteza.WP.Views.TwoD.Snapping.Factories
{
	public class FloorViewApertureSnappingFactory : SnappingFactoryBase
	{
		private readonly Func<IEnumerable<Aperture>> _callback;

		public FloorViewApertureSnappingFactory(Func<IEnumerable<Aperture>> toolCallback)
		{
			_callback = toolCallback;
			Name = "Aperture snapping";
		}

		/// <summary>
		/// Applicability comes from Enabled alone, since the base check is not overridden.
		/// </summary>
		public override ISnappingInformation GetSnapping()
			=> new CompositeSnappingInformation(_callback().Select(t => new FloorViewApertureSnappingInformation(t)).Cast<ISnappingInformation>());
	}
}
