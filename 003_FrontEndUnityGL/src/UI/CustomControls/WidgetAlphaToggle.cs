using UnityEngine;

namespace FrontEnd.UnityGL.UI.CustomControls
{
    /// <summary>
    /// Fades the widgets under this object while its state is off, to show that they don't
    /// apply now.
    /// </summary>
    public class WidgetAlphaToggle : MonoBehaviour
    {
        public float OnAlpha = 1f;
        public float OffAlpha = 0.3f;

        private bool _state;

        public bool State
        {
            get { return _state; }
            set
            {
                _state = value;
                foreach (var widget in GetComponentsInChildren<UIWidget>(true))
                {
                    var c = widget.color;
                    c.a = value ? OnAlpha : OffAlpha;
                    widget.color = c;
                }
            }
        }
    }
}
