/*
 * Binds the region tab's width, height and area inputs and three operation buttons to the
 * frontend. Awake finds the frontend through UiHelper and subscribes to weak events that set each
 * input's enabled state and value, and the buttons' state. Width and height edits go back as one
 * Distance2 action. The area input is only written from the frontend, since no change handler is
 * hooked for it. OnEnable reapplies the stored states and values, and the button click methods
 * forward straight to frontend actions.
 */
using Alpha;
using FrontEnd.UnityGL.UI.Containers;
using UnityEngine;
using GalmeRel.Measurements;

namespace FrontEnd.UnityGL.UI
{
    public class RegionParametersUI : MonoBehaviour, IWeakEventHandleOwner
    {
        public GameObject BringToFrontButton;
        public GameObject CenterHorizontallyButton;
        public GameObject CenterVerticallyButton;
        /// <summary>
        /// Display-only here: filled by the area events and OnEnable, with no user-edit handler
        /// attached.
        /// </summary>
        public AreaInputContainer RegionAreaInput;
        public LengthInputContainer RegionHeightInput;
        public LengthInputContainer RegionWidthInput;

        private Frontend _frontend;
        private UiHelper _helper;
        public WeakEventHandle Handle { get; private set; }

        public void Awake()
        {
            Handle = new WeakEventHandle();
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();

            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.RegionTab.AreaInputValueChangedEvent,
                OnRegionAreaValueChanged);

            // Each state handler clears its field before setting it, so any state change empties
            // the field, enabling included.
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.RegionTab.HeightInputStateChangedEvent,
                delegate(bool b)
                {
                    RegionHeightInput.Clear();
                    RegionHeightInput.IsEnabled = b;
                });

            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.RegionTab.WidthInputStateChangedEvent,
                delegate(bool b)
                {
                    RegionWidthInput.Clear();
                    RegionWidthInput.IsEnabled = b;
                });

            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.RegionTab.AreaInputStateChangedEvent,
                delegate(bool b)
                {
                    RegionAreaInput.Clear();
                    RegionAreaInput.IsEnabled = b;
                });

            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.RegionTab.HeightInputValueChangedEvent,
                delegate(Distance distance) { RegionHeightInput.SetLength(distance, false); });

            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.RegionTab.WidthInputValueChangedEvent,
                delegate(Distance distance) { RegionWidthInput.SetLength(distance, false); });

            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.RegionTab.RegionOperationsButtonsStateChangedEvent,
                OnRegionOperationsButtonsStateChanged);

            // One handler serves both fields because the frontend always receives width and height
            // as a pair.
            RegionWidthInput.OnDistanceChanged += OnRegionWidthHeightChanged;
            RegionHeightInput.OnDistanceChanged += OnRegionWidthHeightChanged;
        }

        /// <summary>
        /// Fields are cleared and their state set before values are written, so they show the
        /// stored values even when disabled. The material panel loads values only when its fields
        /// are enabled.
        /// </summary>
        public void OnEnable()
        {
            OnRegionOperationsButtonsStateChanged(
                _frontend.Proxy.Properties.RegionProperties.RegionOperationsButtonsState);

            RegionWidthInput.Clear();
            RegionWidthInput.IsEnabled = _frontend.Proxy.Properties.RegionProperties.WidthInputState;
            RegionHeightInput.Clear();
            RegionHeightInput.IsEnabled = _frontend.Proxy.Properties.RegionProperties.HeightInputState;
            RegionAreaInput.Clear();
            RegionAreaInput.IsEnabled = _frontend.Proxy.Properties.RegionProperties.AreaInputState;

            RegionWidthInput.SetLength(_frontend.Proxy.Properties.RegionProperties.WidthValue, true);
            RegionHeightInput.SetLength(_frontend.Proxy.Properties.RegionProperties.HeightValue, true);
            RegionAreaInput.SetArea(_frontend.Proxy.Properties.RegionProperties.AreaValue);
        }

        /// <summary>
        /// The BoxCollider is what NGUI raycasts for clicks, so turning it off keeps that button's
        /// click method from running while the toggle shows the off state.
        /// </summary>
        private void OnRegionOperationsButtonsStateChanged(bool b)
        {
            BringToFrontButton.GetComponent<CustomControls.TextureColorToggle>().State = b;
            BringToFrontButton.GetComponent<BoxCollider>().enabled = b;
            CenterHorizontallyButton.GetComponent<CustomControls.TextureColorToggle>().State = b;
            CenterHorizontallyButton.GetComponent<BoxCollider>().enabled = b;
            CenterVerticallyButton.GetComponent<CustomControls.TextureColorToggle>().State = b;
            CenterVerticallyButton.GetComponent<BoxCollider>().enabled = b;
        }

        /// <summary>
        /// The argument is not used; with width 4 m and height 3 m, editing either field sends (4
        /// m, 3 m) from the fields' current Value.
        /// </summary>
        private void OnRegionWidthHeightChanged(Distance distance)
        {
            _frontend.Proxy.Actions.RightPanel.RegionTab.OnRegionWidthHeightChanged(new Distance2(RegionWidthInput.Value,
                RegionHeightInput.Value));
        }

        private void OnRegionAreaValueChanged(Distance distance)
        {
            // The value arrives as a Distance and is passed straight to SetArea.
            RegionAreaInput.SetArea(distance);
        }


        /// <summary>
        /// The three click methods hold no state and only forward to the matching frontend action.
        /// </summary>
        public void OnBringToFrontButtonClick()
        {
            _frontend.Proxy.Actions.RightPanel.RegionTab.OnBringToFrontClick();
        }

        public void OnCenterHorizontallyButtonClick()
        {
            _frontend.Proxy.Actions.RightPanel.RegionTab.OnCenterHorizontallyButtonClick();
        }

        public void OnCenterVerticallyButtonClick()
        {
            _frontend.Proxy.Actions.RightPanel.RegionTab.OnCenterVerticallyButtonClick();
        }
    }
}
