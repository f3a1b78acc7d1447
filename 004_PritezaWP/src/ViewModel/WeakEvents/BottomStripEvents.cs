/*
 * Bundles the bottom strip's weak events, all carrying a bool: the free position button's
 * visibility and enabled state, the navigation view state, and whether the pan and ruler buttons
 * are held.
 */
using System;
using Alpha;

namespace Priteza.WP.ViewModel.WeakEvents
{
    public class BottomStripEvents
    {
        public readonly WeakEvent<Action<bool>> FreePositionButtonVisibilityChangeEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> FreePositionEnabledStateChangeEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> NavigationViewStateChangeEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> PanButtonHeldStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> RulerButtonHeldStateChangedEvent = new WeakEvent<Action<bool>>();
    }
}
