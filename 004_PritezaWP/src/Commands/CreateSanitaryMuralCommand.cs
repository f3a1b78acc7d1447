/*
 * Adds a sanitary mural to a room as an undoable command. The mural is built once in the
 * constructor from outer and inner shapes, sizes, height, the corner setting and metadata. Do
 * assigns the given position and adds the mural to the room's murals, Undo removes it, and both
 * report the change to the updates manager.
 */
using Priteza.Geom2D.Shapes;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Commands
{
  public class CreateSanitaryMuralCommand : CommandBase
  {
    private readonly BoxObjectPositionInfo _info;
    private readonly Room _room;

    public CreateSanitaryMuralCommand(Room room, Area outterShape, Area innerShape, float muralSize,
                                      float segmentLength, float height, bool cutCorners, BoxObjectPositionInfo info,
                                      MuralMetadata metadata)
    {
      _room = room;
      NewSanitaryMural = new SanitaryMural(metadata, outterShape, innerShape, muralSize, segmentLength, height, cutCorners);
      _info = info;
    }

    public SanitaryMural NewSanitaryMural { get; private set; }

    public override void Do(CommandContext context)
    {
      NewSanitaryMural.Position = _info;
      _room.Murals.Add(NewSanitaryMural);
      context.UpdatesManager.Mural.NotifyAdded(NewSanitaryMural);
    }

    public override void Undo(CommandContext context)
    {
      _room.Murals.Remove(NewSanitaryMural);
      context.UpdatesManager.Mural.NotifyRemoved(NewSanitaryMural);
    }
  }
}
