/*
 * Wraps one WallSnappingInformation per wall returned by the callback into a composite, rebuilt
 * from a fresh callback result on each GetSnapping call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Views.TwoD.Snapping.Factories
{
	public class WallSnappingFactory : SnappingFactoryBase
	{
		private readonly Func<IEnumerable<Wall>> _callback;

		public WallSnappingFactory(Func<IEnumerable<Wall>> toolCallback)
		{
			_callback = toolCallback;
			Name = "Wall snapping";
		}

		public override ISnappingInformation GetSnapping()
			=> new CompositeSnappingInformation(_callback().Select(t => new WallSnappingInformation(t)).Cast<ISnappingInformation>());
	}
}
