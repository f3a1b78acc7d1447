/*
 * Removes an aperture from a room as an undoable command, along with the binding that ties it to a
 * parent, if there is one. Do keeps that binding for Undo, which re-adds the aperture and the
 * binding. When the parent is a wall, both steps also invalidate that wall.
 */
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Shared.DataModel.Bindings;

namespace Priteza.WP.Commands
{
  internal class DeleteApertureCommand : CommandBase
  {
    private readonly Aperture _aperture;
    private readonly Room _room;
    private Binding _binding;

    public DeleteApertureCommand(Room room, Aperture aperture)
    {
      _aperture = aperture;
      _room = room;
    }

    public override void Do(CommandContext context)
    {
      Wall parentWall = null;
      if (_aperture.TryGetParentBinding(_room, out _binding))
      {
        parentWall = _binding.Parent.DataModelParent as Wall;
        _room.Bindings.Remove(_binding);
      }

      _room.Apertures.Remove(_aperture);
      context.UpdatesManager.Aperture.NotifyRemoved(_aperture);

      if (parentWall != null)
      {
        context.UpdatesManager.Wall.NotifyInvalidated(parentWall);
      }
    }

    public override void Undo(CommandContext context)
    {
      _room.Apertures.Add(_aperture);
      // Undo restores the binding from Do only when the aperture had been bound.
      if (_binding != null)
      {
        _room.AddBinding(_binding);
      }

      context.UpdatesManager.Aperture.NotifyAdded(_aperture);

      // The wall is read again from the saved binding, because the wall found in Do is only a
      // local and is not kept.
      var parentWall = _binding != null ? _binding.Parent.DataModelParent as Wall : null;
      if (parentWall != null)
      {
        context.UpdatesManager.Wall.NotifyInvalidated(parentWall);
      }
    }
  }
}
