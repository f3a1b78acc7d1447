/*
 * Gives each new instance the next value of a static counter as its Id, starting at 0.
 */
namespace Priteza.WP.Shared.DataModel.Indicators
{
    public class SurfaceGroupIdentifier
    {
        public SurfaceGroupIdentifier()
        {
            Id = id++;
        }

        private static ulong id;
        public readonly ulong Id;
    }
}
