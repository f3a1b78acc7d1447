/*
 * Wraps one MuralSnappingInformation per mural returned by the callback into a composite, invoking
 * the callback anew on every GetSnapping call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Views.TwoD.Snapping.Factories
{
	public class MuralSnappingFactory : SnappingFactoryBase
	{
		private readonly Func<IEnumerable<Mural>> _callback;

		public MuralSnappingFactory(Func<IEnumerable<Mural>> toolCallback)
		{
			_callback = toolCallback;
			Name = "Block snapping";
		}

		/// <summary>
		/// There is no applicability override, so Enabled alone gates this factory.
		/// </summary>
		public override ISnappingInformation GetSnapping()
			=> new CompositeSnappingInformation(_callback().Select(t => new MuralSnappingInformation(t)).Cast<ISnappingInformation>());
	}
}
