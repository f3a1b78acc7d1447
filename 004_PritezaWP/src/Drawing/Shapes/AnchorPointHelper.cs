using GalmeRel;

namespace Priteza.WP.Drawing.Shapes
{
    /// <summary>
    /// Moves a point between the anchors of a box: the point sits at anchor <c>from</c> of a box
    /// with half-width <c>w</c> and half-height <c>h</c>; the result is where anchor <c>to</c> of
    /// the same box lies. Y grows downwards, as on the plan and the PDF page, so Top is the
    /// smaller Y.
    /// </summary>
    public static class AnchorPointHelper
    {
        public static Float2 CalculateAnchorPointForAnchorPoint(BasePointPosition from, Float2 point, float w, float h, BasePointPosition to = BasePointPosition.Middle)
        {
            Float2 center = point - Offset(from, w, h);
            return center + Offset(to, w, h);
        }

        // Offset of an anchor from the box centre.
        private static Float2 Offset(BasePointPosition position, float w, float h)
        {
            float x = 0;
            float y = 0;
            switch (position)
            {
                case BasePointPosition.TopLeft:
                case BasePointPosition.Left:
                case BasePointPosition.BottomLeft:
                    x = -w;
                    break;
                case BasePointPosition.TopRight:
                case BasePointPosition.Right:
                case BasePointPosition.BottomRight:
                    x = w;
                    break;
            }
            switch (position)
            {
                case BasePointPosition.TopLeft:
                case BasePointPosition.Top:
                case BasePointPosition.TopRight:
                    y = -h;
                    break;
                case BasePointPosition.BottomLeft:
                case BasePointPosition.Bottom:
                case BasePointPosition.BottomRight:
                    y = h;
                    break;
            }
            return new Float2(x, y);
        }
    }
}
