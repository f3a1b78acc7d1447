/*
 * Groups the weak events that fill and steer the side browser. Vendors arrive as root category
 * nodes and series as child nodes, each list paired with a string. Items are delivered for one
 * child node at a time. The selection events take a single node, and the loading show and hide
 * events carry no data.
 */
using Alpha;
using FrontEnd.UnityGL.UI.Containers;
using System;
using Priteza.WP.Shared.WebProtocol;

namespace Priteza.WP.ViewModel.WeakEvents
{
    public class SidebrowserEvents
    {
        public readonly WeakEvent<Action<ChildSidebrowserCategoryNode, SidebrowserItem[]>> FillSidebrowserItems =
            new WeakEvent<Action<ChildSidebrowserCategoryNode, SidebrowserItem[]>>();

        public readonly WeakEvent<Action<RootSidebrowserCategoryNode[], string>> FillSidebrowserVendorList =
            new WeakEvent<Action<RootSidebrowserCategoryNode[], string>>();

        public readonly WeakEvent<Action<ChildSidebrowserCategoryNode[], string>> FillSidebrowserSeriesList =
            new WeakEvent<Action<ChildSidebrowserCategoryNode[], string>>();

        /// <summary>
        /// Takes only the node array, without the string that accompanies
        /// FillSidebrowserSeriesList.
        /// </summary>
        public readonly WeakEvent<Action<ChildSidebrowserCategoryNode[]>> FillSidebrowserDisplayedSeriesList =
            new WeakEvent<Action<ChildSidebrowserCategoryNode[]>>();

        public readonly WeakEvent<Action<ChildSidebrowserCategoryNode>> SetSelectedSeries =
            new WeakEvent<Action<ChildSidebrowserCategoryNode>>();

        public readonly WeakEvent<Action<RootSidebrowserCategoryNode>> SetSelectedVendor =
            new WeakEvent<Action<RootSidebrowserCategoryNode>>();

        public readonly WeakEvent<Action> ShowSidebrowserLoading = new WeakEvent<Action>();

        public readonly WeakEvent<Action> HideSidebrowserLoading = new WeakEvent<Action>();
    }
}
