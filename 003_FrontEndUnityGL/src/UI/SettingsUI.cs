/*
 * Settings dialog that loads the current language, units, quality, grid, snapping, environment and
 * help-tip values into its controls each time it is enabled. On save it applies the values only if
 * any of them changed. Saving switches localization at once, sends all values to the proxy as one
 * ChangableSettings, sets the quality level and hides overlay help when tips are turned off. Save
 * and cancel both close the dialog by playing its TweenPosition in reverse and deactivating it
 * when the tween finishes. While the dialog is active the helper's full-screen blocker is on, and
 * OnDisable turns it off.
 */
using System.Collections.Generic;
using System.Linq;
using Alpha;
using FrontEnd.UnityGL.UI.Containers;
using UnityEngine;
using GalmeRel.Measurements;
using Priteza.WP;
using Priteza.WP.ViewModel.Commands.CoreSettings;

namespace FrontEnd.UnityGL.UI
{
    public class SettingsUI : MonoBehaviour
    {
        #region Fields and Properties

        #region Public
        public GameObject GridCheckbox;
        public LengthInputContainer GridStepping;
        public GameObject LanguageDropdown;
        public GameObject QualityDropdown;
        public GameObject EnvironmentDropdown;

        /// <summary>
        /// Maps quality popup labels to quality level indices; OnEnable looks up by value, so the
        /// current level must be 0, 1 or 2 or First throws, and saving indexes by label, so the
        /// popup may hold only these three keys.
        /// </summary>
        public Dictionary<string, int> QualityToId = new Dictionary<string, int>
        {
            {"Low", 0},
            {"Medium", 1},
            {"High", 2}
        };

        public GameObject SnappingCheckbox;
        public GameObject UnitsDropdown;
        public GameObject HelpTipsCheckbox;
        #endregion

        private UiHelper _helper;
        private Frontend _frontend;
        #endregion

        #region Methods

        public void OnEnable()
        {
            // The items get the native language names and itemData the known language keys, paired
            // by index in the NGUI popup; saving reads the selected entry's data, not its label.
            LanguageDropdown.GetComponent<UIPopupList>().items = Localization.GetAllValues("LANGUAGE_NATIVE_NAME").ToList();
            LanguageDropdown.GetComponent<UIPopupList>().itemData = Localization.KnownLanguages.ToList().Cast<object>().ToList();

            _helper = UiHelper.Instance;
            _frontend = _helper.GetFrontend();

            // bug fix for normal onFinished 
            GetComponent<TweenPosition>().onFinished.Clear();

            LanguageDropdown.GetComponent<UIPopupList>().value = Localization.Get("LANGUAGE_NATIVE_NAME");
            // Any units value other than Imperial is shown as Metric.
            UnitsDropdown.GetComponent<UIPopupList>().value = Settings.OutputUnits == Settings.Units.Imperial ? "Imperial" : "Metric";
            QualityDropdown.GetComponent<UIPopupList>().value = QualityToId.First(t => t.Value == QualityManager.Instance.Properties.CurLevel).Key;

            GridStepping.SetLength(Settings.SmallGridLineStep, false);

            GridCheckbox.GetComponent<UIToggle>().value = _frontend.Proxy.Properties.MiscProperties.GridState;
            SnappingCheckbox.GetComponent<UIToggle>().value = _frontend.Proxy.Properties.MiscProperties.SnappingState;
            EnvironmentDropdown.GetComponent<UIPopupList>().value = _frontend.Proxy.Properties.MiscProperties.ActiveEnvironment;
            HelpTipsCheckbox.GetComponent<UIToggle>().value = _frontend.Proxy.Properties.MiscProperties.ShowHelpTips;

            // Set after the controls are filled; OnDisable clears it, which also happens when the
            // closing tween deactivates the dialog.
            _helper.FullScreenBlockerEnabled = true;
        }

        public void OnDisable()
        {
            _helper.FullScreenBlockerEnabled = false;
        }

