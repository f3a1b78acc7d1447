/*
 * Connects the block parameter controls to the proxy's MuralTab events and actions. Awake finds
 * the Frontend, subscribes to the position, scale and rotation value and input-state events plus
 * the shared selection and centre-button events, and hooks the inputs' change events. OnEnable
 * applies the current input states from MuralProperties each time the component is enabled. Edits
 * are sent back as whole Distance3 vectors built from all three related inputs, or as a single
 * Angle for rotation.
 */
using FrontEnd.UnityGL.UI.Containers;
using FrontEnd.UnityGL.UI.CustomControls;
using UnityEngine;
using Priteza.WP.Shared;
using GalmeRel.Measurements;
using Alpha;
#pragma warning restore 108

namespace FrontEnd.UnityGL.UI
{
    public class BlockParametersUI : MonoBehaviour, IWeakEventHandleOwner
    {
        public AngleInputContainer AngleUi;
        public GameObject CenterButtonToggle;
        public LengthInputContainer Height;
        public LengthInputContainer LengthUi;
        public LengthInputContainer PositionX;
        public LengthInputContainer PositionY;
        public LengthInputContainer PositionZ;
        public LengthInputContainer Width;
        public GameObject SelectedItemPreviewContainer;
        public UITexture SelectedItemPreview;
        public UILabel SelectedItemName;
        private Frontend _frontend;
        private UiHelper _helper;
        /// <summary>
        /// Created along with the component, so Handle already exists when Awake subscribes.
        /// </summary>
        private readonly WeakEventHandle _weakEventHandle = new WeakEventHandle();

         public WeakEventHandle Handle
        {
            get { return _weakEventHandle; }
        }

        public void Awake()
        {
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();

            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.MuralTab.MuralPositionChangeEvent,
                             MuralPositionChanged);
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.MuralTab.MuralScaleChangeEvent,
                             MuralScaleChanged);
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.MuralTab.MuralRotationChangeEvent,
                             MuralRotationChanged);

            // The rotation input state follows its own input state event.
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.MuralTab.MuralRotationInputStateChangedEvent,
                             MuralRotationInputStateChanged);
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.MuralTab.MuralPositionInputStateChangedEvent,
                             MuralPositionInputStateChanged);
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.MuralTab.MuralScaleInputStateChangedEvent,
                             MuralScaleInputStateChanged);

            this.SubscribeTo(_frontend.Proxy.WeakEvents.Misc.CenterSelectedObjectButtonStateChanged,
                             CenterSelectionButtonStateChanged);

            // Selection name, preview display and preview hiding behave the same as in the
            // aperture panel.
            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ShowSelectedObjectInfoEvent,
             info => { SelectedItemName.text = info.Name; });

            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ShowSelectedObjectPreviewEvent, preview =>
            {
                SelectedItemPreviewContainer.SetActive(true);
                var texture = preview as Interaction.Core.CoreTexture;
                SelectedItemPreview.mainTexture = texture.Image;
            });

            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ClearSelectedObjectInfoEvent,
            () => { SelectedItemPreviewContainer.SetActive(false); });

            // The three position inputs share PositionChanged and the three size inputs share
            // ScaleChanged, so editing any one of them sends the whole vector.
            AngleUi.OnAngleChanged += RotationChanged;

            PositionX.OnDistanceChanged += PositionChanged;
            PositionY.OnDistanceChanged += PositionChanged;
            PositionZ.OnDistanceChanged += PositionChanged;

            Height.OnDistanceChanged += ScaleChanged;
            LengthUi.OnDistanceChanged += ScaleChanged;
            Width.OnDistanceChanged += ScaleChanged;
        }

        /// <summary>
        /// Here one flag drives both clickability and the toggle state of the centre button.
        /// </summary>
        private void CenterSelectionButtonStateChanged(bool b)
        {
            CenterButtonToggle.GetComponent<UIButton>().isEnabled = b;
            CenterButtonToggle.GetComponent<TextureColorToggle>().State = b;
        }

        public void OnCenterSelectionButtonClick()
        {
            _frontend.Proxy.Actions.Misc.OnCenterSelectionButtonClick();
        }

        /// <summary>
        /// Unity calls Awake before the first OnEnable, so _frontend is already set. The stored
        /// states are applied again on every later re-enable.
        /// </summary>
        public void OnEnable()
        {
            MuralPositionInputStateChanged(_frontend.Proxy.Properties.MuralProperties.MuralPositionInputsState);
            MuralRotationInputStateChanged(_frontend.Proxy.Properties.MuralProperties.MuralRotationInputState);
            MuralScaleInputStateChanged(_frontend.Proxy.Properties.MuralProperties.MuralScaleInputsState);
        }

        /// <summary>
        /// X, Y and Z go to PositionX, PositionY and PositionZ, the same order PositionChanged
        /// reads them back.
        /// </summary>
        private void MuralPositionChanged(Distance3 distance3)
        {
            PositionX.SetLength(distance3.X, true);
            PositionY.SetLength(distance3.Y, true);
            PositionZ.SetLength(distance3.Z, true);
        }

        /// <summary>
        /// All three position fields are cleared before their enabled flag changes.
        /// </summary>
        private void MuralPositionInputStateChanged(bool b)
        {
            PositionX.Clear();
            PositionY.Clear();
            PositionZ.Clear();
            PositionX.IsEnabled = b;
            PositionY.IsEnabled = b;
            PositionZ.IsEnabled = b;
        }

        private void MuralRotationChanged(Angle angle)
        {
            AngleUi.SetAngle(angle, true);
        }

        private void MuralRotationInputStateChanged(bool b)
        {
            AngleUi.Clear();
            AngleUi.IsEnabled = b;
        }

        /// <summary>
        /// X goes to LengthUi, Y to Width and Z to Height. ScaleChanged builds the vector in this
        /// same order.
        /// </summary>
        private void MuralScaleChanged(Distance3 distance3)
        {
            LengthUi.SetLength(distance3.X, true);
            Width.SetLength(distance3.Y, true);
            Height.SetLength(distance3.Z, true);
        }

        private void MuralScaleInputStateChanged(bool b)
        {
            Height.Clear();
            Width.Clear();
            LengthUi.Clear();

            Height.IsEnabled = b;
            Width.IsEnabled = b;
            LengthUi.IsEnabled = b;
        }

        /// <summary>
        /// The argument is ignored and all three inputs are read. Editing Y to 250 while X holds
        /// 100 and Z holds 0 sends Distance3(100, 250, 0).
        /// </summary>
        private void PositionChanged(Distance value)
        {
            var distance3 = new Distance3(PositionX.Value, PositionY.Value, PositionZ.Value);
            _frontend.Proxy.Actions.RightPanel.MuralTab.OnMuralPositionChanged(distance3);
        }

        private void RotationChanged(Angle value)
        {
            _frontend.Proxy.Actions.RightPanel.MuralTab.OnMuralRotationChanged(value);
        }

        /// <summary>
        /// Same pattern as PositionChanged, read in the order LengthUi, Width, Height to match
        /// MuralScaleChanged.
        /// </summary>
        private void ScaleChanged(Distance value)
        {
            var distance3 = new Distance3(LengthUi.Value, Width.Value, Height.Value);
            _frontend.Proxy.Actions.RightPanel.MuralTab.OnMuralScaleChanged(distance3);
        }
    }
}
