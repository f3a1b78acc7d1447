/*
 * Move and resize command for a mural. The item and new position info go to the base class, and
 * both hooks only invalidate the mural so its view is rebuilt.
 */
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Commands
{
	public class MuralMoveResizeCommand : BoxPositionedItemMoveResizeCommand<Mural>
	{
		public MuralMoveResizeCommand(Mural item, BoxObjectPositionInfo newInfo) : base(item, newInfo) {}

		protected override void OnDone(CommandContext context)
		{
			context.UpdatesManager.Mural.NotifyInvalidated(Item);
		}

		protected override void OnUndone(CommandContext context)
		{
			context.UpdatesManager.Mural.NotifyInvalidated(Item);
		}
	}
}
