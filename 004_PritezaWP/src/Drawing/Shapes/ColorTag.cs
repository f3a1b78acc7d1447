/*
 * Tag holding a Float4 colour that it also exposes as its untyped Item, through the
 * IItemCarrier<object> member that IInteractiveItemTag inherits.
 */
using GalmeRel;

namespace Priteza.WP.Drawing.Shapes
{
    public class ColorTag : IInteractiveItemTag
    {
        public ColorTag(Float4 color)
        {
            Color = color;
        }
        public Float4 Color { get; private set; }
        object Alpha.IItemCarrier<object>.Item => Color;
    }
}
