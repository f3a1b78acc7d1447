using UnityEngine;

namespace FrontEnd.UnityGL.UI.CustomControls
{
    /// <summary>
    /// Tints a sprite with one colour while its state is on and another while it is off, e.g. a
    /// selected catalogue item or an input box with the focus.
    /// </summary>
    public class SpriteColorToggle : MonoBehaviour
    {
        /// <summary>
        /// The sprite on this object when not set.
        /// </summary>
        public UISprite Target;
        public Color OnColor = Color.white;
        public Color OffColor = new Color(0.7f, 0.7f, 0.7f, 1f);

        private bool _state;

        public bool State
        {
            get { return _state; }
            set
            {
                _state = value;
                if (Target == null)
                    Target = GetComponent<UISprite>();
                if (Target != null)
                    Target.color = value ? OnColor : OffColor;
            }
        }
    }
}
