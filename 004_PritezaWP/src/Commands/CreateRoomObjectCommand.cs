/*
 * Adds a room object to a room as an undoable command. The object is built once in the
 * constructor, so Do and Undo act on the same instance.
 */
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Commands
{
  public class CreateRoomObjectCommand : CommandBase
  {
    private readonly BoxObjectPositionInfo _info;
    private readonly Room _room;
    private readonly RoomObjectData _roomObjectData;
    public RoomObject NewRoomObject;

    public CreateRoomObjectCommand(Room room, BoxObjectPositionInfo info, RoomObjectData roomObjectData)
    {
      _room = room;
      _info = info;
      _roomObjectData = roomObjectData;

      NewRoomObject = new RoomObject(_roomObjectData);
      // Location and rotation come from the given position, but the scale comes from the object
      // data's dimensions, so any scale in info is dropped.
      var posInfo = new BoxObjectPositionInfo() { Location = _info.Location, Rotation = _info.Rotation, Scale = _roomObjectData.Dimensions };
      NewRoomObject.Position = posInfo;
    }

    public override void Do(CommandContext context)
    {
      _room.Objects.Add(NewRoomObject);
      context.UpdatesManager.RoomObject.NotifyAdded(NewRoomObject);
    }

    public override void Undo(CommandContext context)
    {
      _room.Objects.Remove(NewRoomObject);
      context.UpdatesManager.RoomObject.NotifyRemoved(NewRoomObject);
    }
  }
}
