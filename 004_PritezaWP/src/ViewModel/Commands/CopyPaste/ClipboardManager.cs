/*
 * Keeps one copied object and uses a swappable ICopyPasteAcceptor to decide whether copy and paste
 * are allowed. Copy asks the acceptor to build a ClipboardData from the current selection and then
 * rechecks acceptance. Paste queues a deselect and hands the stored data back to the acceptor.
 * AcceptorCanAcceptCurrentObject is a cached flag that is recomputed only in UpdateAcceptance,
 * which runs when the acceptor is replaced or after a copy.
 */
using Alpha;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.CopyPaste
{
    public class ClipboardManager
    {
        private readonly UiCommandContext _context;
        private readonly Framework _framework;
        
        private ICopyPasteAcceptor _acceptor;
        private ClipboardData _currentClipboardObject;

        public bool CanPasteCurrent
        {
            get
            {
                // Paste checks only the cached flag, so this property is the full test a caller
                // should make before calling Paste.
                return !ClipboardEmpty && AcceptorCanAcceptCurrentObject;
            }
        }
        public bool CanCopySelection
        {
            get
            {
                // Walls and roof bevels cannot be copied, whatever the acceptor would allow.
                return _framework.SelectionManager.Selection != null && !IsExcludedObject();
            }
        }
        public bool ClipboardEmpty
        {
            get
            {
                return _currentClipboardObject == null;
            }
        }
        public bool AcceptorCanAcceptCurrentObject
        {
            get;
            private set;
        }

        public ClipboardManager(Framework framework, UiCommandContext context)
        {
            _framework = framework;
            _context = context;
        }

        public ICopyPasteAcceptor Acceptor
        {
            get
            {
                return _acceptor;
            }
            set
            {
                _acceptor = value;
                UpdateAcceptance();
            }
        }

        public void Copy()
        {
            // Passes both the live selection and a clone; with no selection this throws.
            _currentClipboardObject = Acceptor.Copy(_context.UiState.ActiveView, _framework.Room, _context.UiState, _framework.SelectionManager.Selection, _framework.SelectionManager.Selection.Clone());
            UpdateAcceptance();
        }

        public void Paste()
        {
            if(!AcceptorCanAcceptCurrentObject) throw new System.InvalidOperationException("Acceptor can't accept current object!");

            // The deselect is queued before the acceptor pastes, and the acceptor receives the
            // whole command context rather than just the room.
            _framework.SelectionManager.QueueForDeselect();
            Acceptor.Paste(_context, _currentClipboardObject);
        }

        public void UpdateAcceptance()
        {
            // With no copied object or no acceptor the flag is false, and Paste then throws.
            if(_currentClipboardObject != null && _acceptor != null)
            {
                 AcceptorCanAcceptCurrentObject = _acceptor.CanAcceptCurrent(_currentClipboardObject.ClipboardObject, _context.UiState);
            }
            else
            {
                AcceptorCanAcceptCurrentObject = false;
            }
        }

        private bool IsExcludedObject()
        {
            return _framework.SelectionManager.Selection is Wall || _framework.SelectionManager.Selection is RoofBevel;
        }
    }

    /// <summary>
    /// Pairs the copied payload with a content-copy flag; the manager reads only ClipboardObject
    /// and passes the whole instance back to the acceptor on paste.
    /// </summary>
    public class ClipboardData
    {
        public readonly object ClipboardObject;
        public readonly bool IsContentCopy;

        public ClipboardData(object clipboardObject, bool isContentCopy)
        {
            ClipboardObject = clipboardObject;
            IsContentCopy = isContentCopy;
        }
    }
}
