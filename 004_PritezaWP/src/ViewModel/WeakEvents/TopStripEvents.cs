/*
 * Holds the top strip's weak events: bool enabled states for undo and redo, and the newly selected
 * UiState.ViewType.
 */
using System;
using Alpha;
using Priteza.WP.ViewModel.UiStates;

namespace Priteza.WP.ViewModel.WeakEvents
{
    public class TopStripEvents
    {
        public readonly WeakEvent<Action<bool>> RedoButtonStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> UndoButtonStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<UiState.ViewType>> ViewChangedEvent = new WeakEvent<Action<UiState.ViewType>>();
    }
}
