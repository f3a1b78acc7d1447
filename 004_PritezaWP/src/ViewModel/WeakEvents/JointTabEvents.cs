/*
 * Holds the joint tab's weak events: one bool event toggles the input field, and separate Distance
 * events carry the inside and outside tiling distances.
 */
using System;
using Alpha;
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.WeakEvents
{
    public class JointTabEvents
    {
        public readonly WeakEvent<Action<bool>> JointInputFieldStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<Distance>> TilingInsideDistanceInputValueChangedEvent =
            new WeakEvent<Action<Distance>>();

        public readonly WeakEvent<Action<Distance>> TilingOutsideDistanceInputValueChangedEvent =
            new WeakEvent<Action<Distance>>();
    }
}
