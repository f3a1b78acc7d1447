/*
 * Removes a roof bevel from a room as an undoable command, then invalidates the geometry around
 * it. Do reads the parent wall before removing the binding and passes it to Invalidate. Undo
 * restores the bevel and its binding first, so Invalidate can look the wall up itself. Invalidate
 * refreshes that wall, its next and previous walls together with their bound bevels, and the
 * room's ceiling.
 */
using System.Linq;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.DataModel;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Shared.DataModel.Bindings;

namespace Priteza.WP.Commands
{
  public class DeleteRoofBevelCommand : CommandBase
  {
    private readonly Room _room;
    private readonly RoofBevel _roofBevel;
    private Binding _binding;

    public DeleteRoofBevelCommand(Room room, RoofBevel roofBevel)
    {
      _room = room;
      _roofBevel = roofBevel;
    }

    public override void Do(CommandContext context)
    {
      var parentWall = _roofBevel.GetParentOfType<Wall>(_room);

      if (_roofBevel.TryGetParentBinding(_room, out _binding))
      {
        _room.Bindings.Remove(_binding);
      }

      _room.RoofBevels.Remove(_roofBevel);
      context.UpdatesManager.RoofBevel.NotifyRemoved(_roofBevel);
      Invalidate(context, parentWall);
    }

    public override void Undo(CommandContext context)
    {
      _room.RoofBevels.Add(_roofBevel);
      if (_binding != null)
      {
        _room.AddBinding(_binding);
      }
      
      context.UpdatesManager.RoofBevel.NotifyAdded(_roofBevel);
      Invalidate(context);
    }

    /// <summary>
    /// When no wall is given, the parent is looked up from the room; in Undo this happens after the
    /// binding has been re-added.
    /// </summary>
    private void Invalidate(CommandContext context, Wall parentWall = null)
    {
      if (parentWall == null)
      {
        parentWall = _roofBevel.GetParentOfType<Wall>(_room);
      }
      context.UpdatesManager.Wall.NotifyInvalidated(parentWall);
      var nextWall = parentWall.NextWall();
      var prevWall = parentWall.PreviousWall();
      if (nextWall != null)
      {
        context.UpdatesManager.Wall.NotifyInvalidated(nextWall);
        // A null list of bound bevels is treated as empty.
        foreach (var roofBevel in nextWall.GetBoundChildren<RoofBevel>(_room)??Enumerable.Empty<RoofBevel>())
        {
          context.UpdatesManager.RoofBevel.NotifyInvalidated(roofBevel);
        }
      }
      if (prevWall != null)
      {
        context.UpdatesManager.Wall.NotifyInvalidated(prevWall);
        foreach (var roofBevel in prevWall.GetBoundChildren<RoofBevel>(_room)??Enumerable.Empty<RoofBevel>())
        {
          context.UpdatesManager.RoofBevel.NotifyInvalidated(roofBevel);
        }
      }
      context.UpdatesManager.Ceiling.NotifyInvalidated(_room.Ceiling);
    }
  }
}
