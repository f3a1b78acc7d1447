/*
 * Forwards save and open dialog actions to the owner, including cancel buttons, room serialization
 * and deserialization, and floor plan rendering and saving.
 */
using System;
using System.IO;
using Priteza.WP.ViewModel.Commands.SaveUI;
using Priteza.WP.Shared;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Actions {
  public class SaveUIActions {
    private readonly UiCommandContext _context;
    private readonly UiProxy _owner;

    public SaveUIActions(UiProxy owner, UiCommandContext context) {
      _owner = owner;
      _context = context;
    }

    public void OnSaveButtonClick() {
      _owner.RunAndLog(new USaveButtonClick());
    }

    public void OnSaveUICancelButtonClick() {
      _owner.RunAndLog(new USaveUICancelButtonClick());
    }

    public void OnOpenUICancelButtonClick() {
      _owner.RunAndLog(new UOpenUICancelButtonClick());
    }

    /// <summary>
    /// The texture is not returned here. onDone is handed to UGetFloorPlan together with sizeSize,
    /// so callers receive the result only through that callback.
    /// </summary>
    public void GetFloorPlan(int sizeSize, Action<ITexture> onDone) {
      _owner.RunAndLog(new UGetFloorPlan(sizeSize, onDone));
    }

    /// <summary>
    /// The MemoryStream result likewise comes back only through onDone, which is passed on with
    /// paperSize.
    /// </summary>
    public void SaveFloorPlan(Distance2 paperSize, Action<MemoryStream> onDone) {
      _owner.RunAndLog(new USaveFloorPlan(paperSize, onDone));
    }

    /// <summary>
    /// Unlike the floor plan methods, this takes no callback, so the serialized room is not
    /// delivered through this class.
    /// </summary>
    public void RequestSerializedRoom() {
      _owner.RunAndLog(new UGetSerializedRoom());
    }

    public void DeserializeRoom(byte[] data) {
      _owner.RunAndLog(new UOpenSerializedRoom(data));
    }
  }
}
