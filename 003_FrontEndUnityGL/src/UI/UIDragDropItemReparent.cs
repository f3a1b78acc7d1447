using FrontEnd.UnityGL.UI.Containers.Helpers;
using UnityEngine;

namespace FrontEnd.UnityGL.UI
{
    /// <summary>
    /// A catalogue item is dragged as a copy under reparentTarget, outside its clipped scroll
    /// list, so it stays visible over the work area; the item itself stays in the list and the
    /// copy goes when the drag ends.
    /// </summary>
    public class UIDragDropItemReparent : MonoBehaviour
    {
        public Transform reparentTarget;

        public void OnDragStart()
        {
            if (reparentTarget == null)
                return;
            var copy = NGUITools.AddChild(reparentTarget.gameObject, gameObject);
            copy.transform.position = transform.position;
            // The copy shares the item's preview, which it must not release when it goes.
            foreach (var cloned in copy.GetComponents<INotifyCloneable>())
                cloned.NotifyCloned();
            UICamera.currentTouch.dragged = copy;
        }

        public void OnDragEnd()
        {
            if (transform.parent == reparentTarget)
                Destroy(gameObject);
        }
    }
}
