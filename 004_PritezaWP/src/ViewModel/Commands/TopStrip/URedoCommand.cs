/*
 * Forwards a redo request to the context's commands manager, with no checks.
 */
namespace Priteza.WP.ViewModel.Commands.TopStrip
{
	class URedoCommand : InteractionCommand
    {
		public override void Run(UiCommandContext context)
		{
			context.CommandsManager.Redo();
		}
	}
}
