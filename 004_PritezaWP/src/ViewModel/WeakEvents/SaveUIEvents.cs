/*
 * Groups weak events for saving and opening rooms. Raw byte arrays carry room data, and saving
 * pairs the bytes with an ITexture. Each show event hands over a callbacks object, while its hide
 * counterpart carries nothing.
 */
using System;
using Alpha;
using Priteza.WP.Shared;

namespace Priteza.WP.ViewModel.WeakEvents
{
    public class SaveUIEvents
    {
        public readonly WeakEvent<Action<byte[], ITexture>> SaveDataToFileEvent =
            new WeakEvent<Action<byte[], ITexture>>();

        public readonly WeakEvent<Action<byte[]>> RecieveRoomDataEvent = new WeakEvent<Action<byte[]>>();

        public readonly WeakEvent<Action<SaveRoomUICallbacks>> ShowSaveUIEvent = new WeakEvent<Action<SaveRoomUICallbacks>>();

        public readonly WeakEvent<Action> HideSaveUIEvent = new WeakEvent<Action>();

        public readonly WeakEvent<Action<OpenRoomUICallbacks>> ShowOpenUIEvent = new WeakEvent<Action<OpenRoomUICallbacks>>();

        public readonly WeakEvent<Action> HideOpenUIEvent = new WeakEvent<Action>();
    }
}
