/*
 * Runs the right panel's tile tab. It sends tiling angle edits, fixed 10 mm steps and nine
 * key-point clicks to the frontend's tile-tab actions. It also mirrors frontend events back onto
 * the controls and onto the selected item's labels and preview. Subscriptions are made once in
 * Awake, and nothing here releases them. OnEnable re-reads the enabled state and the angle from
 * the tile properties each time the panel is shown, so the controls match those properties.
 */
using System.Linq;
using Alpha;
using FrontEnd.UnityGL.Interaction.Core;
using FrontEnd.UnityGL.UI.Containers;
using FrontEnd.UnityGL.UI.CustomControls;
using UnityEngine;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using GalmeRel.Measurements;

namespace FrontEnd.UnityGL.UI
{
    public class TileParametersUI : MonoBehaviour, IWeakEventHandleOwner
    {
        public AngleInputContainer TilingAngleInput;
        public GameObject KeyPointContainer;

        public GameObject SteppingContainer;
        public UILabel SelectedItemManufacturerName;
        public UILabel SelectedItemName;
        public GameObject SelectedItemPreviewContainer;
        public UITexture SelectedItemPreview;
        private Frontend _frontend;
        private UiHelper _helper;
        /// <summary>
        /// Fixed step passed to every stepping action: 10 mm per click.
        /// </summary>
        private readonly Distance _precieseDistanceStep = Distance.FromMM(10.0f);


        public WeakEventHandle Handle { get; private set; }

        public void Awake()
        {
            Handle = new WeakEventHandle();
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();

            // The angle travels two ways: frontend changes arrive through OnTilingAngleChanged,
            // and user edits leave through OnTilingAngleInputChanged.
            _frontend.Proxy.WeakEvents.RightPanel.TileTab.TilingAngleInputValueChangedEvent.SubscribeTo(this, OnTilingAngleChanged);
            _frontend.Proxy.WeakEvents.RightPanel.TileTab.TilingInputFieldStateChangedEvent.SubscribeTo(this, OnTilingInputFieldsStateChanged);
            // A plain C# event, not a weak subscription, so Handle does not track it.
            TilingAngleInput.OnAngleChanged += OnTilingAngleInputChanged;

            _frontend.Proxy.WeakEvents.RightPanel.ShowSelectedObjectInfoEvent.SubscribeTo(this,
                info =>
                {
                    SelectedItemName.text = info.Name;
                    SelectedItemManufacturerName.text = info.ManufacturerName;
                });

            _frontend.Proxy.WeakEvents.RightPanel.ShowSelectedObjectPreviewEvent.SubscribeTo(this,
                preview =>
                {
                    SelectedItemPreviewContainer.SetActive(true);
                    // Precondition: the preview must be a CoreTexture, because the cast result is
                    // used without a null check.
                    var tex = preview as CoreTexture;
                    SelectedItemPreview.mainTexture = tex.Image;
                });

            // Clearing hides only the preview; the name labels keep their last text.
            _frontend.Proxy.WeakEvents.RightPanel.ClearSelectedObjectInfoEvent.SubscribeTo(this, () => { SelectedItemPreviewContainer.SetActive(false); });
        }

        public void OnEnable()
        {
            OnTilingInputFieldsStateChanged(_frontend.Proxy.Properties.TileProperties.TileInputFieldsState);

            // The angle is restored only when the fields are enabled; otherwise the input stays
            // empty from the Clear in the call above.
            if (_frontend.Proxy.Properties.TileProperties.TileInputFieldsState)
            {
                TilingAngleInput.SetAngle(_frontend.Proxy.Properties.TileProperties.TilingAngleValue, true);
            }
        }

