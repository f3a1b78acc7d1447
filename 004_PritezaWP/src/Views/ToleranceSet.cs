/*
 * Groups one pick distance for each kind of selectable element: roof bevel, wall, mural, aperture,
 * room object and region. Because it is a struct, copies are independent. The constructor takes
 * the values in the same order as the fields.
 */
using GalmeRel.Measurements;

namespace Priteza.WP.Views
{
	public struct ToleranceSet
	{
		public Distance RoofBevelPickTolerance;
		public Distance WallPickTolerance;
		public Distance MuralPickTolerance;
		public Distance AperturePickTolerance;
		public Distance RoomObjectPickTolerance;
		public Distance RegionPickTolerance;
		
		public ToleranceSet(Distance roofBevelPickTolerance, Distance wallPickTolerance, Distance muralPickTolerance, Distance aperturePickTolerance, Distance roomObjectPickTolerance, Distance regionPickTolerance)
		{
			RoofBevelPickTolerance = roofBevelPickTolerance;
			WallPickTolerance = wallPickTolerance;
			MuralPickTolerance = muralPickTolerance;
			AperturePickTolerance = aperturePickTolerance;
			RoomObjectPickTolerance = roomObjectPickTolerance;
			RegionPickTolerance = regionPickTolerance;
		}
	}
}
