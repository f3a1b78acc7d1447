/*
 * Hit-testable tag with zero tolerance and pick height 0 that carries a WallIterationType. Type
 * and Item take the same argument and have private setters, so they stay equal.
 */
using GalmeRel.Measurements;
using Priteza.WP.Views.TwoD.Universal.WallFloor;

namespace Priteza.WP.Drawing.Shapes
{
    public class SwitchingArrowHitboxTag : HitTestableShapeTag, IInteractiveItemTag
    {
        public SwitchingArrowHitboxTag(WallIterationType type) : base(Distance.Zero, 0)
        {
            Item = type;
            Type = type;
        }
        public WallIterationType Type { get; private set; }
        public object Item { get; private set; }
    }
}
