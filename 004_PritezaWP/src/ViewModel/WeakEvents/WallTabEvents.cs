/*
 * Lists the wall tab's weak events that WallTabStates raises through UiProxy. The two input-state
 * events and WallHeightChangedEvent fire only on real changes. The length, thickness, close-room
 * and orthogonal-mode events fire on every set.
 */
using System;
using Alpha;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.WeakEvents
{
    public class WallTabEvents
    {
        public readonly WeakEvent<Action<bool>> WallLengthInputStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> WallThicknessInputStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<Distance>> WallLengthChangedEvent = new WeakEvent<Action<Distance>>();

        public readonly WeakEvent<Action<Distance>> WallThicknessChangedEvent = new WeakEvent<Action<Distance>>();

        public readonly WeakEvent<Action<Distance>> WallHeightChangedEvent = new WeakEvent<Action<Distance>>();

        public readonly WeakEvent<Action<bool>> WallDrawButtonStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> WallOrthogonalModeButtonStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> CloseRoomButtonStateChangedEvent = new WeakEvent<Action<bool>>();

        /// <summary>
        /// Raised from WallTabStates.WallOrthogonalModeEnabled, while
        /// WallOrthogonalModeButtonStateChangedEvent comes from WallOrthogonalModeButtonEnabled.
        /// </summary>
        public readonly WeakEvent<Action<bool>> WallOrthogonalModeButtonHeldStateChangedEvent = new WeakEvent<Action<bool>>();

        /// <summary>
        /// Fires on every set of WallDrawButtonHeld, repeats included.
        /// </summary>
        public readonly WeakEvent<Action<bool>> WallDrawButtonHeldStateChangedEvent = new WeakEvent<Action<bool>>();
    }
}
