using System;
using Alpha;
using FrontEnd.UnityGL.Interaction.Core;
using FrontEnd.UnityGL.UI.Containers.Helpers;
using FrontEnd.UnityGL.UI.CustomControls;
using UnityEngine;
using Priteza.WP.Resources;
using Priteza.WP.Shared;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.WebProtocol;

namespace FrontEnd.UnityGL.UI.Containers
{
    /// <summary>
    /// Sidebrowser item that stands for a tool: a click runs the item's callback, and the item
    /// looks pressed while the tool's held state is on.
    /// </summary>
    public class ToggleSidebrowserCollectionItemContainer : MonoBehaviour, IWeakEventHandleOwner
    {
        private Frontend _frontend;
        private ToggleSidebrowserItem _itemProperties;
        private UILabel _label;
        private UITexture _previewTexture;
        private Texture2D _errorTexture;
        private IDownloadToken _token;
        private bool _previewDownloaded;

        public WeakEventHandle Handle { get; private set; }

        public void Awake()
        {
            Handle = new WeakEventHandle();
            _frontend = GameObject.Find("UI Root").GetComponent<UiHelper>().GetFrontend();
            CollectionSelectableItemContainerHelper helper = GetComponent<CollectionSelectableItemContainerHelper>();
            _label = helper.Label;
            _previewTexture = helper.PreviewTexture;
            _errorTexture = helper.FailedTexture;
        }

        public void SetProperties(ToggleSidebrowserItem properties)
        {
            _itemProperties = properties;
            _label.text = properties.ItemLabel;
            this.SubscribeTo(properties.ToggleStateChanged, OnToggleStateChanged);
        }

        private void OnToggleStateChanged(bool state)
        {
            GetComponent<SpriteColorToggle>().State = state;
        }

        public void OnClick()
        {
            _itemProperties.WorkAreaCallback();
        }

        public void OnDestroy()
        {
            if (Handle != null)
                Handle.UnsubscribeAll();
            if (_token != null)
                _token.Release();
        }

        /// <summary>
        /// As the other sidebrowser items: the preview is loaded once, and previewDownloadFinished
        /// runs when it is there, or at once when there is nothing to load.
        /// </summary>
        public void DownloadPreview(Action previewDownloadFinished)
        {
            if (_previewTexture == null || _previewDownloaded)
            {
                previewDownloadFinished();
                return;
            }

            _token = _frontend.ResourcesProvider.StartLoadingPreview(new PreviewTextureDescriptor(_itemProperties.Service, _itemProperties.Item));

            Action onComplete = null;
            onComplete = () =>
            {
                var texture = _token.Result as CoreTexture;
                _previewTexture.mainTexture = texture != null ? texture.Image : _errorTexture;
                _previewDownloaded = true;
                previewDownloadFinished();
                _token.DownloadFinished -= onComplete;
            };

            if (_token.IsDownloaded)
                onComplete();
            else
                _token.DownloadFinished += onComplete;
        }
    }
}
