/*
 * Hit-testable tag carrying a Punkt as its typed Item, with pick tolerance and height given at
 * construction.
 */
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Drawing.Shapes
{
    public class SocketTag : HitTestableShapeTag, Alpha.IItemCarrier<Punkt>
    {
        public SocketTag(Punkt item, Distance pickTolarance, float pickHeight) : base(pickTolarance, pickHeight)
        {
            Item = item;
        }
        public Punkt Item { get; private set; }
    }
}
