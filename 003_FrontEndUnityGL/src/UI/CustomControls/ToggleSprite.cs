using UnityEngine;

namespace FrontEnd.UnityGL.UI.CustomControls
{
    /// <summary>
    /// Shows one sprite while checked and another while not, e.g. the open and closed look of a
    /// panel tab.
    /// </summary>
    public class ToggleSprite : MonoBehaviour
    {
        /// <summary>
        /// The sprite on this object when not set.
        /// </summary>
        public UISprite Target;
        public string CheckedSpriteName;
        public string UncheckedSpriteName;

        private bool _isChecked;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                if (Target == null)
                    Target = GetComponent<UISprite>();
                if (Target != null)
                    Target.spriteName = value ? CheckedSpriteName : UncheckedSpriteName;
            }
        }
    }
}
