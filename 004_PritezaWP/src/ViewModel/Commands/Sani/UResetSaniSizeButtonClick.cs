/*
 * Restores the selected room object's scale to its data dimensions while keeping its location and
 * rotation, as one committed RoomObjectMoveResizeCommand. With no room object selected it does
 * nothing.
 */
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.Sani
{
	internal class UResetSaniSizeButtonClick : InteractionCommand
	{
		public override void Run(UiCommandContext context)
		{
			RoomObject roomObject = context.Framework.SelectionManager.GetSelection<RoomObject>();
			if (roomObject == null)
			{
				return;
			}

			RoomObjectMoveResizeCommand command = new RoomObjectMoveResizeCommand(roomObject, new BoxObjectPositionInfo()
			{
				Location = roomObject.Position.Location,
				Rotation = roomObject.Position.Rotation,
				Scale = roomObject.Data.Dimensions
			});
			context.CommandsManager.DoAndCommit(command);
		}
	}
}
