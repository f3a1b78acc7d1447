/*
 * Pairs an IGeometry with a Punkt pin. Both are set in the constructor and can only be changed
 * from inside the class.
 */
using GalmeRel;
using GalmeRel.Shapes2;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.Geometry;


namespace Priteza.WP.Shared.WebProtocol.Apertures
{
	public class HandleGeometry
	{
		public HandleGeometry(IGeometry geometry, Punkt pin)
		{
			Geometry = geometry;
			Pin = pin;
		}

		public IGeometry Geometry { get; private set; }
		public Punkt Pin { get; private set; }
	}
}
