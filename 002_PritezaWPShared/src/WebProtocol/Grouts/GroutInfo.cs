/*
 * Catalog entry for a grout that takes its name and id from GroutMetadata and keeps a Float4 color
 * alongside it.
 */
using GalmeRel;
using static Priteza.WP.Shared.DataModel.Grout;

namespace Priteza.WP.Shared.WebProtocol.Grouts
{
	public class GroutInfo : ICatalogItem, IPrevievableItem
	{
		public GroutInfo(GroutMetadata metadata, Float4 color)
		{
			Name = metadata.Name.ToString();
			Id = metadata.ObjectID;
			Color = color;
			Metadata = metadata;
		}
		public Float4 Color { get; }
		public GroutMetadata Metadata { get; }

		public string Id { get; }
		public string Name { get; }

		public PrevievableItemInfo GetInfo()
		{
			// Unlike Id, the manufacturer id is read live from Metadata each time GetInfo is
			// called.
			return new PrevievableItemInfo(Id, Metadata.ManufacturerId);
		}
	}
}
