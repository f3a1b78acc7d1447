/*
 * Links the aperture section of the right panel to the front end's proxy in both directions. Awake
 * finds the Frontend through the UiHelper on the "UI Root" object. It then subscribes to weak
 * events that push aperture values, input enabled states, selection info and the centre-button
 * state into the controls, and applies the current enabled states read from the proxy's
 * properties. Edits in the length inputs and clicks on the direction and centre buttons go the
 * other way, as calls on the proxy's actions. The private handlers only change controls, and the
 * public button methods only call actions.
 */
using FrontEnd.UnityGL.UI.Containers;
using FrontEnd.UnityGL.UI.CustomControls;
using UnityEngine;
using GalmeRel.Measurements;
using Alpha;
#pragma warning restore 108

namespace FrontEnd.UnityGL.UI
{
    public class ApertureParametersUI : MonoBehaviour,IWeakEventHandleOwner
    {
        /// <summary>
        /// Each input object is read through its LengthInputContainer component, and each direction
        /// button through UIButton, TextureColorToggle and ToggleButton, so the assigned objects
        /// must carry those components.
        /// </summary>
        public GameObject DistanceInput;
        public GameObject HeightInput;
        public GameObject OpeningDirectionButtonInside;
        public GameObject OpeningDirectionButtonOutside;
        public GameObject HingesDirectionButtonLeft;
        public GameObject HingesDirectionButtonRight;
        public GameObject MountingDepthInput;
        public GameObject MountingHeightInput;
        public GameObject WidthInput;
        public GameObject SelectedItemPreviewContainer;
        public GameObject CenterSelectionButton;
        public UILabel SelectedApertureName;
        public UITexture SelectedAperturePreview;
        /// <summary>
        /// Set in Awake. Every action call goes through it, so no handler or button method may run
        /// before Awake.
        /// </summary>
        private Frontend _frontend;
        private UiHelper _helper;

        /// <summary>
        /// Only the toggle's state follows the flag here. The button's isEnabled is left as it is,
        /// unlike the block panel's version.
        /// </summary>
        private void OnCenterSelectionStateChanged(bool b)
        {
            CenterSelectionButton.GetComponent<TextureColorToggle>().State = b;
        }

        private void OnMountingDepthDistanceChanged(Distance distance)
        {
            _frontend.Proxy.Actions.RightPanel.ApertureTab.OnApertureMountingDepthChanged(distance);
        }

        /// <summary>
        /// The field is cleared whether it is being enabled or disabled, and the clear happens
        /// before the enabled flag changes.
        /// </summary>
        private void OnApertureDepthInputStateChanged(bool b)
        {
            MountingDepthInput.GetComponent<LengthInputContainer>().Clear();
            MountingDepthInput.GetComponent<LengthInputContainer>().IsEnabled = b;
        }

        private void OnApertureMountingDepthChanged(Distance distance)
        {
            MountingDepthInput.GetComponent<LengthInputContainer>().SetLength(distance, true);
        }

        private void OnDistanceInputChanged(Distance distance)
        {
            _frontend.Proxy.Actions.RightPanel.ApertureTab.OnApertureDistanceChanged(distance);
        }

        /// <summary>
        /// The argument is ignored and both inputs are read, so the action always gets the full
        /// size. For example, editing the width to 900 while the height input holds 2100 sends
        /// Distance2(900, 2100), with X as width and Y as height.
        /// </summary>
        private void OnWidthHeightInputChanged(Distance distance)
        {
            _frontend.Proxy.Actions.RightPanel.ApertureTab.OnApertureWidthHeightChanged(new Distance2(
                                                                                            WidthInput.GetComponent
                                                                                            <LengthInputContainer
                                                                                            >().Value,
                                                                                            HeightInput.GetComponent
                                                                                            <LengthInputContainer
                                                                                            >().Value));
        }

        private void OnMountingHeightInputChanged(Distance distance)
        {
            _frontend.Proxy.Actions.RightPanel.ApertureTab.OnApertureMountingHeightChanged(distance);
        }

        /// <summary>
        /// One flag drives both the clickability and the toggle state of the two buttons. Which
        /// button is checked is set separately by OnApertureOpeningDirectionChanged.
        /// </summary>
        private void OnApertureOpeningDirectionInputStateChanged(bool b)
        {
            OpeningDirectionButtonInside.GetComponent<UIButton>().isEnabled = b;
            OpeningDirectionButtonOutside.GetComponent<UIButton>().isEnabled = b;
            OpeningDirectionButtonInside.GetComponent<TextureColorToggle>().State = b;
            OpeningDirectionButtonOutside.GetComponent<TextureColorToggle>().State = b;
        }

        private void OnApertureHingesDirectionInputStateChanged(bool b)
        {
            HingesDirectionButtonLeft.GetComponent<UIButton>().isEnabled = b;
            HingesDirectionButtonRight.GetComponent<UIButton>().isEnabled = b;
            HingesDirectionButtonLeft.GetComponent<TextureColorToggle>().State = b;
            HingesDirectionButtonRight.GetComponent<TextureColorToggle>().State = b;
        }

