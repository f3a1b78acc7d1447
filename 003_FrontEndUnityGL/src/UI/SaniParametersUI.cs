/*
 * Binds the sanitary tab's size, position and rotation inputs to the frontend proxy in both
 * directions, and shows the selected object's name, brand, order number and preview. Proxy events
 * write size, position and rotation into the input containers and enable, disable or clear them.
 * An edit in any size or position field sends the full three-component value back as an action.
 * Awake wires everything once, and OnEnable re-reads SaniInputsEnabled whenever the panel is
 * shown. Clicks on the center, add-mural and reset-size buttons are forwarded to the proxy
 * directly.
 */
using Alpha;
using FrontEnd.UnityGL.Interaction.Core;
using FrontEnd.UnityGL.UI.Containers;
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared;

namespace FrontEnd.UnityGL.UI
{
    public class SaniParametersUI : UnityEngine.MonoBehaviour, IWeakEventHandleOwner
    {
        #region Fields and Properties

        #region Public
        public LengthInputContainer WidthInputContainer;
        public LengthInputContainer ThicknessInputContainer;
        public LengthInputContainer HeightInputContainer;
        public LengthInputContainer MountingHeightInputContainer;
        public LengthInputContainer DistanceXInputContainer;
        public LengthInputContainer DistanceYInputContainer;
        public AngleInputContainer RotationInputContainer;

        public UnityEngine.GameObject CenterButtonToggle;
        public UnityEngine.GameObject AddSanitaryButtonToggle;
        public UIButton ResetSizeButton;

        public UnityEngine.GameObject SelectedItemPreviewContainer;
        public UITexture SaniPreview;
        public UILabel BrandName;
        public UILabel OrderNumber;
        public UILabel ObjectName;
        #endregion

        private UiHelper _helper;
        private Frontend _frontend;
        #endregion

        #region Methods

        #region Events

        /// <summary>
        /// Owner handle for the weak subscriptions; it must exist before the first SubscribeTo call
        /// in Awake passes this component as owner.
        /// </summary>
        public WeakEventHandle Handle { get; private set; }

        public void Awake()
        {
            Handle = new WeakEventHandle();

            _helper = UnityEngine.GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();

            _frontend.Proxy.WeakEvents.RightPanel.SaniTab.SaniAllInputsStateChangeEvent.SubscribeTo(this, OnAllInputsStateChanged);
            _frontend.Proxy.WeakEvents.RightPanel.SaniTab.SaniRotationInputStateChangeEvent.SubscribeTo(this, OnRotationInputStateChanged);

            _frontend.Proxy.WeakEvents.RightPanel.SaniTab.SaniObjectSizeChangeEvent.SubscribeTo(this, OnSaniObjectSizeChanged);
            _frontend.Proxy.WeakEvents.RightPanel.SaniTab.SaniObjectPositionChangeEvent.SubscribeTo(this, OnSaniPositionChanged);
            _frontend.Proxy.WeakEvents.RightPanel.SaniTab.SaniObjectRotationChangeEvent.SubscribeTo(this, OnSaniRotationChanged);

            // The lambda fixes CenterButtonToggle as the target, so the shared toggle helper
            // serves both this event and the Add Sanitary button.
            _frontend.Proxy.WeakEvents.Misc.CenterSelectedObjectButtonStateChanged.SubscribeTo(this, b => ToggleButtonStateChanged(CenterButtonToggle, b));

            _frontend.Proxy.WeakEvents.RightPanel.ShowSelectedObjectInfoEvent.SubscribeTo(this, delegate(IPreviewableMetadata info)
            {
                ObjectName.text = info.Name;
                BrandName.text = info.ManufacturerName;
                OrderNumber.text = info.OrderNumber;
            });
            _frontend.Proxy.WeakEvents.RightPanel.ShowSelectedObjectPreviewEvent.SubscribeTo(this, delegate(ITexture preview)
            {
                SelectedItemPreviewContainer.SetActive(true);
                // The as-cast yields null for a preview that is not a CoreTexture, and reading
                // Image would then throw NullReferenceException, so the proxy must send a
                // CoreTexture.
                var texture = preview as CoreTexture;
                SaniPreview.mainTexture = texture.Image;
            });
            _frontend.Proxy.WeakEvents.RightPanel.ClearSelectedObjectInfoEvent.SubscribeTo(this, delegate
            {
                SelectedItemPreviewContainer.SetActive(false);
                // Clearing resets every info label and the texture, so a later selection shows no
                // leftovers; the name label gets a fixed placeholder text.
                ObjectName.text = "Not selected";
                BrandName.text = string.Empty;
                OrderNumber.text = string.Empty;
                SaniPreview.mainTexture = null;
            });

            // The three position fields share one handler and the three size fields share another;
            // each handler rebuilds the whole vector from the current field values instead of
            // using only the value that changed.
            RotationInputContainer.OnAngleChanged += RotationChanged;
            DistanceXInputContainer.OnDistanceChanged += PositionChanged;
            DistanceYInputContainer.OnDistanceChanged += PositionChanged;
            MountingHeightInputContainer.OnDistanceChanged += PositionChanged;
            HeightInputContainer.OnDistanceChanged += ScaleChanged;
            ThicknessInputContainer.OnDistanceChanged += ScaleChanged;
            WidthInputContainer.OnDistanceChanged += ScaleChanged;
        }

