/*
 * Places a new mural made by the factory into a room at a given location and rotation, as an
 * undoable command. The mural is created once in the constructor. Do sets its position and adds
 * it, Undo removes it, and each reports the change to the updates manager.
 */
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views;

namespace Priteza.WP.Commands
{
  public class CreateBlockCommand : CommandBase
  {
    private readonly Distance3 _location;
    private readonly Room _room;
    private readonly Angle _rotation;

    /// <summary>
    /// Only the location and rotation of the position are used; its scale is not passed on.
    /// </summary>
    public CreateBlockCommand(Room room, BoxObjectPositionInfo position, MuralFactory factory) : this(room, position.Location, position.Rotation, factory)
    {
    }

    public CreateBlockCommand(Room room, Distance3 blockLocation, Angle blockRotation, MuralFactory factory)
    {
      NewBlock = factory.CreateMural(false);
      _room = room;
      _location = blockLocation;
      _rotation = blockRotation;
    }

    public Mural NewBlock
    {
      get;
      private set;
    }

    public override void Do(CommandContext context)
    {
      NewBlock.Position.Location = _location;
      NewBlock.Position.Rotation = _rotation;
      _room.Murals.Add(NewBlock);
      context.UpdatesManager.Mural.NotifyAdded(NewBlock);
    }

    public override void Undo(CommandContext context)
    {
      _room.Murals.Remove(NewBlock);
      context.UpdatesManager.Mural.NotifyRemoved(NewBlock);
    }
  }
}