        private void OnApertureMountingHeightInputStateChanged(bool b)
        {
            MountingHeightInput.GetComponent<LengthInputContainer>().Clear();
            MountingHeightInput.GetComponent<LengthInputContainer>().IsEnabled = b;
        }

        private void OnApertureWidthHeightInputStateChanged(bool b)
        {
            WidthInput.GetComponent<LengthInputContainer>().Clear();
            HeightInput.GetComponent<LengthInputContainer>().Clear();
     
            WidthInput.GetComponent<LengthInputContainer>().IsEnabled = b;
            HeightInput.GetComponent<LengthInputContainer>().IsEnabled = b;
        }

        /// <summary>
        /// As with the other state handlers, the input is cleared before it is enabled or disabled.
        /// </summary>
        private void OnApertureDistanceInputStateChanged(bool b)
        {
            DistanceInput.GetComponent<LengthInputContainer>().Clear();
            DistanceInput.GetComponent<LengthInputContainer>().IsEnabled = b;
        }

        /// <summary>
        /// Inside and Outside each check one button and uncheck the other. Any other value leaves
        /// both buttons as they are.
        /// </summary>
        private void OnApertureOpeningDirectionChanged(Priteza.WP.Shared.DataModel.Apertures.OpeningDirections
                                                       openingDirections)
        {
            if (openingDirections == Priteza.WP.Shared.DataModel.Apertures.OpeningDirections.Inside)
            {
                OpeningDirectionButtonInside.GetComponent<ToggleButton>().IsChecked = true;
                OpeningDirectionButtonOutside.GetComponent<ToggleButton>().IsChecked = false;
            }
            if (openingDirections == Priteza.WP.Shared.DataModel.Apertures.OpeningDirections.Outside)
            {
                OpeningDirectionButtonInside.GetComponent<ToggleButton>().IsChecked = false;
                OpeningDirectionButtonOutside.GetComponent<ToggleButton>().IsChecked = true;
            }
        }

        /// <summary>
        /// Left and Right check exactly one button, and none unchecks both. Any other value changes
        /// nothing.
        /// </summary>
        private void OnApertureHingesDirectionChanged(Priteza.WP.Shared.DataModel.Apertures.HingesDirections
                                                      hingesDirections)
        {
            if (hingesDirections == Priteza.WP.Shared.DataModel.Apertures.HingesDirections.Left)
            {
                HingesDirectionButtonLeft.GetComponent<ToggleButton>().IsChecked = true;
                HingesDirectionButtonRight.GetComponent<ToggleButton>().IsChecked = false;
            }
            if (hingesDirections == Priteza.WP.Shared.DataModel.Apertures.HingesDirections.Right)
            {
                HingesDirectionButtonLeft.GetComponent<ToggleButton>().IsChecked = false;
                HingesDirectionButtonRight.GetComponent<ToggleButton>().IsChecked = true;
            }

            if (hingesDirections == Priteza.WP.Shared.DataModel.Apertures.HingesDirections.none)
            {
                HingesDirectionButtonLeft.GetComponent<ToggleButton>().IsChecked = false;
                HingesDirectionButtonRight.GetComponent<ToggleButton>().IsChecked = false;
            }
        }

        private void OnApertureMountingHeightChanged(Distance distance)
        {
            MountingHeightInput.GetComponent<LengthInputContainer>().SetLength(distance, true);
        }

        /// <summary>
        /// X goes to the width input and Y to the height input, the same order
        /// OnWidthHeightInputChanged uses to build the value.
        /// </summary>
        private void OnApertureWidthHeightChanged(Distance2 distance2)
        {
            WidthInput.GetComponent<LengthInputContainer>().SetLength(distance2.X, true);
            HeightInput.GetComponent<LengthInputContainer>().SetLength(distance2.Y, true);
        }

        private void OnApertureDistanceChanged(Distance distance)
        {
            DistanceInput.GetComponent<LengthInputContainer>().SetLength(distance, true);
        }

        /// <summary>
        /// Assigned in Awake before any subscription is made.
        /// </summary>
        public WeakEventHandle Handle { get; private set; }

        //Buttons events
        public void OnOpeningDirectionInsideButtonClick()
        {
            _frontend.Proxy.Actions.RightPanel.ApertureTab.OnApertureOpeningDirectionInsideButtonClick();
        }

        public void OnOpeningDirectionOutsideButtonClick()
        {
            _frontend.Proxy.Actions.RightPanel.ApertureTab.OnApertureOpeningDirectionOutsideButtonClick();
        }

        /// <summary>
        /// Like the opening buttons, this changes no control itself; the hinge toggles follow
        /// ApertureHingesDirectionChangeEvent.
        /// </summary>
        public void OnHingesDirectionLeftButtonClick()
        {
            _frontend.Proxy.Actions.RightPanel.ApertureTab.OnApertureHingesDirectionLeftButtonClick();
        }

