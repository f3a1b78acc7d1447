/*
 * Wraps one WallKnotSnappingInformation per knot returned by the callback in a composite; the
 * callback runs on every GetSnapping call, so knot changes appear at once.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Snapping.SnappingInformation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Priteza.WP.Views.TwoD.Snapping.Factories
{
	public class WallKnotSnappingFactory : SnappingFactoryBase
	{
		private readonly Func<IEnumerable<WallKnot>> _callback;

		public WallKnotSnappingFactory(Func<IEnumerable<WallKnot>> toolCallback)
		{
			_callback = toolCallback;
			Name = "WallKnot snapping";
		}

		public override ISnappingInformation GetSnapping()
			=> new CompositeSnappingInformation(_callback().Select(t => new WallKnotSnappingInformation(t)).Cast<ISnappingInformation>());
	}
}
