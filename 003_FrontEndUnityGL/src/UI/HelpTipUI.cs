using FrontEnd.UnityGL.Interaction.Storage;
using UnityEngine;
using Priteza.WP;

namespace FrontEnd.UnityGL.UI
{
    /// <summary>
    /// The help tip bubble; it shows the localized text of a key. Each tip shows once: the shown
    /// keys are kept in the HELP_TOOLTIPS section, which UResetInToolHelpTips removes.
    /// </summary>
    public class HelpTipUI : MonoBehaviour
    {
        public UILabel Text;

        public void SetTipData(string localizationKey)
        {
            var storage = PlayerPrefsPersistantStorageProvider.Instance;
            if (storage.ContainsValue(Settings.ToolTipPermanentStorageSectionName, localizationKey))
            {
                gameObject.SetActive(false);
                return;
            }
            storage.SetBooleanValue(Settings.ToolTipPermanentStorageSectionName, localizationKey, true);
            Text.text = Localization.Get(localizationKey);
        }
    }
}
