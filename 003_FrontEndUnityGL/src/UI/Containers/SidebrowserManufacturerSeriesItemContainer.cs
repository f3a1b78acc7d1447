/*
 * Drives one list entry that stands for either a series node or a manufacturer node and passes
 * clicks to the matching callback. Each SetProperties overload stores its node and callback, then
 * throws if a node of the other kind is already set, so an instance serves only one kind. OnClick
 * highlights the item when it is the selected object and calls whichever node-and-callback pair is
 * complete, and throws if neither is.
 */
using System;
using FrontEnd.UnityGL.UI.CustomControls;
using UnityEngine;
using Priteza.WP.Shared.WebProtocol;

namespace FrontEnd.UnityGL.UI.Containers
{
    public class SidebrowserManufacturerSeriesItemContainer : MonoBehaviour
    {
        public UILabel Name;

        private ChildSidebrowserCategoryNode _series;
        private RootSidebrowserCategoryNode _manufacturer;

        private Action<ChildSidebrowserCategoryNode> _seriesCallback;
        private Action<RootSidebrowserCategoryNode> _manufacturerCallback;

        public void SetProperties(ChildSidebrowserCategoryNode series, Action<ChildSidebrowserCategoryNode> callback)
        {
            Name.text = series.Name;
            _series = series;

            _seriesCallback = callback;
            // The check comes after assignment, so the label and fields are already overwritten
            // when it throws.
            if (_manufacturer != null)
            {
                throw new InvalidOperationException("Sidebrowser item reused");
            }
        }

        public void SetProperties(RootSidebrowserCategoryNode manufacturer, Action<RootSidebrowserCategoryNode> callback)
        {
            Name.text = manufacturer.Name;
            _manufacturer = manufacturer;

            _manufacturerCallback = callback;
            if (_series != null)
            {
                throw new InvalidOperationException("Sidebrowser item reused");
            }
        }

        public void OnClick()
        {
            GetComponent<SpriteColorToggle>().State = object.ReferenceEquals(UICamera.selectedObject, gameObject);

            // A series takes priority; the manufacturer branch is reached only if no complete
            // series pair exists.
            if (_series != null && _seriesCallback != null)
            {
                _seriesCallback(_series);
            }
            else if (_manufacturer != null && _manufacturerCallback != null)
            {
                _manufacturerCallback(_manufacturer);
            }
            else
            {
                // Reached when SetProperties was never called or was given a null callback.
                throw new InvalidOperationException("Sidebrowser item it not completely initialized!");
            }
        }

        /// <summary>
        /// Sets the highlight directly, without the selected-object check that OnClick uses.
        /// </summary>
        public void SetSelection(bool selected)
        {
            GetComponent<SpriteColorToggle>().State = selected;
        }
    }
}
