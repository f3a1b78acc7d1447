/*
 * Removes a mural from a room as an undoable command. Do first removes the mural's parent binding,
 * if it has one, and keeps it. Undo then adds the mural back and restores that binding before
 * notifying the updates manager.
 */
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Shared.DataModel.Bindings;

namespace Priteza.WP.Commands
{
  public class DeleteMuralCommand : CommandBase
  {
    private readonly Mural _mural;
    private readonly Room _room;
    private Binding _binding;

    public DeleteMuralCommand(Room room, Mural mural)
    {
      _room = room;
      _mural = mural;
    }

    public override void Do(CommandContext context)
    {
      if (_mural.TryGetParentBinding(_room, out _binding))
      {
        _room.Bindings.Remove(_binding);
      }

      _room.Murals.Remove(_mural);
      context.UpdatesManager.Mural.NotifyRemoved(_mural);
    }

    public override void Undo(CommandContext context)
    {
      _room.Murals.Add(_mural);
      if (_binding != null)
      {
        _room.AddBinding(_binding);
      }

      context.UpdatesManager.Mural.NotifyAdded(_mural);
    }
  }
}