        public void OnCancelButtonClick()
        {
            // The added delegate stays in onFinished until OnEnable clears it, so it does not run
            // again on a later tween finish.
            GetComponent<TweenPosition>().onFinished.Add(new EventDelegate(delegate
            {
                gameObject.SetActive(false);
                GameObject.Find("Main Camera").GetComponent<UIWidgetIterator>().SetOnEnableAnchors();
            }));
            GetComponent<TweenPosition>().PlayReverse();
        }

        public void OnSaveButtonClick()
        {
            // Nothing is sent when AreFieldsEqual finds every control matching the current
            // settings, but the dialog still closes below.
            if (!AreFieldsEqual())
            {
                var language = LanguageDropdown.GetComponent<UIPopupList>().data.ToString();
                var units = UnitsDropdown.GetComponent<UIPopupList>().value;
                var quality = QualityDropdown.GetComponent<UIPopupList>().value;
                var gridState = GridCheckbox.GetComponent<UIToggle>().value;
                var snapping = SnappingCheckbox.GetComponent<UIToggle>().value;
                var activeEnvironment = EnvironmentDropdown.GetComponent<UIPopupList>().value;
                var showHelpTips = HelpTipsCheckbox.GetComponent<UIToggle>().value;

                Localization.language = language; //instant change language
                // As NGUI does on a language change, the labels shown now take the new language.
                _helper.gameObject.BroadcastMessage("OnLocalize", null, SendMessageOptions.DontRequireReceiver);

                // The units label Metric maps to Metric and any other label to Imperial;
                // QualityToId[quality] throws KeyNotFoundException for a label outside the map.
                _frontend.Proxy.Actions.TopStrip.OnSaveSettingsButtonClick(new ChangableSettings(language,
                    units == "Metric" ? Settings.Units.Metric : Settings.Units.Imperial, gridState, GridStepping.Value, snapping, QualityToId[quality],
                    activeEnvironment, showHelpTips));

                QualityManager.Instance.SetQualityLevel(QualityToId[quality]);

                if (!showHelpTips)
                {
                    _helper.HideOverlayHelpElements();
                }
            }

            // Save reuses the cancel path, so both buttons close the dialog the same way.
            OnCancelButtonClick();
        }

        public void OnResetHelpTipsButtonClick()
        {
            _frontend.Proxy.Actions.Misc.OnResetInToolTipsButtonClick();
        }

        private bool AreFieldsEqual()
        {
            var language = LanguageDropdown.GetComponent<UIPopupList>().data.ToString();
            var units = UnitsDropdown.GetComponent<UIPopupList>().value;
            var quality = QualityDropdown.GetComponent<UIPopupList>().value;
            var gridState = GridCheckbox.GetComponent<UIToggle>().value;
            var snapping = SnappingCheckbox.GetComponent<UIToggle>().value;
            var activeEnvironment = EnvironmentDropdown.GetComponent<UIPopupList>().value;
            var showHelpTips = HelpTipsCheckbox.GetComponent<UIToggle>().value;
            // All eight checks must hold: the language key, the units by enum name, the grid step
            // within Distance.NativeEpsilon, the quality level against QualitySettings, and the
            // grid, environment, snapping and help-tip values against the proxy.
            return language == Settings.Language && Settings.OutputUnits.ToString() == units &&
                    // Grid size
                    GridStepping.Value.EpsilonEquals(Settings.SmallGridLineStep, Distance.NativeEpsilon) &&
                    QualityToId[quality] == UnityEngine.QualitySettings.GetQualityLevel() && gridState == _frontend.Proxy.Properties.MiscProperties.GridState &&
                    activeEnvironment == _frontend.Proxy.Properties.MiscProperties.ActiveEnvironment &&
                    snapping == _frontend.Proxy.Properties.MiscProperties.SnappingState && showHelpTips == _frontend.Proxy.Properties.MiscProperties.ShowHelpTips;
        }

        #endregion
    }
}
