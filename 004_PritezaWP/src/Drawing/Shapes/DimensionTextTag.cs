/*
 * Tag holding one readonly text string set by its constructor.
 */
namespace Priteza.WP.Drawing.Shapes
{
    public class DimensionTextTag : IShapeTag
    {
        public readonly string Text;

        public DimensionTextTag(string text)
        {
            Text = text;
        }
    }
}
