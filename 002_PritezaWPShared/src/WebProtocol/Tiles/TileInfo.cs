/*
 * Catalog entry for a tile. It holds the tile size, inside and outside offsets, brand id, metadata
 * and an assignable Material, and builds a display name from the order number and size.
 */
using GalmeRel;
using GalmeRel.Measurements;
using static Priteza.WP.Shared.DataModel.Tile;
using Priteza.WP.Shared.Geometry;

namespace Priteza.WP.Shared.WebProtocol.Tiles
{
	public class TileInfo : ICatalogItem, IPrevievableItem
	{
		public TileInfo(TileMetadata metadata, Distance3 tileSize, Distance insideOffset, Distance outsideOffset)
		{
			var cmTS = tileSize.ToCM();
			// The name uses only the X and Y of the size after conversion to centimetres; Z is not
			// shown.
			Name = metadata.OrderNumber + " (" + cmTS.X + "x" + cmTS.Y + ")";
			Id = metadata.ObjectID;
			BrandId = metadata.BrandID;
			Metadata = metadata;
			TileSize = tileSize;
			InsideOffset = insideOffset;
			OutsideOffset = outsideOffset;
		}

		public Distance3 TileSize { get; private set; }
		public Distance InsideOffset { get; private set; }
		public Distance OutsideOffset { get; private set; }

		public string BrandId { get; private set; }
		public TileMetadata Metadata { get; private set; }

		/// <summary>
		/// Material is the only property with a public setter; it is not set in the constructor.
		/// </summary>
		public Material Material { get; set; }

		public PrevievableItemInfo GetInfo()
		{
			// The brand id serves as the manufacturer id for preview info.
			return new PrevievableItemInfo(Id, BrandId);
		}

		public string Name { get; private set; }
		public string Id { get; private set; }
	}
}
