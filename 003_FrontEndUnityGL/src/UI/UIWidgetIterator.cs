using UnityEngine;

namespace FrontEnd.UnityGL.UI
{
    /// <summary>
    /// On the main camera: switches when the UI's anchored widgets follow their anchors. While a
    /// panel moves or the screen changes they follow every frame; otherwise only when enabled.
    /// </summary>
    public class UIWidgetIterator : MonoBehaviour
    {
        public void SetOnEnableAnchors()
        {
            SetAnchorUpdate(UIRect.AnchorUpdate.OnEnable);
        }

        public void SetOnUpdateAnchors()
        {
            SetAnchorUpdate(UIRect.AnchorUpdate.OnUpdate);
        }

        private static void SetAnchorUpdate(UIRect.AnchorUpdate mode)
        {
            foreach (var rect in GameObject.Find("UI Root").GetComponentsInChildren<UIRect>(true))
            {
                rect.updateAnchors = mode;
                if (mode == UIRect.AnchorUpdate.OnUpdate)
                    rect.UpdateAnchors();
            }
        }
    }
}
