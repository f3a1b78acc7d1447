using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel
{
    /// <summary>
    /// The Distance2 array conversions in extension form, for the plan code that calls them on
    /// point arrays.
    /// </summary>
    public static class Distance2ArrayExtensions
    {
        public static Float2[] ToNativeArray(this Distance2[] points)
        {
            return Distance2.ToNativeArray(points);
        }

        public static Float2[] ToMmArray(this Distance2[] points)
        {
            return Distance2.ToMmArray(points);
        }
    }
}
