using System;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;

namespace Priteza.WP.Commands
{
  /// <summary>
  /// Should be used to move/resize an Aperture, as it also updates the bindings of the Aperture.
  /// </summary>
  public class ApertureMoveResizeCommand : BoxPositionedItemMoveResizeCommand<Aperture>
  {
    private readonly Room _room;
    private Binding _oldBinding;

    /// <summary>
    /// The room is kept because the aperture's binding lives in the room's binding list, not on the
    /// aperture.
    /// </summary>
    public ApertureMoveResizeCommand(Room room, Aperture item, BoxObjectPositionInfo newInfo) : base(item, newInfo)
    {
      _room = room;
    }

    #region Overrides of BoxPositionedItemMoveResizeCommand<Aperture>

    
    /// <summary>
    /// Runs after the base class has applied the new position. Only an aperture that is already
    /// bound gets rebound to the wall nearest its new location.
    /// </summary>
    protected override void OnDone(CommandContext context)
    {
      Binding oldBinding;

      if (Item.TryGetParentBinding(_room, out oldBinding))
      {
        // The old binding is kept so Undo can restore it. When the aperture was unbound, this
        // stays null.
        _oldBinding = oldBinding;
        _room.Bindings.Remove(oldBinding);

        Wall wall;

        // The wall is searched from the XY location only. If no wall is found, this throws after
        // the old binding has already been removed.
        if (!_room.TryGetNearestWall(NewInfo.Location.XY(), out wall))
        {
          throw new InvalidOperationException("Received position is invalid to construct a new binding.");
        }

        // Fit aperture to wall top and bottom

        Item.Position.Scale = Item.Position.Scale.SetY(wall.Thickness);

        // Construct a new binding 

        var newBinding = new Binding(new WallBindingParent(wall), new ApertureBindingChild(Item));

        _room.AddBinding(newBinding);
        context.UpdatesManager.Wall.NotifyInvalidated(wall);
      }

      context.UpdatesManager.Aperture.NotifyInvalidated(Item);
    }

    protected override void OnUndone(CommandContext context)
    {
      Binding oldBinding = null;
      
      if (_oldBinding != null && !Item.TryGetParentBinding(_room, out oldBinding))
      {
        throw new InvalidOperationException("The item was not bound correctly!");
      }

      if (_oldBinding != null)
      {
        // Any binding present at this point is removed and the stored one is added back. When
        // _oldBinding is null, the aperture was unbound and its bindings are left untouched.
        _room.Bindings.Remove(oldBinding);
        _room.AddBinding(_oldBinding);

        // Only the restored wall is invalidated. The wall the aperture was moved to is not.
        var wall = _oldBinding.Parent.DataModelParent as Wall;

        if (wall != null)
        {
          context.UpdatesManager.Wall.NotifyInvalidated(wall);
        }
      }
      
      context.UpdatesManager.Aperture.NotifyInvalidated(Item);
    }

    #endregion
  }
}
