/*
 * Extends the NGUI button so a tooltip event shows the localized text for TooltipKey when shown
 * and hides it otherwise.
 */
using UnityEngine;
using Priteza.WP;

namespace Assets.UI.NGUIExtendables
{
    [AddComponentMenu("NGUI/Interaction/Button Extended")]
    public class UIButtonEx : UIButton
    {
        public string TooltipKey;

        public void OnTooltip(bool show)
        {
            if (show)
            {
                UITooltipEx.Show(Localization.Get(TooltipKey));
            }
            else
            {
                UITooltipEx.Hide();
            }
        }
    }
}
