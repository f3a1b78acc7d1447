/*
 * Item type accepted by ICatalogService.GetPreview, supplying a PrevievableItemInfo through
 * GetInfo.
 */
namespace Priteza.WP.Shared.WebProtocol
{
    public interface IPrevievableItem
    {
        PrevievableItemInfo GetInfo();
    }
}
