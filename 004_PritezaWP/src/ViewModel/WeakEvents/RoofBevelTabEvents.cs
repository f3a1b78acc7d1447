/*
 * Holds the roof bevel tab's weak events: one bool event for the input state, depth and mounting
 * height as Distance values, and the angle as an Angle.
 */
using System;
using Alpha;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.WeakEvents
{
    public class RoofBevelTabEvents
    {
        public readonly WeakEvent<Action<bool>> RoofBevelInputStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<Distance>> RoofBevelDepthChangedEvent = new WeakEvent<Action<Distance>>();

        public readonly WeakEvent<Action<Distance>> RoofBevelMountingHeightChangedEvent = new WeakEvent<Action<Distance>>();

        public readonly WeakEvent<Action<Angle>> RoofBevelAngleChangedEvent = new WeakEvent<Action<Angle>>();
    }
}
