/*
 * Grid shape described by public fields for two pens, line counts, first-line offsets, big-line
 * offsets and step. Writing these fields raises no change notification. The shape has no bounding
 * box and is never picked.
 */
using GalmeRel;

namespace Priteza.WP.Drawing.Shapes
{
    public class TheGridShape : ShapeBase<TheGridShape>
    {
        public Pen BigLinePen;
        public float FirstHorizontalLineOffset;
        public float FirstVerticalLineOffset;
        public int HorizontalBigLineOffset;
        public int HorizontalLines;
        public float LinesStep;
        public Pen SmallLinePen;
        public int VerticalBigLineOffset;
        public int VerticalLines;

        public TheGridShape()
        {
        }

        public override TheGridShape Clone()
        {
            // Only the two pen references carry over; counts, offsets and step are zero in the
            // copy.
            return new TheGridShape {SmallLinePen = SmallLinePen, BigLinePen = BigLinePen};
        }

        public override BoundingBoxN<Float2> GetBoundingRect()
        {
            // The is no bounding rective for this kind of shapes
            throw new System.InvalidOperationException();
        }

        public override bool ContainsPoint(Float2 point, float tolerance)
        {
            return false;
        }
    }
}
