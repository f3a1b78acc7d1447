/*
 * Declares asynchronous catalog browsing, with each result delivered through an onDone callback.
 * It fetches root category nodes, child nodes of a root, items under a root and child pair, and a
 * preview texture of a requested side size.
 */
namespace Priteza.WP.Shared.WebProtocol
{
    using System;

    public interface ICatalogService
    {
        void GetRootNodesList(Action<RootSidebrowserCategoryNode[]> onDone);

        void GetChildNodesList(RootSidebrowserCategoryNode rootNode, Action<ChildSidebrowserCategoryNode[]> onDone);

        void GetItemList(RootSidebrowserCategoryNode rootNode, ChildSidebrowserCategoryNode childNode, Action<ICatalogItem[]> onDone);

        void GetPreview(IPrevievableItem item, int sideSize, Action<ITexture> onDone);
    }
}
