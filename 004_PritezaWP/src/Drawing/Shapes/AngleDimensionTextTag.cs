/*
 * Tag holding one readonly text string, fixed when the tag is constructed.
 */
namespace Priteza.WP.Drawing.Shapes
{
    public class AngleDimensionTextTag : IShapeTag
    {
        public readonly string Text;
        public AngleDimensionTextTag(string text)
        {
            Text = text;
        }
    }
}
