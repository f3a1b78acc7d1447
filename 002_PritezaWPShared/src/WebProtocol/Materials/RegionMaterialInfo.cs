/*
 * Catalog wrapper that adds a default texture size to MaterialMetadata. Id, name and preview info
 * are all read through the metadata on each access.
 */
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.WebProtocol.Materials
{
	public class RegionMaterialInfo : ICatalogItem, IPrevievableItem
	{
		public readonly Distance2 DefaultTextureSize;
		public readonly MaterialMetadata Metadata;

		public RegionMaterialInfo(Distance2 defaultDimensions, MaterialMetadata metadata)
		{
			DefaultTextureSize = defaultDimensions;
			Metadata = metadata;
		}

		public string Id => Metadata.MaterialID;
		public string Name => Metadata.Name.ToString();

		public PrevievableItemInfo GetInfo()
		{
			return Metadata.GetInfo();
		}
	}
}
