/*
 * Holds the material tab's weak events: one bool event toggles the input field, an Angle event
 * carries the angle value, and offset and size each travel as a single Distance2.
 */
using System;
using Alpha;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.WeakEvents
{
    public class MaterialTabEvents
    {
        public readonly WeakEvent<Action<Angle>> MaterialAngleInputValueChangedEvent = new WeakEvent<Action<Angle>>();

        public readonly WeakEvent<Action<bool>> MaterialInputFieldStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<Distance2>> MaterialOffsetInputValueChangedEvent =
            new WeakEvent<Action<Distance2>>();

        public readonly WeakEvent<Action<Distance2>> MaterialSizeDistanceInputValueChangedEvent =
            new WeakEvent<Action<Distance2>>();
    }
}
