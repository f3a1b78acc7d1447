/*
 * Holds one weak event that passes the newly chosen UiState.Tab to subscribers.
 */
using System;
using Alpha;
using Priteza.WP.ViewModel.UiStates;

namespace Priteza.WP.ViewModel.WeakEvents
{
    public class LeftPanelEvents
    {
        public readonly WeakEvent<Action<UiState.Tab>> TabChangedEvent = new WeakEvent<Action<UiState.Tab>>();
    }
}
