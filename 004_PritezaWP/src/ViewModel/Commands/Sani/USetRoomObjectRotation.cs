/*
 * Binds the generic rectangular-object rotation command to room objects. The angle goes to the
 * base constructor, and GetMoveResizeCommand wraps the object and position info in a
 * RoomObjectMoveResizeCommand.
 */
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.ViewModel.Commands.Shared;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.Sani
{
	internal class USetRoomObjectRotation : USetRectangularObjectRotation<RoomObject>
	{
		public USetRoomObjectRotation()
		{
		}

		public USetRoomObjectRotation(Angle rotation) : base(rotation)
		{
		}

		protected override CommandBase GetMoveResizeCommand(RoomObject boxObject, BoxObjectPositionInfo info)
		{
			return new RoomObjectMoveResizeCommand(boxObject, info);
		}
	}
}
