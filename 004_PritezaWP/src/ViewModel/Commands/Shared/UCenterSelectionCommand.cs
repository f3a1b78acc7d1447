/*
 * Dispatches centring to the matching command for what is selected: a mural, a room object or an
 * aperture.
 */
namespace Priteza.WP.ViewModel.Commands.Shared
{
	public class UCenterSelectionCommand : InteractionCommand
	{
		public override void Run(UiCommandContext context)
		{
			// These are separate ifs, not else-ifs, so every matching selection type runs its own
			// centring command, in mural, room object, aperture order.
			if (context.Framework.SelectionManager.GetSelection<Priteza.WP.Shared.DataModel.Mural>() != null)
			{
				new UCenterSelectedBlockCommand().Run(context);
			}

			if (context.Framework.SelectionManager.GetSelection<Priteza.WP.Shared.DataModel.RoomObject>() != null)
			{
				new UCenterSelectedRoomObjectCommand().Run(context);
			}

			if (context.Framework.SelectionManager.GetSelection<Priteza.WP.Shared.DataModel.Aperture>() != null)
			{
				new RightPanel.Shared.UCenterSelectedApertureCommand().Run(context);
			}
		}
	}
}