        public void OnEnable()
        {
            // OnEnable runs after Awake on the same object, so _frontend is already set, and the
            // flag is read again each time the panel becomes active.
            OnAllInputsStateChanged(_frontend.Proxy.Properties.ObjectProperties.SaniInputsEnabled);
        }

        private void ToggleButtonStateChanged(UnityEngine.GameObject buttonObject, bool b)
        {
            // Both isEnabled and the component's enabled flag are set, and the TextureColorToggle
            // state follows them.
            buttonObject.GetComponent<UIButton>().isEnabled = b;
            buttonObject.GetComponent<UIButton>().enabled = b;
            buttonObject.GetComponent<CustomControls.TextureColorToggle>().State = b;
        }

        private void OnSaniRotationChanged(Angle angle)
        {
            RotationInputContainer.SetAngle(angle, false);
        }

        public void OnCenterSelectionButtonClick()
        {
            _frontend.Proxy.Actions.Misc.OnCenterSelectionButtonClick();
        }

        public void OnAddSanitaryMuralButtonClick()
        {
            _frontend.Proxy.Actions.RightPanel.SaniTab.OnAddSanitaryMuralButtonClick();
        }

        private void OnSaniPositionChanged(Distance3 distance3)
        {
            // Z maps to mounting height and X, Y to the two distances, the same mapping
            // PositionChanged uses when it sends values back.
            MountingHeightInputContainer.SetLength(distance3.Z, false);
            DistanceXInputContainer.SetLength(distance3.X, false);
            DistanceYInputContainer.SetLength(distance3.Y, false);
        }

        private void OnSaniObjectSizeChanged(Distance3 distance3)
        {
            // X is width, Y thickness and Z height, which ScaleChanged mirrors when it sends a new
            // size.
            WidthInputContainer.SetLength(distance3.X, false);
            ThicknessInputContainer.SetLength(distance3.Y, false);
            HeightInputContainer.SetLength(distance3.Z, false);
        }

        private void OnAllInputsStateChanged(bool b)
        {
            WidthInputContainer.IsEnabled = b;
            ThicknessInputContainer.IsEnabled = b;
            HeightInputContainer.IsEnabled = b;
            MountingHeightInputContainer.IsEnabled = b;
            DistanceXInputContainer.IsEnabled = b;
            DistanceYInputContainer.IsEnabled = b;
            RotationInputContainer.IsEnabled = b;
            ResetSizeButton.isEnabled = b;
            ToggleButtonStateChanged(AddSanitaryButtonToggle, b);
            // Disabling clears every field, rotation included; enabling restores no values on its
            // own.
            if (!b)
            {
                ClearDisabledFields();
            }
        }

        /// <summary>
        /// Rotation has its own switch, so it can be disabled and cleared while the other inputs
        /// stay enabled.
        /// </summary>
        private void OnRotationInputStateChanged(bool b)
        {
            RotationInputContainer.IsEnabled = b;
            if (!b)
            {
                RotationInputContainer.Clear();
            }
        }

        private void ClearDisabledFields()
        {
            WidthInputContainer.Clear();
            ThicknessInputContainer.Clear();
            HeightInputContainer.Clear();
            MountingHeightInputContainer.Clear();
            DistanceXInputContainer.Clear();
            DistanceYInputContainer.Clear();
            RotationInputContainer.Clear();
        }

        #endregion

        #region Callbacks

        public void OnResetSaniSizeButtonClick()
        {
            _frontend.Proxy.Actions.RightPanel.SaniTab.OnResetSaniSizeButtonClick();
        }

        private void RotationChanged(Angle value)
        {
            _frontend.Proxy.Actions.RightPanel.SaniTab.OnRoomObjectRotationChanged(value);
        }

        private void ScaleChanged(Distance value)
        {
            // Example: changing the width to 600 sends (600, current thickness, current height);
            // the value argument itself is not read.
            var newScale = new Distance3(WidthInputContainer.Value, ThicknessInputContainer.Value, HeightInputContainer.Value);
            _frontend.Proxy.Actions.RightPanel.SaniTab.OnRoomObjectScaleChanged(newScale);
        }

        private void PositionChanged(Distance value)
        {
            // The order is X distance, Y distance, then mounting height as Z, matching
            // OnSaniPositionChanged.
            var newPosition = new Distance3(DistanceXInputContainer.Value, DistanceYInputContainer.Value, MountingHeightInputContainer.Value);
            _frontend.Proxy.Actions.RightPanel.SaniTab.OnRoomObjectPositionChanged(newPosition);
        }

        #endregion

        #endregion
    }
}
