/*
 * For each wall knot returned by the callback, creates a WallEndPerpendicularSnappingInformation
 * and groups them in a composite that is rebuilt on every GetSnapping call.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Snapping.SnappingInformation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Priteza.WP.Views.TwoD.Snapping.Factories
{
	public class WallEndPerpendicularSnappingFactory : SnappingFactoryBase
	{
		private readonly Func<IEnumerable<WallKnot1>> _callback;

		public WallEndPerpendicularSnappingFactory(Func<IEnumerable<WallKnot1>> toolCallback)
		{
			_callback = toolCallback;
			Name = "Open wall knot perpendicular line snapping";
		}

		/// <summary>
		/// There is no applicability override, so Enabled alone gates this factory.
		/// </summary>
		public override ISnappingInformation GetSnapping()
			=> new CompositeSnappingInformation(_callback().Select(t => new WallEndPerpendicularSnappingInformation(t)).Cast<ISnappingInformation>());
	}
}
