/*
 * Runs the top menu. It forwards undo, redo, new, open, save, settings and apply-to-all-walls
 * clicks to the frontend. Frontend events drive the save/open panel, the help tip and the
 * apply-to-all-walls tip. The save/open panel slides through a TweenPosition: a show request that
 * arrives while the panel is still animating is queued on the tween's onFinished and replayed by a
 * coroutine 0.1 s after it ends. A hide request replaces onFinished with a handler that
 * deactivates the panel once the reverse play ends. The undo and redo buttons are switched through
 * collider, UIButton and color toggle together.
 */
using System.Collections;
using Alpha;
using FrontEnd.UnityGL.UI.CustomControls;
using FrontEnd.UnityGL.UI.StorageUI;
using UnityEngine;
using Priteza.WP.ViewModel;
using static Priteza.WP.ViewModel.UiState;

namespace FrontEnd.UnityGL.UI
{
    public class TopMenuUI : MonoBehaviour, IWeakEventHandleOwner
    {
        #region Help tip

        public GameObject HelpTip;

        #endregion

        public GameObject RedoButton;

        #region Save/Load

        public GameObject SaveOpenUI;

        #endregion

        #region Settings

        public GameObject SettingsPanel;

        #endregion

        public GameObject UndoButton;

        public GameObject ApplyToAllWallsTip;

        private Frontend _frontend;
        private UiHelper _helper;


        public WeakEventHandle Handle { get; private set; }

        public void Awake()
        {
            Handle = new WeakEventHandle();
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();

            _frontend.Proxy.WeakEvents.SaveUI.ShowSaveUIEvent.SubscribeTo(this, parameters =>
            {
                // Shows at once when the tween is idle or the panel is inactive. Clearing
                // onFinished first drops a pending deactivation from an earlier hide.
                if (!SaveOpenUI.GetComponent<TweenPosition>().enabled || !SaveOpenUI.activeSelf)
                {
                    SaveOpenUI.GetComponent<TweenPosition>().onFinished.Clear();
                    SaveOpenUI.SetActive(true);
                    SaveOpenUI.GetComponent<StorageUI.SaveOpenUI>().InitSaveUI(parameters);
                    SaveOpenUI.GetComponent<TweenPosition>().PlayForward();
                }
                else
                {
                    // Tween still running on an active panel: the init is added alongside handlers
                    // already queued, such as a hide's deactivation. The coroutine runs on this
                    // object, so it still fires after the panel is deactivated and turns it back
                    // on.
                    SaveOpenUI.GetComponent<TweenPosition>().onFinished.Add(new EventDelegate(() => { StartCoroutine(DelayedSaveInit(parameters)); }));
                }
            });

            _frontend.Proxy.WeakEvents.SaveUI.HideSaveUIEvent.SubscribeTo(this,
                () =>
                {
                    // Clearing also drops any deferred show, so after this the only handler left
                    // hides the panel when the reverse play ends.
                    SaveOpenUI.GetComponent<TweenPosition>().onFinished.Clear();
                    SaveOpenUI.GetComponent<TweenPosition>().onFinished.Add(new EventDelegate(() => { SaveOpenUI.SetActive(false); }));
                    SaveOpenUI.GetComponent<TweenPosition>().PlayReverse();
                });

            _frontend.Proxy.WeakEvents.SaveUI.ShowOpenUIEvent.SubscribeTo(this, callbacks =>
            {
                // Same scheme as the save panel, but initialised with open callbacks.
                if (!SaveOpenUI.GetComponent<TweenPosition>().enabled || !SaveOpenUI.activeSelf)
                {
                    SaveOpenUI.GetComponent<TweenPosition>().onFinished.Clear();
                    SaveOpenUI.SetActive(true);
                    SaveOpenUI.GetComponent<StorageUI.SaveOpenUI>().InitOpenUI(callbacks);
                    SaveOpenUI.GetComponent<TweenPosition>().PlayForward();
                }
                else
                {
                    SaveOpenUI.GetComponent<TweenPosition>().onFinished.Add(new EventDelegate(() => { StartCoroutine(DelayedOpenInit(callbacks)); }));
                }
            });

            _frontend.Proxy.WeakEvents.SaveUI.HideOpenUIEvent.SubscribeTo(this,
                () =>
                {
                    SaveOpenUI.GetComponent<TweenPosition>().onFinished.Clear();
                    SaveOpenUI.GetComponent<TweenPosition>().onFinished.Add(new EventDelegate(() => { SaveOpenUI.SetActive(false); }));
                    SaveOpenUI.GetComponent<TweenPosition>().PlayReverse();
                });

            _frontend.Proxy.WeakEvents.Misc.ShowHelpTip.SubscribeTo(this, HelpTipShowRequest);
            _frontend.Proxy.WeakEvents.Misc.HideHelpTip.SubscribeTo(this, HelpTipHideRequest);

            _frontend.Proxy.WeakEvents.TopStrip.UndoButtonStateChangedEvent.SubscribeTo(this, UndoButtonStateChanged);
            _frontend.Proxy.WeakEvents.TopStrip.RedoButtonStateChangedEvent.SubscribeTo(this, RedoButtonStateChanged);

            _frontend.Proxy.WeakEvents.Misc.ShowAssignToAllWallsHint.SubscribeTo(this, ShowApplyToAllWallsHint);
            // Any tab change dismisses the apply-to-all-walls tip.
            _frontend.Proxy.WeakEvents.LeftPanel.TabChangedEvent.SubscribeTo(this, tab => { HideApplyToAllWallsTip(); });
        }

