/*
 * Binds the generic rectangular-object scale command to room objects. The scale goes to the base
 * constructor, and GetMoveResizeCommand wraps the object and position info in a
 * RoomObjectMoveResizeCommand.
 */
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.ViewModel.Commands.Shared;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.Sani
{
	internal class USetRoomObjectScale : USetRectangularObjectScale<RoomObject>
	{
		public USetRoomObjectScale()
		{
		}

		public USetRoomObjectScale(Distance3 scale) : base(scale)
		{
		}

		protected override CommandBase GetMoveResizeCommand(RoomObject boxObject, BoxObjectPositionInfo info)
		{
			return new RoomObjectMoveResizeCommand(boxObject, info);
		}
	}
}
