/*
 * Infinite line shape whose line and pen are public fields; it reports an unbounded box and is
 * never picked.
 */
using GalmeRel;

namespace Priteza.WP.Drawing.Shapes
{
    /// <summary>Infinite line.</summary>
    public class LineShape : ShapeBase<LineShape>
    {
        public LineShape()
        {
        }

        /// <summary>
        /// Plain fields, so assigning Line or Pen raises no change notification.
        /// </summary>
        public LineN<Float2> Line;
        public Pen Pen;

        public override LineShape Clone()
        {
            // Only the two fields are copied; BackgroundObject stays false and no listener is
            // attached.
            return new LineShape {Pen = Pen, Line = Line};
        }

        public override BoundingBoxN<Float2> GetBoundingRect()
        {
            return new BoundingBoxN<Float2>(new Float2(float.NegativeInfinity, float.NegativeInfinity), new Float2(float.PositiveInfinity, float.PositiveInfinity));
        }

        public override bool ContainsPoint(Float2 point, float tolerance)
        {
            // Infinite shapes do not support picking
            return false;
        }
    }
}