        private void ShowApplyToAllWallsHint()
        {
            ApplyToAllWallsTip.SetActive(true);
            // Clears onFinished so a deactivation queued by an earlier hide does not fire at the
            // end of this forward play.
            ApplyToAllWallsTip.GetComponent<TweenPosition>().onFinished.Clear();
            ApplyToAllWallsTip.GetComponent<TweenPosition>().PlayForward();
        }

        private IEnumerator DelayedSaveInit(SaveRoomUICallbacks saveCallbacks)
        {
            // Waits 0.1 s after the earlier tween finished, then reactivates, initialises and
            // replays forward.
            yield return new WaitForSeconds(0.1f);
            SaveOpenUI.SetActive(true);
            SaveOpenUI.GetComponent<StorageUI.SaveOpenUI>().InitSaveUI(saveCallbacks);
            SaveOpenUI.GetComponent<TweenPosition>().onFinished.Clear();
            SaveOpenUI.GetComponent<TweenPosition>().PlayForward();
        }

        private IEnumerator DelayedOpenInit(OpenRoomUICallbacks openCallbacks)
        {
            yield return new WaitForSeconds(0.1f);
            SaveOpenUI.SetActive(true);
            SaveOpenUI.GetComponent<StorageUI.SaveOpenUI>().InitOpenUI(openCallbacks);
            SaveOpenUI.GetComponent<TweenPosition>().onFinished.Clear();
            SaveOpenUI.GetComponent<TweenPosition>().PlayForward();
        }

        private void HelpTipShowRequest(string localizationKey)
        {
            HelpTip.SetActive(true);
            HelpTip.GetComponent<HelpTipUI>().SetTipData(localizationKey);
        }

        private void HelpTipHideRequest()
        {
            HelpTip.SetActive(false);
        }


        #region Button Callbacks

        public void OnRedoButtonClick()
        {
            _frontend.Proxy.Actions.TopStrip.OnButtonRedoClicked();
        }

        public void OnSaveRoomButtonClick()
        {
            // Overlay help elements are hidden before the save request; open does the same, while
            // new document does not.
            _helper.HideOverlayHelpElements();
            _frontend.Proxy.Actions.TopStrip.OnSaveRoomButtonClick();
        }

        public void OnNewDocumentButtonClick()
        {
            _frontend.Proxy.Actions.TopStrip.OnNewDocumentButtonClick();
        }

        public void OnOpenDocumentButtonClick()
        {
            _helper.HideOverlayHelpElements();
            _frontend.Proxy.Actions.TopStrip.OnOpenRoomButtonClick();
        }

        public void OnUndoButtonClick()
        {
            _frontend.Proxy.Actions.TopStrip.OnButtonUndoClick();
        }

        private void RedoButtonStateChanged(bool b)
        {
            ToggleGenericButtonState(RedoButton, b);
        }

        private void UndoButtonStateChanged(bool b)
        {
            ToggleGenericButtonState(UndoButton, b);
        }

        private void ToggleGenericButtonState(GameObject button, bool state)
        {
            // Collider, button and color toggle are switched together, so each button object must
            // carry all three.
            button.GetComponent<BoxCollider>().enabled = state;
            button.GetComponent<UIButton>().enabled = state;
            button.GetComponent<TextureColorToggle>().State = state;
        }

        public void OnSettingsButtonClick()
        {
            // Depends on an object named Main Camera that carries a UIWidgetIterator.
            GameObject.Find("Main Camera").GetComponent<UIWidgetIterator>().SetOnUpdateAnchors();
            SettingsPanel.SetActive(true);
            SettingsPanel.GetComponent<TweenPosition>().PlayForward();
        }

        public void OnApplyToAllWallsYesButtonClick()
        {
            _frontend.Proxy.Actions.Misc.ApplyToAllWallsYesButtonClick();
            HideApplyToAllWallsTip();
        }

        public void HideApplyToAllWallsTip()
        {
            // When the handler runs it clears onFinished, which removes itself and anything else
            // queued, then deactivates the tip. A show that arrives before the reverse play ends
            // clears this handler, so the tip stays active.
            ApplyToAllWallsTip.GetComponent<TweenPosition>().onFinished.Add(new EventDelegate(() =>
            {
                ApplyToAllWallsTip.GetComponent<TweenPosition>().onFinished.Clear();
                ApplyToAllWallsTip.SetActive(false);
            }));

            ApplyToAllWallsTip.GetComponent<TweenPosition>().PlayReverse();
        }

        #endregion
    }
}
