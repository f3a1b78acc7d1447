using UnityEngine;
using Priteza.WP;

namespace FrontEnd.UnityGL.UI
{
    /// <summary>
    /// The help tip bubble; it shows the localized text of a key.
    /// </summary>
    public class HelpTipUI : MonoBehaviour
    {
        public UILabel Text;

        public void SetTipData(string localizationKey)
        {
            Text.text = Localization.Get(localizationKey);
        }
    }
}
