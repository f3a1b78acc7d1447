using Alpha;
using FrontEnd.UnityGL.UI.Containers;
using FrontEnd.UnityGL.UI.CustomControls;
using GalmeRel.Measurements;
using UnityEngine;

namespace FrontEnd.UnityGL.UI
{
    /// <summary>
    /// Wall tab: mirrors the room's wall height and the selected wall's length and thickness both
    /// ways between the input fields and the view model, and drives the orthogonal mode and close
    /// room buttons.
    /// </summary>
    public class WallParametersUI : MonoBehaviour, IWeakEventHandleOwner
    {
        #region Fields and Properties

        public LengthInputContainer WallHeightInput;
        public LengthInputContainer WallLengthInput;
        public LengthInputContainer WallThicknessInput;
        public GameObject OrthoModeButton;
        public GameObject CloseRoomButton;
        private Frontend _frontend;
        private UiHelper _helper;
        public WeakEventHandle Handle { get; private set; }

        #endregion

        #region Methods

        public void Awake()
        {
            Handle = new WeakEventHandle();

            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();

            _frontend.Proxy.WeakEvents.RightPanel.WallTab.WallHeightChangedEvent.SubscribeTo(this, OnWallHeightChanged);
            _frontend.Proxy.WeakEvents.RightPanel.WallTab.WallLengthChangedEvent.SubscribeTo(this, OnWallLengthChanged);
            _frontend.Proxy.WeakEvents.RightPanel.WallTab.WallThicknessChangedEvent.SubscribeTo(this, OnWallThicknessChanged);

            _frontend.Proxy.WeakEvents.RightPanel.WallTab.WallLengthInputStateChangedEvent.SubscribeTo(this, OnWallLengthInputStateChanged);
            _frontend.Proxy.WeakEvents.RightPanel.WallTab.WallThicknessInputStateChangedEvent.SubscribeTo(this, OnWallThicknessInputStateChanged);

            _frontend.Proxy.WeakEvents.RightPanel.WallTab.WallOrthogonalModeButtonHeldStateChangedEvent.SubscribeTo(this,
                b => OrthoModeButton.GetComponent<ToggleButton>().IsChecked = b);
            _frontend.Proxy.WeakEvents.RightPanel.WallTab.WallOrthogonalModeButtonStateChangedEvent.SubscribeTo(this,
                b => ToggleGenericButtonState(OrthoModeButton, b));
            _frontend.Proxy.WeakEvents.RightPanel.WallTab.CloseRoomButtonStateChangedEvent.SubscribeTo(this,
                b => ToggleGenericButtonState(CloseRoomButton, b));

            // User edits flow out through these handlers, while model changes flow in through the
            // SetLength calls below.
            WallHeightInput.OnDistanceChanged += OnWallHeightInputChanged;
            WallLengthInput.OnDistanceChanged += OnWallLengthInputChanged;
            WallThicknessInput.OnDistanceChanged += OnWallThicknessInputChanged;
        }

        /// <summary>
        /// The current values are read each time the tab is shown, as no event fires for the
        /// present state.
        /// </summary>
        public void OnEnable()
        {
            WallHeightInput.SetLength(_frontend.Proxy.Properties.WallProperties.WallHeight, true);
            OnWallLengthInputStateChanged(_frontend.Proxy.Properties.WallProperties.WallLengthInputState);
            OnWallThicknessInputStateChanged(_frontend.Proxy.Properties.WallProperties.WallThicknessInputState);
            OrthoModeButton.GetComponent<ToggleButton>().IsChecked = _frontend.Proxy.Properties.WallProperties.WallOrthogonalModeState;
        }

        private void OnWallHeightInputChanged(Distance distance)
        {
            _frontend.Proxy.Actions.RightPanel.WallTab.WallHeightChanged(distance);
        }

        private void OnWallLengthInputChanged(Distance distance)
        {
            _frontend.Proxy.Actions.RightPanel.WallTab.WallLengthChanged(distance);
        }

        private void OnWallThicknessInputChanged(Distance distance)
        {
            _frontend.Proxy.Actions.RightPanel.WallTab.WallThicknessChanged(distance);
        }

        private void OnWallHeightChanged(Distance distance)
        {
            WallHeightInput.SetLength(distance, true);
        }

        private void OnWallLengthChanged(Distance distance)
        {
            WallLengthInput.SetLength(distance, true);
        }

        private void OnWallThicknessChanged(Distance distance)
        {
            WallThicknessInput.SetLength(distance, true);
        }

        /// <summary>
        /// Disabling also clears the field, so no stale value stays visible.
        /// </summary>
        private void OnWallLengthInputStateChanged(bool b)
        {
            WallLengthInput.IsEnabled = b;
            if (!b)
            {
                WallLengthInput.Clear();
            }
        }

        private void OnWallThicknessInputStateChanged(bool b)
        {
            WallThicknessInput.IsEnabled = b;
            if (!b)
            {
                WallThicknessInput.Clear();
            }
        }

        /// <summary>
        /// Collider, button script and color toggle are switched together so a disabled button
        /// neither takes clicks nor looks active.
        /// </summary>
        private void ToggleGenericButtonState(GameObject button, bool state)
        {
            button.GetComponent<BoxCollider>().enabled = state;
            button.GetComponent<UIButton>().enabled = state;
            button.GetComponent<TextureColorToggle>().State = state;
        }

        public void OnOrthoModeButtonClick()
        {
            _frontend.Proxy.Actions.RightPanel.WallTab.OnButtonOrthoModeClick();
        }

        public void OnCloseRoomButtonClick()
        {
            _frontend.Proxy.Actions.RightPanel.WallTab.OnCloseRoomButtonClick();
        }

        #endregion
    }
}
