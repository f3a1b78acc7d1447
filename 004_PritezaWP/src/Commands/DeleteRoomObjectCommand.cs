/*
 * Removes a room object from a room as an undoable command. Do first detaches the object's parent
 * binding, if any, and keeps it. Undo then puts the object back, restores that binding and
 * notifies the updates manager of the re-added object.
 */
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Shared.DataModel.Bindings;

namespace Priteza.WP.Commands
{
  public class DeleteRoomObjectCommand : CommandBase
  {
    private readonly RoomObject _block;
    private readonly Room _room;
    private Binding _binding;

    public DeleteRoomObjectCommand(Room room, RoomObject block)
    {
      _room = room;
      _block = block;
    }

    public override void Do(CommandContext context)
    {
      if (_block.TryGetParentBinding(_room, out _binding))
      {
        _room.Bindings.Remove(_binding);
      }

      _room.Objects.Remove(_block);
      context.UpdatesManager.RoomObject.NotifyRemoved(_block);
    }

    public override void Undo(CommandContext context)
    {
      _room.Objects.Add(_block);
      if (_binding != null)
      {
        _room.AddBinding(_binding);
      }

      context.UpdatesManager.RoomObject.NotifyAdded(_block);
    }
  }
}
