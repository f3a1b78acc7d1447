/*
 * Holds the Sani tab's weak events. One bool event covers all inputs and another covers only
 * rotation. Size and position arrive as Distance3 and rotation as Angle.
 */
using System;
using Alpha;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.WeakEvents
{
    public class SaniTabEvents
    {
        public readonly WeakEvent<Action<bool>> SaniAllInputsStateChangeEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> SaniRotationInputStateChangeEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<Distance3>> SaniObjectSizeChangeEvent = new WeakEvent<Action<Distance3>>();

        public readonly WeakEvent<Action<Distance3>> SaniObjectPositionChangeEvent = new WeakEvent<Action<Distance3>>();

        public readonly WeakEvent<Action<Angle>> SaniObjectRotationChangeEvent = new WeakEvent<Action<Angle>>();
    }
}
