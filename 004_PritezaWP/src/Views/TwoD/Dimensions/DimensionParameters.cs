/*
 * Carries the inputs for one linear dimension between two points: style, label text, offset, and
 * line and text colours. The constructor sets everything except OnEdited, and afterwards only
 * Type, the colours and OnEdited stay writable.
 */
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;

namespace Priteza.WP.Views.TwoD.Dimensions
{
    public class DimensionParameters
    {
        public DimensionType Type;

        public DimensionParameters(
            DimensionType type,
            string dimensionText,
            Distance2 point1,
            Distance2 point2,
            Distance offset,
            Float4 dimensionsColor,
            Float4 dimensionsTextColor)
        {
            Point2 = point2;
            Point1 = point1;
            DimensionOffset = offset;
            Text = dimensionText;
            Type = type;
            DimensionsColor = dimensionsColor;
            DimensionsTextColor = dimensionsTextColor;
        }

        public string Text { get; private set; }

        public Distance DimensionOffset { get; private set; }

        public Distance2 Point1 { get; private set; }

        public Distance2 Point2 { get; private set; }

        public Float4 DimensionsColor;
        public Float4 DimensionsTextColor;

        /// <summary>
        /// Null by default, so no edit callback is wired until a caller assigns one.
        /// </summary>
        public DimensionEditDelegate OnEdited;
    }
}
