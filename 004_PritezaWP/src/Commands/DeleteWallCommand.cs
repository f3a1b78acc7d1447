/*
 * Deletes a wall as an undoable command. Do saves and removes each child binding of the wall, then
 * lets WallAddRemoveHelper remove the wall. Undo restores those bindings and re-adds the same wall
 * between its knots' current locations.
 */
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.WP.Commands.Helpers;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Shared.DataModel.Bindings;

namespace Priteza.WP.Commands
{
  public class DeleteWallCommand : CommandBase
  {
    public readonly Wall Wall;
    private readonly Room _room;
    private List<Binding> _bindings;

    public DeleteWallCommand(Room room, Wall wall)
    {
      _room = room;
      Wall = wall;
    }

    public override void Do(CommandContext context)
    {
      _bindings = Wall.GetChildBindings(_room).ToList();
      foreach (var binding in _bindings)
      {
        _room.Bindings.Remove(binding);
      }

      WallAddRemoveHelper.RemoveWall(context, Wall, _room);
    }

    public override void Undo(CommandContext context)
    {
      var wall = Wall;
      // Undo depends on Do having run first, because _bindings is filled only there.
      foreach (var binding in _bindings)
      {
        _room.AddBinding(binding);
      }

      WallAddRemoveHelper.AddWall(context, _room, wall.StartKnot.Location, wall.EndKnot.Location, wall);
    }
  }
}
