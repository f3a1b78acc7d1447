/*
 * Move and resize command for a room object. The item and new position info go to the base class,
 * and both hooks only invalidate the room object after each change.
 */
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Commands
{
	public class RoomObjectMoveResizeCommand : BoxPositionedItemMoveResizeCommand<RoomObject>
	{
		public RoomObjectMoveResizeCommand(RoomObject item, BoxObjectPositionInfo newInfo) : base(item, newInfo) {}

		protected override void OnDone(CommandContext context)
		{
			context.UpdatesManager.RoomObject.NotifyInvalidated(Item);
		}

		protected override void OnUndone(CommandContext context)
		{
			context.UpdatesManager.RoomObject.NotifyInvalidated(Item);
		}
	}
}
