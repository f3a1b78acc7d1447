/*
 * Creates a wall between two points, attached to wall knots found there, as an undoable command.
 * The constructor may reverse the endpoints. Do builds the wall once and reuses it on redo, and
 * leaves the adding and removing to WallAddRemoveHelper.
 */
using GalmeRel.Measurements;
using Priteza.WP.Commands.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;

namespace Priteza.WP.Commands
{
  public class CreateAttachedWallCommand : CommandBase
  {
    private readonly Distance2 _end;
    private readonly Room _room;
    private readonly Distance2 _start;
    private readonly Distance _thickness;
    public Wall NewWall;

    public CreateAttachedWallCommand(Room room, Distance2 start, Distance2 end, Distance thickness)
    {
      _room = room;
      _start = start;
      _end = end;
      _thickness = thickness;

      WallKnot startKnot = _room.GetWallKnotAtLocation(_start, Settings.WallKnotAttachEpsilon);
      WallKnot endKnot = _room.GetWallKnotAtLocation(_end, Settings.WallKnotAttachEpsilon);
      // The endpoints are swapped when the start lands on another wall's start knot or the end
      // lands on another wall's end knot. For example, starting at wall W's start makes the new
      // wall end there instead.
      var swapKnots = startKnot != null && object.ReferenceEquals(((WallKnot1)startKnot).Wall.StartKnot, startKnot);

      if (endKnot != null && object.ReferenceEquals(((WallKnot1)endKnot).Wall.EndKnot, endKnot))
      {
        swapKnots = true;
      }

      if (swapKnots)
      {
        _start = end;
        _end = start;
      }
    }

    public override void Do(CommandContext context)
    {
      if (NewWall == null)
      {
        NewWall = new Wall {Thickness = _thickness};
      }

      WallAddRemoveHelper.AddWall(context, _room, _start, _end, NewWall);
    }

    public override void Undo(CommandContext context)
    {
      WallAddRemoveHelper.RemoveWall(context, NewWall, _room);
    }
  }
}
