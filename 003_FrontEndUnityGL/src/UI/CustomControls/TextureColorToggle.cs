using UnityEngine;

namespace FrontEnd.UnityGL.UI.CustomControls
{
    /// <summary>
    /// Tints a texture with one colour while its state is on and another while it is off, e.g. a
    /// tool button that is held or a button that can't be clicked.
    /// </summary>
    public class TextureColorToggle : MonoBehaviour
    {
        /// <summary>
        /// The texture on this object when not set.
        /// </summary>
        public UITexture Target;
        public Color OnColor = Color.white;
        public Color OffColor = new Color(0.5f, 0.5f, 0.5f, 1f);

        private bool _state;

        public bool State
        {
            get { return _state; }
            set
            {
                _state = value;
                if (Target == null)
                    Target = GetComponent<UITexture>();
                if (Target != null)
                    Target.color = value ? OnColor : OffColor;
            }
        }
    }
}
