/*
 * Binds the roof bevel tab's angle, depth and mounting-height inputs to the frontend proxy in both
 * directions, and shows the selected item's name and preview. Edits made in the input containers
 * are forwarded as proxy actions. Proxy events push values back into the same inputs and enable,
 * disable or clear them. Awake does all the wiring once, creating the weak-event handle before the
 * subscriptions that use this component as owner.
 */
using Alpha;
using FrontEnd.UnityGL.Interaction.Core;
using FrontEnd.UnityGL.UI.Containers;
using GalmeRel.Measurements;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;

namespace FrontEnd.UnityGL.UI
{
    public class RoofParametersUI : UnityEngine.MonoBehaviour, IWeakEventHandleOwner
    {
        #region Fields and Properties

        public AngleInputContainer AngleInput;
        public LengthInputContainer DepthInput;
        public LengthInputContainer MountingHeightInput;
        public UITexture SelectedItemPreview;
        public UILabel SelectedItemName;
        public UnityEngine.GameObject SelectedItemPreviewContainer;
        private Frontend _frontend;
        private UiHelper _helper;
        public WeakEventHandle Handle { get; private set; }

        #endregion

        #region Methods

        public void Awake()
        {
            Handle = new WeakEventHandle();

            _helper = UnityEngine.GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();

            _frontend.Proxy.WeakEvents.RightPanel.RoofBevelTab.RoofBevelInputStateChangedEvent.SubscribeTo(this, OnRoofBevelInputStateChanged);

            _frontend.Proxy.WeakEvents.RightPanel.RoofBevelTab.RoofBevelAngleChangedEvent.SubscribeTo(this, OnRoofBevelAngleChanged);
            _frontend.Proxy.WeakEvents.RightPanel.RoofBevelTab.RoofBevelDepthChangedEvent.SubscribeTo(this, OnRoofBevelDepthChanged);
            _frontend.Proxy.WeakEvents.RightPanel.RoofBevelTab.RoofBevelMountingHeightChangedEvent.SubscribeTo(this, OnMountingHeightChanged);

            _frontend.Proxy.WeakEvents.RightPanel.ShowSelectedObjectPreviewEvent.SubscribeTo(this, delegate(ITexture texture)
            {
                // The cast throws InvalidCastException unless the proxy supplies a CoreTexture,
                // whose Image is then handed to the NGUI texture.
                var coreTexture = (CoreTexture)texture;
                SelectedItemPreview.mainTexture = coreTexture.Image;
            });

            _frontend.Proxy.WeakEvents.RightPanel.ShowSelectedObjectInfoEvent.SubscribeTo(this, delegate(IPreviewableMetadata metadata)
            {
                // Only the info event shows the preview container; the preview event just swaps
                // the texture, and the clear event hides the container without resetting the name
                // or the texture.
                SelectedItemPreviewContainer.SetActive(true);
                SelectedItemName.text = metadata.Name;
            });

            _frontend.Proxy.WeakEvents.RightPanel.ClearSelectedObjectInfoEvent.SubscribeTo(this, delegate
            {
                SelectedItemPreviewContainer.SetActive(false);
            });

            // These are plain C# events on the input containers: user edits go out as proxy
            // actions, while values arriving from the proxy are written back through SetLength and
            // SetAngle below.
            MountingHeightInput.OnDistanceChanged += MountingHeightInputChanged;
            DepthInput.OnDistanceChanged += OnDepthInputChanged;
            AngleInput.OnAngleChanged += OnAngleInputChanged;
        }

        private void MountingHeightInputChanged(Distance distance)
        {
            _frontend.Proxy.Actions.RightPanel.RoofBevelTab.MountingHeightChanged(distance);
        }

        private void OnDepthInputChanged(Distance distance)
        {
            _frontend.Proxy.Actions.RightPanel.RoofBevelTab.DepthChanged(distance);
        }

        private void OnAngleInputChanged(Angle angle)
        {
            _frontend.Proxy.Actions.RightPanel.RoofBevelTab.AngleChanged(angle);
        }

        private void OnMountingHeightChanged(Distance distance)
        {
            MountingHeightInput.SetLength(distance, true);
        }

        private void OnRoofBevelDepthChanged(Distance distance)
        {
            DepthInput.SetLength(distance, true);
        }

        private void OnRoofBevelAngleChanged(Angle angle)
        {
            AngleInput.SetAngle(angle, true);
        }

        /// <summary>
        /// One flag governs all three inputs; when it is false their contents are also cleared, so
        /// a disabled tab shows no old values.
        /// </summary>
        private void OnRoofBevelInputStateChanged(bool b)
        {
            MountingHeightInput.IsEnabled = b;
            AngleInput.IsEnabled = b;
            DepthInput.IsEnabled = b;

            if (!b)
            {
                MountingHeightInput.Clear();
                AngleInput.Clear();
                DepthInput.Clear();
            }
        }

        #endregion
    }
}
