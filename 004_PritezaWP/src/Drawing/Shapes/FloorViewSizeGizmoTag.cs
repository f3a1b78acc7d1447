/*
 * Interactive tag that pairs a data-model entity with a readonly Float2 of size multipliers, both
 * fixed by the constructor.
 */
using GalmeRel;

namespace Priteza.WP.Drawing.Shapes
{
    public class FloorViewSizeGizmoTag<T> : InteractiveItemTag<T>
    {
        public readonly Float2 SizeMultipliers;

        public FloorViewSizeGizmoTag(T tag, Float2 sizeMultipliers) : base(tag)
        {
            SizeMultipliers = sizeMultipliers;
        }
    }
}
