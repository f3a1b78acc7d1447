/*
 * Metadata for a catalog material: material, brand and type ids, a multilingual name, and settable
 * brand name, description and order number.
 */
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Shared.WebProtocol.Materials
{
	public class MaterialMetadata : IPreviewableMetadata, IPrevievableItem
	{
		public readonly string MaterialID;
		public readonly string BrandID;
		public readonly string TypeID;
		public readonly MultilingualContainer<string> Name;

		public MaterialMetadata(string materialId, string brandId, MultilingualContainer<string> name, string brandName, string description, string orderNumber, string typeId)
		{
			MaterialID = materialId;
			BrandID = brandId;
			Name = name;
			ManufacturerName = brandName;
			Description = description;
			OrderNumber = orderNumber;
			TypeID = typeId;
		}

		/// <summary>
		/// Through IPreviewableMetadata the name is flattened to one string: the English entry if
		/// present, otherwise the first non-null entry, otherwise empty.
		/// </summary>
		string IPreviewableMetadata.Name => Name.ToString();

		public string Description { get; set; }
		public string OrderNumber { get; set; }
		public string ManufacturerName { get; set; }


		/// <summary>
		/// The brand id serves as the manufacturer id in the preview info.
		/// </summary>
		public PrevievableItemInfo GetInfo()
		{
			return new PrevievableItemInfo(MaterialID, BrandID);
		}
	}
}
