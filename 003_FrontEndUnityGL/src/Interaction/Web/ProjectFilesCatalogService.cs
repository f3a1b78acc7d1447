/*
 * Gives previews for project file items from textures assigned in the inspector, chosen by the
 * item's id read as an integer. The list and node queries never call onDone.
 */
using System;
using UnityEngine;
using Priteza.WP.Shared;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Tiles;

namespace FrontEnd.UnityGL.Interaction.Web
{
    public class ProjectFilesCatalogService : MonoBehaviour, ICatalogService
    {
        public Texture2D[] LocalTextures;

        public void GetItemList(RootSidebrowserCategoryNode manufacturerId, ChildSidebrowserCategoryNode seriesId, Action<ICatalogItem[]> onDone)
        {

        }

        public void GetRootNodesList(Action<RootSidebrowserCategoryNode[]> onDone)
        {

        }

        public void GetPreview(IPrevievableItem item, int sideSize, Action<ITexture> onDone)
        {
            // An id of "2" selects LocalTextures[2]; a non-numeric id throws FormatException, and
            // an id out of range throws IndexOutOfRangeException.
            onDone(new Core.CoreTexture(LocalTextures[int.Parse(item.GetInfo().Id)], false));
        }

        public void GetChildNodesList(RootSidebrowserCategoryNode manufacturerId, Action<ChildSidebrowserCategoryNode[]> onDone)
        {

        }
    }
}
