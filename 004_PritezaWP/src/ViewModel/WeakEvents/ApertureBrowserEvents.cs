/*
 * Groups the weak events for the aperture browser. A selection change carries one ApertureInfo,
 * and a completed download delivers the whole ApertureInfo array at once. The dialog is shown and
 * hidden through separate parameterless events.
 */
using System;
using Alpha;
using Priteza.WP.Shared.WebProtocol.Apertures;

namespace Priteza.WP.ViewModel.WeakEvents
{
    public class ApertureBrowserEvents
    {
        public readonly WeakEvent<Action<ApertureInfo>> ApertureSelectionChangedEvent =
            new WeakEvent<Action<ApertureInfo>>();

        public readonly WeakEvent<Action<bool>> ApertureSelectionOkButtonStateChangeEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action> DisplayApertureBrowserDialog = new WeakEvent<Action>();

        public readonly WeakEvent<Action<ApertureInfo[]>> ApertureDataDownloadCompleteEvent = new WeakEvent<Action<ApertureInfo[]>>();

        public readonly WeakEvent<Action> RequestSelectApertureDialogHideEvent = new WeakEvent<Action>();
    }
}