        private void OnTilingInputFieldsStateChanged(bool b)
        {
            // Clears before switching, so the angle field is empty in both states until a value is
            // set.
            TilingAngleInput.Clear();
            TilingAngleInput.IsEnabled = b;

            // Switches every collider under both containers, which allows or blocks clicks on the
            // key points and step buttons.
            foreach (var widget in KeyPointContainer.GetComponentsInChildren<BoxCollider>().Concat(SteppingContainer.GetComponentsInChildren<BoxCollider>()))
            {
                widget.enabled = b;
            }

            foreach (var keyPoint in KeyPointContainer.GetComponentsInChildren<SpriteColorToggle>())
            {
                keyPoint.State = b;
            }

            // The stepping container object itself must carry a WidgetAlphaToggle.
            SteppingContainer.GetComponent<WidgetAlphaToggle>().State = b;
        }

        private void OnTilingAngleInputChanged(Angle angle)
        {
            _frontend.Proxy.Actions.RightPanel.TileTab.OnTiledRegionAngleChanged(angle);
        }

        private void OnTilingAngleChanged(Angle angle)
        {
            TilingAngleInput.SetAngle(angle, false);
        }


        #region Stepping

        /// <summary>
        /// All four step buttons send the same 10 mm distance; the direction depends only on which
        /// action is called.
        /// </summary>
        public void OnStepUpButtonClick()
        {
            _frontend.Proxy.Actions.RightPanel.TileTab.OnTiledRegionUpStepButtonClick(_precieseDistanceStep);
        }

        public void OnStepDownButtonClick()
        {
            _frontend.Proxy.Actions.RightPanel.TileTab.OnTiledRegionDownStepButtonClick(_precieseDistanceStep);
        }

        public void OnStepLeftButtonClick()
        {
            _frontend.Proxy.Actions.RightPanel.TileTab.OnTiledRegionLeftStepButtonClick(_precieseDistanceStep);
        }

        public void OnStepRightButtonClick()
        {
            _frontend.Proxy.Actions.RightPanel.TileTab.OnTiledRegionRightStepButtonClick(_precieseDistanceStep);
        }

        #endregion


        #region Keypoints

        /// <summary>
        /// Each of the nine grid buttons maps to one KeyPoint value, and the Center buttons map to
        /// the Middle-named values.
        /// </summary>
        public void OnTopLeftPointClick()
        {
            _frontend.Proxy.Actions.RightPanel.TileTab.OnTiledRegionKeyPointClick(KeyPoint.TopLeft);
        }

        public void OnTopCenterPointClick()
        {
            _frontend.Proxy.Actions.RightPanel.TileTab.OnTiledRegionKeyPointClick(KeyPoint.TopMiddle);
        }

        public void OnTopRightPointClick()
        {
            _frontend.Proxy.Actions.RightPanel.TileTab.OnTiledRegionKeyPointClick(KeyPoint.TopRight);
        }

        public void OnMiddleLeftPointClick()
        {
            _frontend.Proxy.Actions.RightPanel.TileTab.OnTiledRegionKeyPointClick(KeyPoint.MiddleLeft);
        }

        public void OnMiddleCenterPointClick()
        {
            _frontend.Proxy.Actions.RightPanel.TileTab.OnTiledRegionKeyPointClick(KeyPoint.Middle);
        }

        public void OnMiddleRightPointClick()
        {
            _frontend.Proxy.Actions.RightPanel.TileTab.OnTiledRegionKeyPointClick(KeyPoint.MiddleRight);
        }

        public void OnBottomLeftPointClick()
        {
            _frontend.Proxy.Actions.RightPanel.TileTab.OnTiledRegionKeyPointClick(KeyPoint.BottomLeft);
        }

        public void OnBottomCenterPointClick()
        {
            _frontend.Proxy.Actions.RightPanel.TileTab.OnTiledRegionKeyPointClick(KeyPoint.BottomMiddle);
        }

        public void OnBottomRightPointClick()
        {
            _frontend.Proxy.Actions.RightPanel.TileTab.OnTiledRegionKeyPointClick(KeyPoint.BottomRight);
        }

        #endregion
    }
}
