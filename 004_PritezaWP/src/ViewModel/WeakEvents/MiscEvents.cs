/*
 * Collects weak events that belong to no single panel. Several come in show/hide pairs: dialog
 * display and hide, loading banner display and hide, and help tip show and hide. 2D and 3D UI each
 * have their own parameterless event. The show side carries its payload (DialogParameters or a
 * string), while the hide side carries none.
 */
using System;
using Alpha;

namespace Priteza.WP.ViewModel.WeakEvents
{
    public class MiscEvents
    {
        /// <summary>
        /// Reports the height as a raw float, not as a Distance like the tab events.
        /// </summary>
        public readonly WeakEvent<Action<float>> CameraHeightChanged = new WeakEvent<Action<float>>();

        public readonly WeakEvent<Action<bool>> CenterSelectedObjectButtonStateChanged =
            new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> DeleteButtonStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action> HideHelpTip = new WeakEvent<Action>();

        public readonly WeakEvent<Action<bool>> MainUiVisibilityChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action> OnViewPointChangedEvent = new WeakEvent<Action>();

        public readonly WeakEvent<Action<DialogParameters>> RequestDialogDisplayEvent = new WeakEvent<Action<DialogParameters>>();

        public readonly WeakEvent<Action> RequestHideDialogEvent = new WeakEvent<Action>();

        public readonly WeakEvent<Action<string>> RequestLoadingBannerDisplayEvent = new WeakEvent<Action<string>>();

        public readonly WeakEvent<Action> RequestLoadingBannerHideEvent = new WeakEvent<Action>();

        public readonly WeakEvent<Action> Show2DUi = new WeakEvent<Action>();

        public readonly WeakEvent<Action> Show3DUi = new WeakEvent<Action>();

        public readonly WeakEvent<Action<string>> ShowHelpTip = new WeakEvent<Action<string>>();

        public readonly WeakEvent<Action> ShowAssignToAllWallsHint = new WeakEvent<Action>();

        /// <summary>
        /// Parameterless signals such as this one, DocumentContentsChanged and ExitApplication
        /// carry no data, so handlers must query the current state themselves.
        /// </summary>
        public readonly WeakEvent<Action> EscapeKeyHandledInCore = new WeakEvent<Action>();

        public readonly WeakEvent<Action> DocumentContentsChanged = new WeakEvent<Action>();

        public readonly WeakEvent<Action> ExitApplication = new WeakEvent<Action>();
    }
}
