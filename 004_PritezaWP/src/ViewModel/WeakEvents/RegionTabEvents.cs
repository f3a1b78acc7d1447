/*
 * Groups the region tab's weak events. Area, width and height each have a bool input-state event
 * and a Distance value event. The rectangular and ellipse draw buttons each have a held event and
 * an enabled event.
 */
using System;
using Alpha;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.WeakEvents
{
    public class RegionTabEvents
    {
        public readonly WeakEvent<Action<bool>> AreaInputStateChangedEvent = new WeakEvent<Action<bool>>();

        /// <summary>
        /// Area is passed as a Distance, the same type as width and height.
        /// </summary>
        public readonly WeakEvent<Action<Distance>> AreaInputValueChangedEvent = new WeakEvent<Action<Distance>>();

        /// <summary>
        /// One bool covers all the region operation buttons at once, unlike the draw buttons, which
        /// have separate events.
        /// </summary>
        public readonly WeakEvent<Action<bool>> RegionOperationsButtonsStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> DrawRectangularRegionButtonHeldStateChangedEvent =
            new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> DrawEllipseRegionButtonHeldStateChangedEvent =
            new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> DrawRectangularRegionButtonStateChangedEvent =
            new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> DrawEllipseRegionButtonStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> HeightInputStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<Distance>> HeightInputValueChangedEvent = new WeakEvent<Action<Distance>>();

        public readonly WeakEvent<Action<bool>> WidthInputStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<Distance>> WidthInputValueChangedEvent = new WeakEvent<Action<Distance>>();
    }
}
