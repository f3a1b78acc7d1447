/*
 * Builds preset Camera positions for a Room: one top-down view, four side views and one at the
 * room's center. The top view centers on the room's top-view wall bounds and rises above them.
 * Each side view starts at the top-view room center and moves out along X or Y by the wall height
 * plus the room's extent on that axis. Tilt is 0 and pan is set per side. Every camera uses
 * Settings.DefaultFieldOfView.
 */
using System;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Views.ThreeD
{
	public static class ViewpointHelper
	{
		public static Camera GetTopViewpoint(Room room)
		{
			var roomBounds = room.GetTopViewWallBounds();

			// When GetTopViewWallBounds returns null, the center falls back to Distance2.Zero and
			// the dimension to 0, so the camera sits at 1.2 times the wall height above the
			// origin.
			var roomCenter = roomBounds != null ? roomBounds.GetCenter() : Distance2.Zero;
			var wallHeight = room.WallHeight.ToMM();
			var roomDimension = roomBounds != null ? Math.Max(roomBounds.Width().ToMM(), roomBounds.Height().ToMM()) : 0f;
			// Holds the larger side of the bounds as it stands.
			var roomHalfDiag = roomDimension;
			var h = wallHeight + roomHalfDiag;
			// Example: walls 2500 mm and bounds of 4000 by 3000 give h = 6500, so the camera is
			// placed 7800 up over the bounds center.
			Float3 pt = new Float3(roomCenter.ToMM(), h*1.2f);

			Camera cam = new Camera()
			{
				FieldOfView = Settings.DefaultFieldOfView,
				Location = pt,
				Tilt = Angle.FromDegrees(89.9f),
			};

			return cam;
		}
		public static Camera GetLeftViewPoint(Room room)
		{
			Float3 roomCenter = room.GetTopViewRoomCenter().ToNativeUnits();
			var wallHeight = room.WallHeight.ToMM();
			Float2 roomDimension = GetRoomDimensions(room);
			// Left and right views use the X extent. Example: walls 2500 and width 4000 put the
			// camera 6500 to the left of the center at the center's height.
			var defaultVisibilityRange = wallHeight + roomDimension.X;
			var point = new Float3(roomCenter.X - defaultVisibilityRange, roomCenter.Y, roomCenter.Z);

			Camera cam = new Camera()
			{
				FieldOfView = Settings.DefaultFieldOfView,
				Location = point,
				Tilt = Angle.FromDegrees(0),
				Pan = Angle.FromDegrees(90F),
			};

			return cam;
		}

		public static Camera GetRightViewPoint(Room room)
		{
			Float3 roomCenter = room.GetTopViewRoomCenter().ToNativeUnits();
			var wallHeight = room.WallHeight.ToMM();
			Float2 roomDimension = GetRoomDimensions(room);
			var defaultVisibilityRange = wallHeight + roomDimension.X;
			var point = new Float3(roomCenter.X + defaultVisibilityRange, roomCenter.Y, roomCenter.Z);

			Camera cam = new Camera()
			{
				FieldOfView = Settings.DefaultFieldOfView,
				Location = point,
				Tilt = Angle.FromDegrees(0),
				Pan = Angle.FromDegrees(-90F),
			};

			return cam;
		}

		public static Camera GetBackViewPoint(Room room)
		{
			Float3 roomCenter = room.GetTopViewRoomCenter().ToNativeUnits();
			var wallHeight = room.WallHeight.ToMM();
			Float2 roomDimension = GetRoomDimensions(room);
			var defaultVisibilityRange = wallHeight + roomDimension.Y;
			var point = new Float3(roomCenter.X, roomCenter.Y - defaultVisibilityRange, roomCenter.Z);

			Camera cam = new Camera()
			{
				FieldOfView = Settings.DefaultFieldOfView,
				Location = point,
				Tilt = Angle.FromDegrees(0),
				Pan = Angle.FromDegrees(180),
			};

			return cam;			
		}

		public static Camera GetFrontViewPoint(Room room)
		{
			Float3 roomCenter = room.GetTopViewRoomCenter().ToNativeUnits();
			var wallHeight = room.WallHeight.ToMM();
			Float2 roomDimension = GetRoomDimensions(room);
			var defaultVisibilityRange = wallHeight + roomDimension.Y;
			var point = new Float3(roomCenter.X, roomCenter.Y + defaultVisibilityRange, roomCenter.Z);

			Camera cam = new Camera()
			{
				FieldOfView = Settings.DefaultFieldOfView,
				Location = point,
				Tilt = Angle.FromDegrees(0),
				Pan = Angle.FromDegrees(0),
			};

			return cam;			
		}

		public static Camera GetCenterViewPoint(Room room)
		{
			Float3 roomCenter = room.GetTopViewRoomCenter().ToNativeUnits();

			return new Camera
			{
				FieldOfView = Settings.DefaultFieldOfView,
				Location = roomCenter,
				Tilt = Angle.FromDegrees(0),
				Pan = Angle.FromDegrees(0)
			};
		}

		/// <summary>
		/// Width and height of the top-view wall bounds in native units. Left and right views read
		/// X and front and back views read Y. Unlike GetTopViewpoint, there is no null fallback
		/// here.
		/// </summary>
		private static Float2 GetRoomDimensions(Room room)
		{
			var outerRect = room.GetTopViewWallBounds();
			return outerRect.GetDimensions().ToNativeUnits();
		}
	}
}
