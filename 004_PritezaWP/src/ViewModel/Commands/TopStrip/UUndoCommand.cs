/*
 * Forwards an undo request to the context's commands manager, with no checks.
 */
namespace Priteza.WP.ViewModel.Commands.TopStrip
{
	class UUndoCommand : InteractionCommand
	{
		public override void Run(UiCommandContext context)
		{
			context.CommandsManager.Undo();
		}
	}
}
