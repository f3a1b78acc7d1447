/*
 * Tag holding the Wall it refers to in a readonly field set by the constructor.
 */
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Drawing.Shapes
{
    public class WallSelectionHighlightTag : IShapeTag
    {
        public readonly Wall Wall;

        public WallSelectionHighlightTag(Wall wall)
        {
            Wall = wall;
        }
    }
}
