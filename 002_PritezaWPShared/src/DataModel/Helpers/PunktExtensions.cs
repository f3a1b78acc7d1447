/*
 * Maps a socket location, measured from a corner of the object's data dimensions, to a point
 * relative to the object's centre. The point is stretched by the ratio of actual to data
 * dimensions and rotated about Z; the world version adds the object's location.
 */
using GalmeRel;

namespace Priteza.WP.Shared.DataModel.Helpers
{
	public static class PunktExtensions
	{
		public static Float3 GetWorldSocketPosition(this Punkt socket, RoomObject ro)
		{
			var dimensions = ro.GetDimensions().ToNativeUnits();
			var scale = dimensions/ro.Data.Dimensions.ToNativeUnits();
			var local = socket.Location - ro.Data.Dimensions.ToNativeUnits()/2;
			local = local*scale;
			local = local.RotateAround(Float3.UnitZ, ro.Position.Rotation);
			var globalPos = ro.Position.Location.ToNativeUnits() + local;

			return globalPos;
		}

		public static Float3 GetRelativeSocketPosition(this Punkt socket, RoomObject ro)
		{
			var dimensions = ro.GetDimensions().ToNativeUnits();
			var scale = dimensions/ro.Data.Dimensions.ToNativeUnits();
			var local = socket.Location - ro.Data.Dimensions.ToNativeUnits()/2;
			local = local*scale;
			local = local.RotateAround(Float3.UnitZ, ro.Position.Rotation);
			return local;
		}
	}
}
