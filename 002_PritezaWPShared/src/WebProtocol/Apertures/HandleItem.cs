/*
 * Immutable pairing of an integer id with its handle geometry.
 */
namespace Priteza.WP.Shared.WebProtocol.Apertures
{
	public class HandleItem
	{
		public readonly int Id;
		public readonly HandleGeometry Geometry;

		public HandleItem(int id, HandleGeometry geometry)
		{
			Id = id;
			Geometry = geometry;
		}
	}
}
