/*
 * Stops the navigation view from being drag-resized below its root sprite's size at Start. It also
 * holds the navigation frontend's size-change lock for the length of each drag.
 */
using UnityEngine;
namespace FrontEnd.UnityGL.UI.IsolatedElements
{
    public class NavigationViewResizeHelper : MonoBehaviour
    {
        public NavigationViewFrontend NavigationFrontend;
        public UISprite NavigationViewRootSprite;

        public void Start()
        {
            GetComponent<UIDragResize>().minHeight = NavigationViewRootSprite.height;
            GetComponent<UIDragResize>().minWidth = NavigationViewRootSprite.width;
        }

        public void OnDragStart()
        {
            NavigationFrontend.IsViewSizeChangeLocked = true;
        }

        public void OnDragEnd()
        {
            NavigationFrontend.IsViewSizeChangeLocked = false;
        }
    }
}
