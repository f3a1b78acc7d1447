/*
 * On handheld devices, Awake sets the absolute offset of the UIWidget's bottom or top anchor, as
 * chosen by Anchor, to MobileDeviceHeight. On other devices the anchors are left unchanged.
 */
using Priteza.WP;
using UnityEngine;

namespace FrontEnd.UnityGL.UI.IsolatedElements
{
    public class MobileScaler : MonoBehaviour
    {
        public enum TargetAnchor
        {
            Bottom,
            Top
        }
        public TargetAnchor Anchor;
        public int MobileDeviceHeight;
        public void Awake()
        {
            if (Settings.IsHandHeldDevice)
            {
                switch (Anchor)
                {
                    case TargetAnchor.Bottom:
                        GetComponent<UIWidget>().bottomAnchor.absolute = MobileDeviceHeight;
                        break;
                    case TargetAnchor.Top:
                        GetComponent<UIWidget>().topAnchor.absolute = MobileDeviceHeight;
                        break;
                }
            }
        }
    }
}
