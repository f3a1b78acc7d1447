/*
 * Catalog entry with an id, a display name and a sort position; as a previewable item it hands its
 * id and name to GetInfo and offers no preview address.
 */
using System;

using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.DataModel
{
    public class PredefinedCatalogItem : ICatalogItem, IPrevievableItem
    {
        public PredefinedCatalogItem()
        {
        }

        public string Id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public int SortingOrder
        {
            get;
            set;
        }

        public PrevievableItemInfo GetInfo()
        {
            return new PrevievableItemInfo(Id, Name);
        }

        public string GetPreviewUrl(int size)
        {
            // Every requested size gets an empty string instead of a preview address.
            return String.Empty;
        }
    }
}
