/*
 * Adds a free mural, built once from metadata, shape and coordinate space, to a room as an
 * undoable command. Do assigns the given position and adds the mural, Undo removes it, and both
 * notify the updates manager.
 */
using Priteza.Geom2D.Shapes;
using GalmeRel;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Commands
{
  public class CreateFreeMuralCommand : CommandBase
  {
    private readonly BoxObjectPositionInfo _info;
    private readonly Room _room;

    public CreateFreeMuralCommand(Room room,
                                      Area shape, BoxObjectPositionInfo info, MuralMetadata metadata,
                                      CoordinateSpace2d space)
    {
      _room = room;
      // Building the mural here means a redo re-adds the same instance.
      NewFreeMural = new FreeMural(metadata, shape, space);
      _info = info;
    }

    public FreeMural NewFreeMural
    {
      get;
      private set;
    }

    public override void Do(CommandContext context)
    {
      NewFreeMural.Position = _info;
      _room.Murals.Add(NewFreeMural);
      context.UpdatesManager.Mural.NotifyAdded(NewFreeMural);
    }

    public override void Undo(CommandContext context)
    {
      _room.Murals.Remove(NewFreeMural);
      context.UpdatesManager.Mural.NotifyRemoved(NewFreeMural);
    }
  }
}
