/*
 * Builds socket snapping: each GetSnapping call reads the room objects from the callback and pairs
 * each with the coordinate space fixed at construction, grouping the results in a composite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Snapping.SnappingInformation;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping.Factories
{
	internal class SocketSnappingFactory : SnappingFactoryBase
	{
		private readonly Func<IEnumerable<RoomObject>> _roomObjects;
		private readonly CoordinateSpace2d _space;

		public SocketSnappingFactory(Func<IEnumerable<RoomObject>> toolCallback, CoordinateSpace2d space)
		{
			_roomObjects = toolCallback;
			_space = space;
			Name = "Socket snapping";
		}

		public override ISnappingInformation GetSnapping()
		{
			// The callback is called once per GetSnapping; the composite receives a deferred
			// sequence over its result.
			var objects = _roomObjects();
			return new CompositeSnappingInformation(
					objects
					.Select(t => new SocketSnappingInformation(t,_space))
					.Cast<ISnappingInformation>()
				);
		}
	}
}
