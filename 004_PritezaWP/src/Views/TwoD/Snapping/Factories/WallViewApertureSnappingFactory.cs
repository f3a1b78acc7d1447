/*
 * Two snapping factories for a wall view. One turns the apertures returned by a supplied callback
 * into a composite of aperture snapping information; the other wraps the wall and room assigned to
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Snapping.SnappingInformation;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping.Factories
{
    public class WallViewApertureSnappingFactory : SnappingFactoryBase
    {
	    private readonly Func<IEnumerable<Aperture>> _callback;
	    private readonly Func<CoordinateSpace2d> _coordinateSpaceGetter;

	    public WallViewApertureSnappingFactory(Func<IEnumerable<Aperture>> toolCallback, Func<CoordinateSpace2d> coordinateSpaceGetter)
	    {
		    _callback = toolCallback;
		    _coordinateSpaceGetter = coordinateSpaceGetter;
		    Name = "Aperture snapping";
	    }

	    public override ISnappingInformation GetSnapping()
        {
	        // The callback and the coordinate-space getter are called again on each request, the
	        // getter inside the per-aperture projection, so results follow the current state.
	        return new CompositeSnappingInformation(_callback().Select(t => new WallViewApertureSnappingInformation(t, _coordinateSpaceGetter.Invoke())).Cast<ISnappingInformation>());
        }
    }


    public class WallViewWallSnappingFactory : SnappingFactoryBase
    {
	    public WallViewWallSnappingFactory()
	    {
		    Name = "Wall snapping";
	    }

		public Room Room { private get; set; }

	    public Wall Wall { private get; set; }
	    
		public override ISnappingInformation GetSnapping()
        {
            // Passes whatever Wall and Room were last assigned, null for either one that was never
            // set.
            return new WallViewWallSnappingInformation(Wall, Room);
        }
    }
}
