/*
 * Ruler tool for the region view, built on the shared wall/floor ruler with grid snapping added.
 */
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using Priteza.WP.Views.TwoD.Universal.WallFloor;

namespace Priteza.WP.Views.TwoD.RegionView.Behaviors
{
	public class RulerBehavior : global::Priteza.WP.Views.TwoD.Universal.WallFloor.RulerBehavior<Priteza.WP.Views.TwoD.RegionView.RegionView>
	{
		public RulerBehavior()
		{
			RegisterSnapping(new GridSnappingFactory());
		}
	}
}