        public void OnHingesDirectionRightButtonClick()
        {
            _frontend.Proxy.Actions.RightPanel.ApertureTab.OnApertureHingesDirectionRightButtonClick();
        }

        public void Awake()
        {
            // Handle must exist before the SubscribeTo calls below, which are made through this
            // owner.
            Handle = new WeakEventHandle();
            // Needs an active object named "UI Root" that carries a UiHelper, because
            // GameObject.Find returns null when there is none.
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();


            // Value events: each one writes the pushed value into its input.
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ApertureTab.ApertureDistanceChangeEvent,
                             OnApertureDistanceChanged);
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ApertureTab.ApertureWidthHeightChangeEvent,
                             OnApertureWidthHeightChanged);
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ApertureTab.ApertureMountinHeightChangeEvent,
                             OnApertureMountingHeightChanged);
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ApertureTab.ApertureOpeningDirectionChangeEvent,
                             OnApertureOpeningDirectionChanged);
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ApertureTab.ApertureHingesDirectionChangeEvent,
                             OnApertureHingesDirectionChanged);

            // Input state events: each one clears its inputs and enables or disables them.
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ApertureTab.ApertureDistanceInputStateChangeEvent,
                             OnApertureDistanceInputStateChanged);
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ApertureTab.ApertureWidthHeightInputStateChangeEvent,
                             OnApertureWidthHeightInputStateChanged);
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ApertureTab.ApertureMountinHeightInputStateChangeEvent,
                             OnApertureMountingHeightInputStateChanged);
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ApertureTab.ApertureOpeningDirectionInputStateChangeEvent,
                             OnApertureOpeningDirectionInputStateChanged);
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ApertureTab.ApertureHingesDirectionInputStateChangeEvent,
                             OnApertureHingesDirectionInputStateChanged);

            // Mounting depth has a value and a state subscription, like the other inputs, but is
            // listed separately.
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ApertureTab.ApertureMountingDepthChangeEvent,
                             OnApertureMountingDepthChanged);
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ApertureTab.ApertureMountingDepthInputStateChangeEvent,
                             OnApertureDepthInputStateChanged);

            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ShowSelectedObjectInfoEvent,
             info => { SelectedApertureName.text = info.Name; });

            // Activates the preview area and casts the pushed preview to CoreTexture, whose Image
            // becomes the displayed texture.
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ShowSelectedObjectPreviewEvent, preview =>
            {
                SelectedItemPreviewContainer.SetActive(true);
                var texture = preview as Interaction.Core.CoreTexture;
                SelectedAperturePreview.mainTexture = texture.Image;
            });

            // Hides the preview area only. The name label keeps its last text.
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ClearSelectedObjectInfoEvent,
             () => { SelectedItemPreviewContainer.SetActive(false); });

            this.SubscribeTo(_frontend.Proxy.WeakEvents.Misc.CenterSelectedObjectButtonStateChanged, OnCenterSelectionStateChanged);


            // The current enabled states are read once from ApertureProperties, so the controls
            // match the model before any state event arrives. Only states are applied here, not
            // values.
            OnApertureOpeningDirectionInputStateChanged(_frontend.Proxy.Properties.ApertureProperties.ApertureOpeningDirectionInputEnabled);
            OnApertureHingesDirectionInputStateChanged(_frontend.Proxy.Properties.ApertureProperties.ApertureHingesDirectionInputEnabled);

            OnApertureMountingHeightInputStateChanged(_frontend.Proxy.Properties.ApertureProperties.ApertureMountingHeightInputState);
            OnApertureWidthHeightInputStateChanged(_frontend.Proxy.Properties.ApertureProperties.ApertureWidthHeightInputState);
            OnApertureDistanceInputStateChanged(_frontend.Proxy.Properties.ApertureProperties.ApertureDistanceInputEnabled);
            OnApertureDepthInputStateChanged(_frontend.Proxy.Properties.ApertureProperties.AperturMountingDepthInputState);

            // The local change handlers are attached last, so the Clear calls made just above
            // cannot reach them. Width and height share one handler, which sends both values.
            MountingHeightInput.GetComponent<LengthInputContainer>().OnDistanceChanged += OnMountingHeightInputChanged;
            MountingDepthInput.GetComponent<LengthInputContainer>().OnDistanceChanged += OnMountingDepthDistanceChanged;
            WidthInput.GetComponent<LengthInputContainer>().OnDistanceChanged += OnWidthHeightInputChanged;
            HeightInput.GetComponent<LengthInputContainer>().OnDistanceChanged += OnWidthHeightInputChanged;
            DistanceInput.GetComponent<LengthInputContainer>().OnDistanceChanged += OnDistanceInputChanged;
        }

        public void OnCenterSelectionButtonClick()
        {
            _frontend.Proxy.Actions.Misc.OnCenterSelectionButtonClick();
        }

    }
}
