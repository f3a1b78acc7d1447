/*
 * Catalog entry for an aperture with manufacturer, name, identification and cap strings. GetInfo
 * pairs the id with the manufacturer id.
 */
namespace Priteza.WP.Shared.WebProtocol.Apertures
{
	public class ApertureInfo : ICatalogItem, IPrevievableItem
	{
		public ApertureInfo(string manufacturerId, string name, string identificationName, string cap)
		{
			Name = name;
			// The identificationName argument, not name, becomes the Id.
			Id = identificationName;
			Cap = cap;
			ManufacturerId = manufacturerId;
		}
		public string Cap { get; }
		public string ManufacturerId { get; }
		public string Id { get; }
		public string Name { get; }

		public PrevievableItemInfo GetInfo()
		{
			return new PrevievableItemInfo(Id, ManufacturerId);
		}
	}
}
