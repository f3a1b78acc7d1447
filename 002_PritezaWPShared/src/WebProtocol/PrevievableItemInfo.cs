/*
 * Id and manufacturer id pair returned by the catalog items' GetInfo methods.
 */
namespace Priteza.WP.Shared.WebProtocol
{
	public struct PrevievableItemInfo
	{
		public readonly string ManufacturerId;
		public readonly string Id;

		public PrevievableItemInfo(string id, string manufacturerId)
		{
			ManufacturerId = manufacturerId;
			Id = id;
		}
	}
}
