/*
 * Drives one side-browser catalogue item that can be clicked, double-clicked or dragged onto a
 * drop target to run its work-area callback, and that loads its own preview. Awake finds the
 * frontend through "UI Root" and caches the label and textures from the helper; SetProperties must
 * bind the item data and drop target before any interaction. A drag shows the drop target, and
 * each drag step starts a coroutine that runs the callback once when the target is hovered, sends
 * a synthetic input-down two frames later and destroys the item. DownloadPreview loads through a
 * download token, which OnDestroy releases unless NotifyCloned was called.
 */
using System;
using System.Collections;
using FrontEnd.UnityGL.Interaction.Core;
using FrontEnd.UnityGL.UI.Containers.Helpers;
using FrontEnd.UnityGL.UI.CustomControls;
using UnityEngine;
using Priteza.WP;
using Priteza.WP.Resources;
using Priteza.WP.Shared;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.WebProtocol;

namespace FrontEnd.UnityGL.UI.Containers
{
    public class SidebrowserCollectionItemContainer : MonoBehaviour, ICloneable, INotifyCloneable
    {
        private GameObject _dropTarget;
        private Texture2D _errorTexture;
        private Frontend _frontend;
        private UiHelper _helper;
        private StandardSidebrowserItem _itemProperties;
        private UILabel _label;
        /// <summary>
        /// Stops repeated drag steps from firing the callback more than once; OnDragEnd resets it.
        /// </summary>
        private bool _onDragEventFired;
        private bool _previewDownloaded;
        private UITexture _previewTexture;
        private IDownloadToken _token;
        /// <summary>
        /// Set by NotifyCloned.
        /// </summary>
        private bool _doNotReleaseTokenOnDestroy;

        public object Clone()
        {
            return null;
        }

        public void Awake()
        {
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();

            _frontend = _helper.GetFrontend();
            CollectionSelectableItemContainerHelper helper = GetComponent<CollectionSelectableItemContainerHelper>();
            _label = helper.Label;

            if (helper.PreviewTexture != null)
            {
                _previewTexture = helper.PreviewTexture;
                _errorTexture = helper.FailedTexture;
            }
        }

        public void SetProperties(StandardSidebrowserItem properties, GameObject dropTarget)
        {
            _itemProperties = properties;
            _label.text = _itemProperties.ItemLabel;
            _dropTarget = dropTarget;
        }

        public void OnDoubleClick()
        {
            // A double click acts only on non-handheld devices and only for items in DoubleClick
            // mode.
            if (!Settings.IsHandHeldDevice)
            {
                if (_itemProperties.ClickMode == StandardSidebrowserItem.ClickInteractionMode.DoubleClick)
                {
                    _itemProperties.WorkAreaCallback();
                    _helper.HideOverlayHelpElements();
                }
            }
        }

        public void OnDragStart()
        {
            // Drags with touch ID -2 or -3 are ignored, both here and in OnDragEnd.
            if (UICamera.currentTouchID == -2 || UICamera.currentTouchID == -3)
            {
                return;
            }

            GetComponent<SpriteColorToggle>().State = false;
            _helper.HideOverlayHelpElements();
            // The drop target has to be active so hovering over it can be detected.
            _dropTarget.SetActive(true);
        }

        public void OnDragEnd()
        {
            if (UICamera.currentTouchID == -2 || UICamera.currentTouchID == -3)
            {
                return;
            }

            _dropTarget.SetActive(false);

            // Reset so the next drag can fire again.
            _onDragEventFired = false;
            if (!_itemProperties.IsDropableCallback)
            {
                return;
            }

            if (UICamera.hoveredObject == _dropTarget)
            {
                _itemProperties.WorkAreaCallback();
            }
        }

        public void OnDrag(Vector2 delta)
        {
            // Every drag step starts a separate coroutine; _onDragEventFired lets only the first
            // one that finds the target act.
            StartCoroutine(OnDragImpl());
        }

        public IEnumerator OnDragImpl()
        {
            if (_itemProperties.IsDropableCallback)
            {
                // Droppable items wait one frame before checking the hover.
                yield return null;
            }

            if (UICamera.hoveredObject == _dropTarget && !_onDragEventFired)
            {
                _onDragEventFired = true;
                _dropTarget.SetActive(false);

                // The callback runs first; the synthetic input-down is sent two end-of-frame waits
                // later, and then the item destroys itself, which runs OnDestroy.
                _itemProperties.WorkAreaCallback();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                _frontend.GenerateInputDownEvent();
                Destroy(gameObject);
            }
        }

        public void OnSelect(bool selected)
        {
            if (!Settings.IsHandHeldDevice)
            {
                if (!selected)
                {
                    GetComponent<SpriteColorToggle>().State = false;
                }
            }
        }

        public void OnClick()
        {
            if (_itemProperties.ClickMode == StandardSidebrowserItem.ClickInteractionMode.OneClick)
            {
                if (!Settings.IsHandHeldDevice)
                {
                    // Highlighted only when this object is the selected object.
                    GetComponent<SpriteColorToggle>().State = object.ReferenceEquals(UICamera.selectedObject, gameObject);
                }

                _itemProperties.SingleClickCallback();
            }
        }

        public void OnDestroy()
        {
            if (_doNotReleaseTokenOnDestroy)
            {
                return;
            }

            if(_token != null)
            {
                _token.Release();
            }
        }

        public void DownloadPreview(Action previewDownloadFinished)
        {
            // A download starts only when there is a preview texture that has not loaded yet;
            // otherwise the finish callback runs at once.
            if (_previewTexture != null &&
                !_previewDownloaded)
            {
                _token = _frontend.ResourcesProvider.StartLoadingPreview(new PreviewTextureDescriptor(_itemProperties.Service, _itemProperties.Item));

                Action onComplete = null;
                // Declared as null first so the lambda can unsubscribe itself. It runs at once if
                // the token has already finished.
                onComplete = () =>
                {
                    PreviewLoaded(_token.Result as ITexture);
                    previewDownloadFinished();
                    _token.DownloadFinished -= onComplete;
                };

                if (_token.IsDownloaded)
                {
                    onComplete();
                }
                else
                {
                    _token.DownloadFinished += onComplete;
                }

            }
            else
            {
                previewDownloadFinished();
            }
        }

        private void PreviewLoaded(ITexture texture)
        {
            // A null result or one that is not a CoreTexture shows the error texture; either way
            // the preview counts as downloaded and is not requested again.
            CoreTexture coreTexture = texture as CoreTexture;
            if (coreTexture != null)
            {
                _previewTexture.mainTexture = coreTexture.Image;
            }
            else
            {
                _previewTexture.mainTexture = _errorTexture;
            }
            _previewDownloaded = true;
            // A negative mip-map bias makes Unity sample sharper mip levels for the shown texture.
            _previewTexture.mainTexture.mipMapBias = -1f;
        }

        public void NotifyCloned()
        {
            // After this call, destroying the item no longer releases the preview token.
            _doNotReleaseTokenOnDestroy = true;
        }
    }
}
