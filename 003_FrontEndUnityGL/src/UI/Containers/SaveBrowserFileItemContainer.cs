/*
 * Shows one saved-file entry and reports clicks by reflection. Awake caches the label and preview
 * texture from the helper component. Construct must then bind the FileData, a target object and
 * the name of a method on it; OnClick looks that method up by name and invokes it with the item's
 * data. SelectionChanged highlights only the item that holds the same FileData instance.
 */
using System.Reflection;
using FrontEnd.UnityGL.Interaction.Storage;
using FrontEnd.UnityGL.UI.Containers.Helpers;
using FrontEnd.UnityGL.UI.CustomControls;
using UnityEngine;

namespace FrontEnd.UnityGL.UI.Containers
{
    [RequireComponent(typeof(SpriteColorToggle))]
    [RequireComponent(typeof(CollectionSelectableItemContainerHelper))]
    class SaveBrowserFileItemContainer : MonoBehaviour
    {
        public FileData Data { get; private set; }

        private UILabel _label;
        private UITexture _previewTexture;
        private Texture2D _errorTexture;
        
        private object _targetInstance;
        private string _selectionNotifyTarget;

        public void Awake()
        {
            CollectionSelectableItemContainerHelper helper = GetComponent<CollectionSelectableItemContainerHelper>();
            _label = helper.Label;

            // With no preview texture on the helper, both texture fields stay null.
            if (helper.PreviewTexture != null)
            {
                _previewTexture = helper.PreviewTexture;
                _errorTexture = helper.FailedTexture;
            }
        }

        public void Construct(FileData data, object targetInstance, string selectionNotifyTarget)
        {
            Data = data;
            _targetInstance = targetInstance;
            _selectionNotifyTarget = selectionNotifyTarget;

            _label.text = data.Name;
            // A null preview falls back to the failed-load texture.
            _previewTexture.mainTexture = data.Preview ?? _errorTexture;
        }

        public void OnClick()
        {
            // GetMethod finds only a public method with that name, and Invoke passes exactly one
            // argument, the FileData.
            MethodInfo target = _targetInstance.GetType().GetMethod(_selectionNotifyTarget);
            target.Invoke(_targetInstance, new[] { (object)Data });
        }

        public void SelectionChanged(FileData data)
        {
            // The check is by reference, so an equal but separate FileData does not select this
            // item.
            bool selected = object.ReferenceEquals(data, Data);
            GetComponent<SpriteColorToggle>().State = selected;
        }
    }
}
