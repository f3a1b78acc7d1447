/*
 * Adds an aperture to a room and binds it to its parent wall as an undoable command. The aperture
 * is built once in the constructor from the given data, location, rotation and dimensions, so Do
 * and Undo act on the same instance. Do adds it and a new wall-to-aperture binding, and Undo
 * removes both. Each also reports the aperture change and invalidates the parent wall.
 */
using GalmeRel.Measurements;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Apertures;
using Priteza.WP.Shared.DataModel.Bindings;

namespace Priteza.WP.Commands
{
  public class CreateApertureCommand : CommandBase
  {
    private readonly ConstructiveAperture _data;
    private readonly Distance3 _dimensions;
    private readonly Distance3 _location;
    private readonly Wall _parentWall;
    private readonly Room _room;
    private readonly Angle _rotation;
    public readonly Aperture NewAperture;
    private Binding _binding;

    public CreateApertureCommand(Room room, Distance3 apertureLocation, Distance3 apertureDimensions, ConstructiveAperture data, Angle apertureRotation, Wall parentWall)
    {
      _room = room;
      _data = data;
      _location = apertureLocation;
      _dimensions = apertureDimensions;
      _rotation = apertureRotation;
      _parentWall = parentWall;

      NewAperture = new Aperture(_data)
      {
        Position = new BoxObjectPositionInfo
        {
          Location = _location,
          Rotation = _rotation,
          Scale = _dimensions
        }
      };
    }

    public override void Do(CommandContext context)
    {
      _room.Apertures.Add(NewAperture);
      // A fresh binding is created on each Do and stored, so that Undo removes exactly that
      // binding from the room.
      _binding = new Binding(new WallBindingParent(_parentWall), new ApertureBindingChild(NewAperture));
      _room.AddBinding(_binding);

      context.UpdatesManager.Aperture.NotifyAdded(NewAperture);
      context.UpdatesManager.Wall.NotifyInvalidated(_parentWall);
    }

    public override void Undo(CommandContext context)
    {
      _room.Apertures.Remove(NewAperture);
      _room.Bindings.Remove(_binding);

      context.UpdatesManager.Aperture.NotifyRemoved(NewAperture);
      context.UpdatesManager.Wall.NotifyInvalidated(_parentWall);
    }
  }
}
