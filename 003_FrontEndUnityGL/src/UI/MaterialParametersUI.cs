/*
 * Keeps the material tab's texture inputs (width, height, X/Y offset, rotation) in sync with the
 * frontend in both directions, and shows the selected object's name, manufacturer and preview.
 * Awake finds the frontend through UiHelper and subscribes to its weak events, which push values,
 * enabled state and selection info into the widgets. Awake also hooks the widgets' own change
 * events so that user edits are sent back as frontend actions. Width and height always travel
 * together as one Distance2, and so do the two offsets. OnEnable re-reads the frontend's stored
 * material properties so the fields match current state whenever the panel is shown.
 */
using Alpha;
using FrontEnd.UnityGL.Interaction.Core;
using FrontEnd.UnityGL.UI.Containers;
using GalmeRel.Measurements;
using UnityEngine;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;

namespace FrontEnd.UnityGL.UI
{
    public class MaterialParametersUI : MonoBehaviour, IWeakEventHandleOwner
    {
        public GameObject SelectedItemPreviewContainer;
        public UILabel SelectedItemManufacturerName;
        public UILabel SelectedItemName;
        public UITexture SelectedItemPreview;

        public AngleInputContainer TextureRotation;
        public LengthInputContainer TextureHeight;

        public LengthInputContainer TextureOffsetX;
        public LengthInputContainer TextureOffsetY;

        public LengthInputContainer TextureWidth;

        private Frontend _frontend;
        private UiHelper _helper;

        /// <summary>
        /// Created first in Awake, ahead of every SubscribeTo call that passes this owner.
        /// </summary>
        public WeakEventHandle Handle { get; private set; }

        public void Awake()
        {
            Handle = new WeakEventHandle();
            // GameObject.Find only finds an active object named exactly "UI Root"; if there is
            // none it returns null, and GetComponent then throws.
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();

            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.MaterialTab.MaterialAngleInputValueChangedEvent,
                OnMaterialTextureAngleChanged);

            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.MaterialTab.MaterialInputFieldStateChangedEvent,
                OnMaterialInputFieldsStateChanged);

            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.MaterialTab.MaterialOffsetInputValueChangedEvent,
                OnMaterialTextureOffsetChanged);

            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.MaterialTab.MaterialSizeDistanceInputValueChangedEvent,
                OnMaterialTextureSizeChanged);

            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ShowSelectedObjectInfoEvent,
                delegate (IPreviewableMetadata info)
                {
                    SelectedItemName.text = info.Name;
                    SelectedItemManufacturerName.text = info.ManufacturerName;
                });

            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ShowSelectedObjectPreviewEvent,
                delegate (ITexture preview)
                {
                    SelectedItemPreviewContainer.SetActive(true);
                    // The preview must be a CoreTexture; for any other ITexture the as cast gives
                    // null and reading Image throws NullReferenceException.
                    var image = preview as CoreTexture;
                    SelectedItemPreview.mainTexture = image.Image;
                });

            this.SubscribeTo(_frontend.Proxy.WeakEvents.RightPanel.ClearSelectedObjectInfoEvent,
                delegate { SelectedItemPreviewContainer.SetActive(false); });

            // Width and height share one handler, and so do the two offsets, because each pair is
            // sent as a single Distance2.
            TextureWidth.OnDistanceChanged += OnTextureHeightWidthInputChanged;
            TextureHeight.OnDistanceChanged += OnTextureHeightWidthInputChanged;
            TextureOffsetX.OnDistanceChanged += OnTextureOffsetXOffsetYInputChanged;
            TextureOffsetY.OnDistanceChanged += OnTextureOffsetXOffsetYInputChanged;
            TextureRotation.OnAngleChanged += OnTexturingAngleInputChanged;
        }

        private void OnMaterialTextureSizeChanged(Distance2 distance2)
        {
            TextureWidth.SetLength(distance2.X, true);
            TextureHeight.SetLength(distance2.Y, true);
        }

        private void OnMaterialTextureOffsetChanged(Distance2 distance2)
        {
            TextureOffsetX.SetLength(distance2.X, true);
            TextureOffsetY.SetLength(distance2.Y, true);
        }

        private void OnMaterialTextureAngleChanged(Angle angle)
        {
            TextureRotation.SetAngle(angle, true);
        }

        /// <summary>
        /// Enables or disables all five fields together; only disabling also clears them, and
        /// enabling leaves their current contents as they are.
        /// </summary>
        private void OnMaterialInputFieldsStateChanged(bool state)
        {
            TextureWidth.IsEnabled = state;
            TextureHeight.IsEnabled = state;
            TextureOffsetX.IsEnabled = state;
            TextureOffsetY.IsEnabled = state;
            TextureRotation.IsEnabled = state;

            if (!state)
            {
                TextureWidth.Clear();
                TextureHeight.Clear();
                TextureOffsetX.Clear();
                TextureOffsetY.Clear();
                TextureRotation.Clear();
            }
        }


        /// <summary>
        /// The Distance argument is not used; both fields' current Value are read instead, so
        /// editing width to 2 m while height holds 1 m sends (2 m, 1 m).
        /// </summary>
        private void OnTextureHeightWidthInputChanged(Distance heightWidth)
        {
            _frontend.Proxy.Actions.RightPanel.MaterialTab.OnTexturedRegionTextureSizeChanged(
                new Distance2(TextureWidth.Value, TextureHeight.Value));
        }

        /// <summary>
        /// Same pattern as size: reads both offset fields rather than the changed one, so the
        /// frontend always gets the full offset pair.
        /// </summary>
        private void OnTextureOffsetXOffsetYInputChanged(Distance offsetXY)
        {
            _frontend.Proxy.Actions.RightPanel.MaterialTab.OnTexturedRegionTextureOffsetChanged(
                new Distance2(TextureOffsetX.Value, TextureOffsetY.Value));
        }

        private void OnTexturingAngleInputChanged(Angle angle)
        {
            // Sends the field's current Value rather than the event argument, matching the size
            // and offset handlers.
            _frontend.Proxy.Actions.RightPanel.MaterialTab.OnTexturedRegionTextureRotationChanged(TextureRotation.Value);
        }

        /// <summary>
        /// Unity runs Awake before the first OnEnable, so _frontend is set here; the state call
        /// runs first and disables and clears everything when the state is false.
        /// </summary>
        public void OnEnable()
        {
            OnMaterialInputFieldsStateChanged(_frontend.Proxy.Properties.MaterialProperties.MaterialInputFieldsState);

            // Stored values are loaded only when the fields are enabled; otherwise they stay
            // cleared from the call above.
            if (_frontend.Proxy.Properties.MaterialProperties.MaterialInputFieldsState)
            {
                TextureWidth.SetLength(_frontend.Proxy.Properties.MaterialProperties.TextureSize.X, false);
                TextureHeight.SetLength(_frontend.Proxy.Properties.MaterialProperties.TextureSize.Y, false);

                TextureOffsetX.SetLength(_frontend.Proxy.Properties.MaterialProperties.TextureOffset.X, false);
                TextureOffsetY.SetLength(_frontend.Proxy.Properties.MaterialProperties.TextureOffset.Y, false);

                TextureRotation.SetAngle(_frontend.Proxy.Properties.MaterialProperties.TexturingAngleValue, false);
            }
        }
    }
}
