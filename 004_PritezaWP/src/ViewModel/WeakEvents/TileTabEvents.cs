/*
 * Holds the tile tab's weak events: an Angle value for tiling and a bool that enables its input
 * field.
 */
using System;
using Alpha;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.WeakEvents
{
    public class TileTabEvents
    {
        public readonly WeakEvent<Action<Angle>> TilingAngleInputValueChangedEvent = new WeakEvent<Action<Angle>>();

        public readonly WeakEvent<Action<bool>> TilingInputFieldStateChangedEvent = new WeakEvent<Action<bool>>();
    }
}
