/*
 * Visitor with separate Visit overloads for the WallKnot1 and WallKnot2 classes.
 */
namespace Priteza.WP.Shared.DataModel
{
    public interface IWallknotVisitor
    {
        void Visit(WallKnot1 knot);

        void Visit(WallKnot2 knot);
    }
}
