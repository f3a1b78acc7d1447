/*
 * Runs the 2D view's bottom strip. It forwards pan, ruler, free-movement, zoom and frame-all
 * clicks to the frontend. It mirrors the frontend's held-state and free-position events onto the
 * toggles and onto the free-movement button's visibility. Subscriptions are made in OnEnable,
 * after Awake has fetched the frontend.
 */
using Alpha;
using FrontEnd.UnityGL.UI.CustomControls;
using UnityEngine;

namespace FrontEnd.UnityGL.UI
{
    public class TwoDBottomUI : MonoBehaviour, IWeakEventHandleOwner
    {
        public TextureColorToggle PanToolToggle;
        public TextureColorToggle RulerToolToggle;
        /// <summary>
        /// This is the whole button object, which is shown or hidden; FreeMovementToggle holds its
        /// on and off look.
        /// </summary>
        public GameObject FreeMovementButton;
        public TextureColorToggle FreeMovementToggle;

        private Frontend _frontend;
        private UiHelper _helper;


        public WeakEventHandle Handle { get; private set; }

        public void Awake()
        {
            Handle = new WeakEventHandle();
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();
        }

        public void OnDisable()
        {
        }

        public void OnEnable()
        {
            _frontend.Proxy.WeakEvents.BottomStrip.PanButtonHeldStateChangedEvent.SubscribeTo(this, OnPanToolToggleStateChanged);
            _frontend.Proxy.WeakEvents.BottomStrip.RulerButtonHeldStateChangedEvent.SubscribeTo(this, OnRulerToolToggleStateChanged);

            _frontend.Proxy.WeakEvents.BottomStrip.FreePositionButtonVisibilityChangeEvent.SubscribeTo(this, OnFreePositionVisibilityChanged);
            _frontend.Proxy.WeakEvents.BottomStrip.FreePositionEnabledStateChangeEvent.SubscribeTo(this, FreePositionStateChanged);
            // Sets the starting visibility from the current property. The toggle states are not
            // read here and change only when their events fire.
            FreeMovementButton.SetActive(_frontend.Proxy.Properties.MiscProperties.FreeMovementButtonVisible);
        }


        private void FreePositionStateChanged(bool b)
        {
            FreeMovementToggle.State = b;
        }

        private void OnFreePositionVisibilityChanged(bool b)
        {
            FreeMovementButton.SetActive(b);
        }

        #region Button Callbacks

        /// <summary>
        /// Clicks only notify the frontend. No toggle is set here; that happens only in the event
        /// handlers.
        /// </summary>
        public void OnPanToolButtonClick()
        {
            _frontend.Proxy.Actions.BottomStrip.OnPanButtonClick();
        }

        public void OnRulerToolButtonClick()
        {
            _frontend.Proxy.Actions.BottomStrip.OnRulerButtonClick();
        }

        public void OnFreeMovementButtonClick()
        {
            _frontend.Proxy.Actions.BottomStrip.OnFreeMovementButtonClick();
        }

        public void OnZoomInButtonClick()
        {
            _frontend.Proxy.Actions.BottomStrip.OnZoomInButtonClick();
        }

        public void OnZoomOutButtonClick()
        {
            _frontend.Proxy.Actions.BottomStrip.OnZoomOutButtonClick();
        }

        public void OnFrameAllButtonClick()
        {
            _frontend.Proxy.Actions.BottomStrip.OnFrameAllButtonClick();
        }

        private void OnPanToolToggleStateChanged(bool b)
        {
            PanToolToggle.State = b;
        }

        private void OnRulerToolToggleStateChanged(bool b)
        {
            RulerToolToggle.State = b;
        }

        #endregion
    }
}
