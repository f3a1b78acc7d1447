/*
 * Exposes one public static mutable float, TheFlatness, initialised to 0.0001.
 */
namespace GalmeRel
{
	public class Flatness
	{
		public static float TheFlatness = 0.0001f;
	}
}
