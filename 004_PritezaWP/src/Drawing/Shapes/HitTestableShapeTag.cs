/*
 * Base tag holding a hit-test tolerance, fixed at construction, and a pick height that stays
 * writable after construction.
 */
using GalmeRel.Measurements;

namespace Priteza.WP.Drawing.Shapes
{
    public class HitTestableShapeTag : IShapeTag
    {
        public readonly Distance Tolerance;
        public float PickHeight;
        public HitTestableShapeTag(Distance tolerance, float pickHeight)
        {
            Tolerance = tolerance;
            PickHeight = pickHeight;
        }
    }
}
