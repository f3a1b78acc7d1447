/*
 * Tracks undo/redo availability for the top strip, raising a button-state event only when CanUndo
 * or CanRedo actually changes. The two lock flags are plain auto-properties that raise nothing.
 */
namespace Priteza.WP.ViewModel.UiStates
{
    public class TopStripStates
    {
        private bool _canRedo;
        private bool _canUndo;

        private readonly UiProxy _owner;

        public TopStripStates(UiProxy owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Neither CanUndo nor CanRedo consults these locks, so setting a lock leaves them and
        /// their events unchanged.
        /// </summary>
        public bool UndoRedoLocked { get; set; }

        public bool CopyPasteLocked { get; set; }

        public bool CanRedo
        {
            get => _canRedo;
            set
            {
                if (_canRedo == value) return;
                _canRedo = value;
                _owner.WeakEvents.TopStrip.RedoButtonStateChangedEvent.Raise(t => t(value));
            }
        }

        public bool CanUndo
        {
            get => _canUndo;
            set
            {
                if (_canUndo == value) return;
                _canUndo = value;
                _owner.WeakEvents.TopStrip.UndoButtonStateChangedEvent.Raise(t => t(value));
            }
        }
    }
}
