/*
 * Binds the generic rectangular-object location command to room objects. The location goes to the
 * base constructor, and GetMoveResizeCommand wraps the object and position info in a
 * RoomObjectMoveResizeCommand.
 */
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.ViewModel.Commands.Shared;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.Sani
{
	internal class USetRoomObjectLocation : USetRectangularObjectLocation<RoomObject>
	{
		public USetRoomObjectLocation()
		{
		}

		public USetRoomObjectLocation(Distance3 location) : base(location)
		{
		}

		protected override CommandBase GetMoveResizeCommand(RoomObject boxObject, BoxObjectPositionInfo info)
		{
			return new RoomObjectMoveResizeCommand(boxObject, info);
		}
	}
}
