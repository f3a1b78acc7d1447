using UnityEngine;

namespace FrontEnd.UnityGL.UI
{
    /// <summary>
    /// While a catalogue item is dragged it leaves its clipped scroll list for reparentTarget, so
    /// it stays visible over the work area; it goes back when the drag ends.
    /// </summary>
    public class UIDragDropItemReparent : MonoBehaviour
    {
        public Transform reparentTarget;

        private Transform _originalParent;

        public void OnDragStart()
        {
            if (reparentTarget == null)
                return;
            _originalParent = transform.parent;
            transform.SetParent(reparentTarget, true);
        }

        public void OnDragEnd()
        {
            if (_originalParent == null)
                return;
            transform.SetParent(_originalParent, true);
            _originalParent = null;
        }
    }
}
