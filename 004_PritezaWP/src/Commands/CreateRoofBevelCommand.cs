/*
 * Adds a roof bevel, defined by its distance from the wall top and its angle, to a room as an
 * undoable command. The bevel is built once in the constructor, so Do and Undo add and remove the
 * same instance and notify the updates manager.
 */
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Commands
{
  public class CreateRoofBevelCommand : CommandBase
  {
    private readonly Room _room;

    public CreateRoofBevelCommand(Room room, Distance distanceFromWallTop, Angle angle)
    {
      _room = room;
      NewRoofBevel = new RoofBevel() { DistanceFromWallTop = distanceFromWallTop, Angle = angle };
    }

    public RoofBevel NewRoofBevel { get; private set; }

    public override void Do(CommandContext context)
    {
      _room.RoofBevels.Add(NewRoofBevel);
      context.UpdatesManager.RoofBevel.NotifyAdded(NewRoofBevel);
    }

    public override void Undo(CommandContext context)
    {
      _room.RoofBevels.Remove(NewRoofBevel);
      context.UpdatesManager.RoofBevel.NotifyRemoved(NewRoofBevel);
    }
  }
}
