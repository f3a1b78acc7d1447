/*
 * Groups the mural tab's weak events. Bool events cover the create button's held and enabled
 * states and each input's enabled state. Value events carry position, scale and rotation.
 */
using System;
using Alpha;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.WeakEvents
{
    public class MuralTabEvents
    {
        public readonly WeakEvent<Action<bool>> MuralCreateButtonHeldStateChagedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> MuralCreateButtonStateChanged = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> MuralPositionInputStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> MuralScaleInputStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> MuralRotationInputStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<Distance3>> MuralPositionChangeEvent = new WeakEvent<Action<Distance3>>();

        /// <summary>
        /// Scale uses Distance3, the same payload type as position, so each arrives as one value
        /// per call.
        /// </summary>
        public readonly WeakEvent<Action<Distance3>> MuralScaleChangeEvent = new WeakEvent<Action<Distance3>>();

        public readonly WeakEvent<Action<Angle>> MuralRotationChangeEvent = new WeakEvent<Action<Angle>>();
    }
}
