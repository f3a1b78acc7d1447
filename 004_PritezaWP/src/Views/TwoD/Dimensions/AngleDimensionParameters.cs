/*
 * Carries the inputs for one angle dimension: label text, anchor position, the two ray vectors,
 * offset, turning direction and colours. The constructor sets everything except OnEdited, and only
 * the colour and callback fields stay writable afterwards.
 */
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.Dimensions
{
    public class AngleDimensionParameters
    {
        public AngleDimensionParameters(string dimensionText, Distance2 position, Float2 vector0, Float2 vector1, Distance offset, bool clockwize, Float4 dimensionsColor, Float4 dimensionsTextColor)
        {
            Vector0 = vector0;
            Vector1 = vector1;
            Position = position;
            DimensionOffset = offset;
            Text = dimensionText;
            Clockwize = clockwize;
            DimensionsColor = dimensionsColor;
            DimensionsTextColor = dimensionsTextColor;
        }

        public string Text { get; private set; }

        public Distance DimensionOffset { get; private set; }

        public Distance2 Position { get; private set; }

        public Float2 Vector0 { get; private set; }

        public Float2 Vector1 { get; private set; }

        public Float4 DimensionsColor;
        public Float4 DimensionsTextColor;

        public bool Clockwize { get; private set; }

        /// <summary>
        /// Null unless a caller assigns it; when set, the layer helper calls it with the new angle
        /// and the angle parsed from Text.
        /// </summary>
        public AngleDimensionEditDelegate OnEdited;
    }
}
