/*
 * Holds front and back area shapes for one contour.
 */
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel
{
	public class CapBuildingContour
	{
		public Priteza.Geom2D.Shapes.Area Front;
		public Priteza.Geom2D.Shapes.Area Back;
	}
}
