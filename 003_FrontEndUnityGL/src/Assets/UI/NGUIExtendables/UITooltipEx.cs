using UnityEngine;

namespace Assets.UI.NGUIExtendables
{
    /// <summary>
    /// The one tooltip of the UI: a label on an object that is shown with a text and hidden again.
    /// </summary>
    public class UITooltipEx : MonoBehaviour
    {
        private static UITooltipEx _instance;

        public UILabel Text;

        public void Awake()
        {
            _instance = this;
            gameObject.SetActive(false);
        }

        public void OnDestroy()
        {
            if (_instance == this)
                _instance = null;
        }

        /// <summary>
        /// Does nothing when the scene has no tooltip.
        /// </summary>
        public static void Show(string text)
        {
            if (_instance == null)
                return;
            _instance.Text.text = text;
            _instance.gameObject.SetActive(true);
        }

        public static void Hide()
        {
            if (_instance != null)
                _instance.gameObject.SetActive(false);
        }
    }
}
