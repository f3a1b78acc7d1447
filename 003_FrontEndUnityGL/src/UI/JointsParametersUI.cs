/*
 * Binds the joint tab's two tiling distance inputs and the selected-item info area to the
 * frontend. Awake subscribes, through a weak event handle, to frontend events that push inside and
 * outside distances into the inputs, enable or disable them, and show or clear the selected item's
 * name, manufacturer and preview. It also forwards any local edit of either input to the joint tab
 * action. OnEnable reapplies the enabled state from the joint properties and, when the inputs are
 * enabled, the stored distances.
 */
using Alpha;
using FrontEnd.UnityGL.Interaction.Core;
using FrontEnd.UnityGL.UI.Containers;
using GalmeRel.Measurements;
using System;
using UnityEngine;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;

namespace FrontEnd.UnityGL.UI
{
    public class JointsParametersUI : MonoBehaviour, IWeakEventHandleOwner
    {
        Frontend _frontend;
        UiHelper _helper;

        #region UI References

        public LengthInputContainer TilingInsideDistanceInput;
        public LengthInputContainer TilingOutsideDistanceInput;

        public GameObject SelectedItemPreviewContainer;
        public UITexture SelectedItemPreview;
        public UILabel SelectedItemName;
        public UILabel SelectedItemManufacturerName;
        #endregion

        #region Properties
        public WeakEventHandle Handle { get; private set; }
        #endregion

        #region Methods
        public void Awake()
        {
            Handle = new WeakEventHandle();
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();

            _frontend.Proxy.WeakEvents.RightPanel.JointTab.TilingInsideDistanceInputValueChangedEvent.SubscribeTo(this, OnTilingInsideDistanceChanged);
            _frontend.Proxy.WeakEvents.RightPanel.JointTab.TilingOutsideDistanceInputValueChangedEvent.SubscribeTo(this, OnTilingOutsideDistanceChanged);

            _frontend.Proxy.WeakEvents.RightPanel.JointTab.JointInputFieldStateChangedEvent.SubscribeTo(this, OnJointInputFieldsStateChanged);

            _frontend.Proxy.WeakEvents.RightPanel.ShowSelectedObjectInfoEvent.SubscribeTo(this, new Action<IPreviewableMetadata>((info) => 
            {
                SelectedItemName.text = info.Name;
                SelectedItemManufacturerName.text = info.ManufacturerName;
            }));
            // Showing a preview activates its container, which the clear event deactivates again.
            // The clear event leaves the name and manufacturer labels as they were.
            _frontend.Proxy.WeakEvents.RightPanel.ShowSelectedObjectPreviewEvent.SubscribeTo(this, new Action<ITexture>((preview) =>
            {
                SelectedItemPreviewContainer.SetActive(true);
                CoreTexture coreTexture = preview as CoreTexture;
                SelectedItemPreview.mainTexture = coreTexture.Image;
            }));
            _frontend.Proxy.WeakEvents.RightPanel.ClearSelectedObjectInfoEvent.SubscribeTo(this, new Action(() => 
            { 
                SelectedItemPreviewContainer.SetActive(false);
            }));

            // Both inputs share one handler. It ignores its argument and sends both current
            // values, so editing either input reports the pair together.
            TilingInsideDistanceInput.OnDistanceChanged += TilingInsideOutsodeDistanceChanged;
            TilingOutsideDistanceInput.OnDistanceChanged += TilingInsideOutsodeDistanceChanged;
        }

        public void OnEnable()
        {
            // This runs first because it clears both inputs. Setting the lengths afterwards keeps
            // the stored values from being wiped.
            OnJointInputFieldsStateChanged(_frontend.Proxy.Properties.JointProperties.JointInputFieldsState);

            if (_frontend.Proxy.Properties.JointProperties.JointInputFieldsState)
            {
                TilingInsideDistanceInput.SetLength(_frontend.Proxy.Properties.JointProperties.JointInsideDistance, true);
                TilingOutsideDistanceInput.SetLength(_frontend.Proxy.Properties.JointProperties.JointOutsideDistance, true);
            }

        }

        private void OnJointInputFieldsStateChanged(bool b)
        {
            // Clearing before toggling means that a disable always leaves both inputs empty. An
            // enable starts them empty until a distance event or OnEnable fills them.
            TilingInsideDistanceInput.Clear();
            TilingOutsideDistanceInput.Clear();
            TilingInsideDistanceInput.IsEnabled = b;
            TilingOutsideDistanceInput.IsEnabled = b;
        }

        /// <summary>
        /// Example: typing into the outside input sends (inside value, new outside value), with the
        /// inside value unchanged.
        /// </summary>
        private void TilingInsideOutsodeDistanceChanged(Distance distance)
        {
            _frontend.Proxy.Actions.RightPanel.JointTab.OnTiledRegionInsideOutsideDistanceChanged(TilingInsideDistanceInput.Value, TilingOutsideDistanceInput.Value);
        }

        /// <summary>
        /// The false passed here differs from the true used in OnEnable, which keeps updates
        /// coming from the frontend apart from local ones.
        /// </summary>
        private void OnTilingInsideDistanceChanged(Distance distance)
        {
            TilingInsideDistanceInput.SetLength(distance, false);
        }

        /// <summary>
        /// The outside counterpart of the inside handler, also passing false for values that come
        /// from the frontend.
        /// </summary>
        private void OnTilingOutsideDistanceChanged(Distance distance)
        {
            TilingOutsideDistanceInput.SetLength(distance, false);
        }

        #endregion
    }
}
